using UnityEngine;

namespace Service
{
	/// <summary>
	/// Game state and the scene managers that register themselves here in their Awake. currentTime
	/// is the level's game time: it starts at 0 when a level is loaded and stands still while the
	/// mode is Paused.
	/// </summary>
	public sealed class GameService
	{

		#region Singleton

		public static GameService instance
		{
			get
			{
				return Nested.__instance;
			}
		}

		private sealed class Nested
		{
			static Nested()
			{
			}

			internal static readonly GameService __instance = new GameService();
		}
		#endregion

		public delegate void DnDChangeHandler(bool isDragging, TutorialController tutorialController);

		#region Static

		public static bool enableCheats;

		/// <summary>
		/// Number of Pause calls not yet matched by Play. Writing 0 forgets them; the mode is left
		/// as it is.
		/// </summary>
		public static int pauseCounter;

		/// <summary>
		/// The first pause switches to Paused; the last matching Play resumes play.
		/// </summary>
		public static void Pause()
		{
			if (pauseCounter++ == 0)
			{
				instance.mode = GameModes.Paused;
			}
		}

		/// <summary>
		/// Resumes play once no pause is pending, even when nothing paused it.
		/// </summary>
		public static void Play()
		{
			if (pauseCounter > 0)
			{
				pauseCounter--;
			}

			if (pauseCounter == 0)
			{
				instance.mode = GameModes.Play;
			}
		}

		/// <summary>
		/// The help sprite of a type is named after it.
		/// </summary>
		public static string SPlayerHelpTipsType2SpriteName(PlayerHelpTipsTypes helpType)
		{
			return helpType.ToString();
		}

		#endregion

		private GameProgress_ _gameProgress;
		private GameWorkflowModel _gameWorkflowModel;
		private StatisticManager _statisticManager;
		private GameModes _mode;

		private float _time;
		private float _timeMark;

		#region Registered by the scene

		public SoundManager soundManager;
		public EffectManager effectManager;
		public FruitSettingsManager fruitSettingsManager;
		public CursorManager cursorManager;
		public GameWorkflow gameWorkflow;
		public QuestManager questManager;
		public TicketManager ticketManager;
		public PrizeCarpet prizeCarpet;
		public RoofManager roofManager;
		public LevelTimeController levelTimeController;
		public NavigationController navigationController;
		public ProfileData moneyProfileData;
		public ProfileData crystalsProfileData;

		#endregion

		public bool canLoadPositions;
		public bool waitingFirstClick;
		public bool isLevelCompleted;

		/// <summary>
		/// Raised by whoever drags an object that has a TutorialController.
		/// </summary>
		public DnDChangeHandler onDnDChange;

		private GameService()
		{
		}

		public GameProgress_ gameProgress
		{
			get
			{
				if (_gameProgress == null)
				{
					_gameProgress = PercistanceService.instance.LoadGameProgress();
				}
				return _gameProgress;
			}
		}

		public GameWorkflowModel gameWorkflowModel
		{
			get
			{
				if (_gameWorkflowModel == null)
				{
					_gameWorkflowModel = new GameWorkflowModel();
				}
				return _gameWorkflowModel;
			}
		}

		/// <summary>
		/// Belongs to the loaded level: ResetLevelCache drops it and the next read starts a new one.
		/// </summary>
		public StatisticManager statisticManager
		{
			get
			{
				if (_statisticManager == null)
				{
					_statisticManager = new StatisticManager();
					_statisticManager.Init();
				}
				return _statisticManager;
			}
		}

		public AudioSources audioSources
		{
			get
			{
				return soundManager != null ? soundManager.audioSources : null;
			}
		}

		/// <summary>
		/// Every change of mode is reported through the game progress dispatcher.
		/// </summary>
		public GameModes mode
		{
			get
			{
				return _mode;
			}
			set
			{
				// Time up to now still counts under the old mode.
				_UpdateTime();

				GameModes oldMode = _mode;
				_mode = value;

				if (oldMode != value)
				{
					gameProgress.eventDispatcher.FireEvent(oldMode, value);
				}
			}
		}

		public float currentTime
		{
			get
			{
				_UpdateTime();
				return _time;
			}
		}

		public void FirstClick()
		{
			waitingFirstClick = false;
		}

		/// <summary>
		/// Runs when a level has been loaded: the level time starts again from 0, and pauses held by
		/// the previous scene are forgotten.
		/// </summary>
		public void Reset()
		{
			_time = 0f;
			_timeMark = Time.time;
			pauseCounter = 0;
			isLevelCompleted = false;
		}

		/// <summary>
		/// Runs before a level is left: what was kept for the old level's objects is dropped.
		/// </summary>
		public void ResetLevelCache()
		{
			if (_statisticManager != null)
			{
				_statisticManager.Deinit();
				_statisticManager = null;
			}

			ReusableObjectService.instance.Reset();
		}

		private void _UpdateTime()
		{
			float now = Time.time;
			if (_mode != GameModes.Paused)
			{
				_time += now - _timeMark;
			}
			_timeMark = now;
		}
	}
}
