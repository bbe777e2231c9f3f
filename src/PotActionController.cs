/*
 * Controls a pot that may hold a plant, driven by two states. Leaving the free state loads the
 * seed's plant prefab under the pot and activates it. Entering the used state finds that plant,
 * makes it the child controller and target, and shows the fruit sign. Once a child exists, presses
 * pass working places down, most actions are forwarded to it, and the action list merges both.
 * Repairing a broken pot starts and stops the pot's slider timer, and the lock is shared with the
 * stand the pot sits on.
 */
using UnityEngine;
using System.Collections.Generic;

public class PotActionController : ActionController
{
	public AbstractState potFreeState;
	public AbstractState potUsedState;
	public Transform fruitTable;
	public tk2dSprite spriteFruit;

	public PlantActionController _childPlantActionController;

	public override bool Locked
	{
		get
		{
			return base.Locked;
		}
		set
		{
			// The stand under the pot is locked and unlocked together with the pot.
			base.Locked = value;
			if (pot.potPosition != null)
				pot.potPosition.stand.Locked = value;
		}
	}

	private Seed _seed;
	public Seed seed
	{
		set
		{
			_seed = value;
		}
	}

	private Pot _pot;
	public Pot pot
	{
		get
		{
			return _pot;
		}
	}

	public PlantActionController childPlantActionController
	{
		get
		{
			return _childPlantActionController;
		}
		set
		{
			_childPlantActionController = value;
		}
	}

	/// <summary>
	/// Lists the pot's own actions first, then the child's full list; without a child, only the
	/// base list.
	/// </summary>
	public override List<AbstractAction> availableActionsList
	{
		get
		{
			if (childActionController == null)
				return base.availableActionsList;

			var list = new List<AbstractAction>(availableActions.Count + childActionController.availableActions.Count);
			list.AddRange(availableActions);
			list.AddRange(childActionController.availableActionsList);

			return list;
		}
	}

	public void Reset()
	{
		// Reset is the only action ApplyAction keeps on the pot instead of forwarding it to the
		// plant.
		var action = new AvailableAction(Service.ActionTypes.Reset, Service.ToolTypes.Any, Service.ToolTypes.None);
		ApplyAction(action, null);
	}

	protected override PlayerHelpTipsTypes _HelpTipsType(Service.ToolDescriptor[] toolDescriptors)
	{
		var type = PlayerHelpTipsTypes.None;


		// Any descriptor that is not a seed makes the result NeedSeed. If all are seeds, or the
		// array is empty, the result stays None.
		foreach (Service.ToolDescriptor descriptor in toolDescriptors)
		{
			if (!descriptor.isSeed) // дополнительно только семена
				type = PlayerHelpTipsTypes.NeedSeed;
		}

		return type;
	}

	private void GameModeChangedHandler(Service.GameModes oldMode, Service.GameModes newMode)
	{
		// With the Italian roof, the collider is never toggled here.
		if(Service.GameService.instance.gameProgress.profile.profileProgress.roofUid == RoofTypes.Italian)
			return;
		
		// The pot stops taking mouse input in rotate and drag modes and takes it again in any
		// other mode.
		if ((newMode == Service.GameModes.RotateMode) ||
			(newMode == Service.GameModes.DragMode))
			(mouseDispatcher).gameObject.collider.enabled = false;
		else
			(mouseDispatcher).gameObject.collider.enabled = true;
	}

	public override void PressHandler(bool isPressed, int mBtnIndex)
	{
		if (isPressed && mBtnIndex == 0 && childActionController != null)
		{
			// A left press hands this pot's working places to the plant before the base handles
			// it.
			childActionController.workingPlaces = workingPlaces;
		}

		base.PressHandler(isPressed, mBtnIndex);
	}

	public override void BeforeApply(AvailableAction action, float duration)
	{
		base.BeforeApply(action, duration);

		// The timer runs only while a broken pot is being repaired; BreakBeforeApply stops it
		// under the same checks.
		if (!pot.broken)
			return;

		if (action.actionType != Service.ActionTypes.Repair)
			return;

		if (pot.sliderTimeController != null)
			pot.sliderTimeController.StartTimer(0.0f, duration);
	}

	public override void BreakBeforeApply(AvailableAction action, float duration)
	{
		base.BreakBeforeApply(action, duration);

		if (!pot.broken)
			return;

		if (action.actionType != Service.ActionTypes.Repair)
			return;

		if (pot.sliderTimeController != null)
			pot.sliderTimeController.StopTimer();
	}

	public override bool ApplyAction(AvailableAction action, object[] args)
	{
		if (action.actionType != Service.ActionTypes.Reset && childActionController != null)
			return childActionController.ApplyAction(action, args);

		return base.ApplyAction(action, args);
	}

	protected override void _InitActionControllerType()
	{
		if (actionControllerType == ActionControllerTypes.None)
			actionControllerType = ActionControllerTypes.Pot;
	}

