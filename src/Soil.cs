/*
 * Soil tool that marks its shared lot as a Soil tool of its soilType, clearing the fruit, decor
 * and factory types. It persists position and upgrade under the Soil position-saver type with the
 * profile's soil upgrade descriptor. The lot setup runs both when shared data is resolved and in
 * _Start.
 */
using UnityEngine;
using Service;

public class Soil : D3Tool
{
	public FruitFamilyTypes soilType;
    /// <summary>
    /// Current and maximum fill behind filled and capacity, whose setters refresh the slider data.
    /// </summary>
    public int soilFilled = 0;
    public float timeScale = 2;
    public int soilCapacity = 3;


	public override int toolCapacity
	{
		get { return soilCapacity; }
	}
	public override int filled
	{
        get { return soilFilled; }
        set { soilFilled = value; _FireUpdateSliderData(); }
	}
	public override int capacity
	{
        get { return soilCapacity; }
        set { soilCapacity = value; _FireUpdateSliderData(); }
	}
	public override UpgradeDescriptor_ upgradeDescriptor
	{
        get {  return GameService.instance.gameProgress.profile.profileProgress.progressData.soilUpgradeDescriptor; }
	}

    override protected void OnResolveSharedData(SharedData sharedData)
    {
        base.OnResolveSharedData(sharedData);
        _InitLot();
    }

    /// <summary>
    /// Does nothing before shared data exists. Running it again gives the same result, because it
    /// only assigns fixed values and soilType.
    /// </summary>
    private void _InitLot()
    {
        if (sharedData != null)
        {
            sharedData.lot.toolType = ToolTypes.Soil;
            sharedData.lot.soilType = soilType;
            sharedData.lot.fruitType = FruitTypes.None;
            sharedData.lot.decorType = DecorTypes.None;
            sharedData.lot.factoryType = FactoryTypes.None;
        }
    }

    override protected void _LoadPosition()
    {
        if (!loadPosition) return;
        InterLevelSaverDescriptor ilsd = GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Get(PositionSaverTypes.Soil, DecorTypes.None, 0);
        // With no saved entry, the upgrade and position stay as placed in the scene.
        if (ilsd == null) return;
		Upgrade((int)upgradeDescriptor.upgradeLevel, upgradeDescriptor.capacity, upgradeDescriptor.repeat);
        cachedTransform.position = ilsd.position;
    }

    override protected void _SavePosition()
    {
        if (!savePosition) return;
        // While the MouseFollowingController is enabled, neither the descriptor nor the position
        // is written.
        MouseFollowingController mfc = GetComponent<MouseFollowingController>();
        if (mfc.enabled)
        {
            return;
        }
		upgradeDescriptor.capacity = capacity;
		upgradeDescriptor.repeat = repeat;
		upgradeDescriptor.upgradeLevel = (UpgradeLevel)level;
		GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Add(toolArea.gFieldItem.cachedTransform.position, PositionSaverTypes.Soil, false, "soil.tool.prefab");
    }

	override protected void _Start()
	{
		base._Start();
		_InitLot();
	}
}
