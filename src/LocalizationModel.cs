/*
 * Holds the translation repositories for the static language and loads each on first use.
 * Translate looks up the repository type in a cache built from the repository list. On a miss it
 * parses the strings file from Resources and adds the result to both cache and list. A lookup that
 * finds no repository or no entry returns the text unchanged.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections.Generic;

using Service;

public class LocalizationModel
{
	/// <summary>
	/// Static and shared by every model. Changing it later doesn't affect repositories already
	/// cached, since cached entries are never reloaded.
	/// </summary>
	public static Languages lang = Languages.English;

	public Locales _locale;
	public List<TranslationRepository> _repo;
	
	private Dictionary<LocalizationRepositoryTypes, TranslationRepository> _cachedRepo;

	public Encoding _encoding = Encoding.UTF8;

	public Locales locale
	{
		get
		{
			return _locale;
		}
		set
		{
			_locale = value;
		}
	}

	public Encoding encoding
	{
		get
		{
			return _encoding;
		}
		set
		{
			_encoding = value;
		}
	}

	private List<TranslationRepository> repo
	{
		get
		{
			if (_repo == null)
			{
				_repo = new List<TranslationRepository>();
			}

			return _repo;
		}
	}

	private Dictionary<LocalizationRepositoryTypes, TranslationRepository> cachedRepo
	{
		get
		{
			if (_cachedRepo == null)
			{
				_cachedRepo = _InitCache(repo);
			}

			return _cachedRepo;
		}
	}

	public string Translate(LocalizationRepositoryTypes repositoryType, string text, string dataPath)
	{
		TranslationRepository currentRepo = null;
		if (!cachedRepo.TryGetValue(repositoryType, out currentRepo))
		{
			// A null load caches nothing, so the next Translate for that type tries to load again.
			currentRepo = _Load(repositoryType, dataPath);
			if (currentRepo != null)
			{
				cachedRepo.Add(repositoryType, currentRepo);
				repo.Add(currentRepo);
			}
		}

		if (currentRepo == null)
		{
			return text;
		}

		return currentRepo.Translate(text, locale);
	}

	public string RepositoryTypeToPath(LocalizationRepositoryTypes repositoryType)
	{
		// The file name follows the static language: Russian gives strings_rus, every other
		// language strings_eng.
		switch (lang)
		{
			case Languages.Russian:
				return "strings_rus";
			case Languages.English:
				return "strings_eng";
			default: return "strings_eng";
		}
	}

	private TranslationRepository _Load(LocalizationRepositoryTypes repositoryType, string dataPath)
	{
		string path = RepositoryTypeToPath(repositoryType);
		string fullPath = dataPath + path;

		XmlDocument doc = new XmlDocument(); ;
		try
		{
			if (DebugService.instance.localizationManagerLog)
			{
				Debug.Log(string.Format("[LocalizationManager] load repository({0}) ", fullPath));
			}

			string load_str;

			// Reads from Resources by file name, and fullPath is used only in the log. A missing
			// resource or malformed XML ends in the catch and a null result.
			TextAsset st = (TextAsset)Resources.Load(path, typeof(TextAsset));

			StringReader direction = new StringReader(st.text);
			load_str = direction.ReadToEnd();

			doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(load_str);

			TranslationRepository repo = null;

			string text = null;
			string translation = null;

			foreach (XmlNode n in doc.GetElementsByTagName(LocalizationManager.TAG_S))
			{
				if (!n.HasChildNodes)
				{
					continue;
				}

				// An entry is taken only once two text or translation children are seen. Entries
				// missing either, or with an empty value, are skipped.
				int foundedTextCounter = 0;

				foreach (XmlNode child in n.ChildNodes)
				{
					if (child.Name == LocalizationManager.TAG_TEXT)
					{
						text = child.InnerText;
						++foundedTextCounter;
					}
					else if (child.Name == LocalizationManager.TAG_TRANSLATION)
					{
						translation = child.InnerText;
						++foundedTextCounter;
					}

					if (foundedTextCounter == 2)
					{
						break;
					}
				}

				if (foundedTextCounter != 2)
				{
					continue;
				}

				if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(translation))
				{
					continue;
				}

				// Created on the first valid entry, so a file with no valid entries returns null.
				if (repo == null)
				{
					repo = new TranslationRepository();
				}

				repo.Add(text, translation);
			}

			return repo;
		}
		catch (Exception)
		{
			if (DebugService.instance.localizationManagerLog)
			{
				Debug.LogWarning("the document [" + path + "] can't be parsed.");
			}
		}

		return null;
	}

	private Dictionary<LocalizationRepositoryTypes, TranslationRepository> _InitCache(List<TranslationRepository> cachingData)
	{
		Dictionary<LocalizationRepositoryTypes, TranslationRepository> newRepo = new Dictionary<LocalizationRepositoryTypes, TranslationRepository>(cachingData.Count);
		foreach (TranslationRepository repo in cachingData)
		{
            // Keyed by uid; two repositories with the same uid make Add throw.
            newRepo.Add(repo.uid, repo);
		}
		return newRepo;
	}
}
