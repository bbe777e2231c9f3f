/*
 * Drives one neighbour-quest row in the UI. Init binds it to a quest, resets the two condition
 * states to the quest's completion count, picks the box icon from fruit or product settings, and
 * subscribes to the quest's events. Each data update then redraws the capacity slider, the inbox
 * sprite and the countdown label with its one-time reminder, and starts the star's fall once the
 * star time runs out. A timer alternates two handlers to play a short glint on the star at a fixed
 * interval until the quest completes. OnFinishedQuest detaches the handlers and resets the label
 * colour, reminder flag and inbox fruit.
 */
using UnityEngine;
using System;
using Service;

public partial class NeighborQuestItem : QuestItem
{
    public RemindDescriptor timeRemind;
    
    public TimeController glintTimeController;
    public UISpriteAnimation glintAnimation;
    public ConditionState putFruitState;
    public ConditionState putCantainerState;
    public UICheckbox checkboxStar;
    public SliderCapacityController sliderCapacityController;
    
    public UILabel labelTime;
    public UISprite spriteIcon;
    public tk2dSprite spriteInbox;
    public MovementController starMovementController;
    
    [HideInInspector]
	public int index;
	
	/// <summary>
	/// Fruit type of the box in the inbox. It is None until Init or an update finds one, and is set
	/// back to None when the quest finishes.
	/// </summary>
	private FruitTypes _inboxFruit = FruitTypes.None;
	public float glintIntervalInSeconds = 10.0f;
	public float glintDuration = 1.0f;
	
	private GameObject _targetStar;
    private Vector3 _starStartPosition;
    private Color _baseTimeColor;
	private bool _timeRemindAnimating;
	/// <summary>
	/// -1 marks the animation's own frame rate as not yet read; see glintFPS.
	/// </summary>
	private int _glintFPS = -1;

    /// <summary>
    /// Reads the animation's frame rate on first use and keeps it. Later writes to framesPerSecond
    /// (0 while idle, scaled while glinting) therefore don't change the base rate the glint is
    /// computed from.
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
	
	public override void Init(BaseQuest quest)
    {
        base.Init(quest);
        if(spriteInbox != null)
        {
            spriteInbox.renderer.enabled = false;
        }
        // Recorded so that _StarFallArrivedHandler can put the star back here after its fall.
        _starStartPosition = starMovementController.cachedTransform.localPosition;
        // Both condition states start from zero and complete after the quest's timesToComplete
        // actions.
        putFruitState.timesCounter = 0;
        putCantainerState.timesCounter = 0;
        putFruitState.countOfTimesToComplete = quest.data.timesToComplete;
        putCantainerState.countOfTimesToComplete = quest.data.timesToComplete;
        (putFruitState.actionController as NeighborBoxActionController).quest = quest;
        
        labelTime.text = string.Empty;
        
        if(quest.data.giveStars)
        {
            quest.animatingCrystals = true;
            if(checkboxStar != null)
            {
                // Reading glintFPS first caches the inspector frame rate. The next line then
                // pauses the animation at 0 fps until the first glint.
                glintAnimation.framesPerSecond = glintFPS;
                glintAnimation.framesPerSecond = 0;
                
                // Starts the idle half of the glint cycle: after glintIntervalInSeconds the timer
                // fires GlintPrepareToStartHandler.
                glintTimeController.onFinish += GlintPrepareToStartHandler;
                glintTimeController.StartTimer(0, glintIntervalInSeconds);
                
                checkboxStar.isChecked = true;
            }
        }
        else
        {
            checkboxStar.isChecked = false;
        }
        
        if(GameService.instance.fruitSettingsManager != null)
        {
            if(quest.data.productType == ProductTypes.SimpleFruit)
            {
                // Random quests take their components from the random list. Only the first
                // component picks the icon, so the chosen array needs at least one entry.
                ProductComponent[] comps = quest.data.randomQuest ? quest.data.randomQuestProductComponents : quest.data.productComponents;
                
                FruitSettings settings = GameService.instance.fruitSettingsManager.GetSettings(comps[0].componentType);
                if(settings != null)
                {
                    spriteIcon.atlas = settings.boxSettings.atlas;
                    spriteIcon.spriteName = settings.boxSettings.atlasSpriteName;

                    if(spriteInbox != null)
                    {
                        spriteInbox.SwitchCollectionAndSprite(
                            settings.boxSettings.spriteCollection.spriteCollection,
                            settings.boxSettings.spriteCollection.spriteCollection.GetSpriteIdByName(settings.boxSettings.spriteName));
                    }
                    
                    // A General fruit type leaves _inboxFruit as it was.
                    if(settings.fruitType != FruitTypes.General)
                    {
                        _inboxFruit = settings.fruitType;
                    }
                }
            }
            else if(quest.data.productType != ProductTypes.Any && quest.data.productType != ProductTypes.None)
            {
                // Any and None are excluded by the condition above, so only a concrete product
                // type is looked up here. It sets the icons but not _inboxFruit.
                ProductSettings settings = GameService.instance.fruitSettingsManager.GetSettings(quest.data.productType);
                if(settings != null)
                {
                    spriteIcon.atlas = settings.boxSettings.atlas;
                    spriteIcon.spriteName = settings.boxSettings.atlasSpriteName;
                    
                    if(spriteInbox != null)
                    {
                        spriteInbox.SwitchCollectionAndSprite(
                            settings.boxSettings.spriteCollection.spriteCollection,
                            settings.boxSettings.spriteCollection.spriteCollection.GetSpriteIdByName(settings.boxSettings.spriteName));
                    }
                }
            }
        }
        
		// Each subscription is removed again in OnFinishedQuest.
		quest.onDataUpdated += OnDataUpdated;
		quest.onFinishedQuest += OnFinishedQuest;
		quest.onCompleteQuest += OnCompleteQuest;

        // The slider's capacity is the completion count. The direct OnDataUpdated call below
        // paints the current progress without waiting for the quest's first event.
        sliderCapacityController.Init(quest.data.timesToComplete);
        
		OnDataUpdated(quest);
    }
	
