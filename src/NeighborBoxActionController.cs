/*
 * Action controller for a neighbor box tied to an optional quest. Actions pass to the base only
 * while there is no quest or the quest has started. The help tip shows the recipe sprite of the
 * quest's fruit or product.
 */
using UnityEngine;

public class NeighborBoxActionController : ActionController
{
	private BaseQuest _quest = null;
	public BaseQuest quest
	{
		get
		{
			return _quest;
		}
		set
		{
			_quest = value;
		}
	}


	public override bool ApplyAction(AvailableAction action, object[] args)
	{
		// Any other quest state refuses the action and returns false.
		if (_quest == null || _quest.state == QuestStates.Started)
			return base.ApplyAction(action, args);
		
		return false;
	}

	protected override bool _HelpTipsType(Service.ToolDescriptor toolDescriptor, out UIAtlas atlas, out string spriteName)
	{
		atlas = null;
		spriteName = null;

		if(quest != null && Service.GameService.instance.fruitSettingsManager != null)
		{
			// This path requires a quest; the first component is used only when one exists.
			if(quest.data.productType == Service.ProductTypes.SimpleFruit)
			{
				// Random quests keep their components in a separate list, which is chosen here.
				var comps = (quest.data.randomQuest) ? quest.data.randomQuestProductComponents : quest.data.productComponents;
				var settings = (comps != null && comps.Length > 0) ? Service.GameService.instance.fruitSettingsManager.GetSettings(comps[0].componentType) : null;
				if(settings != null)
				{
					atlas = settings.recipeSettings.atlas;
					spriteName = settings.recipeSettings.spriteName;
					return true;
				}
			}
			else if(quest.data.productType != Service.ProductTypes.Any && quest.data.productType != Service.ProductTypes.None)
			{
				var settings = Service.GameService.instance.fruitSettingsManager.GetSettings(quest.data.productType);
				if(settings != null)
				{
					atlas = settings.recipeSettings.atlas;
					spriteName = settings.recipeSettings.spriteName;
					return true;
				}
				
				return false;
			}
		}
		return false;
	}

	protected override void _InitActionControllerType()
	{
		if (actionControllerType == ActionControllerTypes.None)
			actionControllerType = ActionControllerTypes.NeighborBox;
	}
}
