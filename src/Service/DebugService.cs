namespace Service
{
	/// <summary>
	/// Developer switches, all off by default. devmode makes profile and config loading and saving
	/// do nothing.
	/// </summary>
	public sealed class DebugService
	{

		#region Singleton

		public static DebugService instance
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

			internal static readonly DebugService __instance = new DebugService();
		}
		#endregion

		public bool devmode;
		public bool debugMode;
		public bool soundManagerLog;
		public bool localizationManagerLog;

		private DebugService()
		{
		}

		/// <summary>
		/// When set, every dispatched event is logged.
		/// </summary>
		public bool isDebugMode()
		{
			return debugMode;
		}
	}
}
