/*
 * Names tips, dialogs and warnings. Tips is 0 and the default.
 */
using UnityEngine;

namespace Service {
	public enum RecyclerTypes {
		Tips,
		Dialog,
		WarnMessage,
        ExitDialog,
        DeletePlantDialog,
        BaseQuestCompleteDialog
	}
}
