/*
 * Shows the time left on a level in a label and ends the level when the inherited timer runs out.
 * It registers itself with the game service in _Awake and unregisters in _OnDestroy, and hides the
 * label in _Start. Each redraw writes endValue minus timeCounter, and the finish event calls
 * LevelCompleted(false) and restores the label colour. Update stops the remind and pauses the
 * audio when the game mode is not allowed.
 */
using UnityEngine;
using Service;

public class LevelTimeController : TimeController
{
	public UILabel labelTime;
	public UISprite spriteBackground;
	public AudioSource curAudioSource;
	public RemindDescriptor timeRemind;		
	public FromToCounterEffect fromToCounter;
	
	bool _timeRemindAnimating;
	
	bool paused;		
	
	Color _baseTimeColor;
	
	public void Show(bool show)
	{
		labelTime.enabled = show;
	}
	
	protected override void Update ()
	{
		base.Update();                      
        
        // When the game mode is outside allowedGameModes and the reminder is animating, the remind
        // is stopped and the audio paused; the paused flag keeps this from repeating on later
        // frames.
        if (!IsAllowedGameMode(allowedGameModes))
        {
            if (_timeRemindAnimating && !paused)
            {
                paused = true;

                Service.GameService.instance.gameWorkflow.StopRemind();

                if (curAudioSource.isPlaying)
                {
                    curAudioSource.Pause();
                }
            }
        }			
	}
	
	/// <summary>
	/// Redraws the time left as the level runs.
	/// </summary>
	public override void UpdateView()
	{
		_CustomInitView(true);
	}
	
	protected override void _CustomInitView(bool inited)
	{
		if(!inited)
		{
			return;	
		}
		
		// Example: with endValue 60 and timeCounter 45.5, timeToString2 formats the 14.5 left.
		labelTime.text = GuiManager.timeToString2(endValue - timeCounter);
	}

	protected override void _CustomAfterStartEvent()
	{
		_timeRemindAnimating = false;
	}
	
	protected override void _CustomAfterFinishEvent()
	{
		Service.GameService.instance.gameWorkflow.LevelCompleted(false);
		
		labelTime.color = _baseTimeColor;
	}

	protected override void _Awake()
	{
		base._Awake();
		
		Service.GameService.instance.levelTimeController = this;
		
		// Captured here so the finish handler can put back the label's original colour.
		_baseTimeColor = labelTime.color;
	}

	protected override void _Start()
	{
		base._Start();
		
		Show(false);
	}
	
	protected override void _OnDestroy()
	{
		Service.GameService.instance.levelTimeController = null;
		
		base._OnDestroy();
	}
}
