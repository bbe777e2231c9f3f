/*
 * Maps a descriptor's state type to the matching state class, then wires the new state to its
 * manager and descriptor and stores the index as the descriptor's uid.
 */
using UnityEngine;

public sealed class StateFactory
{
	#region System logic
	public static BaseState	CreateState(int uid, PlantStateDescriptor stateDescriptor, PlantStateManager stateManager)
	{
		BaseState	bs = null;
		
		switch (stateDescriptor.stateType)
		{
		case PlantStateTypes.Grow:		bs = CreateState<GrowState>();		break;
		case PlantStateTypes.GatherFruit:	bs = CreateState<GatherFruitState>();		break;
		case PlantStateTypes.NeedWater:	bs = CreateState<NeedWaterState>();	break;
		case PlantStateTypes.Weed:		bs = CreateState<WeedState>();		break;
		case PlantStateTypes.NeedSoil:	bs = CreateState<NeedSoilState>();	break;
		}
		
		// A type with no case leaves bs null, and this line then throws a NullReferenceException.
		bs.stateManager = stateManager;
		bs.stateDescriptor = stateDescriptor;
		bs.stateDescriptor.uid = uid;
		
		return bs;
	}
	
	public static T CreateState<T>() where T : BaseState, new()
	{
		return new T();
	}
	#endregion
}
