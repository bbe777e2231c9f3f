/*
 * Decides whether a single fruit type is accepted, and registers itself in shared data as
 * fruitConstraintsController.
 */
using UnityEngine;
using System.Collections.Generic;

public class FruitConstraintsController : BaseBehaviour
{
	public List<Service.FruitTypes> allowedFruits;
	public List<Service.FruitTypes> disallowedFruits;

	
	/// <summary>
	/// Disallowed wins: a listed fruit or an Any entry there rejects the fruit; otherwise the fruit
	/// or Any in allowedFruits accepts it, and anything else gives false.
	/// </summary>
	public bool IsAllowedFruit(Service.FruitTypes fruit)
	{
		if (disallowedFruits.Contains(fruit))
		{
			return false;
		}
		
		if (disallowedFruits.Contains(Service.FruitTypes.Any))
		{
			return false;
		}
		
		if (allowedFruits.Contains(fruit))
		{
			return true;
		}
		
		if (allowedFruits.Contains(Service.FruitTypes.Any))
		{
			return true;
		}
		
		return false;
	}




	#region LIFECYCLE
	protected override void OnResolveSharedData (SharedData sharedData)
	{
		base.OnResolveSharedData (sharedData);
		
    	sharedData.fruitConstraintsController = this;
	}
	#endregion
}
