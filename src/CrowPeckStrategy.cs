/*
 * Times a peck: _Update adds frame time and completes once the elapsed time minus the compensation
 * reaches _time, and each AdditionalAction adds _timeDelta to the compensation. With time 3 and
 * delta 1, two hits make it last 5.
 */
using UnityEngine;

public class CrowPeckStrategy : PetStrategy
{
	private float _time = 10f;
	
	private IPetCrow _crow;
	
	protected PetCrow crow;
	
	private float _timeDelta;
	private float _timeCompensation;
	private float _timeCounter;
	
	public CrowPeckStrategy()
	{
	}
	
	public override PetStrategyTypes type
	{
		get
		{
			return PetStrategyTypes.CrowPeck;
		}
	}
	
	public override void AdditionalAction()
	{
		this._timeCompensation += this._timeDelta;
	}
	
	public bool Init(float time, float timeDelta)
	{
		this._time = time;
		this._timeDelta = timeDelta;
		this._timeCompensation = 0f;
		this._timeCounter = 0f;
		return true;
	}
	
	protected override void _Update()
	{
		this._timeCounter += Time.deltaTime;
		if ((this._timeCounter - this._timeCompensation) >= this._time)
		{
			Complete();
		}
	}
}
