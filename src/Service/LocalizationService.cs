namespace Service
{
	/// <summary>
	/// The first LocalizationManager to wake registers here; the model is created once and shared.
	/// </summary>
	public sealed class LocalizationService
	{

		#region Singleton

		public static LocalizationService instance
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

			internal static readonly LocalizationService __instance = new LocalizationService();
		}
		#endregion

		private LocalizationModel _localizationModel;

		public LocalizationManager localizationManager;

		private LocalizationService()
		{
		}

		public LocalizationModel localizationModel
		{
			get
			{
				if (_localizationModel == null)
				{
					_localizationModel = new LocalizationModel();
				}
				return _localizationModel;
			}
		}
	}
}
