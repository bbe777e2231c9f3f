/*
 * Haulm basket tool that persists its position and upgrade through the position saver under the
 * HaulmBasket type. Its upgrade state is read from and written to the profile's
 * hoeUpgradeDescriptor.
 */
using UnityEngine;
using Service;

public class HaulmBasket : D3Tool
{
    /// <summary>
    /// Current and maximum fill, exposed through filled and capacity, whose setters refresh the
    /// slider data.
    /// </summary>
    public int haulmBasketFilled = 0;
    public int haulmBasketCapacity = 3;

    
	public override int toolCapacity
	{
		get { return haulmBasketCapacity; }
	}
	public override int filled
    {
        get { return haulmBasketFilled; }
        set { haulmBasketFilled = value; _FireUpdateSliderData(); }
    }
	public override int capacity
	{
        get { return haulmBasketCapacity; }
        set { haulmBasketCapacity = value; _FireUpdateSliderData(); }
	}
	public override UpgradeDescriptor_ upgradeDescriptor
	{
        get {  return GameService.instance.gameProgress.profile.profileProgress.progressData.hoeUpgradeDescriptor; }
	}

    override protected void _LoadPosition()
    {
        if (!loadPosition) return;
        // Without a saved entry, the tool keeps its scene position and upgrade.
        InterLevelSaverDescriptor ilsd = GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Get(PositionSaverTypes.HaulmBasket, DecorTypes.None, 0);
        if (ilsd == null) return;
		Upgrade((int)upgradeDescriptor.upgradeLevel, upgradeDescriptor.capacity, upgradeDescriptor.repeat);
        cachedTransform.position = ilsd.position;
    }

    override protected void _SavePosition()
    {
        if (!savePosition) return;
		// There is no MouseFollowingController check here, so saving happens whenever savePosition
		// is set. The recorded position is that of the tool area's field item.
		upgradeDescriptor.capacity = capacity;
		upgradeDescriptor.repeat = repeat;
		upgradeDescriptor.upgradeLevel = (UpgradeLevel)level;
        GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Add(toolArea.gFieldItem.cachedTransform.position, PositionSaverTypes.HaulmBasket, false, "Haulm Basket Prefab");
    }

}