	protected void FreeStateDeactivateHandler(AbstractState state)
	{
		var pService = Service.PlayerService.instance;
		// Uses the seed set through the seed property, or else the first Seed the player service
		// finds.
		var seed = _seed ?? pService.FindToolByType<Seed>();

		var plantObj = Service.ResourcesService.instance.resourceManager.LoadFromResources(seed.plantPrefabName) as GameObject;
		var plant = plantObj.GetComponent<Plant>();

		plantObj.transform.parent = cachedTransform;
		// The plant takes the pot's world position and goes through the context init flow before
		// its state manager is activated.
		plant.cachedTransform.position = cachedTransform.position;

		Service.ContextService.instance.InitFlow(plantObj);

		var glowingController = plantObj.GetComponent<GlowingController>();
		// The plant's glow follows the pot's mouse dispatcher.
		if (glowingController != null)
			glowingController.inputDispatcher = mouseDispatcher;
		plant.model.stateManager.Activate();
	}

	protected void FreeStateActivateHandler(AbstractState state)
	{
		sharedData.targetActionController = this;

		// The fruit sign is hidden while the pot is free.
		if (fruitTable != null)
			fruitTable.localScale = Vector3.zero;
		if (pot.potPosition != null && pot.potPosition.stand.deepController != null)
			pot.potPosition.stand.deepController.Init();
	}

	protected void UsedStateActivateHandler(AbstractState state)
	{
		// Requires a PlantActionController among the children, as placed by
		// FreeStateDeactivateHandler. It becomes both the child controller and the target of the
		// shared data.
		childActionController = childPlantActionController = GetComponentInChildren<PlantActionController>();

		var plantGameObject = childPlantActionController.gameObject;
		var plant = plantGameObject.GetComponent<Plant>();

		var glowingController = plantGameObject.GetComponent<GlowingController>();
		if (glowingController != null)
			glowingController.inputDispatcher = mouseDispatcher;

		plantGameObject.transform.localScale = Vector3.one;
		plantGameObject.transform.localPosition = plant.growPlace;
		sharedData.targetActionController = childActionController;
		childActionController.workingPlaces = workingPlaces;
		childActionController.parentActionController = this; // вместо холдинга
		// Sent as a message after the links above are set, so the plant receives the pot's shared
		// data.
		childActionController.SendMessage("OnResolveSharedData", sharedData);

		// Without a fruit table, a sprite, a settings manager or settings for the plant's fruit,
		// the sign stays as it is.
		if (fruitTable == null)
			return;

		if (spriteFruit == null)
			return;

		var fruitSettingsManager = Service.GameService.instance.fruitSettingsManager;

		if (fruitSettingsManager == null)
			return;

		var fruitSettings = fruitSettingsManager.GetSettings(plant.fruit);

		if (fruitSettings == null)
			return;

		tk2dSpriteCollection spriteCollection = null;
		string spriteName = null;

		spriteCollection = fruitSettings.fruitPotSettings.spriteCollection;
		spriteName = fruitSettings.fruitPotSettings.spriteName;

		if (spriteCollection != null && !string.IsNullOrEmpty(spriteName))
			spriteFruit.SwitchCollectionAndSprite(spriteCollection.spriteCollection, spriteCollection.spriteCollection.GetSpriteIdByName(spriteName));

		// The table is shown once settings exist, even when no sprite could be switched.
		fruitTable.localScale = Vector3.one;

		// The stand's deep controller is preferred; the pot's own is used only when the stand has
		// none.
		if (pot.potPosition != null && pot.potPosition.stand.deepController != null)
			pot.potPosition.stand.deepController.Init();

		else if (pot.deepController != null)
			pot.deepController.Init();
	}

	protected override void _Start()
	{
		base._Start();

		var p = cachedTransform.position;
		// z takes the value of y, so (3, 2, 0) becomes (3, 2, 2).
		p.z = p.y;
		cachedTransform.position = p;

		// Subscribes the same handlers as HandlersStageInit; _OnDestroy removes them.
		potFreeState.onStateDeactivate += FreeStateDeactivateHandler;
		potFreeState.onStateActivate += FreeStateActivateHandler;

		potUsedState.onStateActivate += UsedStateActivateHandler;

		Service.GameService.instance.gameProgress.eventDispatcher.onGameModeChanged += GameModeChangedHandler;

		_pot = GetComponent<Pot>();
	}

	protected override void _OnDestroy()
	{
		// Removed before base._OnDestroy so the states and the game dispatcher keep no handlers of
		// a destroyed pot.
		potFreeState.onStateDeactivate -= FreeStateDeactivateHandler;
		potFreeState.onStateActivate -= FreeStateActivateHandler;

		potUsedState.onStateActivate -= UsedStateActivateHandler;

		Service.GameService.instance.gameProgress.eventDispatcher.onGameModeChanged -= GameModeChangedHandler;

		base._OnDestroy();
	}

	public override void LinkStageInit()
	{
		base.LinkStageInit();

		_pot = GetComponent<Pot>();
	}

	public override void HandlersStageInit()
	{
		base.HandlersStageInit();

		potFreeState.onStateDeactivate += FreeStateDeactivateHandler;
		potFreeState.onStateActivate += FreeStateActivateHandler;

		potUsedState.onStateActivate += UsedStateActivateHandler;

		Service.GameService.instance.gameProgress.eventDispatcher.onGameModeChanged += GameModeChangedHandler;
	}

	public override void ComponentStageInit()
	{
		base.ComponentStageInit();

		// Same step as in _Start: z takes the value of y.
		var p = cachedTransform.position;
		p.z = p.y;
		cachedTransform.position = p;
	}
}
