using UnityEngine;

namespace Service
{
	/// <summary>
	/// The scene's GuiManager and the one GuiFactory that makes pooled tips and messages.
	/// </summary>
	public sealed class GuiService
	{

		#region Singleton

		public static GuiService instance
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

			internal static readonly GuiService __instance = new GuiService();
		}
		#endregion

		private GuiFactory _guiFactory = new GuiFactory();

		/// <summary>
		/// Registered by GuiManager.Awake, or found by Init.
		/// </summary>
		public GuiManager guiManager;

		private GuiService()
		{
		}

		public GuiFactory guiFactory
		{
			get
			{
				return _guiFactory;
			}
		}

		/// <summary>
		/// Runs at start and after every level load: a GuiManager left from an unloaded scene reads
		/// as null, and the loaded scene's one is looked up.
		/// </summary>
		public void Init()
		{
			if (guiManager == null)
			{
				guiManager = Object.FindObjectOfType(typeof(GuiManager)) as GuiManager;
			}
		}
	}
}
