/*
 * Sets the label to engName or rusName by the static language, before UILocalizer's Awake caches
 * the label. Other languages leave the label as it is, and Translate returns text unchanged.
 */
using UnityEngine;

/// <summary>
/// Sets exact first name depending on tools language
/// </summary>
class FirstNameLocalizer : UILocalizer
{
	public string engName = string.Empty;
	public string rusName = string.Empty;

	public override string Translate(string text)
	{
		return text;
	}

	protected override void Awake()
	{
		switch (LocalizationModel.lang)
		{
			case Languages.English:
				GetComponent<UILabel>().text = engName;
				break;
			case Languages.Russian:
				GetComponent<UILabel>().text = rusName;
				break;
		}

		base.Awake();
	}
}
