/*
 * Holds one shared configuration object whose debug-mode query is answered by the debug service's
 * instance.
 */
namespace Service
{
	public sealed class ConfigurationService
	{
		private class Nested
		{
			internal readonly static ConfigurationService __instance = new ConfigurationService();
		}
		
		private ConfigurationService()
		{
		}
		
		public static ConfigurationService instance
		{
			get
			{
				return Nested.__instance;
			}
		}
		
		public bool isDebugMode()
		{
			return DebugService.instance.isDebugMode();
		}
	}
}
