/*
 * Plays sound effects and music, mapping sound types to audio clips and player actions to sound
 * types. The _Init coroutine reads a config of type=path lines and loads each clip into
 * _repoSounds. It then imports the action-to-sound table from an XML resource and starts the
 * preloader music. PlayClip, PlayClipLoop and Stop send clips to one of two effect sources, chosen
 * by the action flag, while a third source carries looping music. The actions and sounds lists
 * mirror the table for editing; Apply writes them back and ExportActionSounds saves the table as
 * XML.
 */
using System.Xml;
using System;
using System.Collections.Generic;
using System.IO;

using Service;

using UnityEngine;

/// <summary>
/// Besides Unity's Awake and Start path, the four stage interfaces let ContextService run the same
/// setup in steps: register, create sources, subscribe, then load.
/// </summary>
public class SoundManager : MonoBehaviour, IServiceStageInit, ILinkStageInit, IHandlersStageInit, IComponentStageInit
{
	/// <summary>
	/// Element names shared by export and import. A record is an ActionSound holding an
	/// AvailableAction, which has ActionType and ToolType, and a SoundType, all under an
	/// ActionSounds root.
	/// </summary>
	public const string TAG_ACTION_SOUNDS = "ActionSounds";
	public const string TAG_ACTION_SOUND  = "ActionSound";
	public const string TAG_AVAILABLE_ACTION = "AvailableAction";
	public const string TAG_ACTION_TYPE = "ActionType";
	public const string TAG_TOOL_TYPE   = "ToolType";
	public const string TAG_SOUND_TYPE  = "SoundType";

	/// <summary>
	/// Both names go through GetFileName before Resources.Load, so the extension is dropped:
	/// sounds_conf.cfg becomes sounds_conf. Export instead writes actionSoundsXml with its
	/// extension under dataPath.
	/// </summary>
	public string configFileName    = "sounds_conf.cfg";
	public string actionSoundsXml  = "action-sounds.xml";
	
	private string _cachedDataPath;
	/// <summary>
	/// Filled by the _Init coroutine with one clip per sound type; PlayClip and PlayClipLoop do
	/// nothing for a type missing here.
	/// </summary>
	private Dictionary<SoundTypes, AudioClip> _repoSounds;
	
	/// <summary>
	/// Parallel lists: sounds[i] is the sound for actions[i]. Both are built lazily from
	/// _repoActionSounds and read back by Apply.
	/// </summary>
	[SerializeField, HideInInspector]
	private List<AvailableAction> _actions;
	[HideInInspector, SerializeField]
	private List<SoundTypes> _sounds;
	[HideInInspector, SerializeField]
	private Dictionary<AvailableAction, SoundTypes> _repoActionSounds;

	/// <summary>
	/// Set at the start of the _Init coroutine, not at its end, so playback calls go through while
	/// clips are still loading and skip types not yet loaded. It is cleared again if the config
	/// cannot be read.
	/// </summary>
	private bool _inited;
	private AudioSources _audioSources;
	
	/// <summary>
	/// Creating both dictionaries here means lookups work, and find nothing, before any config or
	/// XML has been read.
	/// </summary>
	public SoundManager()
	{
		_repoSounds = new Dictionary<SoundTypes, AudioClip>();
		_repoActionSounds = new Dictionary<AvailableAction, SoundTypes>();
	}

	/// <summary>
	/// The first read creates the holder and adds three AudioSource components to this GameObject
	/// through _Init(AudioSources). Later reads reuse it, so setting _audioSources to null makes
	/// the next read add three more.
	/// </summary>
	public AudioSources audioSources
	{
		get
		{
            if (_audioSources == null)
            {
                _audioSources = new AudioSources();
                _Init(_audioSources);
            }

            return _audioSources;
        }
	}
	
	/// <summary>
	/// Built from the table's keys in their enumeration order on first read; Reset clears it so the
	/// next read mirrors the current table again.
	/// </summary>
	public List<AvailableAction> actions
	{
		get
		{
			if (_actions == null)
			{
				_actions = new List<AvailableAction>(_repoActionSounds.Keys);
			}
			return _actions;
		}
		set
		{
			_actions = value;
		}
	}
	
