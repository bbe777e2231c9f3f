/*
 * Process-wide singleton that only stores a PetInteractionManager reference for other code to set
 * and read. The instance lives in a nested class with an empty static constructor, so the runtime
 * creates it once, on first access to instance.
 */
using System;
using Object = UnityEngine.Object;

namespace Service
{
    public sealed class PetService
    {
        #region Singleton

        public static PetService instance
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

            internal static readonly PetService __instance = new PetService();
        }
        #endregion

        private PetInteractionManager _petInteractionManager;

        private PetService()
        {
        }

        public PetInteractionManager petInteractionManager 
        { 
            get
            {
                return _petInteractionManager;
            }
            set
            {
                _petInteractionManager = value;
            }
        }
    }
}
