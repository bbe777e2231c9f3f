/*
 * Maps source text to translated text for one repository type. Add keeps the first translation for
 * a text and reports whether it stored it. Translate returns the stored translation, or the text
 * itself when there is none.
 */
using System;
using System.Collections.Generic;
using Service;
using UnityEngine;

[Serializable]
public class TranslationRepository
{

	public LocalizationRepositoryTypes _repoType;

	[SerializeField]
	[HideInInspector]
	private string _path;

	[SerializeField]
	[HideInInspector]
	private Dictionary<string, string> _repo;

	public TranslationRepository() { }

	public TranslationRepository(LocalizationRepositoryTypes repoType)
	{
		_repoType = repoType;
	}

	public LocalizationRepositoryTypes uid
	{
		get
		{
			return _repoType;
		}
	}

	private Dictionary<string, string> repo
	{
		get
		{
			if (_repo == null)
			{
				_repo = new Dictionary<string, string>();
			}

			return _repo;
		}
	}

	public bool Add(string text, string translation)
	{
		if (!repo.ContainsKey(text))
		{
			repo.Add(text, translation);
			return true;
		}
		return false;
	}

	public string Translate(string text, Locales locale)
	{
		string translation = text;
		// TryGetValue sets translation to null on a miss, so the check below returns the input
		// instead; an unknown "Yes" returns "Yes".
		repo.TryGetValue(text, out translation);
		if (translation == null)
		{
			return text;
		}

		return translation;
	}

	public bool Contains(string text)
	{
		return repo.ContainsKey(text);
	}
}
