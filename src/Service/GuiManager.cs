using UnityEngine;

namespace Service
{
	/// <summary>
	/// The GUI's window managers and scene anchors, set in the inspector or registered by the
	/// windows themselves. The roof and the tool box come from the scene's GuiDispatcher.
	/// </summary>
	public class GuiManager : MonoBehaviour
	{
		#region Windows

		public GuiShopManager guiShopManager;
		public GuiStatisticLevelManager guiStatisticLevelManager;
		public GuiDiaryManager guiDiaryManager;
		public GuiWindowManager guiMenuManager;
		public GuiWindowManager guiMenuOptionsManager;
		public GuiWindowManager guiMenuAwardsManager;
		public GuiAchievementManager guiAchievementManager;
		public GuiBaseQuestManager guiBaseQuestManager;

		#endregion

		public GameObject targetStar;
		public DeepGroupController deepController;
		/// <summary>
		/// Shown while showGrayBackground is set.
		/// </summary>
		public GameObject grayBackground;

		private GuiDispatcher _guiDispatcher;
		private bool _exitMenuOpened;
		private bool _showGrayBackground;

		#region Time formats

		/// <summary>
		/// Hours, minutes and seconds, e.g. 3725 gives "1:02:05".
		/// </summary>
		public static string timeToString(float seconds)
		{
			int total = Mathf.FloorToInt(Mathf.Max(0f, seconds));
			return string.Format("{0}:{1:00}:{2:00}", total / 3600, total / 60 % 60, total % 60);
		}

		/// <summary>
		/// Minutes and seconds, rounded up so a countdown shows 0:00 only at its end, e.g. 89.2 gives
		/// "1:30". Negative times show as 0:00.
		/// </summary>
		public static string timeToString2(float seconds)
		{
			int total = Mathf.CeilToInt(Mathf.Max(0f, seconds));
			return string.Format("{0}:{1:00}", total / 60, total % 60);
		}

		#endregion

		public GuiDispatcher guiDispatcher
		{
			get
			{
				if (_guiDispatcher == null)
				{
					_guiDispatcher = FindObjectOfType(typeof(GuiDispatcher)) as GuiDispatcher;
				}
				return _guiDispatcher;
			}
			set
			{
				_guiDispatcher = value;
			}
		}

		public GameObject roof
		{
			get
			{
				return guiDispatcher != null ? guiDispatcher.roof : null;
			}
		}

		public BoxActionController toolBox
		{
			get
			{
				return guiDispatcher.toolBox;
			}
		}

		/// <summary>
		/// The in-game menu is open while any of its three windows is.
		/// </summary>
		public bool gameMenuOpened
		{
			get
			{
				return (guiMenuManager != null && guiMenuManager.isOpened)
					|| (guiMenuOptionsManager != null && guiMenuOptionsManager.isOpened)
					|| (guiMenuAwardsManager != null && guiMenuAwardsManager.isOpened);
			}
		}

		public bool exitMenuOpened
		{
			get
			{
				return _exitMenuOpened;
			}
		}

		public bool showGrayBackground
		{
			get
			{
				return _showGrayBackground;
			}
			set
			{
				_showGrayBackground = value;
				grayBackground.SetActive(value);
			}
		}

		public void OnDiary()
		{
			if (guiDiaryManager != null)
			{
				guiDiaryManager.Open();
			}
		}

		public void OnDiaryExit()
		{
			if (guiDiaryManager != null)
			{
				guiDiaryManager.Close();
			}
		}

		/// <summary>
		/// The exit dialog itself is shown by NGUIPanelsController; only its state is kept here.
		/// </summary>
		public void OnExitMenu()
		{
			_exitMenuOpened = true;
		}

		public void HideExitMenu()
		{
			_exitMenuOpened = false;
		}

		/// <summary>
		/// Leaves the level for the map, closing the in-game menu it was chosen from.
		/// </summary>
		public void OnMap(GameObject sender)
		{
			_CloseWindow(guiMenuManager);
			_CloseWindow(guiMenuOptionsManager);
			_CloseWindow(guiMenuAwardsManager);

			GameService.instance.gameWorkflow.Map();
		}

		public void OnNextLevel(GameObject sender)
		{
			GameService.instance.gameWorkflow.OnNextRoof();
		}

		private void _CloseWindow(GuiWindowManager window)
		{
			if (window != null)
			{
				window.Close(false);
			}
		}

		private void Awake()
		{
			GuiService.instance.guiManager = this;
		}
	}
}
