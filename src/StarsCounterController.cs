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
			// n steps give n positions, so 0 to max takes max + 1.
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
