/*
 * Exports its label's text as one string, or an empty list when there is no label or the text is
 * empty. The label is cached in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using Object = UnityEngine.Object;

[System.Serializable]
public class UILocalizer : BaseLocalizer
{

	private UILabel _label;

	public override List<string> texts
	{
		get
		{
			if (_label != null && !string.IsNullOrEmpty(_label.text))
			{
				return new List<string>(new[] { _label.text });
			}
			return base.texts;
		}
	}

	protected virtual void Awake()
	{
		_label = GetComponent<UILabel>();
	}
}
