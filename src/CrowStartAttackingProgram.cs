/*
 * Runs the same two attack steps as CrowAttackingProgram under its own type.
 */
using UnityEngine;

public class CrowStartAttackingProgram : CrowAttackingProgram {

	public CrowStartAttackingProgram() { }

	public override PetStrategyTypes type { get { return PetStrategyTypes.CrowStartAtackingProgram; } }
}
