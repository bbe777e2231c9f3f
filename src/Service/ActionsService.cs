/*
 * Holds process-wide action services in a singleton. The action factory defaults to
 * ActionFactoryImpl and can be replaced through its setter; the MultiactionController stays null
 * until something assigns it.
 */
namespace Service
{
    public sealed class ActionsService
    {
        private class Nested
        {
            /// <summary>
            /// The only instance lives in this nested class's static field, and the private
            /// constructor blocks others.
            /// </summary>
            internal readonly static ActionsService __instance = new ActionsService();
        }

        public static ActionsService instance
        {
            get
            {
                return Nested.__instance;
            }
        }

        private IActionFactory _actionFactory = new ActionFactoryImpl();
		private MultiactionController _multiactionController = null;

        private ActionsService()
        {
        }

        public IActionFactory actionFactory
        {
            get
            {
                return _actionFactory;
            }
            set
            {
                _actionFactory = value;
            }
        }

		public MultiactionController multiactionController
        {
            get
            {
                return _multiactionController;
            }
            set
            {
                _multiactionController = value;
            }
        }
    }
}