	public List<SoundTypes> sounds
	{
		get
		{
			if (_sounds == null)
			{
				// Looks up each action in the same order as actions, which keeps the two lists
				// index-aligned.
				_sounds = new List<SoundTypes>(actions.Count);
				foreach(AvailableAction a in actions)
				{
					_sounds.Add(_repoActionSounds[a]);
				}
			}
			return _sounds;
		}
		set
		{
			_sounds = value;
		}
	}

	/// <summary>
	/// Builds the game_settings folder under the current directory with forward slashes and a
	/// trailing slash. For example, C:\Game gives C:\Game/game_settings, then
	/// C:/Game/game_settings, then C:/Game/game_settings/. Only the first result is kept, so later
	/// changes of the current directory are not seen.
	/// </summary>
	public string dataPath
    {
		get
		{
            string path = Directory.GetCurrentDirectory(); 

			if (_cachedDataPath == null)
            {
                _cachedDataPath             = (path + "/game_settings").Replace('\\', '/').Replace("//", "/");

                if( !_cachedDataPath.EndsWith("/") )
                {
                    _cachedDataPath += '/';
                }

                if (Service.DebugService.instance.soundManagerLog)
                {
                    Debug.Log("[SoundManager] dataPath = {" + _cachedDataPath + "}");
                }
            }
					
			return _cachedDataPath;
		}
	}
	
	public Dictionary<AvailableAction, SoundTypes> actionSounds
	{
		get
		{
			return _repoActionSounds;
		}
		set 
		{
			_repoActionSounds = value;
		}
	}
	
	/// <summary>
	/// Drops only the cached lists; the action table itself stays as it is.
	/// </summary>
	public void Reset()
	{
		_actions = null;
		_sounds = null;
	}
	
	/// <summary>
	/// Rebuilds _repoActionSounds from the index-aligned lists, or returns false and leaves the
	/// table untouched if any action occurs twice. For actions [A, B, A], A and B enter buffDict,
	/// then i = 2 finds A again and result becomes false. buffDict serves only this duplicate
	/// check, and sounds must hold at least as many entries as actions.
	/// </summary>
	public bool Apply()
	{
		bool     result         = true;
		Dictionary<AvailableAction, SoundTypes> buffDict = new Dictionary<AvailableAction, SoundTypes>();
		
		for(int i = 0; i < actions.Count; i++)
		{
			if (buffDict.ContainsKey(actions[i]))
			{
                if (Service.DebugService.instance.soundManagerLog)
                {
				    Debug.LogError(string.Format("[SoundManager.Apply] dublicate action[{0}]({1}, {2}) ", i, actions[i].actionType, actions[i].toolType));
                }

				result      = false;
			}
			else
			{
				buffDict.Add(actions[i], sounds[i]);
			}
		}

		if (result)
		{
			// The table is replaced only after the whole list has passed the check, so a failed
			// Apply never leaves it half built.
			_repoActionSounds = new Dictionary<AvailableAction, SoundTypes>(actions.Count);
		
			for(int i = 0; i < actions.Count; i++)
			{
				_repoActionSounds.Add(actions[i], sounds[i]);
			}
		}
		
		return result;
	}

