/*
 * Turns an available action and its tool into a concrete action object, choosing the class by the
 * action's type.
 */
using Service;

namespace Service
{
public class ActionFactoryImpl : IActionFactory
{
	public AbstractAction CreateAction(AvailableAction availableAction, Tool tool)
	{
		AbstractAction action = null;
		// UseTool and UseToolExt share UseToolAction, and ReloadTool maps to WaterToolAction. Any
		// type not listed falls back to the plain ToolAction, so a non-null action is always
		// returned.
		switch (availableAction.actionType)
		{
		case ActionTypes.TakeTool: 
			action = new TakeToolAction(tool, availableAction);
			break;
		case ActionTypes.UseTool:
			action = new UseToolAction(tool, availableAction);
			break;
		case ActionTypes.UseToolExt:
			action = new UseToolAction(tool, availableAction);
			break;
		case ActionTypes.PutTool:
			action = new PutToolAction(tool, availableAction);
			break;
		case ActionTypes.ReloadTool:
			action = new WaterToolAction(tool, availableAction);
			break;
		case ActionTypes.ReloadSoil:
			action = new ReloadSoilAction(tool, availableAction);
			break;
		case ActionTypes.DropHaulm:
			action = new DropHaulmAction(tool, availableAction);
			break;
		case ActionTypes.Drop:
			action = new DropToolAction(tool, availableAction);
			break;
		case ActionTypes.GatherProduct:
			action = new GatherProductAction(tool, availableAction);
			break;
		case ActionTypes.GatherFruit:
			action = new GatherFruitAction(tool, availableAction);
			break;
		case ActionTypes.PutFruit:
			action = new PutFruitAction(tool, availableAction);
			break;
		case ActionTypes.PutFruitIntoFactory:
			action = new PutFruitIntoFactoryAction(tool, availableAction);
			break;
		case ActionTypes.Sell:
			action = new SellAction(tool, availableAction);
			break;
		case ActionTypes.InstallTool:
			action = new InstallToolAction(tool, availableAction);
			break;
		case ActionTypes.Buy:
			action = new BuyAction(tool, availableAction);
			break;
        default:
            action = new ToolAction(tool, availableAction);
            break;
		}
		return action;
	}
}
}
