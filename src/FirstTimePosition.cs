/*
 * After a startup delay, takes a field item off the grid and places it again. On the first
 * placement it searches outward in growing squares from the item's current cell for the nearest
 * cell where it fits, then moves it there and registers it. The sequence is a 0.9 s wait, then
 * 0.03 s, then the unset, then one frame, then the search. PublicFindPlace runs the same sequence
 * without the 0.9 s wait.
 */
using UnityEngine;
using System.Collections;

public class FirstTimePosition : MonoBehaviour {

	public GFieldItem gFieldItem;
	public bool firstTime;

	void Awake() {
		firstTime = true;
	}

	void Start() {
		StartCoroutine("StartFindPlace");
	}

	IEnumerator StartFindPlace() {
		yield return new WaitForSeconds(0.9f);
		StartCoroutine("FindPlaceCoroutine");
	}

	IEnumerator FindPlaceCoroutine() {
		yield return new WaitForSeconds(0.03f);
		UnsetPlace();
		yield return 0;
		FindPlace();
	}

	void UnsetPlace() {
		if (!firstTime) return;
		// The item stays disabled until a free cell is found; if no cell fits, it stays disabled
		// and off the grid.
		gFieldItem.enabled = false;
		GFieldController.Instance.UnsetGFieldItem(gFieldItem, gFieldItem.cachedTransform.position, true);
	}	

	void FindPlace() {
		if (!firstTime){
			GFieldController.Instance.SetGFieldItem(gFieldItem, true);
			return;
		}

		bool[,] markedMatrix;
		RawGField rawGField = GFieldController.Instance.gField.rawGFieldController.rawGField;
		// Marks cells already tested, because each larger square also covers the inner cells the
		// earlier layers checked.
		markedMatrix = new bool[rawGField.rows, rawGField.columns];
		int fr = -1, fc = -1;

		Vector3 worldPosition = gFieldItem.cachedTransform.position + gFieldItem.templateBottomLeft;
		// When the start position cannot be converted to a cell, nothing is placed.
		if (GFieldController.Instance.WorldPositionToFieldPosition(worldPosition, out fr, out fc)) {
			// Layer k scans the (2k+1) by (2k+1) square around the start cell: layer 0 tests the
			// start cell itself and layer 1 adds its eight neighbours. The number of layers is
			// bounded by the column count.
			for (int layer = 0; layer < rawGField.columns; layer++) {
				for (int c = (layer * -1); c <= layer; c++) {
					if (fc + c < 0 || fc + c >= rawGField.columns) {
						continue;
					}
					for (int r = (layer * -1); r <= layer; r++) {
						if (fr + r < 0 || fr + r >= rawGField.rows ||
							markedMatrix[fr + r, fc + c]) {
							continue;
						}

						// Right after this call the item's disallowedRefCells and
						// disallowedPaddingIndexes lists are read for this cell; any entry in
						// either list rejects the cell.
						GFieldController.Instance.gField.rawGFieldController.Overlaps(fr + r, fc + c, gFieldItem);
						if (gFieldItem.disallowedRefCells.Count > 0 || gFieldItem.disallowedPaddingIndexes.Count > 0) {
							markedMatrix[fr + r, fc + c] = true;
						} else {
							gFieldItem.enabled = true;
							Vector3 worldPos;
							GFieldController.Instance.FieldPositionToWorldPosition(fr + r, fc + c, out worldPos);
							// Takes off the template offset added at the start, and copies y into
							// z so that depth follows vertical position.
							worldPos -= gFieldItem.templateBottomLeft;
							worldPos.z = worldPos.y;
							// Moves the parent transform, not the item's own transform.
							gFieldItem.cachedTransform.parent.position = worldPos;

							GFieldController.Instance.SetGFieldItem(gFieldItem, true);

							markedMatrix[fr + r, fc + c] = true;

							gFieldItem.NormalizePosition(true, false);
							return;
						}
					}
				}
			}
		}
	}

	public void PublicFindPlace() {
		StartCoroutine("FindPlaceCoroutine");
	}
}
