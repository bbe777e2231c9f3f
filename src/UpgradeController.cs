/// <summary>
/// Tracks an upgrade level that starts at startUpgradeLevel and rises toward maxUpgradeLevel, with
/// a price and an animation prefix for each level. OnUpgrade checks the level cap and the player's
/// money, subtracts the current level's price, raises the level, then fires a game event carrying
/// the product's lot and notifies onUpgrade subscribers. The level is set from startUpgradeLevel
/// only in _Start, so reads before that see 0.
/// </summary>
public class UpgradeController : EventDispatcher
{
    public delegate void UpgradeHandler(UpgradeController upgradeController);

    public int startUpgradeLevel;

    /// <summary>
    /// Indexed by the current level; the defaults cover levels 0 and 1.
    /// </summary>
    public string[] animationLevelPrefix = new string[]
	{
		"l1.",
		"l2."
	};

    /// <summary>
    /// Holds the price of leaving each level, so upgrading from level 0 costs 30 by default.
    /// </summary>
    public float[] upgradePrices = new float[]
	{
		30f,
		40f
	};

    /// <summary>
    /// With the default cap of 1 and a start level of 0, only one upgrade is possible.
    /// </summary>
    public int maxUpgradeLevel = 1;

    protected int _currentUpgradeLevel;

    protected GODataModel _model;

    private event UpgradeHandler _onUpgrade;

    public UpgradeHandler onUpgrade
    {
        get
        {
            return _onUpgrade;
        }
        set
        {
            _onUpgrade = value;
        }
    }

    public string animationPrefix
    {
        get
        {
            return animationLevelPrefix[_currentUpgradeLevel];
        }
    }

    public float upgradePrice
    {
        get
        {
            return upgradePrices[_currentUpgradeLevel];
        }
    }

    public void FireUpgrade()
    {
        GameEvent gameEvent = new GameEvent(GameEventTypes.Upgrade, GameEventCategories.Upgrade, GameEventThrow.ApplyActionSuccessful);
        ProductBuyDescriptor productBuyDescriptor = null;
        // Takes the model from the tips controller the first time it is needed and keeps it
        // afterwards.
        if (_model == null && this.sharedData != null && this.sharedData.tipsController != null)
        {
            _model = this.sharedData.tipsController.model;
        }
        if (_model != null)
        {
            // Slot 1 of the model should hold the buy descriptor; any other value makes the
            // as-cast give null.
            productBuyDescriptor = (_model.GetValue(1) as ProductBuyDescriptor);
        }
        if (productBuyDescriptor != null)
        {
            gameEvent.lot = productBuyDescriptor.lot;
        }
        else
        {
            UnityEngine.Debug.Log("[UpgradeController.FireUpgrade] pdb equals 'null'");
            // Without a descriptor the event still fires, carrying an empty lot.
            gameEvent.lot = new Lot();
        }
        Service.GameService.instance.gameProgress.eventDispatcher.FireGameEvent(gameEvent);
        _DispatchEvent(_onUpgrade, new object[] { this }, "UpgradeController.FireUpgrade");
    }

    public virtual void OnUpgrade()
    {
        if (!this._IsAllowedUpgrade())
        {
            return;
        }
        // The price is read before the level rises, so upgrading from level 0 costs
        // upgradePrices[0] (30 by default) and ends at level 1.
        this._Upgrade();
        this.FireUpgrade();
    }

    protected virtual void _Upgrade()
    {
        Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.money -= this.upgradePrice;
        this._currentUpgradeLevel++;
    }

    protected virtual bool _IsAllowedUpgrade()
    {
        // The cap is tested with equality, so it blocks only when the level equals maxUpgradeLevel
        // exactly.
        if (this._currentUpgradeLevel == this.maxUpgradeLevel)
        {
            return false;
        }
        // Money exactly equal to the price is enough to upgrade.
        if (Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.money < this.upgradePrices[this._currentUpgradeLevel])
        {
            return false;
        }
        return true;
    }

    protected override void _Start()
    {
        base._Start();
        this._currentUpgradeLevel = this.startUpgradeLevel;
    }
}
