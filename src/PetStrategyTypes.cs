/// <summary>
/// Pet strategy kinds, nearly all for the crow: moving, pecking, attacking, watching and program
/// variants, after None.
/// </summary>
public enum PetStrategyTypes
{
    None,
    Program,
    CrowMoving,
    CrowPeck,
    CrowAtackingProgram,
    CrowMovingToRoof,
    CrowMovingFromRoof,
    CrowRandomMoving,
    CrowMovingToTargetPlant,
    CrowAttackPeck,
    CrowIdleProgram,
    CrowStartProgram,
    CrowStartAtackingProgram,
	CrowWatch,
	CrowMovingFromRoofProgram
}
