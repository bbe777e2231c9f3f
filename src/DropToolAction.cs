/*
 * Empties a tool once the base tool action succeeds, refusing to act when the tool is already
 * empty or when the target is the proxy standing in for the tool's own controller.
 */
using UnityEngine;



using System.Xml.Serialization;



public class DropToolAction : ToolAction {

	public DropToolAction(Tool tool, AvailableAction action) : base(tool, action) {



	}



	public override bool Apply(ActionController targetActionController) {

		bool result = base.Apply(targetActionController);



		if(result) {

			// Dropping discards the whole load, so the fill level goes straight to zero instead of
			// down by one.
			_tool.filled = 0;

		}



		return result;

	}

	

	public override bool CheckConstraints(ActionController targetActionController) {

		if (_tool != null && targetActionController.actionControllerType == ActionControllerTypes.Proxy && _tool.actionController == (targetActionController as ProxyActionController).baseActionController) {

			return false;

		}



		return _tool.filled != 0;

	}

}
