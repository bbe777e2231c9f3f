/// <summary>
/// Buyable products: pots, juicers in two sizes, seeds, tools and factories.
/// </summary>
public enum ProductBuyTypes
{
    Pot,
    Juicer_1x1,
    Juicer_1x2,
    Seed,
    AnimalStock,
    Tools,
    PotTree,
	MarinadeFactory,
	SaladFactory,
	FishFarm,
	SushiFactory
}
