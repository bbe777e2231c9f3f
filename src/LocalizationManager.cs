/*
 * Adds localizer components to scene objects, exports their strings to XML files, and passes
 * runtime translation to the LocalizationModel from LocalizationService. Export only sees objects
 * that already carry a BaseLocalizer, and SetupSceneLocalizers is what adds one to labels, price
 * managers, quest descriptors and data models. Export groups localizers by the file the model
 * names and writes one strings document per file. The first manager to wake registers with the
 * service, which BaseLocalizer.Translate then uses.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections.Generic;

using Object = UnityEngine.Object;
using Service;

/// <summary>
/// Manager for translation.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
	/// <summary>
	/// Element names shared by export and by LocalizationModel's parser. A strings root holds s
	/// entries, each with a text and a translation child.
	/// </summary>
	public const string TAG_STRINGS = "strings";
	public const string TAG_S = "s";
	public const string TAG_TEXT = "text";
	public const string TAG_TRANSLATION = "translation";

	[HideInInspector]
	public LocalizationModel _model;



	private string _cachedDataPath;

	public string dataPath
	{
		get
		{
			// Built once from the working directory. Backslashes become slashes, doubled slashes
			// collapse and a trailing slash is ensured, so file names can be appended directly.
			if (_cachedDataPath == null)
			{
				string dir = Directory.GetCurrentDirectory();
				_cachedDataPath = (dir + "/game_settings/strings").Replace('\\', '/').Replace("//", "/");
				if (!_cachedDataPath.EndsWith("/"))
				{
					_cachedDataPath += '/';
				}
			}

			return _cachedDataPath;
		}
	}

	public LocalizationModel model
	{
		get
		{
			// Takes the service's model on first read when none was assigned.
			if (_model == null)
			{
				_model = LocalizationService.instance.localizationModel;
			}
			return _model;
		}
	}
    
	public void SetupSceneLocalizers()
	{
		// Order matters. An object with both a UILabel and a PriceManager gets only a UILocalizer,
		// because later passes skip objects that already have a BaseLocalizer.
		_SetupLocalizers<UILabel, UILocalizer>();
		_SetupLocalizers<PriceManager, PriceManagerLocalizer>();
        _SetupLocalizers<QuestDescriptor, QuestDescriptorLocalizer>();
		_SetupLocalizers<GODataModel, GODataModelLocalizer>();
	}

	private void _SetupLocalizers<BehaviourType, LocalizerType>()
		where LocalizerType : BaseLocalizer
		where BehaviourType : MonoBehaviour
	{
		Object[] behaviours = GameObject.FindObjectsOfType(typeof(BehaviourType));
		foreach (Object o in behaviours)
		{
			BehaviourType b = o as BehaviourType;
			BaseLocalizer baseLocalizer = b.GetComponent<BaseLocalizer>();

			// Checks for any BaseLocalizer rather than LocalizerType, so at most one localizer is
			// added per object and existing ones are kept.
			if (baseLocalizer == null)
			{
				b.gameObject.AddComponent(typeof(LocalizerType));
			}
		}
	}

	/// <summary>
	/// Start export of application localization strings.
	/// </summary>
	public void Export()
	{
		// dataPath ends with a slash, which Export(path) relies on when appending file names.
		Directory.CreateDirectory(dataPath);
		Export(dataPath);
	}

	public void Export(string path)
	{
		// Types that share a file share one document, keyed by that file.
		Dictionary<string, TranslationRepository> repoCash =
			new Dictionary<string, TranslationRepository>();

		Dictionary<string, XmlNode> xNodeCash = new Dictionary<string, XmlNode>();

		Object[] localizers = GameObject.FindObjectsOfType(typeof(BaseLocalizer));

		// Starting at InitRepository means localizers of that type met before any other are
		// skipped by the null check below, since no repository has been picked yet.
		LocalizationRepositoryTypes lastRepoType = LocalizationRepositoryTypes.InitRepository;

		TranslationRepository saxRepo = null;
		XmlNode parentNode = null;

		foreach (Object o in localizers)
		{
			BaseLocalizer localizer = o as BaseLocalizer;

			if (!localizer.export)
			{
				continue;
			}

			// The file lookup runs only when the type differs from the previous localizer's. Types
			// mapping to the same file reuse one document and one repository.
			if (lastRepoType != localizer.repositoryType)
			{
				string file = model.RepositoryTypeToPath(localizer.repositoryType);
				if (!xNodeCash.TryGetValue(file, out parentNode))
				{
					XmlDocument doc = new XmlDocument();
					parentNode = doc.CreateNode(XmlNodeType.Element, TAG_STRINGS, string.Empty);
					doc.AppendChild(parentNode);
					xNodeCash.Add(file, parentNode);
				}


				if (!repoCash.TryGetValue(file, out saxRepo))
				{
					saxRepo = new TranslationRepository();
					repoCash.Add(file, saxRepo);
				}
			}

			if (saxRepo == null)
			{
				continue;
			}

			lastRepoType = localizer.repositoryType;

			foreach (string text in localizer.texts)
			{
				// The per-file repository drops duplicates, so each text is written once per file
				// across all localizers.
				if (saxRepo.Contains(text) || string.IsNullOrEmpty(text))
				{
					continue;
				}

				XmlNode s = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, TAG_S, string.Empty);
				XmlNode t = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, TAG_TEXT, string.Empty);
				XmlNode trans = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, TAG_TRANSLATION, string.Empty);


				parentNode.AppendChild(s);
				s.AppendChild(t);
				s.AppendChild(trans);

				t = t.AppendChild(parentNode.OwnerDocument.CreateNode(XmlNodeType.Text, string.Empty, string.Empty));
				t.Value = text;

				trans = trans.AppendChild(parentNode.OwnerDocument.CreateNode(XmlNodeType.Text, string.Empty, string.Empty));

				// In play mode the translation comes from the localizer's current lookup. Outside
				// play mode it is a copy of the source text.
				if (Application.isPlaying)
				{
					trans.Value = localizer.Translate(text);
				}
				else
				{
					trans.Value = text;
				}

				saxRepo.Add(t.Value, trans.Value);
			}
		}

		bool error = false;

		// Each file is saved separately. A failure on one is logged and marks the export failed,
		// but the other files are still written.
		foreach (string type in xNodeCash.Keys)
		{
			try
			{
				string fullPath = path + type;
				Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
				XmlDocument doc = xNodeCash[type].OwnerDocument;
				XmlWriter writer = new XmlTextWriter(fullPath, Encoding.UTF8);
				doc.Save(writer);
				writer.Close();
			}
			catch (Exception e)
			{
				error = true;
				if (DebugService.instance.localizationManagerLog)
				{
					Debug.LogWarning(string.Format("[LocalizationManager.Export] can't save strings to {0}: exception <-> {1}", type, e.ToString()));
				}
			}
		}

		if (!error)
		{
			if (DebugService.instance.localizationManagerLog)
			{
				Debug.Log("[LocalizationManager.Export] export was completed successfully.");
			}
		}
		else
		{
			if (DebugService.instance.localizationManagerLog)
			{
				Debug.Log("[LocalizationManager.Export] export was faild.");
			}
		}
	}

	/// <summary>
	/// Trims leading and trailing slashes, backslashes, spaces and tabs, and null gives an empty
	/// string. For example, " /a/b/ " becomes "a/b".
	/// </summary>
	public string NormalizeRelativePath(string path)
	{
		if (path == null)
		{
			return string.Empty;
		}

		return path.Trim(new char[] { '/', '\\', ' ', '\t' });
	}

	public string Translate(LocalizationRepositoryTypes repositoryType, string text)
	{
		return model.Translate(repositoryType, text, dataPath);
	}

	private void Awake()
	{
		// Only the first manager registers; later ones leave the service's manager in place.
		if (LocalizationService.instance.localizationManager == null)
		{
			LocalizationService.instance.localizationManager = this;
		}
	}
}
