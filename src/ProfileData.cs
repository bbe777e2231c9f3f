/*
 * Binds a UILabel to one profile value picked by type: the profile name, level money, crystals,
 * money box or statistic money. Awake calls Init, which subscribes to the matching gameProgress
 * dispatcher event, reads the starting value from saved progress and writes the label; OnDestroy
 * unsubscribes. Money and crystal events add the difference between old and new value to
 * viewValue. Its setter either lets fromToCounterEffect animate the label or writes the rounded
 * number at once. A freeze counter suspends these updates, and the money and crystals kinds
 * register themselves on GameService as its displays.
 */
using UnityEngine;

public class ProfileData : MonoBehaviour
{
	public ProfileDataTypes type;

	public Transform effectParent;

	public Color addColor = Color.green;

	public Color subColor = Color.red;

	public float hideTime = 2f;

	public FromToCounterEffect fromToCounterEffect;

	public RemindDescriptor remindDescriptor;

	[HideInInspector]
	public bool _freeze;

	[HideInInspector]
	public float _lastNewValue;

	[HideInInspector]
	public int _freezeCounter;

	[HideInInspector]
	public float _viewValue;

	[HideInInspector]
	public UILabel label;

	private bool _inited;

	private bool _reminding;

	private bool _handlersWereAdded;

	private Transform _cachedTransform;

	public Transform cachedTransform
	{
		get
		{
			if (_cachedTransform == null)
			{
				_cachedTransform = transform;
			}
			return _cachedTransform;
		}
	}

	/// <summary>
	/// Freeze requests nest: each true adds one, each false takes one, and the count never goes
	/// below zero. The label stays frozen while the count is above zero, so true, true, false
	/// leaves it at 1 and still frozen.
	/// </summary>
	public bool freeze
	{
		get
		{
			return _freeze;
		}
		set
		{
			if (value)
			{
				_freezeCounter++;
			}
			else
			{
				_freezeCounter--;
			}
			if (_freezeCounter < 0)
			{
				_freezeCounter = 0;
			}
			if (_freezeCounter == 0)
			{
				_freeze = false;
			}
			else
			{
				_freeze = true;
			}
		}
	}

	public float viewValue
	{
		get
		{
			return _viewValue;
		}
		set
		{
			// The counter, when there is one, counts the label up to the new value.
			float from = _viewValue;
			_viewValue = value;
			// If there is no counter, or StartStopStartCounter returns false, the label is set
			// straight away instead.
			if (fromToCounterEffect == null || !fromToCounterEffect.StartStopStartCounter(from, value))
				UpdateLabel();
		}
	}

	public void UpdateLabel()
	{
		// Mathf.RoundToInt rounds halves to the even number, so 2.5 shows "2" and 3.5 shows "4".
		_UpdateLabel(Mathf.RoundToInt(_viewValue).ToString());
	}

	public void Init()
	{
		// Init runs its body only once; calls after the first, including the one from Awake,
		// return here.
		if (_inited)
		{
			return;
		}
		// Handlers are attached before label is fetched; _UpdateLabel skips while label is null,
		// so an early event only changes _viewValue.
		_Handlers(true);
		_inited = true;
		label = GetComponent<UILabel>();
		switch (type)
		{
		case ProfileDataTypes.ProfileName:
			OnProfileChanged(Service.ProfileDataTypes_.Profile);
			break;
		case ProfileDataTypes.ProfileMoney:
		// The money-change kind shares the money kind's starting value, its event and its slot as
		// moneyProfileData.
		case ProfileDataTypes.ProfileMoneyChange:
			Service.GameService.instance.moneyProfileData = this;
			// This reads the current level's money, the same value whose Level_Money event
			// _Handlers subscribes to.
			_viewValue = Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.money;
			_UpdateLabel(Mathf.RoundToInt(_viewValue).ToString());
			break;
		case ProfileDataTypes.ProfileStars:
			Service.GameService.instance.crystalsProfileData = this;
			_viewValue = Service.GameService.instance.gameProgress.profile.profileProgress.progressData.crystals;
			_UpdateLabel(Mathf.RoundToInt(_viewValue).ToString());
			break;
		case ProfileDataTypes.ProfileStatisticMoney:
			// _Handlers subscribes nothing for statistic money, so it starts at zero and is
			// changed only through viewValue.
			_viewValue = 0f;
			_UpdateLabel("0");
			// _reminding is set only for statistic money and the money box; StopReminding clears
			// it.
			_reminding = true;
			break;
		case ProfileDataTypes.ProfileMoneyBox:
			_viewValue = Service.GameService.instance.gameProgress.profile.profileProgress.progressData.moneyBox;
			_UpdateLabel(Mathf.RoundToInt(_viewValue).ToString());
			_reminding = true;
			break;
		}
	}

