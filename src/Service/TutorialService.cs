/*
 * Singleton that just carries a tutorial manager and a bound manager; both are assigned from
 * outside and stay null until then.
 */
using UnityEngine;

namespace Service
{
	public sealed class TutorialService
	{
		// Singleton access.
		private static class Nested
		{
			internal static readonly TutorialService   __instance = new TutorialService();
		}
    
		public static TutorialService instance {
			get { return Nested.__instance; }
		}		

		private TutorialService() {
		}

		public TutorialManager tutorialManager {get; set;}
		public BoundManager boundManager {get; set;}
	}
}
