/*
 * Serializable pairing of a tutorial type with the level it belongs to.
 */
using UnityEngine;
using Service;


namespace Service
{
    [System.Serializable]
    public class TutorialDescriptor
    {
        [SerializeField]
        public TutorialTypes _tutorialType;

        [SerializeField]
        public LevelTypes _levelUid;

        /// <summary>
        /// The only constructor requires the tutorial type; the level keeps its enum default until
        /// set.
        /// </summary>
        public TutorialDescriptor(TutorialTypes tutorialType)
        {
            this._tutorialType = tutorialType;
        }

        /// <summary>
        /// uid reads and writes the tutorial type, the same field the constructor sets.
        /// </summary>
        public TutorialTypes uid
        {
            get
            {
                return this._tutorialType;
            }
            set
            {
                this._tutorialType = value;
            }
        }

        public LevelTypes levelUid
        {
            get
            {
                return this._levelUid;
            }
            set
            {
                this._levelUid = value;
            }
        }
    }
}
