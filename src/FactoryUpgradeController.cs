/*
 * Holds per-level factory upgrade settings. Each UpgradeDescriptor flags which properties a level
 * changes and carries their new values, and the controller returns the descriptor for the current
 * upgrade level.
 */
using System;
using System.Runtime.CompilerServices;

[Serializable()]
public class UpgradeDescriptor {

	public bool upgradeWorkingTime;
	public bool upgradeAllowedFruits;
	public bool upgradeBoxesCount;
	public bool upgradeBoxCapacity;
	public bool upgradeCountOfProducedProducts;
	public bool upgradePriceScale;
	public float newWorkingTime;
	public Service.FruitTypes[] addedFruits;
	public int newOutputProductsCount = 1;
	public int newBoxesCount = 1;
	public int newBoxCapacity = 2;
	public float newPriceScale = 1;
}

public class FactoryUpgradeController : UpgradeController
{
	public UpgradeDescriptor[] upgradeDescriptors;

	public UpgradeDescriptor upgradeDescriptor
	{
		get
		{
			// Indexed by the level inherited from UpgradeController, so the array needs an entry
			// for every level that can be reached.
			return upgradeDescriptors[_currentUpgradeLevel];
		}
	}
}
