/// <summary>
/// Sound cues grouped by the inner comments into music, roof, level and lift sections.
/// </summary>
public enum SoundTypes
{
    /// <summary>
    /// Values are positional, so inserting a sound anywhere renumbers all sounds after it.
    /// </summary>
    PreloaderMusic,
    GameMusic,

    //ROOF
    ButtonClicked,
    ButtonHovered,
    FillingCan,
    PutToNeighborBox,
    OpenHatch,
    CloseHatch,
    PutToLockedArea,
    AddToTaskQueue,
    FanfareBonus,
    JustEnding,
    GoldEnding,

    //LEVEL
    PlantingPlant,
    CollectingHarvest,
    WeedingPlant,
    WateringPlant,
    CharacterSteps,
    Sell,
    PutToBox,
    StealingHarvest,
    ThiefAppearance,
    CatchingThief,
    CatMewing,
    CrowCroak,
    ButterflyRustle,
    FactoryWorking,
    FactoryDone,
    FishSwim,
    GettingMoney,
    Buying,
    CantBuy,
    FightingAnimals,
    NeigboursOrder,
    NeigbourHappyMale,
    NeigbourHappyFemale,
    NeigbourUnhappy,
    LadderOpen,

    //LIFT
    NotAvailable,
    BalloonPusch,
    Fountain,
    Flamingo,
    Fireworks,
    Winding,
    Alarm,
    NoisePeople,
    CarBeep,
    Tires,
    NoiseStreet,
    Birds,
    NoiseTrees,
    /// <summary>
    /// None is neither zero nor last: it sits at 51, and four sounds follow it.
    /// </summary>
    None,
	HaulmboxContainer,
	Lift,
	Ticks,
	StarFall
}
