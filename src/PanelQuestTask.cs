/*
 * Drives one quest task panel. Init switches the panel to a quest, fills the statistic label and
 * title icon, shows the time box when the quest has either time limit, and starts the star glint
 * cycle when the quest gives stars. Quest completion, timeout and data updates, plus clicks from
 * the mouse dispatcher, are wired through _Handlers_Dirty. Completion recolours the statistic
 * label, hides the boxes and plays an effect. Timeout marks the timeout checkbox and raises
 * onTimeoutQuestTask with this panel.
 */
using Service;
using System;
using UnityEngine;

public class PanelQuestTask : QuestTask {
	
	public delegate void TimeoutQuestTaskHandler(QuestTask task);
	private event TimeoutQuestTaskHandler _onTimeoutQuestTask = null;
	/// <summary>
	/// Assigning through this property replaces every listener on the private event rather than
	/// adding one. OnTimeoutQuest raises it with this panel.
	/// </summary>
	public TimeoutQuestTaskHandler onTimeoutQuestTask{
		get{
			return _onTimeoutQuestTask;
		}
		set{
			_onTimeoutQuestTask = value;
		}
	}
	
	public RemindDescriptor statisticRemind;
	public RemindDescriptor timeRemind;
	
	public GameObject targetRemindGameObject;
	public GameObject targetRemindGlowingLeftGameObject;
	public GameObject targetRemindGlowingRightGameObject;
	
	public TimeController glintTimeController;
	public UISpriteAnimation glintAnimation;
	
	public UISprite spriteBackground;
	
	public GameObject boxStatistic;
	public GameObject boxTime;
	
	public UILabel labelTime;
	
	public UICheckbox checkboxStar;
	public UICheckbox checkboxTimeout;
	
	public Color completedFontColor;
	
	public Transform effectParent;
	
	public MouseDispatcher inputDispatcher;
	
	public TutorialController tutorialController;
	
	public MovementController starMovementController;
	
	public float glintIntervalInSeconds = 10.0f;
	public float glintDuration = 1.0f;
	
	private GameObject _targetStar;
	/// <summary>
	/// Stays -1 until TimeRemindEndHandler stores the time a reminder ended.
	/// </summary>
	private float _lastRemindTime = -1f;
	private bool _questStarsTimeout;
	private bool _timeRemindAnimating;
	private int _glintFPS = -1;
	
    /// <summary>
    /// Fetched from the GUI manager on first read and cached.
    /// </summary>
    public GameObject targetStar {
        get {
            if (_targetStar == null) {
                _targetStar = GuiService.instance.guiManager.targetStar;
            }

            return _targetStar;
        }
    }
    
    /// <summary>
    /// Caches the animation's base frame rate on first read, before the glint code overwrites
    /// framesPerSecond with 0 or a scaled rate.
    /// </summary>
    private int glintFPS{
        get{
            if(_glintFPS == -1)
            {
                _glintFPS = glintAnimation.framesPerSecond;
            }
            return _glintFPS;
        }
    }

    /// <summary>
    /// Falls back to a MouseDispatcher on the same object and stores it in the public field, so
    /// GetComponent runs again only while none is found.
    /// </summary>
    private MouseDispatcher _inputDispatcher {
        get {
            if (inputDispatcher == null) {
                inputDispatcher = GetComponent<MouseDispatcher>();
            }

            return inputDispatcher;
        }
    }

	public override void Init(BaseQuest quest, int taskIndex){
		// Handlers are switched off while _quest still holds the previous quest, and switched back
		// on once it holds the new one.
		_Handlers(false);
		this._quest = quest;
        // Lets the quest refer to this panel's transform.
        _quest.view = cachedTransform;
		
		_timeRemindAnimating = false;
		
		_Handlers(true);
		
		labelStatistic.text = quest.statistic;
        
        spriteIcon.spriteName = quest.data.titleIconSpriteName;
        spriteIcon.MakePixelPerfect();
		
		checkboxComplete.isChecked = false;
		
		// Either kind of time limit needs the time box.
		boxTime.SetActiveRecursively(quest.data.limitedTime || quest.data.starsLimitedTime);

		if(quest.data.giveStars)
        {
			quest.animatingCrystals = true;
			if(checkboxStar != null)
            {
                // Reading glintFPS caches the base rate; the next line pauses the animation until
                // the first glint.
                glintAnimation.framesPerSecond = glintFPS;
                glintAnimation.framesPerSecond = 0;
				
				glintTimeController.onFinish += GlintPrepareToStartHandler;
				glintTimeController.StartTimer(0, glintIntervalInSeconds);
				
				checkboxStar.isChecked = true;
			}
		}
		else
        {
			// Without stars, the crystal animation flag is cleared while the star checkbox keeps
			// whatever state it had.
			quest.animatingCrystals = false;
		}
		
		if(checkboxTimeout != null)
		{
			checkboxTimeout.isChecked = false;
		}
		
		if(tutorialController != null)
        {
			// The tutorial numbers tasks from 1, so task index 0 becomes order 1.
			tutorialController.orderNumber = taskIndex + 1;
		}
	}
	
