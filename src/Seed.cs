/*
 * Seed pack tool that tags its shared lot as Seeds with its fruit type and resolves the fruit
 * family from the fruit settings manager. It reports its seed count to the level statistic: in
 * _Awake when a product is set, in HandlersStageInit, and in AutoSetup only in dev context.
 * Destroying a seed the player holds returns it and removes its count with the destroy flag.
 * AutoSetup fills the product, prefab name, title and pack visuals from a purchase descriptor.
 */
using UnityEngine;
using Service;

/// <summary>
/// Seed pack; each planting spends one of seedFilled.
/// </summary>
public class Seed : D3Tool
{
    public string plantPrefabName;
    public SeedDataModel seedDataModel;
    public SharedData seedSharedData;
    
    public FruitTypes product = FruitTypes.None;
    /// <summary>
    /// Resolved from product whenever the settings manager exists; otherwise it stays None.
    /// </summary>
    private FruitFamilyTypes _fruitFamily = FruitFamilyTypes.None;

    public int seedCapacity = 3;
    public int seedFilled = 3;


	public override int toolCapacity
	{
		get { return seedCapacity; }
	}
	public override int filled
	{
		get { return seedFilled; }
		set { seedFilled = value; _FireUpdateSliderData(); }
    }
    public override int capacity
    {
        get { return seedCapacity; }
        set { seedCapacity = value; _FireUpdateSliderData(); }
    }
	public FruitFamilyTypes fruitFamily
	{
		get { return _fruitFamily; }
	}
	
	override protected void OnResolveSharedData(SharedData sharedData)
	{
		base.OnResolveSharedData(sharedData);
		_InitLot();
	}

	/// <summary>
	/// Sets only the lot's object and fruit types. It runs on shared-data resolution, in _Start and
	/// in ComponentStageInit, so the lot follows the current product.
	/// </summary>
	private void _InitLot()
    {
        if (sharedData != null)
		{
			_sharedData.lot.objectType = ShelfTypes.Seeds;
			_sharedData.lot.fruitType = product;
		}
    }
    #region Statistic
	private void _AddStatistic(int count)
    {
        GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.statistic.AddSeed(this, count);
    }

    private void _RemoveStatistic(int count, bool destroy)
    {
        GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.statistic.RemoveSeed(this, count, destroy);
    }
    #endregion

    override protected void _OnDestroy()
    {
        // Only when this seed is in the player's hands is it returned and its remaining filled
        // count removed from the statistic with the destroy flag. The seed animation is then
        // hidden and cleared.
        foreach (Tool t in Service.PlayerService.instance.playerHands)
		{
			if(t != this)
			{
				continue;
			}
			Return(false, false, false, Vector3.zero);
			
			_RemoveStatistic(filled, true);
			AnimationSwitcher animationSwitcher = Service.PlayerService.instance.animationSwitcher;
			if (animationSwitcher != null) 
			{
				animationSwitcher.ShowSeeds(false);
				animationSwitcher.current = null;
			}
		}
        base._OnDestroy();
    }

    /// <summary>
    /// A seed whose product is None at wake is not counted here; AutoSetup or HandlersStageInit may
    /// count it later.
    /// </summary>
    override protected void _Awake()
    {
        base._Awake();
        if (product != FruitTypes.None)
        { 
            _AddStatistic(seedFilled);
        }
    }

	override protected void _Start()
	{
		base._Start();
        _InitLot();
        if (GameService.instance.fruitSettingsManager != null)
        {
            _fruitFamily = GameService.instance.fruitSettingsManager.GetFamily(product);
        }
    }

	public void AutoSetup(ProductBuyDescriptor pbd)
	{
        // Without both the shared data and the data model, setup is skipped completely, including
        // the product.
        if (seedSharedData == null || seedDataModel == null) return;
		product = pbd.lot.fruitType;
		plantPrefabName = pbd.plantPrefabName;
		seedSharedData.lot.fruitType = product;
		seedSharedData.lot.upgradeLevel = pbd.lot.upgradeLevel;
        seedDataModel.titleSeed = pbd.title;

        FruitSettingsManager settings = GameService.instance.fruitSettingsManager;
        if (settings != null)
        {
            FruitSettings fruitSettings = settings.GetSettings(pbd.lot.fruitType);
            if (fruitSettings != null)
            {
                // Visuals always come from the small pack settings. The icon is replaced only when
                // both atlas and sprite name are set, and the 2D sprite only when both collection
                // and sprite name are set.
                PackSettings ps = fruitSettings.fruitSeedSettings.small;
                if (ps.atlasTips != null && !string.IsNullOrEmpty(ps.atlasSpriteNameTips))
                {
                    seedDataModel.spriteIconAtlas = ps.atlasTips;
                    seedDataModel.spriteIconName = ps.atlasSpriteNameTips;
                }
                if (ps.spriteCollection != null && !string.IsNullOrEmpty(ps.spriteName))
                {
                    _2dSprite.SwitchCollectionAndSprite(ps.spriteCollection.spriteCollection, ps.spriteCollection.spriteCollection.GetSpriteIdByName(ps.spriteName));
                }
            }
            _fruitFamily = GameService.instance.fruitSettingsManager.GetFamily(product);
        }

        // On the staged path HandlersStageInit counts the seed.
        if (ContextService.dev)
            _AddStatistic(seedFilled);
    }

    /// <summary>
    /// Adds the full seedFilled count to the statistic on stage init.
    /// </summary>
    public override void HandlersStageInit()
    {
        base.HandlersStageInit();
        _AddStatistic(seedFilled);
    }


    /// <summary>
    /// Repeats the _Start setup for staged initialization: the lot types and the fruit family.
    /// </summary>
    public override void ComponentStageInit()
    {
        base.ComponentStageInit();
        _InitLot();
        if (GameService.instance.fruitSettingsManager != null)
        {
            _fruitFamily = GameService.instance.fruitSettingsManager.GetFamily(product);
        }
    }
}
