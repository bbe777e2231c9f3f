/// <summary>
/// One step of a pet program: the strategy to run, and how many times it runs again after the
/// first; with randomRepeat the repeats are picked from 0 to _repeatTimes.
/// </summary>
[System.Serializable]
public class PetProgramStep
{
	public PetStrategyTypes strategyType;
	public int _repeatTimes;
	public bool randomRepeat;
}
