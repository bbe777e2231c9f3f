/*
 * Quest that advances when the player performs a configured action, and that can also point the
 * player at the next step. ShowHelp picks a helper by action type. Each helper first looks for the
 * needed tool in the player's hands. If none is held, it highlights a matching tool from
 * ToolsService; otherwise it highlights a pot. OnGameEvent passes each event through a chain of
 * filters and returns at the first mismatch. Only when every filter passes does it add the event's
 * count to timesToCompleteCounter and call the base handler.
 */
using UnityEngine;
using System.Collections.Generic;
using Service;

public class ActionQuest : BaseQuest {
	/// <summary>
	/// When assigned, only events whose targetActionController is this same object are counted; see
	/// the controller check in OnGameEvent.
	/// </summary>
	private ActionController _targetActionController = null;
	/// <summary>
	/// Demands a target controller even if none is assigned, so with this true and the controller
	/// null every event is rejected.
	/// </summary>
	private bool _useTargetActionController = false;

	public ActionQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType)
		: base(uid, data, customerType)
	{
	}
	
	public bool useTargetActionController {
		get {
			return _useTargetActionController;
		}
		set {
			_useTargetActionController = value;
		}
	}
	public ActionController targetActionController {
		get {
			return _targetActionController;
		}
		set {
			_targetActionController = value;
		}
	}

	/// <summary>
	/// Action types other than UseTool and GatherFruit show no help.
	/// </summary>
	public override void ShowHelp() {
		switch(data.action.actionType) {
		case ActionTypes.UseTool:
			_UseToolHelp();
			break;
		case ActionTypes.GatherFruit:
			_GatherFruitHelp();
			break;
		}
	}

	/// <summary>
	/// Holding a basket leads to a pot to gather from; without one, the basket tool itself is
	/// highlighted.
	/// </summary>
	private void _GatherFruitHelp() {
		Tool hands = null;
		foreach(Tool tool in PlayerService.instance.playerHands) {
			if(tool != null && tool.toolType == ToolTypes.Basket) {
				hands = tool;
				break;
			}
		}
		if(hands == null) {
			hands = Service.ToolsService.instance.GetTool(ToolTypes.Basket);
			if (hands == null) {
				return;
			}
			hands.ShowHelp();
		} else {
			Pot pot = null;
			// Only the first product component chooses the pot: an AnyOf component passes its
			// whole list, and a random quest uses its randomized components.
			if(data.productComponents[0].componentType == FruitTypes.AnyOf) {
				pot = GameService.instance.statisticManager.GetPotWithPlant(new System.Collections.Generic.List<FruitTypes>(data.productComponents[0].anyOfList));
			} else {
				if(data.randomQuest) {
					pot = GameService.instance.statisticManager.GetPotWithPlant(data.randomQuestProductComponents[0].componentType);
				} else {
					pot = GameService.instance.statisticManager.GetPotWithPlant(data.productComponents[0].componentType);
				}
			}
			if(pot == null) {
				return;
			}
			pot.ShowHelp();
		}
	}

	/// <summary>
	/// Looks for a held tool of the action's tool type. For seeds, the seed's product must also
	/// equal targetFruitType unless that is Any, so a held seed of the wrong fruit is skipped.
	/// </summary>
	private void _UseToolHelp() {
		Tool hands = null;
		Seed seedHands = null;
		foreach (Tool tool in PlayerService.instance.playerHands) {
			if(tool != null && tool.toolType == data.action.toolType) {
				if(data.action.toolType == ToolTypes.Seed) {
					seedHands = tool as Seed;
					if(seedHands.product != data.targetFruitType && data.targetFruitType != FruitTypes.Any) {
						continue;
					}
				}
				hands = tool;
				break;
			}
		}

		// No suitable tool is held: take the first seed whose product matches, or for other tools
		// whatever ToolsService returns, and highlight it.
		if(hands == null) {
			//Найдём нужный инструмент в списке возможного
			if(data.action.toolType == ToolTypes.Seed) {
				List<Tool> seeds = Service.ToolsService.instance.GetTools(ToolTypes.Seed);
				if(seeds == null) {
					return;
				}
				foreach(Tool tool in seeds) {
					seedHands = tool as Seed;
					if(seedHands.product == data.targetFruitType || data.targetFruitType == FruitTypes.Any) {
						hands = seedHands;
						break;
					}
				}
			} else {
				hands = Service.ToolsService.instance.GetTool(data.action.toolType);
			}
			if(hands == null) {
				return;
			}
			hands.ShowHelp();
		} else {
			// A suitable tool is held, but only seeds lead to a pot, found by the seed's fruit
			// family, so any other held tool shows nothing.
			Pot pot = null;
			if(hands.toolType == ToolTypes.Seed) {
				pot = GameService.instance.statisticManager.GetPotFamily(seedHands.fruitFamily, true);
			}
			if(pot == null) {
				return;
			}
			pot.ShowHelp();
		}
	}

	public override void OnGameEvent(GameEvent gameEvent) {
		if(!_CheckStrickFlow()) {
			return;
		}
		if(!gameEvent.action.SoftEquals(_data.action)) {
			return;
		}

		if((_targetActionController != null) || _useTargetActionController) {
			if((_targetActionController == null) || (_targetActionController != gameEvent.targetActionController)) {
				return;
			}
		}
		
		// The event's target must carry shared data whose lot matches the quest lot under
		// LotEquals with false.
		if(data.specifyActionTarget) {
			if((gameEvent.targetActionController == null) || (gameEvent.targetActionController.sharedData == null) ||
			   !data.lot.LotEquals(gameEvent.targetActionController.sharedData.lot, false)) {
				return;
			}
		}
		
		if(data.needMultiaction && !gameEvent.isMultiaction) {
			return;
		}
		
		// A targetFruitType of Any accepts every fruit.
		if((data.targetFruitType != gameEvent.targetFruitType) && (data.targetFruitType != FruitTypes.Any)) {
			return;
		}
		// Product checks apply only to selling and putting fruit, and only when productType is not
		// Any.
		if(data.action.actionType == ActionTypes.Sell || data.action.actionType == ActionTypes.PutFruit) {
			if(data.productType != ProductTypes.Any) {
				if(data.productType != gameEvent.productType) {
					// A differing product type is accepted only by SimpleFruit quests, and only
					// when SCheckDifficultProduct matches the quest components against the
					// event's.
					ProductComponent[] productComponents = _data.randomQuest ? _data.randomQuestProductComponents : _data.productComponents;
					if(data.productType != ProductTypes.SimpleFruit) {
						return;
					} else {
						if(!SCheckDifficultProduct(productComponents, gameEvent.components)) {
							return;
						}
					}
				} else {
					// Same product type: None checks fruits against the whole quest data,
					// SimpleFruit checks the first component, and other types check all
					// components.
					if(data.productType == ProductTypes.None) {
						if(!SCheckFruits(_data, gameEvent.components, false)) {
							return;
						}
					} else {
						ProductComponent[] productComponents = _data.randomQuest ? _data.randomQuestProductComponents : _data.productComponents;
						if(data.productType != ProductTypes.SimpleFruit) {
							if(!SCheckComponents(productComponents, gameEvent.components, false)) {
								return;
							}
						} else {
							if(!SCheckFruits(productComponents[0], gameEvent.components, false)) {
								return;
							}
						}
					}
				}
			}
		}

		// Adds the event's count rather than one, so an event with count 3 adds 3.
		timesToCompleteCounter += gameEvent.count;
		base.OnGameEvent(gameEvent);
	}

	/// <summary>
	/// With checkHands on, a held tool whose lot SoftEquals the quest lot counts one completion
	/// before the quest starts.
	/// </summary>
	public override void _CustomPrepareToStart() {
		if(!_CheckStrickFlow()) {
			return;
		}
		if(!_data.checkHands) {
			base._CustomPrepareToStart();
			return;
		}
		foreach(Tool tool in PlayerService.instance.playerHands) {
			if(tool != null && tool.sharedData != null) {
				if(tool.sharedData.lot.SoftEquals(_data.lot)) {
					timesToCompleteCounter++;
					// Breaking keeps the bonus at one even if both hands hold a match.
					break;
				}
			}			
		}
		base._CustomPrepareToStart();
	}
}
