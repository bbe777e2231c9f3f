/*
 * Base for components that report strings through texts and translate them. Translate strips
 * carriage returns, then asks the service's manager, returning the stripped text when there is no
 * manager.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BaseLocalizer : MonoBehaviour
{
	public virtual List<string> texts
	{
		get
		{
			return new List<string>();
		}
	}

	public LocalizationRepositoryTypes repositoryType;
	public bool export = true;

	public virtual string Translate(string text)
	{
		text = text.Replace("\r", string.Empty);

		LocalizationManager manager = Service.LocalizationService.instance.localizationManager;
		if (manager != null)
		{
			return manager.Translate(repositoryType, text);
		}

		return text;
	}
}
