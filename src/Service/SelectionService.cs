/*
 * Singleton that keeps at most one Selectable selected, calling Unselect on the old one and Select
 * on the new one; passing null clears the selection.
 */
using UnityEngine;
using System.Collections.Generic;  

namespace Service
{
	public sealed class SelectionService
	{
	    private Selectable _selected;
	    private Dictionary<int, Selectable> selectables = new Dictionary<int, Selectable>();

		// Singleton access.
		private static class Nested
		{
			internal static readonly SelectionService   __instance = new SelectionService();
		}
		public static SelectionService instance {
			get { return Nested.__instance; }
		}		

		private SelectionService() {
		    selectables = new Dictionary<int, Selectable>();
		}
		
		public void AddSelectable(Selectable selectable) {
		    // Registration is keyed by Uid; a second object with an already known Uid is ignored.
		    if (!selectables.ContainsKey(selectable.Uid)) {
		        selectables.Add(selectable.Uid, selectable);
		    }
		}
		
		public void RemoveSelectable(Selectable selectable) {
		    // Only the current selection is removed from the table, and the selection is cleared
		    // without calling Unselect; any other selectable leaves everything unchanged.
		    if (selectable == _selected) {
		        selectables.Remove(selectable.Uid);
				_selected = null;
		    }
		}
		
		public void Select(Selectable selectable) {
          if (_selected != null) {
            _selected.Unselect();
		  }
		  if (selectable != null) {
            selectable.Select();          
		  }
		  _selected = selectable;
        }
	}
}
