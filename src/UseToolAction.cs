/*
 * Applies a held tool (hoe, can, soil or seed) to a pot or plant target, adjusting the tool's fill
 * count on success. CheckConstraints must run before Apply: besides validating, it picks the plant
 * controller that Apply and the event override later use, and for seeds it assigns the seed to the
 * pot. A hoe fills up by repeatedly applying the action, while cans, soil and seeds each spend one
 * unit per successful base Apply.
 */
using UnityEngine;



using System.Xml.Serialization;



public class UseToolAction : ToolAction {

	/// <summary>
	/// Shared state written by CheckConstraints and read by Apply and FireActionGameEvent.
	/// </summary>
	private PlantActionController _plantActionController;

	public UseToolAction(Tool tool, AvailableAction action) : base(tool, action) {



	}

	public override bool Apply(ActionController targetActionController) {

		// A hoe gathers rather than spends: each successful application adds one to its fill
		// count.
		if(toolType == Service.ToolTypes.Hoe) {

			object[] objectParams = new object[] { _tool };

			bool hasChanges = false;

			// Repeats until the hoe is full or the target rejects the action; with capacity 3 and
			// filled 1, at most two applications run.
			while(_tool.filled != _tool.capacity) {

				if(targetActionController.ApplyAction(availableAction, objectParams)) {

					_tool.filled += 1;

					FireActionGameEvent(targetActionController, availableAction, true);

					hasChanges = true;

					// Each non-null player hand controller is given the same action with the same
					// tool parameter after every successful step.
					foreach(Tool hand in Service.PlayerService.instance.playerHands) {

						if(hand != null) {

							hand.actionController.ApplyAction(availableAction, objectParams);

						}

					} 								

				} else {

					break;

				}

			}

			// A success event fires per gathered unit, and a single failure event fires only when
			// nothing was gathered.
			if(hasChanges) {

				return true;

			} else {

				FireActionGameEvent(targetActionController, availableAction, false);

				return false;

			}

		}

		else {

			bool result = base.Apply(targetActionController);

			

			if(result) {

				if(toolType == Service.ToolTypes.Can) {

					_tool.filled -= 1;

					// The plant is only touched if CheckConstraints found one; the can unit is
					// spent either way.
					if(_plantActionController != null) {

						_plantActionController.ResetWater();

					}

				}

				else if(toolType == Service.ToolTypes.Soil) {

					_tool.filled -= 1;

					if(_plantActionController != null) {

						// Soil passes its time scale to the plant, but only when CheckConstraints
						// judged the soil compatible.
						_plantActionController.dataModel.timeScale = (_tool as Soil).timeScale;

					}

				}

				else if (toolType == Service.ToolTypes.Seed) {

					_tool.filled -= 1;

				}

			}



			return result;

		}

	}



	public override bool CheckConstraints(ActionController targetActionController) {

		if (_tool != null && targetActionController.actionControllerType == ActionControllerTypes.Proxy && _tool.actionController == (targetActionController as ProxyActionController).baseActionController) {

			return false;

		}



		// Seeds need a Seed tool with at least one unit left.
		if(toolType == Service.ToolTypes.Seed) {

			if(_tool == null || !(_tool is Seed)) {

				Service.PlayerService.instance.taskController.ShowHelp(PlayerHelpTipsTypes.NeedSeed);

				return false;

			}



			if(_tool.filled <= 0) {

				return false;

			}



			// For a pot, the seed's fruit family must be allowed by the pot, and the chosen seed
			// is stored on the pot controller as a side effect of the check.
			if(targetActionController.actionControllerType == ActionControllerTypes.Pot) {

				PotActionController potController = targetActionController as PotActionController;

				Seed seed = _tool as Seed;



				if (seed != null) {

					if(!potController.pot.IsAllowedFruitFamily(seed.fruitFamily)) {

						return false;

					}



					potController.seed = seed;

					return true;

				}

			}

		}

		else if (toolType == Service.ToolTypes.Can) {

			if(_tool == null || !(_tool is Can)) {

				Service.PlayerService.instance.taskController.ShowHelp(PlayerHelpTipsTypes.NeedCan);

				return false;

			}



			// A pot's plant is its child controller; for any other target type the field keeps its
			// previous value.
			if (targetActionController.actionControllerType == ActionControllerTypes.Pot) {

				_plantActionController = targetActionController.childActionController as PlantActionController;

			}

			else if (targetActionController.actionControllerType == ActionControllerTypes.Plant) {

				_plantActionController = targetActionController as PlantActionController;

			}



			// An empty can fails and triggers a help tip based on the target and the player's
			// hands.
			bool pass = _tool.filled != 0;



			if(!pass) {

				Service.PlayerService.instance.taskController.ShowHelp(targetActionController, Service.PlayerService.instance.playerHands);

			}



			return pass;

		}

		else if(toolType == Service.ToolTypes.Hoe) {

			if (targetActionController.actionControllerType == ActionControllerTypes.Pot) {

				_plantActionController = targetActionController.childActionController as PlantActionController;

			}

			else if (targetActionController.actionControllerType == ActionControllerTypes.Plant) {

				_plantActionController = targetActionController as PlantActionController;

			}



			// A hoe passes only while it still has room to gather.
			return _tool.filled < _tool.capacity;

		}

		else if(toolType == Service.ToolTypes.Soil) {

			//check if tool has filled

			if(_tool.filled <= 0) {

				return false;

			}

			

			PlantActionController plantController = null;

			// Cleared first so a compatible plant from an earlier check cannot carry over.
			_plantActionController = null;



			if (targetActionController.actionControllerType == ActionControllerTypes.Pot) {

				plantController = targetActionController.childActionController as PlantActionController;

			}

			else if (targetActionController.actionControllerType == ActionControllerTypes.Plant) {

				plantController = targetActionController as PlantActionController;

			}



			if(plantController != null) {

				Plant plant = null;



				if(plantController.dataModel != null) {

					plant = plantController.dataModel.plant;

				}

				else {

					return false;

				}



				Soil soil = _tool as Soil;

				FruitSettingsManager fruitSettings = Service.GameService.instance.fruitSettingsManager;



				if(fruitSettings == null) {

					return false;

				}



				Service.FruitFamilyTypes fruitFamily = fruitSettings.GetFamily(plant.fruit);

			

				// Compatible when families match or either side is a wildcard (Universal or Any
				// soil, Any fruit). On a mismatch the check still passes, but with the field null
				// Apply only spends one unit of soil.
				if(soil.soilType == fruitFamily || soil.soilType == Service.FruitFamilyTypes.Universal || fruitFamily == Service.FruitFamilyTypes.Any || soil.soilType == Service.FruitFamilyTypes.Any) {

					_plantActionController = plantController;

				} else {

					_plantActionController = null;

				}

			}

		}



		return true;

	}

	

	protected override void FireActionGameEvent(ActionController targetActionController, GameEvent gameEvent) {

		// The event's target fruit comes from the remembered plant if there is one, otherwise from
		// the seed's product.
		if(_plantActionController != null) {

			gameEvent.targetFruitType = _plantActionController.dataModel.plant.fruit;

		}

		else if(toolType == Service.ToolTypes.Seed) {

			Seed seed = tool as Seed;

			gameEvent.targetFruitType = seed.product;

		}



		base.FireActionGameEvent(targetActionController, gameEvent);

	}

}