	public void ExportActionSounds()
	{
		// Running Apply first makes the written table match the edited lists; if the lists hold a
		// duplicate, nothing is written.
		if (!Apply())
		{
            if (Service.DebugService.instance.soundManagerLog)
            {
			    Debug.LogError("[SoundManager] preparing to export action sounds was faild.");
            }
			return;
		}

	    string          docName             = dataPath + actionSoundsXml;

        XmlDocument     doc                 = new XmlDocument();
        // Each table entry becomes one ActionSound element with an AvailableAction child, holding
        // ActionType and ToolType, and a SoundType child. Values are written as enum names so
        // ImportActionSounds can parse them back with Enum.Parse.
        XmlNode         node                = doc.CreateNode( XmlNodeType.Element, TAG_ACTION_SOUNDS, string.Empty);

        doc.AppendChild(node);

        foreach( AvailableAction action in _repoActionSounds.Keys )
		{
			SoundTypes type = _repoActionSounds[action];
			
			XmlNode sound_node       = doc.CreateNode( XmlNodeType.Element, TAG_ACTION_SOUND, string.Empty);

			XmlNode actionNode      = doc.CreateNode( XmlNodeType.Element, TAG_AVAILABLE_ACTION, string.Empty);
			XmlNode actionTypeNode  = doc.CreateNode( XmlNodeType.Element, TAG_ACTION_TYPE, string.Empty);
			XmlNode toolTypeNode    = doc.CreateNode( XmlNodeType.Element, TAG_TOOL_TYPE, string.Empty);
			XmlNode soundNode      = doc.CreateNode( XmlNodeType.Element, TAG_SOUND_TYPE, string.Empty);
			
			node.AppendChild(sound_node);

			sound_node.AppendChild(actionNode);
			sound_node.AppendChild(soundNode);
			actionNode.AppendChild(actionTypeNode);
			actionNode.AppendChild(toolTypeNode);
			
			// AppendChild returns the appended text node, so these variables now point at the text
			// nodes whose Value receives the enum names.
			actionTypeNode  = actionTypeNode.AppendChild(doc.CreateNode(XmlNodeType.Text, string.Empty, string.Empty));
			toolTypeNode    = toolTypeNode.AppendChild(doc.CreateNode(XmlNodeType.Text, string.Empty, string.Empty));
			soundNode      = soundNode.AppendChild(doc.CreateNode(XmlNodeType.Text, string.Empty, string.Empty));

			actionTypeNode.Value   = action.actionType.ToString();
			toolTypeNode.Value     = action.toolType.ToString();
			soundNode.Value        = type.ToString();
		}

        // Write failures are caught and reported only through the debug log; the method returns
        // normally either way.
        try
        {
		    XmlWriter   writer  = new XmlTextWriter( docName, System.Text.Encoding.UTF8 );
            
            doc.Save(writer);
            writer.Close();

            if (Service.DebugService.instance.soundManagerLog)
            {
                Debug.Log("[SoundManager] export action sounds [" + docName + "] was completed. [ok]");
            }
        }
        catch (Exception e)
        {
            if (Service.DebugService.instance.soundManagerLog)
            {
                Debug.LogError("[SoundManager] export action sounds [" + docName + "] was faild. e: " + e.Message);
            }
        }
	}
	
