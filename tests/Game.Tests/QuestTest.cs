using Service;

namespace Game.Tests
{
	/// <summary>
	/// Base of the quest tests: each runs on a new profile in Play mode, and the profile before it comes back after.
	/// </summary>
	public abstract class QuestTest : GameTest
	{
		private Profile_ _profile;

		protected QuestTest(string profileName)
		{
			_profile = GameService.instance.gameProgress.profile;
			GameService.instance.gameProgress.profile = GameService.instance.gameProgress.CreateProfile(profileName);
			GameService.instance.mode = GameModes.Play;
			GameService.instance.Reset();
		}

		public override void Dispose()
		{
			GameService.instance.gameProgress.profile = _profile;
			base.Dispose();
		}
	}
}
