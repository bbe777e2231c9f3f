/*
 * Serializable shop lot: a product kind with fruit and tool kinds defaulting to None.
 */
using System;

[Serializable]
public class LotDescriptor
{
	public ProductBuyTypes productType;

	public Service.FruitTypes fruitType = Service.FruitTypes.None;

	public Service.ToolTypes toolType = Service.ToolTypes.None;
}
