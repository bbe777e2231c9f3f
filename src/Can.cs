/*
 * Can tool that persists its upgrade and position through the position saver under the Can type,
 * using the profile's can upgrade descriptor. Its filled and capacity setters refresh the slider
 * data.
 */
using UnityEngine;
using Service;

public class Can : D3Tool
{
    public int canFilled = 0;
    public int canCapacity = 3;


	public override int toolCapacity
	{
		get { return canCapacity; }
	}
	public override int filled
	{
        get { return canFilled; }
        set { canFilled = value; _FireUpdateSliderData(); }
	}
	public override int capacity
	{
        get { return canCapacity; }
        set { canCapacity = value; _FireUpdateSliderData(); }
	}
	public override UpgradeDescriptor_ upgradeDescriptor
	{
		get { return GameService.instance.gameProgress.profile.profileProgress.progressData.canUpgradeDescriptor; }
	}

    override protected void _LoadPosition()
    {
        if (!loadPosition) return;
        // When no saved Can entry exists, nothing changes. Otherwise the stored upgrade is
        // applied, then the saved position.
        InterLevelSaverDescriptor ilsd = GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Get(PositionSaverTypes.Can, DecorTypes.None, 0);
        if (ilsd == null) return;
		Upgrade((int)upgradeDescriptor.upgradeLevel, upgradeDescriptor.capacity, upgradeDescriptor.repeat);
        cachedTransform.position = ilsd.position;
    }

    override protected void _SavePosition()
    {
        if (!savePosition) return;
        // Saving is skipped entirely while the MouseFollowingController on this object is enabled,
        // so neither the descriptor nor the position is written at that moment.
        MouseFollowingController mfc = GetComponent<MouseFollowingController>();
        if (mfc.enabled)
        {
            return;
        }
		upgradeDescriptor.capacity = capacity;
		upgradeDescriptor.repeat = repeat;
		upgradeDescriptor.upgradeLevel = (UpgradeLevel)level;
		GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Add(toolArea.gFieldItem.cachedTransform.position, PositionSaverTypes.Can, false, "Can Prefab");
    }
}
