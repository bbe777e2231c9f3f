/*
 * Serializable player profile holding a descriptor, level progress, options and tutorial flags,
 * plus a dummy profile singleton. Descriptor, progress and options are created on first access, so
 * a profile deserialized without them still returns objects.
 */
using UnityEngine;

namespace Service
{
	[System.Serializable]
	public class Profile_
	{
		[SerializeField]
		public ProfileDescriptor _descriptor;

		[SerializeField]
		public ProfileProgress _profileProgress;

		[SerializeField]
		public Options _options;

		[SerializeField]
		public bool firstCartoonShowed = false;

        [SerializeField]
        public bool _showTutorialArrow = true;

		public Profile_() {}

		public Profile_(string profileName) 
		{
			// The name setter fires a Profile_Name event through
			// GameService.instance.gameProgress, so that service must be reachable whenever a
			// named profile is built, DummyProfile included.
			this.descriptor.name = profileName;
		}

		public ProfileDescriptor descriptor
		{
			get
			{
				if(this._descriptor == null)
				{
					this._descriptor = new ProfileDescriptor();
				}
				return this._descriptor;
			}
			set {
				this._descriptor = value;
			}
		}

		public ProfileProgress profileProgress
		{
			get
			{
				if(this._profileProgress == null)
				{
					this._profileProgress = new ProfileProgress();
				}
				return this._profileProgress;
			}
		}

        public Options options
        {
            get
            {
                if(this._options == null)
                {
                    this._options = new Options();
                }
                return this._options;
            }
        }

        public bool showTutorialArrow
        {
            get
            {
                return _showTutorialArrow;
            }
            set 
            {
                _showTutorialArrow = value;
            }
        }
	}

    [System.Serializable]
    public sealed class DummyProfile:Profile_
    {
        
        /// <summary>
        /// The nested class's static constructor runs once, on first read of instance, so the dummy
        /// is built lazily and only once.
        /// </summary>
        class Nested
        {
            public static readonly DummyProfile __instance;
            static Nested()
            {
                __instance = new DummyProfile();
            }
        }
        public static DummyProfile instance 
        {
            get 
            {
                return Nested.__instance;
            }
        }
        private DummyProfile():base("dummy") 
        {
            // Uid 0 replaces the descriptor default of -1.
            this.descriptor.uid = 0;
        }
    }
}
