/*
 * Lists game states. Play is first, so it is value 0 and the default.
 */
using UnityEngine;

namespace Service {
	public enum GameModes {
        Play,
        Paused,
        Shop,
        BoughtPaused,
        Menu,
        None,
        Any,
        DragMode,
        RotateMode,
        PauseMode,
        LevelLoading
    }
}
