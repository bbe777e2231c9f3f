/*
 * Parents the tool being taken to the hand transform held by the `AnimationSwitcher` in
 * `sharedData`, then tells the shared task controller to process its action. It returns early
 * unless shared data, a switcher, a current descriptor and a target tool are all present. The
 * fruit settings manager, fetched at start or link stage, is needed to tell tree seeds from other
 * seeds.
 */
using UnityEngine;
using Service;

public class ToolAnimationController : BaseBehaviour
{
    private FruitSettingsManager _fsm;

	void OnTakeTool()
	{
        if(sharedData == null)
        {
            return;
        }

        if(sharedData.animationSwitcher == null)
        {
            return;
        }

        AnimationSwitcher animationSwitcher = sharedData.animationSwitcher;

        if(animationSwitcher.current == null)
        {
            return;
        }
        
        Tool tool = animationSwitcher.targetTool;
        if (tool == null)
        {
            return;
        }
        
        switch(tool.toolType)
        {
            case ToolTypes.Can:
                tool.parentHand = animationSwitcher.canParent;
                break;
            case ToolTypes.Basket:
            case ToolTypes.Hoe:
                tool.parentHand = animationSwitcher.basketParent;
                break;
            case ToolTypes.Seed:
                Seed newSeed = tool as Seed;
                FruitFamilyTypes family = _fsm.GetFamily(newSeed.product);
                // Seeds whose product is in the Fruit family go to `seedTreeParent`; other seeds
                // and unlisted tool types go to `seedParent`.
                if(family == FruitFamilyTypes.Fruit)
                {
                    tool.parentHand = animationSwitcher.seedTreeParent;
                }else
                {
                    tool.parentHand = animationSwitcher.seedParent;
                }
                break;
            default:
                tool.parentHand = animationSwitcher.seedParent;
                break;
        }

        animationSwitcher.sharedData.taskController.ProcessAction();
	}

    protected override void _Start()
    {
        _fsm = Service.GameService.instance.fruitSettingsManager;
        base._Start();
    }

    public override void LinkStageInit()
    {
        base.LinkStageInit();
        _fsm = Service.GameService.instance.fruitSettingsManager;
    }
}