	/// <summary>
	/// Starts a glint lasting glintDuration at glintFPS / glintDuration fps, then hands the timer
	/// to GlintPrepareToFinishHandler. After completion it only unsubscribes.
	/// </summary>
	private void GlintPrepareToStartHandler(TimeController tc){
        
        if(!_quest.completed){
            tc.onFinish -= GlintPrepareToStartHandler;
            tc.onFinish += GlintPrepareToFinishHandler;
            glintAnimation.Reset();
            glintAnimation.framesPerSecond = Convert.ToInt32(glintFPS / glintDuration);
            tc.StartTimer(0, glintDuration);
        } else {
            tc.onFinish -= GlintPrepareToStartHandler;
        }
	}
	
	/// <summary>
	/// Pauses the glint and waits glintIntervalInSeconds before the next one. After completion it
	/// only unsubscribes, ending the cycle.
	/// </summary>
	private void GlintPrepareToFinishHandler(TimeController tc){
        
        if(!_quest.completed){
            tc.onFinish += GlintPrepareToStartHandler;
            tc.onFinish -= GlintPrepareToFinishHandler;
            glintAnimation.Reset();
            glintAnimation.framesPerSecond = 0;
            tc.StartTimer(0, glintIntervalInSeconds);
        } else {
            tc.onFinish -= GlintPrepareToFinishHandler;
        }
	}

	/// <summary>
	/// The add and remove branches touch the same three quest events and the click handler, so
	/// turning handlers off undoes exactly what turning them on added.
	/// </summary>
	protected override void _Handlers_Dirty(bool addHandlers) {
		if (addHandlers) {
			_quest.onCompleteQuest += OnCompleteQuest;
			_quest.onTimeoutQuest += OnTimeoutQuest;
			_quest.onDataUpdated += OnDataUpdate;			
			if (_inputDispatcher != null) {
				_inputDispatcher.onClick += ClickHandler;
			}
		} else {
			_quest.onCompleteQuest -= OnCompleteQuest;
			_quest.onTimeoutQuest -= OnTimeoutQuest;
			_quest.onDataUpdated -= OnDataUpdate;
			if (_inputDispatcher != null) {
				_inputDispatcher.onClick -= ClickHandler;
			}			
		}
		
	}

	/// <summary>
	/// Applies the panel's own completion styling first, then the base handling.
	/// </summary>
	protected override void OnCompleteQuest(BaseQuest quest){
		labelStatistic.color = completedFontColor;
		boxStatistic.SetActiveRecursively(false);
		boxTime.SetActiveRecursively(false);

        if (effectParent != null) {
            GameService.instance.effectManager.PlayEffect(EffectTypes.TaskComplete, effectParent, false);
        }

		if(checkboxStar != null){
			checkboxStar.isChecked = false;
		}

		base.OnCompleteQuest(quest);
	}
	
	/// <summary>
	/// Hides the countdown, marks and animates the timeout checkbox, and drops the star mark. It
	/// then raises onTimeoutQuestTask, if it has listeners, with this panel.
	/// </summary>
	protected virtual void OnTimeoutQuest(BaseQuest quest){
		boxTime.SetActiveRecursively(false);

		if(checkboxTimeout != null){
			checkboxTimeout.isChecked = true;
			if(checkboxTimeout.animation != null){
				checkboxTimeout.animation.Play();
			}
		}

		if(checkboxStar != null){
			checkboxStar.isChecked = false;
		}
		
		if(_onTimeoutQuestTask != null){
			_onTimeoutQuestTask(this);
		}
	}
	
	/// <summary>
	/// Drops the star to world y -500 and returns false only without a movement controller. On
	/// arrival the star is unchecked but not hidden or moved back.
	/// </summary>
	private bool _AnimateCrystalFall()
    {
        if(starMovementController == null)
        {
            return false;
        }
        Vector3 target = starMovementController.cachedTransform.position;
        target.y = -500f;
        starMovementController.onArrived += _CrystalFallArrivedHandler;
        starMovementController.FireTargetChanged(target, "[PanelQuestTask] _AnimateStarFall");
        
		return true;
	}
    
	private void _CrystalFallArrivedHandler()
    {
        starMovementController.onArrived -= _CrystalFallArrivedHandler;
        checkboxStar.isChecked = false;
    }
    
    /// <summary>
    /// Any mouse button opens the quest's help; the button index is ignored.
    /// </summary>
    private void ClickHandler(int mBtnIndex)
    {
        _quest.ShowHelp();
    }
    
    /// <summary>
    /// Clears the reminder flag and stamps the current game time as the last reminder.
    /// </summary>
    private void TimeRemindEndHandler()
    {
        _timeRemindAnimating = false;
        _lastRemindTime = GameService.instance.currentTime;
	}
}
