/*
 * Drives one crow through its raid by chaining four strategy objects made on Activate: fly to the
 * roof, idle, attack and fly away. _StartNextProgram picks the next strategy from the type of the
 * current one and whether it completed, and deactivates the crow when none is picked or the pick
 * fails to init. Left clicks become hits that reach the running strategy's AdditionalAction, then
 * scare the crow; after enough scares the crow is kicked away, which routes it off the roof.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Service;

public partial class PetCrow : Pet, IPetCrow
{
	public MouseDispatcher inputDispather;

	/// <summary>
	/// Made once per activation by _SetupStrategies and reused for every raid cycle.
	/// </summary>
	private PetStrategy _start;
	private PetStrategy _fromRoof;
	private PetStrategy _attacking;
	private PetStrategy _idle;

	public Dictionary<CrowAnimationType, CrowAnimationSettings> animationData;

	private int _baseLayer = 0;
		
	private CrowDescriptorData _data;

	private CrowRuntimeData _runtimeData = new CrowRuntimeData();

	/// <summary>
	/// Set by CrowMovingToRoofStrategy._Stop; idle turns into a fly-off once timeToRunAway has
	/// passed since then.
	/// </summary>
	public float crowMoveToRoofTime = 0;

	/// <summary>
	/// Set when the crow switches to _attacking; attacks repeat until movingAroundTimeOut has
	/// passed since then.
	/// </summary>
	private float crowLastAttackTime;

	public GameObject shadowPrefab;

	public GameObject shadow;

	private event DeactivateCrowHandler _onDeactivate;

	public DeactivateCrowHandler onDeactivate
	{
		get { return _onDeactivate; }
		set { _onDeactivate = value; }
	}
	
	public CrowRuntimeData runtimeData { get { return _runtimeData; } }

	public uint uid
	{
		get { return _runtimeData.uid; }
		set { _runtimeData.uid = value; }
	}
    
	public int index
	{
		get { return _runtimeData.index; }
		set { _runtimeData.index = value; }
	}
    
	public bool isNormal
	{
		get { return _runtimeData.isNormal; }
		set { _runtimeData.isNormal = value; }
	}
    
	public CrowDescriptorData data
	{
		get
		{
			// Without assigned data, the crow runs on the field defaults.
			if(_data == null)
			{
				_data = new CrowDescriptorData();
			}
			return _data;
		}
		set { _data = value; }
	}
    
	public bool flying { get { return _runtimeData.flying; } }

	public void KickAway()
	{
		// The flag is set before the stop, so that _BrokenWorkflow, which checks it first, picks
		// _fromRoof.
		if(busy == false)
		{
			return;
		}
		_runtimeData.kickAway = true;
		this._currentPetStrategy.Stop();
    }

	/// <summary>
	/// Records the strategy as current and gives moving, peck and bite strategies their clip name,
	/// keeping the old name in previousPrefix. An unchanged name only unpauses the animation, while
	/// a new one also starts it looping.
	/// </summary>
	public override void Init (PetStrategy strategy){

		this._currentPetStrategy = strategy;

		switch(strategy.type)
		{
		case PetStrategyTypes.CrowMoving:
			this._InitCrowMoving((strategy as CrowMovingStrategy));
			break;
		case PetStrategyTypes.CrowPeck:
			this._InitCrowPeck((strategy as CrowPeckStrategy));
			break;
		case PetStrategyTypes.CrowMovingToRoof:
		case PetStrategyTypes.CrowMovingFromRoof:
		case PetStrategyTypes.CrowRandomMoving:
		case PetStrategyTypes.CrowMovingToTargetPlant:
			this._InitCrowMovingTarget((strategy as CrowMovingStrategy));
			break;
		case PetStrategyTypes.CrowAttackPeck:
			this._InitCrowAttackPeck((strategy as CrowAttackPeckStrategy));
			break;
		}
		
		// Strategies without a clip name leave the animation as it is.
		if(string.IsNullOrEmpty(_currentPetStrategy.animationPrefix)) {return;}

		if(runtimeData.previousPrefix == _currentPetStrategy.animationPrefix)
		{
			UnpauseAnimation();
		}
		else
		{
			UnpauseAnimation();
			this._animationController.PlayAnimation(this._currentPetStrategy.animationPrefix, true, 1f);
		}
	}
    
	public override void Activate()
	{
		base.Activate();
		if(inputDispather != null)
		{
			inputDispather.onClick += this._ClickHandler;
		}
		_SetupStrategies();
		_StartNextProgram();
	}

	public override void Deactivate()
	{
		base.Deactivate();
		if(inputDispather != null)
		{
			inputDispather.onClick -= this._ClickHandler;
		}
		_Reset();

		if(_onDeactivate != null)
		{
			_onDeactivate(this);
		}
	}

	#region protected virtual methods
	
	protected override bool _StartNextProgram ()
	{
		if(_currentPetStrategy == null)
		{
			// First run: there is no current strategy, so the roof approach in _start begins.
			if(this._start.Init(this))
			{
				this.AddHandlers(this._start);
				this._start.Start();
				return true;
			}
		}
		else
		{
			PetStrategy strategy = null;
			if(_currentPetStrategy.completed)
			{
				strategy = _NormalWorkflow();
			}
			else
			{
				strategy = _BrokenWorkflow();
			}
			
			// No next strategy, or one that fails to init, ends the raid with Deactivate.
			if(strategy == null) {Deactivate(); return false; }
			
			// Going on the attack from anything else starts the movingAroundTimeOut clock.
			if(strategy == _attacking && _currentPetStrategy != _attacking)
			{
				crowLastAttackTime = GameService.instance.currentTime;
			}

			if(strategy.Init(this) == false) { Deactivate(); return false; }
			
			AddHandlers(strategy);

			_currentPetStrategy = strategy;
			
			_currentPetStrategy.Start();
			
			return true;
		}
		return false;
	}
	
	private PetStrategy _NormalWorkflow()
	{
		switch(_currentPetStrategy.type)
		{
		case PetStrategyTypes.CrowMovingToRoof:
			return _idle;
		
		case PetStrategyTypes.CrowAtackingProgram:
			// With movingAroundTimeOut 15 and an attack begun at time 100, a completed attack at
			// 116 goes to idle, while one at 110 attacks again.
			if(GameService.instance.currentTime - crowLastAttackTime > data.movingAroundTimeOut)
			{
				return _idle;
			}
			return _attacking;

		case PetStrategyTypes.CrowIdleProgram:
			if(GameService.instance.currentTime - crowMoveToRoofTime > data.timeToRunAway)
			{
				return _fromRoof;
			}

			// Random.value lies in 0..1, so value runs 0..100; attackingChance 30 gives an attack
			// for values 0 to 29.
			int value = (int)(UnityEngine.Random.value * 100f);

			return value < data.attackingChance ? _attacking : _idle;

		case PetStrategyTypes.CrowMovingFromRoofProgram:
			// A kicked-away crow ends its raid off the roof; one that left by itself comes back.
			return _runtimeData.kickAway ? null : _start;
		}

		// Unknown types give null, which makes the caller deactivate the crow.
		Debug.LogError("Not implemented");
		return null;
	}
	
	private PetStrategy _BrokenWorkflow()
	{
		// A kick-away overrides the type and sends the crow off.
		if(_runtimeData.kickAway)
		{
			return _fromRoof;
		}
		
		switch(_currentPetStrategy.type)
		{
		case PetStrategyTypes.CrowMovingToRoof:
			return _idle;
			
		case PetStrategyTypes.CrowAtackingProgram:
			return _idle;
			
		case PetStrategyTypes.CrowIdleProgram:
			// An idle run cut short, for example by a scare, goes straight to an attack.
			return _attacking;
			
		case PetStrategyTypes.CrowMovingFromRoofProgram:
			return _fromRoof;
		}
		
		Debug.LogError("Not implemented");
		return null;
	}

	private void _SetupStrategies()
	{
		PetStrategyFactory factory = PetStrategyFactory.instance;
		PetStrategyCreator creator = new PetStrategyCreator(factory.CreatePetStrategy);
		// _start is the roof-approach strategy itself, and its type CrowMovingToRoof is what both
		// workflows match.
		_start = creator(this, PetStrategyTypes.CrowMovingToRoof, null);
		_fromRoof = creator(this, PetStrategyTypes.CrowMovingFromRoofProgram, null);
		_attacking = creator(this, PetStrategyTypes.CrowAtackingProgram, null);
		_idle = creator(this, PetStrategyTypes.CrowIdleProgram, null);
	}

	/// <summary>
	/// Flags such as flying and previousPrefix are left untouched.
	/// </summary>
	private void _Reset()
	{
		runtimeData.kickAway = false;
		runtimeData.hitsCounter = 0;
		runtimeData.index = -1;
		runtimeData.isNormal = false;
		runtimeData.scaredCounter = 0;
		runtimeData.ticket = null;
		runtimeData.ticketUid = -1;
		runtimeData.timeLastHit = -1;
		runtimeData.attackingCounter = 0;
	}

	private void _InitCrowMoving(CrowMovingStrategy strategy)
	{

	}
	
	private void _InitCrowPeck(CrowPeckStrategy strategy)
	{
		// Keeps the strategy's previous name so that Init can tell whether the clip changes.
		runtimeData.previousPrefix = strategy.animationPrefix;
		strategy.animationPrefix = animationData[CrowAnimationType.FLY_START].GetAnimationClip().name;
	}
	
	private void _InitCrowMovingTarget(CrowMovingStrategy strategy)
	{
		runtimeData.previousPrefix = strategy.animationPrefix;
		strategy.animationPrefix = animationData[CrowAnimationType.FLY_IDLE].GetAnimationClip().name;
	}
	
	private void _InitCrowAttackPeck(CrowAttackPeckStrategy strategy)
	{
		runtimeData.previousPrefix = strategy.animationPrefix;
		strategy.animationPrefix = animationData[CrowAnimationType.BITE].GetAnimationClip().name;
	}
	
	private void _ClickHandler(int mBtnIndex)
	{
		// Only the primary button (index 0) hits.
		if(mBtnIndex != 0)
		{
			return;
		}
		if(_CanHit() == false)
		{
			return;
		}

		Hit();
	}

	private bool _CanHit()
	{
		// No hits while flying off or during a scare.
		if(runtimeData.movingFromRoof || runtimeData.scaring)
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// A click on the crow. Hits closer together than minIntervalBetweenHits count once. Each hit
	/// gives the running strategy its additional action, and every hitsToScare hits scare the crow.
	/// </summary>
	public void Hit()
	{
		float now = GameService.instance.currentTime;
		// A timeLastHit of -1 lets the first hit through; with minIntervalBetweenHits 0.5, clicks
		// at 10.0 and 10.3 count once.
		if(runtimeData.timeLastHit >= 0 && now - runtimeData.timeLastHit < data.minIntervalBetweenHits)
		{
			return;
		}
		runtimeData.timeLastHit = now;
		runtimeData.hitsCounter++;

		_currentPetStrategy.AdditionalAction();

		// With hitsToScare 2, every second accepted hit scares, and the counter restarts.
		if(runtimeData.hitsCounter < data.hitsToScare)
		{
			return;
		}
		runtimeData.hitsCounter = 0;
		StartCoroutine(_Scare());
	}

	/// <summary>
	/// The crow jumps up and is airborne afterwards; clicks are ignored while the scare clip plays
	/// for scaringMovingTime, then enough scares kick it away.
	/// </summary>
	private IEnumerator _Scare()
	{
		runtimeData.scaring = true;
		runtimeData.isScared = true;
		runtimeData.scaredCounter++;
		PlayAnimation(animationData[CrowAnimationType.SCARE].GetAnimationClip().name, false, 1f);

		// The wait ends early once runtimeData.isBroken is set.
		yield return StartCoroutine(_BreakableTime(data.scaringMovingTime));

		runtimeData.scaring = false;
		_CheckKickAway();
	}

	private void _CheckKickAway()
	{
		// With scaredToKickAway 1, the first scare kicks the crow away; below the limit, the
		// current strategy is stopped without completing instead.
		if(_runtimeData.scaredCounter >= data.scaredToKickAway)
		{
			_runtimeData.scaredCounter = 0;
			KickAway();
		}
		else
		{
			_currentPetStrategy.Stop();
		}
	}
	
	private IEnumerator _BreakableTime(float time)
	{
		float timeCounter = 0f;
		while(true)
		{
			// Yields before counting, so even a zero time waits one frame.
			yield return null;
			timeCounter += Time.deltaTime;
			if(timeCounter >= time || runtimeData.isBroken) { break;}
		}
	}
	
	protected override void _Update ()
	{
		base._Update ();

		if(_currentPetStrategy != null && _currentPetStrategy.started && !_currentPetStrategy.stopped)
		{
			_currentPetStrategy.Update ();
		}
	}
	
	protected override void _Awake ()
	{
		base._Awake ();
		
		// Outside dev these fields are left to LinkStageInit and ComponentStageInit, which set the
		// same ones.
		if(Service.ContextService.dev == false)
		{
			return;
		}
		
		_baseLayer = gameObject.layer;

		if(this.inputDispather == null)
		{
			this.inputDispather = GetComponent<MouseDispatcher>();
		}
	}
	
	protected override void _Start ()
	{
		base._Start();
	}

	public override void LinkStageInit ()
	{
		base.LinkStageInit ();
		
		if(this.inputDispather == null)
		{
			this.inputDispather = GetComponent<MouseDispatcher>();
		}
	}
	
	public override void ComponentStageInit ()
	{
		base.ComponentStageInit ();
		
		_baseLayer = gameObject.layer;
	}
	#endregion
	
	/// <summary>
	/// Matches PetStrategyFactory.CreatePetStrategy, which _SetupStrategies wraps.
	/// </summary>
	private delegate PetStrategy PetStrategyCreator(Pet pet, PetStrategyTypes type, PetProgramStep step);
	
	public delegate void DeactivateCrowHandler(PetCrow crow);
}
