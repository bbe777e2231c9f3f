/*
 * Fills a tool to capacity when the base tool action succeeds and then broadcasts a full-can
 * trigger event through the game progress dispatcher. The check rejects a full tool, and rejects a
 * target that is the proxy of the tool's own controller.
 */
using UnityEngine;



using System.Xml.Serialization;



public class WaterToolAction : ToolAction {

	public WaterToolAction(Tool tool, AvailableAction action) : base(tool, action) {



	}



	public override bool Apply(ActionController targetActionController) {

		bool result = base.Apply(targetActionController);

		

		if(result) {

			// Filling is complete in one step regardless of the current level.
			_tool.filled = _tool.capacity;



			// The event is built with an empty action and fired only after the fill level has
			// already been updated.
			GameEvent evt = new GameEvent(GameEventTypes.FullCan, GameEventCategories.Trigger, GameEventThrow.OnActivate, new AvailableAction());

			Service.GameService.instance.gameProgress.eventDispatcher.FireEvent(evt);

		}



		return result;

	}



	public override bool CheckConstraints(ActionController targetActionController) {

		if (_tool != null && targetActionController.actionControllerType == ActionControllerTypes.Proxy && _tool.actionController == (targetActionController as ProxyActionController).baseActionController) {

			return false;

		}



		return _tool.filled != _tool.capacity;

	}

}
