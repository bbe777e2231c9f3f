/*
 * Refills a tool to its capacity when the base tool action succeeds. The check refuses a tool that
 * is already full, and a target that is a proxy wrapping the tool's own controller, so a tool
 * cannot reload from itself.
 */
using UnityEngine;



using System.Xml.Serialization;



public class ReloadSoilAction : ToolAction {

	public ReloadSoilAction(Tool tool, AvailableAction action) : base(tool, action) {



	}



	public override bool Apply(ActionController targetActionController) {

		bool result = base.Apply(targetActionController);

		

		if(result) {

			// A reload always tops up completely; a tool with capacity 5 and filled 2 ends at 5,
			// not 3.
			_tool.filled = _tool.capacity;				

		}

		

		return result;

	}

	

	public override bool CheckConstraints(ActionController targetActionController) {

		if (_tool != null && targetActionController.actionControllerType == ActionControllerTypes.Proxy && _tool.actionController == (targetActionController as ProxyActionController).baseActionController) {

			return false;

		}



		// Only a tool below capacity passes, so a full tool cannot be reloaded again.
		return _tool.filled != _tool.capacity;

	}

}
