using UnityEngine;

namespace Service
{
	/// <summary>
	/// The placement grid's controller and renderer, registered by themselves in Awake or in the
	/// service stage.
	/// </summary>
	public sealed class GFieldService
	{

		#region Singleton

		public static GFieldService instance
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

			internal static readonly GFieldService __instance = new GFieldService();
		}
		#endregion

		public GFieldController gFieldController;
		public GFieldRenderer gFieldRenderer;

		private GFieldService()
		{
		}

		/// <summary>
		/// Fills in from the scene whatever has not registered yet (in the editor, or before Awake
		/// has run).
		/// </summary>
		public void InitGFieldSystem()
		{
			if (gFieldController == null)
			{
				gFieldController = Object.FindObjectOfType(typeof(GFieldController)) as GFieldController;
			}

			if (gFieldRenderer == null)
			{
				gFieldRenderer = Object.FindObjectOfType(typeof(GFieldRenderer)) as GFieldRenderer;
			}
		}
	}
}
