/*
 * Serializable step with a type, a name and a wait in seconds (default 1); the copy constructor
 * duplicates all three fields.
 */
using System;
using UnityEngine;

[Serializable]
public class CartoonStep
{	
	public CartoonStepTypes       stepType;
	
	public string name            = string.Empty;
	public float waitingTimeInSeconds = 1;
	
	public CartoonStep(){}
	
	public CartoonStep( CartoonStep step )
	{
		name               = step.name;
		waitingTimeInSeconds  = step.waitingTimeInSeconds;
		stepType           = step.stepType;
	}
}