	/// <summary>
	/// Replaces the action table with records parsed from the resource named by actionSoundsXml,
	/// minus its extension. Incomplete or unparsable records are skipped one by one. A failure
	/// outside the per-record handling, such as a missing resource, ends the import but keeps the
	/// records already added.
	/// </summary>
	public void ImportActionSounds()
	{
		_repoActionSounds       = new Dictionary<AvailableAction, SoundTypes>();

		XmlDocument doc         = new XmlDocument();
        // With no resolver, external resources such as a DTD are not fetched while loading.
        doc.XmlResolver         = null;
        StringReader file       = null;

        TextAsset textAsset;

        try
        {
            string xmlString       = string.Empty;

            var fileObj = Resources.Load( GetFileName(actionSoundsXml) );
            textAsset = (TextAsset)fileObj;
            file = new StringReader(textAsset.text);

            xmlString               = file.ReadToEnd();

            doc.LoadXml(xmlString);

            XmlNodeList sound_nodes = doc.GetElementsByTagName(TAG_ACTION_SOUND);

            foreach(XmlNode sound_node in sound_nodes)
            {
                if (!sound_node.HasChildNodes)
                {
                    continue;
                }

                // Counts the accepted parts of the record: AvailableAction counts once, and only
                // when both ActionType and ToolType parsed; each parsed SoundType counts once. The
                // record is used when the count reaches 2, and unparsed parts keep these defaults.
                int         subnodesCount   = 0;
                ActionTypes actionType      = ActionTypes.Caress;
                ToolTypes   toolType        = ToolTypes.None;
                SoundTypes soundType      = SoundTypes.None;

                foreach(XmlNode subnode in sound_node.ChildNodes)
                {
                    if (subnode.Name == TAG_AVAILABLE_ACTION)
                    {
                        int subsubnodesCount = 0;

                        foreach(XmlNode subsubnode in subnode.ChildNodes)
                        {
                            // A missing text child or a name that is not an enum member throws
                            // here, and the catch skips only that child.
                            try
                            {
                                if (subsubnode.Name == TAG_ACTION_TYPE)
                                {
                                    if (!string.IsNullOrEmpty(subsubnode.FirstChild.Value))
                                    {
                                        actionType = (ActionTypes)Enum.Parse(typeof(ActionTypes), subsubnode.FirstChild.Value);
                                        subsubnodesCount++;
                                    }
                                }
                                else if (subsubnode.Name == TAG_TOOL_TYPE)
                                {
                                    if (!string.IsNullOrEmpty(subsubnode.FirstChild.Value))
                                    {
                                        toolType = (ToolTypes)Enum.Parse(typeof(ToolTypes), subsubnode.FirstChild.Value);
                                        subsubnodesCount++;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                continue;
                            }

                            if (subsubnodesCount == 2)
                            {
                                break;
                            }
                        }

                        if (subsubnodesCount != 2)
                        {
                            continue; 
                        }

                        subnodesCount ++;
                    }
                    else if (subnode.Name == TAG_SOUND_TYPE)
                    {
                        try
                        {
                            if (!string.IsNullOrEmpty(subnode.FirstChild.Value))
                            {
                                soundType = (SoundTypes)Enum.Parse(typeof(SoundTypes), subnode.FirstChild.Value);
                                subnodesCount++;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    if (subnodesCount == 2)
                    {
                        break;
                    }
                }

                if (subnodesCount != 2)
                {
                    continue;
                }

                // The third argument is fixed to ToolTypes.None, so imported actions differ only
                // by action type and tool type.
                AvailableAction action = new AvailableAction(actionType, toolType, ToolTypes.None);

                // On duplicates the first record read wins, and later ones are only logged.
                if (!_repoActionSounds.ContainsKey(action))
                {
                    _repoActionSounds.Add(action, soundType);

                }
                else
                {
                    if (Service.DebugService.instance.soundManagerLog)
                    {
                        Debug.LogWarning(string.Format("[SoundManager.Import] dublicate action[{0}, {1}] was founded. sound: {2}", actionType, toolType, soundType));
                    }
                }
            }

            file.Close();
        }
        catch (Exception e)
        {
            if (Service.DebugService.instance.soundManagerLog)
            {
                Debug.LogWarning("[SoundManager] the document [" + actionSoundsXml + "] can't be parsed. e: " + e.Message);
            }
        }
	}
	
	/// <summary>
	/// Returns null when no clip was loaded for the type.
	/// </summary>
	public AudioClip _GetClipBySoundType(SoundTypes soundType)
	{
		AudioClip   result;
		
		_repoSounds.TryGetValue(soundType, out result);
		
		return result;
	}
	
	/// <summary>
	/// An unmapped action gives SoundTypes.None, the same value as an action mapped to None.
	/// </summary>
	public SoundTypes GetSoundByAction(AvailableAction action)
	{
		SoundTypes  result      = SoundTypes.None;
		bool        success     = _repoActionSounds.TryGetValue(action, out result);
		
		if (success)
        {
			return result;
		}
		else
        {
			return SoundTypes.None;
		}
	}
	
	/// <summary>
	/// PlayOneShot does not replace the source's current clip, so several one-shots can overlap;
	/// action picks srcActions, otherwise srcEvents. Returns quietly before _Init has started, for
	/// an unloaded type, or when either source is missing.
	/// </summary>
	public void PlayClip(SoundTypes soundType, bool action = false)
	{
		if (!_inited)
        {
			return;
		}
		
		AudioClip clip = null;
		
		if (!_repoSounds.TryGetValue(soundType, out clip))
        {
			return;
		}
		
		if (audioSources.srcActions == null || audioSources.srcEvents == null)
        {
			return;
		}
		
		if (action)
        {
			audioSources.srcActions.PlayOneShot(clip);
        }
		else
        {
			audioSources.srcEvents.PlayOneShot(clip);
		}
	}
	
	/// <summary>
	/// Makes the clip the looping clip of the chosen source and starts it, clearing that source's
	/// paused flag.
	/// </summary>
	public void PlayClipLoop(SoundTypes soundType, bool action)
	{
		if (!_inited)
        {
			return;
		}
		
		AudioClip clip = null;
		
		if (!_repoSounds.TryGetValue(soundType, out clip))
        {
			return;
		}
		
		if (action)
		{
			audioSources.srcActions.clip = clip;
			audioSources.srcActions.loop = true;
			audioSources.srcActions.Play();
			
			audioSources._pausedSrcActions = false;
        }
		else
		{
			audioSources.srcEvents.clip = clip;
			audioSources.srcEvents.loop = true;
			audioSources.srcEvents.Play();
			
			audioSources._pausedSrcEvents = false;
		}
	}
	
	/// <summary>
	/// Stops whatever the chosen effect source is playing, including a loop started by
	/// PlayClipLoop.
	/// </summary>
	public void Stop(bool action)
	{
		if(action)
        {
			audioSources.srcActions.Stop();
        }
		else
        {
			audioSources.srcEvents.Stop();
		}
	}
	
	public void Pause()
	{
		audioSources.Pause();
	}
	
	public void Unpause()
	{
		audioSources.Unpause();
	}
	
	/// <summary>
	/// Trims slashes, backslashes, spaces and tabs from both ends only: " /sounds/a.mp3 " gives
	/// sounds/a.mp3. A null path gives an empty string, which _Init then skips.
	/// </summary>
	public string NormalizeRelativePath(string path)
	{
		if (path == null)
        {
			return string.Empty;
		}
		
		return path.Trim(new char[]{'/', '\\', ' ', '\t'});
	}
	
	/// <summary>
	/// The three components are told apart only by the field that holds them: actions, events and
	/// music.
	/// </summary>
	private void _Init(AudioSources audio)
    {
        audio.srcActions = this.gameObject.AddComponent<AudioSource>();
        audio.srcEvents = this.gameObject.AddComponent<AudioSource>();
        audio.srcGameMusic = this.gameObject.AddComponent<AudioSource>();
    }
	
	/// <summary>
	/// Loads every clip listed in the config resource, yielding once per clip while its WWW request
	/// completes. Then it imports the action table and starts the preloader music if the profile
	/// has music on. A second start returns at once while _inited is set.
	/// </summary>
	private System.Collections.IEnumerator _Init()
	{
		if (_inited)
		{
			yield break;
		}
		
		_inited = true;
		
		StringReader file = null;
        TextAsset textAsset;
            
		try
		{
            var fileObj = Resources.Load( GetFileName(configFileName) );
            textAsset = (TextAsset)fileObj;
            file = new StringReader(textAsset.text);
		}
		catch (Exception e)
		{
            if (Service.DebugService.instance.soundManagerLog)
            {
                Debug.LogError("[SoundManager] config reading problem. {" + e.Message + "}");
            }

			_inited = false;
			yield break;
		}
		
		string line = string.Empty;
		
		// Text after '#' is dropped, and the rest must split on '=' into exactly two parts.
		// "GameMusic = /sounds/music.mp3 # loop" gives key GameMusic and value sounds/music.mp3;
		// a=b=c, or a line without '=', is skipped.
		while (null != (line = file.ReadLine()))
		{
			string[] configPairs = line.Split(new char[] {'#'});
			string[] configPair = configPairs[0].Split(new char[] {'='});
			
			if (configPair == null || configPair.Length != 2)
            {
				continue;
            }
			
			configPair[0] = configPair[0].Trim(); // SoundType.
			configPair[1] = NormalizeRelativePath(configPair[1]); // sounds\audio1.mp3
			
			if (string.IsNullOrEmpty(configPair[1]))
            {
				continue;
			}
			
			SoundTypes soundType;
			
			try
			{
				// The type name is matched ignoring case, so gamemusic and GameMusic select the
				// same member.
				soundType = (SoundTypes)Enum.Parse(typeof(SoundTypes), configPair[0], true);
			}
			catch(Exception e)
			{
                if (Service.DebugService.instance.soundManagerLog)
                {
				    Debug.LogWarning("[SoundManager] invalid soundType{" + configPair[0] + "}. {" + e.Message + "}");
                }
				continue;
			}
			
			// The first line for a type wins, and later lines for it are skipped.
			if (_repoSounds.ContainsKey(soundType))
			{
                if (Service.DebugService.instance.soundManagerLog)
                {
				    Debug.LogWarning("[SoundManager] dublicate sound was founded {" + configPair[0] + "}.skipping.");
                }
				continue;
			}
			
			// The request targets the file under dataPath, but the stored clip is loaded from
			// Resources by the same relative path without its extension, so sounds/music.mp3 loads
			// sounds/music.
			string path = "file://" + dataPath + configPair[1];

			WWW www = new WWW(path);
			yield return www;
			
			var audioClipName = GetFileName(configPair[1]);
			var clip = Resources.Load( audioClipName ) as AudioClip;
			
            // A clip is kept only if found and ready to play. Otherwise the type stays unmapped,
            // with a warning only when the request reported an error.
            if ((clip != null) && (clip.isReadyToPlay))
            {
                if (Service.DebugService.instance.soundManagerLog)
                {
                    Debug.Log(string.Format("[SoundManager] {0} = {1} \t [ok]", soundType, path));
                }

				_repoSounds.Add(soundType, clip);
			}
            else
            {
                if ((www.error != null))
                {
                    if (Service.DebugService.instance.soundManagerLog)
                    {
                        Debug.LogWarning(string.Format("[SoundManager] {0} = {1}: {2} [failed]", soundType, path, www.error.ToString()));
                    }
				}
			}
		}

        if (Service.DebugService.instance.soundManagerLog)
        {
		    Debug.Log(string.Format("[SoundManager] {0} clips were loaded.", _repoSounds.Count));
        }


        try
        {
		    file.Close();
        }
        catch (Exception e)
        {
            if (Service.DebugService.instance.soundManagerLog)
            {
                Debug.LogError("[SoundManager] config reading problem. {" + e.Message + "}");
            }

		    _inited = false;
		    yield break;
        }

		// Import and music setup come after every config line has been processed, so the preloader
		// clip lookup sees the finished repository.
		ImportActionSounds();
		
		audioSources.srcGameMusic.clip = _GetClipBySoundType(SoundTypes.PreloaderMusic);

        AudioOptions audioOptions = GameService.instance.gameProgress.profile.options.audioOptions;

        if (audioOptions.music)
        {
            audioSources.srcGameMusic.volume = audioOptions.musicVolume;
            
            audioSources.srcGameMusic.Play();
        }
	}
	
	/// <summary>
	/// Removes everything from the last '.' onward: sounds/music.mp3 gives sounds/music. The loop
	/// stops before index 0, so a name whose only dot is first, like .cfg, comes back unchanged, as
	/// does a name without a dot.
	/// </summary>
	string GetFileName(string audioClipName)
    {
        for (int i = (audioClipName.Length - 1); i > 0; i--)
        {
            if (audioClipName[i] == '.')
            {
                audioClipName = audioClipName.Remove(i);
                break;
            }
        }

        return audioClipName;
	}

    /// <summary>
    /// The changed data type is not used; any subscribed change reapplies all audio options.
    /// </summary>
    private void ProfileChangedHandler(ProfileDataTypes_ dataType)
    {
        PlayStop();
    }

	public void PlayStop()
	{
        AudioOptions audioOptions = GameService.instance.gameProgress.profile.options.audioOptions;

        if (audioOptions.sound)
        {
			if (audioSources.srcActions != null)
            {
                audioSources.srcActions.volume = audioOptions.soundVolume;
            }
			
			if (audioSources.srcEvents != null)
            {
                audioSources.srcEvents.volume = audioOptions.soundVolume;
            }
		}
        else
        {
			if (audioSources.srcActions != null)
            {
				audioSources.srcActions.volume = audioOptions.soundVolume;
            }
			
			if (audioSources.srcEvents != null)
            {
				audioSources.srcEvents.volume = audioOptions.soundVolume;
            }
		}

        // Music plays only when both music and isMusicEnable are set, and only if it is not
        // already playing, so a running track is not restarted; otherwise it is stopped.
        if (audioOptions.music && audioOptions.isMusicEnable)
        {
			if (audioSources.srcGameMusic != null)
            {
				audioSources.srcGameMusic.volume = audioOptions.musicVolume;
            }
			
			if (audioSources.srcGameMusic != null && !audioSources.srcGameMusic.isPlaying)
            {
				audioSources.srcGameMusic.Play();
			}
		}
        else
        {
			if (audioSources.srcGameMusic != null)
            {
				audioSources.srcGameMusic.Stop();
			}
		}
	}

    /// <summary>
    /// Leaving Play pauses the sources, entering Play from another mode resumes them, and other
    /// changes do nothing.
    /// </summary>
    private void GameModeChangedHandler(GameModes oldMode, GameModes newMode)
    {
        if (oldMode == GameModes.Play)
        {
            audioSources.Pause();
        }
        else if (newMode == GameModes.Play)
        {
            audioSources.Unpause();
        }
    }
	
	/// <summary>
	/// Subscribes or unsubscribes the same handler set, so Start and OnDestroy stay paired: three
	/// profile data types reapply options, and game-mode changes pause or resume.
	/// </summary>
	private void _Handlers(bool addHandlers)
	{
        if (addHandlers)
        {
            GameService.instance.gameProgress.eventDispatcher[ProfileDataTypes_.Options_Audio] += ProfileChangedHandler;
            GameService.instance.gameProgress.eventDispatcher[ProfileDataTypes_.itemList] += ProfileChangedHandler;
            GameService.instance.gameProgress.eventDispatcher[ProfileDataTypes_.recipeList] += ProfileChangedHandler;

            GameService.instance.gameProgress.eventDispatcher.onGameModeChanged += GameModeChangedHandler;
        }
        else
        {
            GameService.instance.gameProgress.eventDispatcher[ProfileDataTypes_.Options_Audio] -= ProfileChangedHandler;
            GameService.instance.gameProgress.eventDispatcher[ProfileDataTypes_.itemList] -= ProfileChangedHandler;
            GameService.instance.gameProgress.eventDispatcher[ProfileDataTypes_.recipeList] -= ProfileChangedHandler;

            GameService.instance.gameProgress.eventDispatcher.onGameModeChanged -= GameModeChangedHandler;
        }
	}

    #region Unity events
	
	private void Awake()
	{
		// Awake and Start act only in the dev context; the stage methods below run the same setup
		// in steps.
		if (!ContextService.dev)
        {
			return;
        }
	
		GameService.instance.soundManager = this;
	}
	
	private void Start()
	{
		if (!ContextService.dev)
        {
			return;
		}
		
		// Clearing the holder makes the next read create fresh sources, so the setup below acts on
		// newly added components.
		_audioSources = null;
		
		audioSources.srcGameMusic.loop = true;
		
		audioSources._pausedSrcActions = false;
		audioSources._pausedSrcEvents = false;
		
		StartCoroutine(_Init());

        // Handlers are subscribed right after the coroutine starts, before its clips finish
        // loading.
        _Handlers(true);
	}

    /// <summary>
    /// Only swaps the music clip by scene name: a scene whose name contains level gets GameMusic,
    /// any other gets PreloaderMusic. Nothing here calls Play.
    /// </summary>
    void OnLevelWasLoaded()
    {
        if (Application.loadedLevelName.Contains("level"))
        {
            audioSources.srcGameMusic.clip = _GetClipBySoundType(SoundTypes.GameMusic);
        }
        else
        {
            audioSources.srcGameMusic.clip = _GetClipBySoundType(SoundTypes.PreloaderMusic);
        }
    }

	private void Update()
	{
	}

    private void OnDestroy()
    {
        _Handlers(false);
    }

    #endregion
	
    // context service entries

    public void InitContext()
    {
        _InitContext();
    }

    /// <summary>
    /// Registers this component with ContextService under each of its four stage interfaces.
    /// </summary>
    protected void _InitContext()
    {
        ContextService.instance.AddStage(this as IServiceStageInit);
        ContextService.instance.AddStage(this as ILinkStageInit);
        ContextService.instance.AddStage(this as IHandlersStageInit);
        ContextService.instance.AddStage(this as IComponentStageInit);
    }

    public void ServiceStageInit()
    {
        GameService.instance.soundManager = this;
    }

    /// <summary>
    /// Assigns three newly added AudioSource components to the holder; reading audioSources here
    /// first creates the holder if it is null.
    /// </summary>
    public void LinkStageInit()
    {
        audioSources.srcActions = this.gameObject.AddComponent<AudioSource>();
        audioSources.srcEvents = this.gameObject.AddComponent<AudioSource>();
        audioSources.srcGameMusic = this.gameObject.AddComponent<AudioSource>();
    }

    /// <summary>
    /// Subscribes only to audio option changes and game-mode changes; OnDestroy's _Handlers(false)
    /// removes these along with the others.
    /// </summary>
    public void HandlersStageInit()
    {
        GameService.instance.gameProgress.eventDispatcher[ProfileDataTypes_.Options_Audio] += ProfileChangedHandler;

        GameService.instance.gameProgress.eventDispatcher.onGameModeChanged += GameModeChangedHandler;
    }

    /// <summary>
    /// Same music and pause setup as Start, then the loading coroutine is started by name.
    /// </summary>
    public void ComponentStageInit()
    {
        audioSources.srcGameMusic.loop = true;

        audioSources._pausedSrcActions = false;
        audioSources._pausedSrcEvents = false;

        StartCoroutine("_Init");
    }
}
