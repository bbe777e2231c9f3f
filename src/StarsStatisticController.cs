/*
 * Runs a star timer bar that drains from full as quest time passes, and takes away the gold,
 * silver and bronze stars in turn as each time limit runs out. The bar is split into gold, silver
 * and bronze shares plus a remaining estimate share. Init sets the limits and the start time.
 * Update measures time from _accTime, which moves forward by each expired limit so the next phase
 * counts from zero, while _accPart adds up the shares of the finished phases.
 */
using UnityEngine;

[AddComponentMenu("Game/Guis/Controllers/Stars Statistic Controller")]
public class StarsStatisticController : MonoBehaviour
{
	public UISlider slider;
	public GameObject goldStar, silverStar, bronzeStar;

	public float sliderGoldPart = 0.3f;
	public float sliderSilverPart = 0.3f;
	public float sliderBronzePart = 0.3f;
	/// <summary>
	/// Whatever the three star shares leave, 0.1 with the defaults; computed in _Init.
	/// </summary>
	private float _sliderEstimatePart;

	public Vector3 showStarScale = new Vector3(33, 35, 1);

	private bool
		_gold = true,
		_silver = true,
		_bronze = true;

	private float
		_relativeGoldTimeInSeconds,
		_relativeSilverTimeInSeconds,
		_relativeBronzeTimeInSeconds;

	private float _relativeEstimateTimeInSeconds = 1f;

	/// <summary>
	/// -1 means not started: Update does nothing until Init or the setter gives a start time.
	/// </summary>
	private float _accTime = -1f;
	public float accTime
	{
		get
		{
			return this._accTime;
		}
		set
		{
			this._accTime = value;
		}
	}

	/// <summary>
	/// _accPart is the share used by finished phases; _v is the drained fraction, and the slider
	/// shows 1 minus it.
	/// </summary>
	private float _accPart;
	private float _v = 0f;

	public float relativeGoldTimeInSeconds
	{
		get
		{
			return this._relativeGoldTimeInSeconds;
		}
		set
		{
			this._relativeGoldTimeInSeconds = value;
		}
	}
	public float relativeSilverTimeInSeconds
	{
		get
		{
			return this._relativeSilverTimeInSeconds;
		}
		set
		{
			this._relativeSilverTimeInSeconds = value;
		}
	}
	public float relativeBronzeTimeInSeconds
	{
		get
		{
			return this._relativeBronzeTimeInSeconds;
		}
		set
		{
			this._relativeBronzeTimeInSeconds = value;
		}
	}

	/// <summary>
	/// Initializes the settings.
	/// </summary>
	/// <param name='goldTime'>
	/// Gold time. -1f means ignore this option.
	/// </param>
	/// <param name='silverTime'>
	/// Silver time. -1f means ignore this option.
	/// </param>
	/// <param name='questStartTime'>
	/// Quest start time.
	/// </param>
	public void Init(float goldTime, float silverTime, float bronzeTime, float questStartTime)
	{
		this._relativeGoldTimeInSeconds = goldTime;
		this._relativeSilverTimeInSeconds = silverTime;
		this._relativeBronzeTimeInSeconds = bronzeTime;
		this._accTime = questStartTime;
		this._accPart = 0f;
		this._v = 0f;

		this.ShowGold(true);
		this.ShowSilver(true);
		this.ShowBronze(true);
		this.slider.sliderValue = 1f;

		this._Init();
	}

	public void ShowGold(bool show)
	{
		if (!show)
		{
			// Only hiding a star notifies the emotion controller; showing one does not.
			EmotionController.Instance.OnFirstStarDown();
		}
		this._gold = show;
		this._ShowStar(this.goldStar, show);
	}

	public void ShowSilver(bool show)
	{
		if (!show)
		{
			EmotionController.Instance.OnSecondStarDown();
		}		
		this._silver = show;
		this._ShowStar(this.silverStar, show);
	}

	public void ShowBronze(bool show)
	{
		if (!show)
		{
			EmotionController.Instance.OnThirdStarDown();
		}		
		this._bronze = show;
		this._ShowStar(this.bronzeStar, show);
	}

	private void _Init()
	{
		// The shares are meant to sum to at most 1; for example 0.3 each leaves 0.1 for the
		// estimate phase.
		this._sliderEstimatePart = 1f - (this.sliderGoldPart + this.sliderSilverPart + this.sliderBronzePart);
	}

	private void _ShowStar(GameObject star, bool show)
	{
		if (show)
		{
			star.transform.localScale = this.showStarScale;
		}
		else
		{
			star.transform.localScale = GuiWindowManager.__vectorAlmostZero;
		}
	}

	void Start()
	{
		this.slider.numberOfSteps = 100;
		this.slider.sliderValue = 1f;

		this._Init();
	}
	
	void Update ()
	{
		if (this._accTime == -1f)
		{
			return;
		}

		float diff = Service.GameService.instance.currentTime - this._accTime;

		if (this._gold)
		{
			if (this.relativeGoldTimeInSeconds != -1f)
			{
				// With a gold limit of 30 s and a share of 0.3, at 15 s in: _v = 15 / 30 * 0.3 =
				// 0.15, so the slider shows 0.85.
				if (diff < this.relativeGoldTimeInSeconds)
				{
					this._v = diff
							/ this.relativeGoldTimeInSeconds
							* this.sliderGoldPart;
				}
				else
				{
					this.ShowGold(false);
					// Moving the start by the gold limit makes silver count from zero on the next
					// frame; _v is not changed on this frame.
					this._accTime += this._relativeGoldTimeInSeconds;
					this._accPart += this.sliderGoldPart;
				}
			}
		}
		else if (this._silver)
		{
			if (this._relativeSilverTimeInSeconds != -1f)
			{
				if (diff < this._relativeSilverTimeInSeconds)
				{
					// Adds the finished gold share: at a silver limit of 20 s, 10 s in, _v = 0.5 *
					// 0.3 + 0.3 = 0.45.
					this._v = diff
							/ this._relativeSilverTimeInSeconds
							* this.sliderSilverPart + this._accPart;
				}
				else
				{
					this.ShowSilver(false);
					this._accTime += this._relativeSilverTimeInSeconds;
					this._accPart += this.sliderSilverPart;
				}
			}
		}
		else if (this._bronze)
		{
			if (this._relativeBronzeTimeInSeconds != -1f)
			{
				if (diff < this._relativeBronzeTimeInSeconds)
				{
					this._v = diff
							/ this._relativeBronzeTimeInSeconds
							* this.sliderBronzePart + this._accPart;
				}
				else
				{
					this.ShowBronze(false);
					this._accTime += this._relativeBronzeTimeInSeconds;
					this._accPart += this.sliderBronzePart;
				}
			}
		}
		else if (diff < this._relativeEstimateTimeInSeconds)
		{
			this._v = diff
					/ this._relativeEstimateTimeInSeconds
					* this._sliderEstimatePart + this._accPart;
		}
		else
		{
			this._v = 1f;
		}

		this.slider.sliderValue = 1f - this._v;
	}
}
