/*
 * Models a plant pot whose free, used and broken states follow whichever state its state
 * controller activates. It keeps the statistics manager told of each change between free and used,
 * and hides the shadow sprite while the pot is broken. While the pot is used, it links the child
 * plant's action controller with its own. IsAllowedFruitFamily decides which seed families may be
 * planted, using allow and deny lists in which Any matches every family. On destroy the pot leaves
 * the statistics and releases its grid position.
 */
using UnityEngine;
using System.Collections.Generic;
using Service;

public class Pot : StateController
{
    public List<FruitFamilyTypes> allowedSeeds;
    public List<FruitFamilyTypes> disallowedSeeds;
    public GFieldPositonController gFieldPositionController;
    public AbstractState freeState;
    public AbstractState usedState;
    public AbstractState brokenState;
    public tk2dSprite spriteShadow;
    public SliderTimeController sliderTimeController;

    protected bool _free = new bool();
    protected bool _broken = new bool();

    protected PotTypes _potType;
    protected PotActionController _potActionController;
    protected PotPosition _potPosition;
    [SerializeField]
    protected DeepGroupController _deepController;

    public DeepGroupController deepController { get { return _deepController; } set { _deepController = value; } }
    public PotPosition potPosition { get { return _potPosition; } set{ _potPosition = value; } }
    public PotActionController potActionController { get { return _potActionController; } }
    public PotTypes potType { get { return _potType; } }
    public bool broken { get { return _broken; } set{ _broken = value; } }

	public virtual void ShowHelp()
	{
		StartCoroutine(sharedData.tutorialController.ShowHelp());
	}

    /// <summary>
    /// Reports every assignment to the statistics manager, even one that does not change the value,
    /// so the manager is told again each time a state activates.
    /// </summary>
    public bool free { get { return _free; } set {
	if (value)
		GameService.instance.statisticManager.AddFreePot(this);
	else
		GameService.instance.statisticManager.AddUsedPot(this);
        _free = value; } }
    protected override void StateActivateHandler(AbstractState state)
    {
        // Exactly one state is checked for each flag, so a state that is neither freeState nor
        // brokenState counts as used.
        free = state == freeState;
        broken = state == brokenState;
        if (broken)
            spriteShadow.renderer.enabled = false;
        else
            spriteShadow.renderer.enabled = true;

        // In the used state the pot and its planted child's action controller are linked in both
        // directions. If no PlantActionController is found among the children, no link is made.
        if (!free && !broken)
        {
            PlantActionController _plantActionController = gameObject.GetComponentInChildren<PlantActionController>();
            if (_plantActionController != null) {
                _plantActionController.parentActionController = _potActionController;
                _potActionController._childActionController = _plantActionController;
			}
        }
    }

    /// <summary>
    /// The deny list is checked first and wins. For example, with allowed [Any] and disallowed [X],
    /// family X is refused and any other family is accepted. An empty allowed list refuses every
    /// family.
    /// </summary>
    public bool IsAllowedFruitFamily(FruitFamilyTypes fruitFamily)
    {
        if (disallowedSeeds.Contains(fruitFamily) || disallowedSeeds.Contains(FruitFamilyTypes.Any))
            return false;
        if (!allowedSeeds.Contains(fruitFamily) && !allowedSeeds.Contains(FruitFamilyTypes.Any))
            return false;

        return true;
    }

    protected override void _Awake()
    {
        base._Awake();
        
        // Both this method and ComponentStageInit set the pot type and action controller, so
        // either initialisation path leaves the pot usable.
        _potType = PotTypes.Pot;
        _potActionController = GetComponent<PotActionController>();
    }
    protected override void _OnDestroy()
    {
        // Leaves the statistics and releases the grid position before the base teardown runs.
        GameService.instance.statisticManager.RemovePot(this);
        if (potPosition != null)
            potPosition.UnsetPot();
        base._OnDestroy();
    }

    public override void LinkStageInit()
    {
        base.LinkStageInit();

        _potActionController = GetComponent<PotActionController>();
    }
    public override void ComponentStageInit()
    {
        base.ComponentStageInit();

        _potType = PotTypes.Pot;
    }
}
