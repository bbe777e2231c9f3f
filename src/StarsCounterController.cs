using UnityEngine;

using Service;

/// <summary>
/// Shows collected crystals against the level's maximum stars.
/// </summary>
[AddComponentMenu("Game/Guis/Controllers/Stars Counter Controller")]
public class StarsCounterController : MonoBehaviour
{
	public UISlider slider;

	// If the script inited
	private bool _inited = false;
	// Max value of stars counter
	private int _nos = 0;
	
	private void Start()
	{
		this._InitSlider();
	}
	
	private void _InitSlider()
	{
		// Mended: nothing set _inited, so Update never moved the slider.
		this._inited = true;
	}
	
	private void Update()
	{
		if (!this._inited)
		{
			return;
		}
		
		if (this._nos != GameService.instance.questManager.levelMaxStars)
		{
			// Mended: a slider of n steps has n positions, 0 to max needs max + 1; with max steps 4 of
			// 10 crystals showed as 4/9.
			this._nos = GameService.instance.questManager.levelMaxStars;
			this.slider.numberOfSteps = this._nos + 1;
		}

		// Zero maximum would divide by zero, so the value is left unchanged.
		if (this._nos != 0)
		{
			this.slider.sliderValue = GameService.instance.gameProgress.profile.profileProgress.progressData.crystals
				/ System.Convert.ToSingle(this._nos);
		}		
	}
}