	private void _Handlers(bool addHandlers)
	{
		// The flag makes adding and removing idempotent, so a repeated add never subscribes a
		// handler twice.
		if (addHandlers == _handlersWereAdded)
		{
			return;
		}
		_handlersWereAdded = addHandlers;
		if (addHandlers)
		{
			switch (type)
			{
			case ProfileDataTypes.ProfileName:
				// Both Profile and Level changes rewrite the label with the profile's name.
				Service.GameService.instance.gameProgress.eventDispatcher[Service.ProfileDataTypes_.Profile] += OnProfileChanged;
				Service.GameService.instance.gameProgress.eventDispatcher[Service.ProfileDataTypes_.Level] += OnProfileChanged;
				break;
			case ProfileDataTypes.ProfileMoneyChange:
			case ProfileDataTypes.ProfileMoney:
				Service.GameService.instance.gameProgress.eventDispatcher[Service.DigitalDataTypes.Level_Money] += OnMoneyChanges;
				break;
			case ProfileDataTypes.ProfileStars:
				Service.GameService.instance.gameProgress.eventDispatcher[Service.DigitalDataTypes.Profile_Crystals] += OnCrystalsChanges;
				break;
			case ProfileDataTypes.ProfileMoneyBox:
				// The money box shares OnMoneyChanges, but since it is not ProfileMoney it only
				// shifts viewValue, with no currency effect.
				Service.GameService.instance.gameProgress.eventDispatcher[Service.DigitalDataTypes.Profile_MoneyBox] += OnMoneyChanges;
				break;
			}
			return;
		}
		switch (type)
		{
		case ProfileDataTypes.ProfileName:
			Service.GameService.instance.gameProgress.eventDispatcher[Service.ProfileDataTypes_.Profile] -= OnProfileChanged;
			Service.GameService.instance.gameProgress.eventDispatcher[Service.ProfileDataTypes_.Level] -= OnProfileChanged;
			break;
		case ProfileDataTypes.ProfileMoneyChange:
		case ProfileDataTypes.ProfileMoney:
			Service.GameService.instance.gameProgress.eventDispatcher[Service.DigitalDataTypes.Level_Money] -= OnMoneyChanges;
			break;
		case ProfileDataTypes.ProfileStars:
			Service.GameService.instance.gameProgress.eventDispatcher[Service.DigitalDataTypes.Profile_Crystals] -= OnCrystalsChanges;
			break;
		case ProfileDataTypes.ProfileMoneyBox:
			Service.GameService.instance.gameProgress.eventDispatcher[Service.DigitalDataTypes.Profile_MoneyBox] -= OnMoneyChanges;
			break;
		}
	}

	private void _UpdateLabel(string text)
	{
		// The text is assigned only when it differs from what is shown.
		if (label != null && label.text != text)
		{
			label.text = text;
		}
	}

	private void OnProfileChanged(Service.ProfileDataTypes_ dataType)
	{
		_UpdateLabel(Service.GameService.instance.gameProgress.profile.descriptor.name);
	}

	private void OnLevelChanged()
	{
	}

	/// <summary>
	/// Adds the delta to the shown value and the label, e.g. a change from 100 to 150 adds 50.
	/// </summary>
	private void OnMoneyChanges(Service.DigitalDataTypes dataType, float oldValue, float newValue)
	{
		_lastNewValue = newValue;
		// While frozen, the change is not added to viewValue; only _lastNewValue keeps the newest
		// total.
		if (freeze)
		{
			_lastNewValue = newValue;
			return;
		}
		// The money-added effect plays only on an increase and only when an effect parent is set.
		if (oldValue < newValue && effectParent != null)
		{
			Service.GameService.instance.effectManager.PlayEffect(EffectTypes.MoneyAdded, effectParent, true);
		}
		if (type == ProfileDataTypes.ProfileMoney)
		{
			viewValue += newValue - oldValue;
			// The effect gets the rounded delta: a change from 100 to 149.6 passes 50.
			Service.GameService.instance.effectManager.PlayCurrencyChangeEffect(Mathf.RoundToInt(newValue - oldValue), Service.CurrencyTypes.Money, true, false, false, false, cachedTransform, false);
		}
		else
		{
			viewValue += newValue - oldValue;
		}
	}

	private void OnCrystalsChanges(Service.DigitalDataTypes dataType, float oldValue, float newValue)
	{
		if (freeze)
		{
			_lastNewValue = newValue;
			return;
		}
		if (oldValue < newValue && effectParent != null)
		{
			Service.GameService.instance.effectManager.PlayEffect(EffectTypes.MoneyAdded, effectParent, true);
		}
		// Only the stars kind, the one subscribed to crystal changes, moves its value and plays
		// the crystals effect.
		if (type == ProfileDataTypes.ProfileStars)
		{
			viewValue += newValue - oldValue;
			Service.GameService.instance.effectManager.PlayCurrencyChangeEffect(Mathf.RoundToInt(newValue - oldValue), Service.CurrencyTypes.Crystals, true, false, false, false, cachedTransform, false);
		}
	}

	private void Awake()
	{
		Init();
	}

	private void OnDestroy()
	{
		_Handlers(false);
	}

	private void StopReminding()
	{
		_reminding = false;
	}
}
