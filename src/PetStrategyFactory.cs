using UnityEngine;

/// <summary>
/// Makes the strategy or program of a type; the caller initialises it for its pet.
/// </summary>
public sealed class PetStrategyFactory
{

	#region Singleton

	public static PetStrategyFactory instance
	{
		get
		{
			return Nested.__instance;
		}
	}

	private sealed class Nested
	{
		static Nested()
		{
		}

		internal static readonly PetStrategyFactory __instance = new PetStrategyFactory();
	}
	#endregion

	private PetStrategyFactory()
	{
	}

	/// <summary>
	/// Null, with an error logged, for a type that no crow runs.
	/// </summary>
	public PetStrategy CreatePetStrategy(Pet pet, PetStrategyTypes type, PetProgramStep step)
	{
		switch (type)
		{
		case PetStrategyTypes.CrowMovingToRoof:
			return new CrowMovingToRoofStrategy();
		case PetStrategyTypes.CrowMovingFromRoof:
			return new CrowMovingFromRoofStrategy();
		case PetStrategyTypes.CrowRandomMoving:
			return new CrowRandomMovingStrategy();
		case PetStrategyTypes.CrowMovingToTargetPlant:
			return new CrowMovingToTargetPlantStrategy();
		case PetStrategyTypes.CrowPeck:
			return new CrowPeckStrategy();
		case PetStrategyTypes.CrowAttackPeck:
			return new CrowAttackPeckStrategy();
		case PetStrategyTypes.CrowWatch:
			return new CrowWatchStrategy();
		case PetStrategyTypes.CrowAtackingProgram:
			return new CrowAttackingProgram();
		case PetStrategyTypes.CrowStartAtackingProgram:
			return new CrowStartAttackingProgram();
		case PetStrategyTypes.CrowIdleProgram:
			return new CrowIdleProgram();
		case PetStrategyTypes.CrowMovingFromRoofProgram:
			return new CrowMovingFromRoofProgram();
		}

		Debug.LogError("[PetStrategyFactory.CreatePetStrategy] no strategy for " + type);
		return null;
	}
}