	/// <summary>
	/// Ends the idle phase by swapping itself for GlintPrepareToFinishHandler, restarting the
	/// animation and playing it for glintDuration. The rate becomes glintFPS / glintDuration
	/// rounded to an int; for example, 12 fps and 0.5 s give 24 fps. Once the quest is completed,
	/// it only unsubscribes and does not restart the timer, which ends the cycle.
	/// </summary>
	private void GlintPrepareToStartHandler(TimeController tc){
        if(!quest.completed){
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
	/// Ends the glint phase: it resets and pauses the animation, switches back to
	/// GlintPrepareToStartHandler and waits glintIntervalInSeconds. After completion it only
	/// unsubscribes, so the timer stays stopped.
	/// </summary>
	private void GlintPrepareToFinishHandler(TimeController tc){
        
        if(!quest.completed){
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
    /// Switches the inbox box to the fruit of the last game event, using that event's first
    /// component. It applies only to SimpleFruit quests that have a last event, and unlike Init it
    /// records the fruit type even when it is General.
    /// </summary>
    private void _InitInbox(BaseQuest quest){

        if(quest.data.productType != ProductTypes.SimpleFruit)
        {
            return;
        }
        if(quest.lastGameEvent == null)
        {
            return;
        }
        
        if(GameService.instance.fruitSettingsManager != null)
        {
            ProductComponent[] comps = quest.lastGameEvent.components;
            
            FruitSettings settings = GameService.instance.fruitSettingsManager.GetSettings(comps[0].componentType);
            if(settings != null)
            {
                if(spriteInbox != null)
                {
                    spriteInbox.SwitchCollectionAndSprite(
                        settings.boxSettings.spriteCollection.spriteCollection,
                        settings.boxSettings.spriteCollection.spriteCollection.GetSpriteIdByName(settings.boxSettings.spriteName));
                }
                
                _inboxFruit = settings.fruitType;
            }
        }
    }
	
	private bool _starFallStarted;

	/// <summary>
	/// Shows the quest's progress: the capacity sliders, the box of the last fruit put in, the time
	/// left with its reminder, and the star falling once the star time has run out.
	/// </summary>
	private void OnDataUpdated(BaseQuest quest)
	{
		sliderCapacityController.SetValue(quest.timesToCompleteCounter);

		_InitInbox(quest);
		if(spriteInbox != null)
		{
			// The box shows full once anything has been put in; the renderer reads this when the
			// neighbour takes it.
			spriteInbox.renderer.enabled = quest.timesToCompleteCounter > 0;
		}

		// -1 means no countdown. A limited-time quest shows its due time; otherwise the star
		// deadline is shown only while stars are given and have not timed out. For example,
		// dueTime 120 and timer 45 show 75 seconds.
		float timeLeft = -1f;
		if(quest.data.limitedTime)
		{
			timeLeft = quest.data.dueTime - quest.timer;
		}
		else if(quest.data.starsLimitedTime && quest.data.giveStars && !quest.starsTimout)
		{
			timeLeft = quest.data.starsDueTime - quest.timer;
		}
		// A deadline already passed gives a negative value and leaves the label as it was.
		if(timeLeft >= 0f)
		{
			labelTime.text = GuiManager.timeToString2(timeLeft);
			// The reminder starts once, when the time left drops to its interval; OnFinishedQuest
			// restores the colour.
			if(!_timeRemindAnimating && timeLeft <= timeRemind.intervalInSeconds)
			{
				// For example, with a 10 s interval the reminder fires on the first update showing
				// 10 s or less, and not again while the flag stays set.
				_timeRemindAnimating = true;
				labelTime.color = timeRemind.color;
				GameService.instance.soundManager.PlayClip(timeRemind.soundType, false);
			}
		}

		// A fresh quest clears the mark on Init's first update, so each quest's star falls once.
		if(!quest.starsTimout)
		{
			_starFallStarted = false;
		}
		else if(!_starFallStarted && checkboxStar.isChecked)
		{
			_starFallStarted = true;
			// Without a movement controller there is nothing to animate, so the star is unchecked
			// at once.
			if(!_AnimateStarFall())
			{
				checkboxStar.isChecked = false;
			}
		}
	}

	/// <summary>
	/// Completing the quest removes the star mark; the glint handlers also see quest.completed and
	/// stop on their next tick.
	/// </summary>
	private void OnCompleteQuest(BaseQuest quest){
        if(checkboxStar != null)
        {
		    checkboxStar.isChecked = false;
        }
	}

    /// <summary>
    /// Undoes Init's subscriptions and per-quest state. _starFallStarted is left for the next
    /// quest's first update to clear.
    /// </summary>
    private void OnFinishedQuest(BaseQuest quest)
	{
		quest.onDataUpdated -= OnDataUpdated;
		quest.onFinishedQuest -= OnFinishedQuest;
		quest.onCompleteQuest -= OnCompleteQuest;
        
        labelTime.color = _baseTimeColor;
        
		_timeRemindAnimating = false;
        
        _inboxFruit = FruitTypes.None;
	}
    
	/// <summary>
	/// Sends the star straight down from where it stands to world y -500. It returns false only
	/// when there is no movement controller; otherwise the arrival handler finishes the fall.
	/// </summary>
	private bool _AnimateStarFall()
    {
        if(starMovementController == null)
        {
            return false;
        }
        Vector3 target = starMovementController.transform.position;
        target.y = -500f;
        starMovementController.onArrived += _StarFallArrivedHandler;
        starMovementController.FireTargetChanged(target, "[PanelQuestTask] _AnimateStarFall");
        
		return true;
    }
    
	/// <summary>
	/// Removes itself so a later fall doesn't fire it twice. It then unchecks the star, hides the
	/// star object and moves it back to the local position stored in Init.
	/// </summary>
	private void _StarFallArrivedHandler()
    {
        starMovementController.onArrived -= _StarFallArrivedHandler;
        checkboxStar.isChecked = false;
        starMovementController.gameObject.SetActiveRecursively(false);
        starMovementController.cachedTransform.localPosition = _starStartPosition;
    }
    
	protected override void _Start()
    {
		base._Start();
		// Base colour, restored by OnFinishedQuest after a reminder has recoloured the label.
		_baseTimeColor = labelTime.color;
    }
}
