/*
 * Empty serializable holder for game progress data, created lazily by GameProgress_.
 */
namespace Service
{
	[System.Serializable]
	public class GameProgressData
	{
		public GameProgressData()
		{
		}
	}
}
