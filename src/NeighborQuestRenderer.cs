/*
 * Drives the neighbor quest area: quests reported as started, completed or broken are queued, and
 * a neighbor sprite then plays putting a box into a free slot or taking it back, one animation
 * chain at a time. Starting pairs the first free neighbor from allowedNeighborIndexes with the
 * first free slot from allowedIndexes, places a recycled box there and shows a short tip. Closing
 * frees the box, the slot and the neighbor again. The _animating flag lets only one chain run, and
 * each chain ends by restoring the hatch and calling NextClose then NextStart, so pending closes
 * go before pending starts. The recyclers and free counters must be built by ComponentStageInit,
 * or by _Awake in dev context, before any quest arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Quests/Renderers/NeighborQuestRenderer")]
public class NeighborQuestRenderer : QuestRenderer
{
    //------------------------------------------
    // Inspector Fields
    //------------------------------------------
    public DeepGroupController deepGroupController;

    /// <summary>
    /// Parent for the neighbor mood effects and the money change effect; when it is left empty it
    /// falls back to this transform at init.
    /// </summary>
    public Transform effectParent;

    /// <summary>
    /// Visible whenever no neighbor sprite is shown; after each chain it takes the last frame of
    /// the finished clip.
    /// </summary>
    public tk2dSprite spriteHatch;
    /// <summary>
    /// Optional; when set, it shows a copy of a closing box's inbox sprite while the neighbor takes
    /// the box, and its own Unity animation runs on event 2 of that clip.
    /// </summary>
    public tk2dSprite spriteProduct;

    /// <summary>
    /// Free slot indexes into boxes, used front first; _StartQuest removes the first one and
    /// _CloseQuest appends the freed one, so slots are reused in the order they were freed.
    /// </summary>
    public List<int> allowedIndexes;
    /// <summary>
    /// Free indexes into neighbors, taken from the front by _AnimatingPutBox and appended again
    /// when a neighbor takes its box back; its starting count sets _freeNeighbours.
    /// </summary>
    public List<int> allowedNeighborIndexes;
    /// <summary>
    /// One descriptor per slot; neighborIndex is written when a neighbor puts a box there, so the
    /// closing chain finds that same neighbor.
    /// </summary>
    public BoxDescriptor[] boxes;
    public Neighbor[] neighbors;

    /// <summary>
    /// Pool for Sale quest boxes; the base class's _recyclerBoxes holds the other boxes.
    /// </summary>
    protected Util.ObjectRecycler _recyclerSaleBoxes;

    //------------------------------------------
    // Private Fields
    //------------------------------------------
    private Queue<BaseQuest> _readyToStart = new Queue<BaseQuest>();
    /// <summary>
    /// Paired with _readyToCloseStates: each close enqueues into both, and NextClose dequeues from
    /// both together, so the two queues must keep the same length.
    /// </summary>
    private Queue<BaseQuest> _readyToClose = new Queue<BaseQuest>();
    private Queue<QuestStates> _readyToCloseStates = new Queue<QuestStates>();
    /// <summary>
    /// Quests between their start event and their complete or break event, keyed by uid.
    /// </summary>
    private Dictionary<int, BaseQuest> _startedQuests = new Dictionary<int, BaseQuest>();
    /// <summary>
    /// Box object per quest uid, added only once the put-box clip has ended; _CloseQuest ignores
    /// quests that are not in it.
    /// </summary>
    private Dictionary<int, GameObject> _startedItems = new Dictionary<int, GameObject>();
    /// <summary>
    /// Set from the dequeue in NextStart or NextClose until the last handler of that chain; while
    /// it is set, both queues only grow.
    /// </summary>
    private bool _animating = false;
    private BaseQuest _currentStartingQuest = null;
    private BaseQuest _currentClosingQuest = null;
    /// <summary>
    /// Index into neighbors for the running chain; every animation and effect handler looks its
    /// neighbor up through it.
    /// </summary>
    private int _currentNeighborIndex = -1;
    /// <summary>
    /// Lowered as soon as the start event arrives, before the animation, and raised again in
    /// _CloseQuest; CanRender needs it above zero.
    /// </summary>
    private int _freeNeighbours;
    private string _currentAnimationName;
    /// <summary>
    /// Set when a closing non-sale box on the right side shows its inbox sprite, so the take-box
    /// clip shows spriteProduct; cleared when the chain ends.
    /// </summary>
    private bool _renderProduct = false;
    /// <summary>
    /// Built lazily from _startedQuests on first read and then kept; later starts add to it and
    /// closes remove from it.
    /// </summary>
    private List<BaseQuest> _cachedActionQuests = null;

    private NeighborQuestShortTips _shortTips = null;
    public string shortTipsPrefab = "gui.tips.neighbor.box.short.prefab";
    /// <summary>
    /// Row 0 puts the tip above with a down arrow and row 1 below with an up arrow; column 0 is the
    /// tip's local position and column 1 the arrow's.
    /// </summary>
    public Vector3[,]  shortTipsPosition = new Vector3[,] { 
        //down arrow
        { new Vector3(42, 92, -1000), new Vector3(0, -74, -726)},
        //up arrow
        {new Vector3(42, -120, -1000), new Vector3(0, 84, -726)}
    };
    
    //------------------------------------------
    // Getters & Setters
    //------------------------------------------
    public List<BaseQuest> actionQuests
    {
        // Returns the cache itself, not a copy.
        get
        {
            if (_cachedActionQuests == null)
            {
                _cachedActionQuests = _InitCache(_startedQuests);
            }

            return _cachedActionQuests;
        }
    }

    /// <summary>
    /// Loads the tip prefab on first read, parents it to this renderer, and places it above or
    /// below depending on how much room the camera leaves.
    /// </summary>
    private NeighborQuestShortTips shortTips 
    {
        get
        {
            if (_shortTips == null)
            {
                GameObject tip = Service.ResourcesService.instance.resourceManager.LoadFromResources(shortTipsPrefab) as GameObject;
                _shortTips = tip.GetComponent<NeighborQuestShortTips>();
                _shortTips.cachedTransform.parent = this.cachedTransform;

                // Switches to row 1 when the top edge of the tip placed above would pass the
                // orthographic size, the camera's visible half-height; e.g. y 300, a background
                // 120 high and size 384 give 300 + 92 + 60 = 452 > 384, so the tip goes below.
                if (cachedTransform.position.y + shortTipsPosition[0, 0].y + _shortTips.spriteBackground.cachedTransform.localScale.y / 2f >
                    UICamera.mainCamera.orthographicSize)
                {
                    _shortTips.cachedTransform.localPosition = shortTipsPosition[1, 0];
                    _shortTips.spriteArrow.cachedTransform.localPosition = shortTipsPosition[1, 1];
                    Quaternion arrowRotation = _shortTips.spriteArrow.cachedTransform.localRotation;
                    // Turns the arrow 180 degrees about x so it points up at the renderer from
                    // below.
                    arrowRotation.eulerAngles = new Vector3(180, 0, 0);
                    _shortTips.spriteArrow.cachedTransform.localRotation = arrowRotation;
                }
                else
                {
                    _shortTips.cachedTransform.localPosition = shortTipsPosition[0, 0];
                    _shortTips.spriteArrow.cachedTransform.localPosition = shortTipsPosition[0, 1];
                    Quaternion arrowRotation = _shortTips.spriteArrow.cachedTransform.localRotation;
                    arrowRotation.eulerAngles = new Vector3(0, 0, 0);
                    _shortTips.spriteArrow.cachedTransform.localRotation = arrowRotation;
                }

                // The tip starts hidden, and the arrow scale is recorded as its base only after
                // placement.
                _shortTips.cachedTransform.localScale = Vector3.one;
                _shortTips.HideTips();
                _shortTips.baseArrowScale = _shortTips.spriteArrow.transform.localScale;
            }

            return _shortTips;
        }
    }

    //------------------------------------------
    // Methods : Public
    //------------------------------------------
    public override void PlayMoneyChangeEffect(int diff) {
        Service.GameService.instance.effectManager.PlayMovableChangeEffect(diff, Service.CurrencyTypes.Money, false, null, effectParent, false);
    }

    /// <summary>
    /// Subscribes to or unsubscribes from four quest events; subscribing twice would make each
    /// event run its handler twice. Timeouts reach only the base notification and play no box
    /// animation.
    /// </summary>
    public override void QuestHandlers(BaseQuest quest, bool addHandlers)
    {
        base.QuestHandlers(quest, addHandlers);

        if (addHandlers)
        {
            quest.onStartQuest += OnStartQuest;
            quest.onCompleteQuest += OnCompleteQuest;
            quest.onTimeoutQuest += OnTimeoutQuest;
            quest.onBreakQuest += OnBreakQuest;
        }
        else
        {
            quest.onStartQuest -= OnStartQuest;
            quest.onCompleteQuest -= OnCompleteQuest;
            quest.onTimeoutQuest -= OnTimeoutQuest;
            quest.onBreakQuest -= OnBreakQuest;
        }
    }

    public override bool CanRender()
    {
        // Needs a free slot, a free neighbor and the quest count under questLimit, where -1 means
        // no limit; e.g. a limit of 3 with 3 counted quests refuses even with slots free.
        return (freeQuestSlots > 0) && (_freeNeighbours > 0) && (_questCounter < questLimit || questLimit == -1);
    }

    //------------------------------------------
    // Methods : protected
    //------------------------------------------
    protected override BaseQuest _GetStartedQuest()
    {
        // Keeps the last started quest while it is still Started; otherwise it scans the started
        // quests from the end of the dictionary's enumeration for one still Started, else null.
        if (_lastStartedQuest == null || _lastStartedQuest.state != QuestStates.Started) {
            List<BaseQuest> startedQuests = new List<BaseQuest>(_startedQuests.Values);
            _lastStartedQuest = null;

            for (int i = (startedQuests.Count - 1); i >= 0; --i) {
                if (startedQuests[i].state == QuestStates.Started) {
                    _lastStartedQuest = startedQuests[i];
                    break;
                }
            }
        }
        return _lastStartedQuest;
    }

    protected override void OnStartQuest(BaseQuest quest)
    {
		// The counters change at once, so CanRender reflects this quest right away while its box
		// appears only after the animation.
		_readyToStart.Enqueue(quest);

        --_freeNeighbours;
		++_questCounter;
		
		// Add throws if a quest with the same uid is already started.
		_startedQuests.Add(quest.uid, quest);

        // Updates the cache only if it has been built; otherwise the first read builds it from
        // _startedQuests, which already holds this quest.
        if (_cachedActionQuests != null && quest.data.questType == QuestTypes.Action)
        {
            _cachedActionQuests.Add(quest);
        }

        // Starts the put-box chain now unless another chain runs; otherwise the quest waits in
        // _readyToStart.
        NextStart();

        ActionQuest actionQuest = quest as ActionQuest;

		if (actionQuest != null) {
			// Cleared again in NextClose before the box is taken away.
			actionQuest.useTargetActionController = true;
		}

        base.OnStartQuest(quest);
    }

    protected override void OnCompleteQuest(BaseQuest quest)
    {
        _readyToClose.Enqueue(quest);
        _readyToCloseStates.Enqueue(QuestStates.Completed);

        // After removal _GetStartedQuest no longer sees the quest, while its box stays in
        // _startedItems until the take-box chain closes it.
        _startedQuests.Remove(quest.uid);

        NextClose();

        base.OnCompleteQuest(quest);
    }

    protected override void OnBreakQuest(BaseQuest quest)
    {
        // Marks in the level statistics that a neighbor quest was broken.
        Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.statistic.breakNeighborQuest = true;

        _readyToClose.Enqueue(quest);
        _readyToCloseStates.Enqueue(QuestStates.Break);
        _startedQuests.Remove(quest.uid);

        NextClose();

        base.OnBreakQuest(quest);
    }

    //------------------------------------------
    // Methods : Private
    //------------------------------------------
    private void NextClose()
    {
        if (_readyToClose.Count <= 0)
            return;

        if (_animating)
            return;
            
        // Dequeues the state and the quest together from the paired queues.
        QuestStates state = _readyToCloseStates.Dequeue();
        _currentClosingQuest = _readyToClose.Dequeue();

        _animating = true;

        //inbox animate
        spriteHatch.gameObject.SetActiveRecursively(false);

        // For a non-sale box on the right side, spriteProduct moves to the slot's product position
        // and copies the box's inbox sprite; whether that sprite was visible is kept in
        // _renderProduct and applied once the take-box clip starts.
        if (spriteProduct != null)
        {
            // The closing quest's box must already be in _startedItems.
            GameObject item = _startedItems[_currentClosingQuest.uid];
            //for not sale quests
            if (_currentClosingQuest.data.questType != QuestTypes.Sale)
            {
                NeighborQuestItem nqItem = item.GetComponent<NeighborQuestItem>();
                BoxDescriptor desc = boxes[nqItem.index];
                if (desc.side == Sides.RIGHT)
                {
                    spriteProduct.transform.parent.localPosition = desc.productPosition;
                    spriteProduct.SwitchCollectionAndSprite(nqItem.spriteInbox.collection, nqItem.spriteInbox.spriteId);
                    _renderProduct = nqItem.spriteInbox.renderer.enabled;
                }
            }
        }

        ActionQuest actionQuest = _currentClosingQuest as ActionQuest;
        if (actionQuest != null)
            actionQuest.useTargetActionController = false;

        // Completed leads to the happy reaction and Break to the angry one; both first play the
        // reverse come-back clip.
        switch (state)
        {
            case QuestStates.Completed:
                _AnimatingComeBackForBoxReverse(AnimationCompleteBackForBoxReverseHappy);
                break;

            case QuestStates.Break:
                _AnimatingComeBackForBoxReverse(AnimationCompleteBackForBoxReverseAngry);
                break;
        }
    }

    /// <summary>
    /// Finds the neighbor that put this quest's box through the slot's neighborIndex, shows its
    /// sprite and plays its reverse come-back clip; the given delegate runs when that clip ends.
    /// </summary>
    private void _AnimatingComeBackForBoxReverse(tk2dAnimatedSprite.AnimationCompleteDelegate completeDelegate)
    {
        Service.GameService.instance.soundManager.PlayClip(SoundTypes.OpenHatch, false);
        
        int targetIndex = -1;
        GameObject item = _startedItems[_currentClosingQuest.uid];

        if (_currentClosingQuest.data.questType != QuestTypes.Sale)
        {
            targetIndex = item.GetComponent<NeighborQuestItem>().index;
        }
        else
        {
            targetIndex = item.GetComponent<SaleQuestItem>().index;
        }

        BoxDescriptor boxDescriptor = boxes[targetIndex];

        Neighbor neighbor = neighbors[boxDescriptor.neighborIndex];
        tk2dAnimatedSprite sprite = neighbor.sprite;
        // Each clip name is the neighbor's prefix, an action name and the postfix that the slot
        // gave it in _AnimatingPutBox.
        string animationName = neighbor.prefix + "comeBackForBoxReverse" + neighbor.postfix;

        sprite.gameObject.SetActiveRecursively(true);

        _currentNeighborIndex = boxDescriptor.neighborIndex;

        sprite.animationCompleteDelegate += completeDelegate;
        sprite.Play(animationName);
    }

    /// <summary>
    /// Runs when the reverse clip ends: returns the neighbor to the free list, closes the quest to
    /// free its box and slot, then plays takeBoxHappy with frame events attached.
    /// </summary>
    void AnimationCompleteBackForBoxReverseHappy(tk2dAnimatedSprite sprite, int clipId)
    {
        Neighbor neighbor = neighbors[_currentNeighborIndex];
        string animationName = neighbor.prefix + "takeBoxHappy" + neighbor.postfix;
        Service.GameService.instance.soundManager.PlayClip(neighbor.sex == 0 ? SoundTypes.NeigbourHappyMale : SoundTypes.NeigbourHappyFemale, false);

        // Unsubscribes itself first so that later clips on this sprite do not call it again.
        neighbor.sprite.animationCompleteDelegate -= AnimationCompleteBackForBoxReverseHappy;

        allowedNeighborIndexes.Add(_currentNeighborIndex);

        _CloseQuest(_currentClosingQuest);

        // Plain assignment replaces every complete handler on the sprite with this closure, which
        // clears both delegates itself when the take-box clip ends.
        neighbor.sprite.animationCompleteDelegate = delegate(tk2dAnimatedSprite lSprite, int lClipId)
        {
            neighbor.sprite.animationCompleteDelegate = null;
            neighbor.sprite.animationEventDelegate = null;
            _animating = false;

            tk2dSpriteAnimationClip reverseClip = lSprite.anim.clips[lClipId];

            // The hatch shows the finished clip's last frame at the neighbor's scale, so swapping
            // the neighbor sprite for the hatch does not jump.
            spriteHatch.SwitchCollectionAndSprite(lSprite.collection, reverseClip.frames[reverseClip.frames.Length - 1].spriteId);
            spriteHatch.transform.localScale = lSprite.transform.localScale;

            neighbor.sprite.gameObject.SetActiveRecursively(false);
            spriteHatch.gameObject.SetActiveRecursively(true);

            if (spriteProduct != null)
            {
                spriteProduct.renderer.enabled = false;
            }
            _renderProduct = false;

            // NextClose runs first and sets _animating if it has work, which makes NextStart wait.
            NextClose();
            NextStart();
        };


        neighbor.currentAnimationName = animationName;
        neighbor.sprite.animationEventDelegate += AnimationEventHandler;
        neighbor.sprite.Play(neighbor.currentAnimationName);
        // Shows again the product that _CloseQuest just hid, if NextClose found it visible on the
        // box.
        if (_renderProduct)
        {
            spriteProduct.renderer.enabled = true;
        }
    }

    /// <summary>
    /// Same steps as the happy reaction, with the unhappy sound and the takeBoxAngry clip.
    /// </summary>
    void AnimationCompleteBackForBoxReverseAngry(tk2dAnimatedSprite sprite, int clipId)
    {
        Service.GameService.instance.soundManager.PlayClip(SoundTypes.NeigbourUnhappy, false);

        Neighbor neighbor = neighbors[_currentNeighborIndex];
        string animationName = neighbor.prefix + "takeBoxAngry" + neighbor.postfix;

        neighbor.sprite.animationCompleteDelegate -= AnimationCompleteBackForBoxReverseAngry;

        allowedNeighborIndexes.Add(_currentNeighborIndex);

        _CloseQuest(_currentClosingQuest);

        // As in the happy path, this closure replaces all complete handlers and ends the chain.
        neighbor.sprite.animationCompleteDelegate = delegate (tk2dAnimatedSprite lSprite, int lClipId)
        {
            neighbor.sprite.animationCompleteDelegate = null;
            neighbor.sprite.animationEventDelegate = null;

            tk2dSpriteAnimationClip reverseClip = lSprite.anim.clips[lClipId];

            spriteHatch.SwitchCollectionAndSprite(lSprite.collection, reverseClip.frames[reverseClip.frames.Length - 1].spriteId);
            spriteHatch.transform.localScale = lSprite.transform.localScale;

            neighbor.sprite.gameObject.SetActiveRecursively(false);
            spriteHatch.gameObject.SetActiveRecursively(true);

            _animating = false;

            if (spriteProduct != null)
            {
                spriteProduct.renderer.enabled = false;
            }
            _renderProduct = false;

            NextClose();
            NextStart();
        };


        neighbor.currentAnimationName = animationName;
        neighbor.sprite.animationEventDelegate += AnimationEventHandler;
        neighbor.sprite.Play(neighbor.currentAnimationName);
        if (_renderProduct)
        {
            spriteProduct.renderer.enabled = true;
        }
    }

    /// <summary>
    /// Handles frame events of the take-box clips. Event 1 starts an angry or happy effect, chosen
    /// by the frame's event info, and keeps it on the neighbor; event 2 stops and releases that
    /// effect and starts the product animation; other values do nothing.
    /// </summary>
    private void AnimationEventHandler(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum)
    {
        Neighbor neighbor = neighbors[_currentNeighborIndex];

        Effect effect = null;
        EffectManager effectManager = Service.GameService.instance.effectManager;
        EffectTypes type = (frame.eventInfo == "Angry") ? EffectTypes.NeighbourAngry : EffectTypes.NeighbourHappy;

        if (frame.eventInt == 1)
        {//effect
            // An effect that cannot be played is released at once and not kept on the neighbor.
            if (effectManager.GetEffect(type, effectParent, true, out effect))
            {
                if (effectManager.PlayEffect(effect))
                {
                    neighbor.effect = effect;
                }
                else
                {
                    effectManager.ReleaseEffect(effect);
                }
            }
        }
        else if (frame.eventInt == 2)
        {//sprite animation
            if (neighbor.effect != null)
            {
                neighbor.effect.Stop();
                effectManager.ReleaseEffect(neighbor.effect);
                neighbor.effect = null;
            }

            if (spriteProduct != null)
            {
                // Uses the state of the product's default clip.
                AnimationState productAnimationState = spriteProduct.animation[spriteProduct.animation.clip.name];
                // Sets the product animation speed to clip fps over product frame rate; e.g. a
                // 24 fps clip over a 12 fps product plays at double speed.
                productAnimationState.speed = clip.fps / productAnimationState.clip.frameRate;
                spriteProduct.animation.Play();
            }
        }
    }

    /// <summary>
    /// Plays a controlled effect and replays the neighbor's current clip once the effect stops; if
    /// the effect cannot be got or played, the clip replays at once.
    /// </summary>
    private void PlayEffect(EffectTypes effectType)
    {
        Effect effect = null;

        Neighbor neighbor = neighbors[_currentNeighborIndex];

        if (!Service.GameService.instance.effectManager.GetEffect(effectType, effectParent, true, out effect))
        {
            neighbor.sprite.Play(neighbor.currentAnimationName);
        }
        else
        {
            // Subscribed before playing, and removed again if play fails.
            effect.onStopped += OnStopEffect;

            if (!Service.GameService.instance.effectManager.PlayControlledEffect(effect))
            {
                effect.onStopped -= OnStopEffect;
                Service.GameService.instance.effectManager.ReleaseEffect(effect);

                neighbor.sprite.Play(neighbor.currentAnimationName);
            }
        }
    }

    /// <summary>
    /// Unsubscribes so that a later stop of the same effect does not replay the clip again.
    /// </summary>
    private void OnStopEffect(Effect effect)
    {
        Neighbor neighbor = neighbors[_currentNeighborIndex];

        effect.onStopped -= OnStopEffect;

        neighbor.sprite.Play(neighbor.currentAnimationName);
    }

    /// <summary>
    /// Takes the next queued start only when no chain runs; it hides the hatch and any product,
    /// then runs the put-box chain.
    /// </summary>
    private void NextStart() {
	    if (_readyToStart.Count <= 0) {
		    return;
	    }

	    if (_animating) {
		    return;
	    }

        _currentStartingQuest = _readyToStart.Dequeue();

        _animating = true;

        spriteHatch.gameObject.SetActiveRecursively(false);
        _renderProduct = false;
        if (spriteProduct != null)
        {
            spriteProduct.renderer.enabled = false;
        }

        _AnimatingPutBox();
    }
    
    /// <summary>
    /// Pairs the first free neighbor with the first free slot: the slot records the neighbor and
    /// lends it its postfix, the sprite is mirrored on left-side slots, and the put-box clip plays
    /// while the quest's short tip shows.
    /// </summary>
    private void _AnimatingPutBox()
    {
        Service.GameService.instance.soundManager.PlayClip(SoundTypes.OpenHatch, false);

        // Needs at least one free neighbor and one free slot, since both lists are read at index
        // 0.
        _currentNeighborIndex = allowedNeighborIndexes[0];
        allowedNeighborIndexes.RemoveAt(0);

        // Only reads the slot; _StartQuest removes it from allowedIndexes after the clip ends.
        BoxDescriptor boxDescriptor = boxes[allowedIndexes[0]];

        Neighbor neighbor = neighbors[_currentNeighborIndex];
        boxDescriptor.neighborIndex = _currentNeighborIndex;

        neighbor.postfix = boxDescriptor.postfix;

        string animationName = neighbor.prefix + "putBox" + neighbor.postfix;

        tk2dAnimatedSprite sprite = neighbor.sprite;
        sprite.gameObject.SetActiveRecursively(true);

        if (boxDescriptor.side == Sides.LEFT)
        {
            // A negative x scale mirrors the neighbor to face the left side.
            sprite.transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            sprite.transform.localScale = new Vector3(1, 1, 1);
        }

        sprite.animationCompleteDelegate += AnimationPutBoxCompleteHandler;
        sprite.Play(animationName);

        _ShowTask(_currentStartingQuest, true);
    }

    /// <summary>
    /// When the put-box clip ends, the box is placed and the quest registered, then the neighbor
    /// plays its come-back clip.
    /// </summary>
    private void AnimationPutBoxCompleteHandler(tk2dAnimatedSprite sprite, int clipId)
    {
        Service.GameService.instance.soundManager.PlayClip(SoundTypes.NeigboursOrder, false);

        Neighbor neighbor = neighbors[_currentNeighborIndex];

        neighbor.sprite.animationCompleteDelegate -= AnimationPutBoxCompleteHandler;

        _StartQuest(_currentStartingQuest);

        _AnimatingCompleteBackForBox();
    }

    /// <summary>
    /// Puts the quest's box in the first free slot, the one _AnimatingPutBox played for: the slot
    /// leaves allowedIndexes, a box from the recycler stands at the slot's position and is
    /// registered for _CloseQuest, which undoes each step.
    /// </summary>
    private void _StartQuest(BaseQuest quest)
    {
        int index = allowedIndexes[0];
        allowedIndexes.RemoveAt(0);

        GameObject item;
        if (quest.data.questType != QuestTypes.Sale)
        {
            item = _recyclerBoxes.nextFree;
            NeighborQuestItem itemScript = item.GetComponent<NeighborQuestItem>();
            itemScript.index = index;

            // Random quests use their randomly chosen components.
            ProductComponent[] components = quest.data.randomQuest ? quest.data.randomQuestProductComponents : quest.data.productComponents;
            // The box's container accepts only the quest's product type and components.
            ContainerConstraintsController ccc = item.GetComponentInChildren<ContainerConstraintsController>();
            if (ccc != null)
            {
                ccc.productType = quest.data.productType;
                ccc.allowedComponents = new List<ProductComponent>(components);
            }
            // The box takes the fruit of the first product component; _CloseQuest frees it.
            if (itemScript.sharedData != null)
            {
                itemScript.sharedData.fruitConstraintsController.allowedFruits.Add(components[0].componentType);
            }

            ActionQuest actionQuest = quest as ActionQuest;
            if (actionQuest != null)
            {
                // The action quest targets the box's own ActionController.
                actionQuest.targetActionController = item.GetComponent<ActionController>();
            }

            item.transform.parent = cachedTransform;
            item.transform.localPosition = boxes[index].position;
            itemScript.Init(quest);
        }
        else
        {
            item = _recyclerSaleBoxes.nextFree;
            SaleQuestItem itemScript = item.GetComponent<SaleQuestItem>();
            itemScript.index = index;

            item.transform.parent = cachedTransform;
            item.transform.localPosition = boxes[index].position;
            itemScript.Init(quest);
        }

        // Add throws on a duplicate uid.
        _startedItems.Add(quest.uid, item);

        // The new box sorts in depth with the hatch and the boxes already standing.
        if (deepGroupController != null)
        {
            deepGroupController.Init();
        }
    }

    /// <summary>
    /// Showing reads the quest, while hiding ignores it, so callers pass null to hide.
    /// </summary>
    private void _ShowTask(BaseQuest quest, bool show)
    {
        if (show)
        {
            shortTips.Init(quest);
            shortTips.ShowTips();
        }
        else
        {
            shortTips.HideTips();
        }
    }

    /// <summary>
    /// Plays the neighbor's come-back clip after the box is put down; its end handler restores the
    /// hatch and ends the start chain.
    /// </summary>
    private void _AnimatingCompleteBackForBox()
    {
        Service.GameService.instance.soundManager.PlayClip(SoundTypes.CloseHatch, false);

        Neighbor neighbor = neighbors[_currentNeighborIndex];
        string animationName = neighbor.prefix + "comeBackForBox" + neighbor.postfix;

        tk2dAnimatedSprite sprite = neighbor.sprite;

        sprite.animationCompleteDelegate += AnimationCompleteBackForBoxCompleteHandler;
        sprite.Play(animationName);
    }

    /// <summary>
    /// Unsubscribes with -= and leaves the neighbor out of allowedNeighborIndexes, since it stays
    /// assigned to the box until the quest closes.
    /// </summary>
    private void AnimationCompleteBackForBoxCompleteHandler(tk2dAnimatedSprite lSprite, int lClipId)
    {
        Neighbor neighbor = neighbors[_currentNeighborIndex];
        neighbor.sprite.animationCompleteDelegate -= AnimationCompleteBackForBoxCompleteHandler;

        _animating = false;

        tk2dSpriteAnimationClip reverseClip = lSprite.anim.clips[lClipId];

        spriteHatch.SwitchCollectionAndSprite(lSprite.collection, reverseClip.frames[reverseClip.frames.Length - 1].spriteId);
        spriteHatch.transform.localScale = lSprite.transform.localScale;

        neighbor.sprite.gameObject.SetActiveRecursively(false);
        spriteHatch.gameObject.SetActiveRecursively(true);

        // Hides the short tip shown since the put-box clip began.
        _ShowTask(null, false);

        NextClose();
        NextStart();
    }

    /// <summary>
    /// Undoes _StartQuest: frees the fruit, the slot, the neighbor count and the box, and drops the
    /// quest from the action cache. A quest whose box was never placed returns early and changes no
    /// counter.
    /// </summary>
    private void _CloseQuest(BaseQuest quest)
    {
        if (!_startedItems.ContainsKey(quest.uid))
            return;

        // Pairs with the increment in OnStartQuest.
        _questCounter--;

        if (spriteProduct != null)
        {
            spriteProduct.renderer.enabled = false;
        }

        GameObject item = _startedItems[quest.uid];

        if (quest.data.questType != QuestTypes.Sale)
        {
            NeighborQuestItem itemScript = item.GetComponent<NeighborQuestItem>();
            if (itemScript.sharedData != null)
            {
                ProductComponent[] components = quest.data.randomQuest ? quest.data.randomQuestProductComponents : quest.data.productComponents;
                // Removes the fruit entry that _StartQuest added.
                itemScript.sharedData.fruitConstraintsController.allowedFruits.Remove(components[0].componentType);
            }


            allowedIndexes.Add(itemScript.index);
            freeQuestSlots++;

            _recyclerBoxes.FreeObject(item);
        }
        else
        {
            SaleQuestItem itemScript = item.GetComponent<SaleQuestItem>();

            allowedIndexes.Add(itemScript.index);
            freeQuestSlots++;

            _recyclerSaleBoxes.FreeObject(item);
        }

        _freeNeighbours++;

        if (quest.data.questType == QuestTypes.Action)
        {
            // Reading actionQuests builds the cache first if needed.
            actionQuests.Remove(quest);
        }

        _startedItems.Remove(quest.uid);
    }

    /**
         * Init cache for local(Cached) Action Quests.
         * @param cachingData - quests taken from one of saving zone(valid, inbox...). 
         * @return - action quests taken from cachingData.
         **/
    private List<BaseQuest> _InitCache(Dictionary<int, BaseQuest> cachingData) {
        // The capacity is the full count, an upper bound on the number of action quests.
        List<BaseQuest> result = new List<BaseQuest>(cachingData.Count);

        foreach (BaseQuest quest in cachingData.Values) {
            if (quest.data.questType == QuestTypes.Action) {
                result.Add(quest);
            }
        }

        return result;
    }

    protected override void _Awake()
    {
        // The type is set before base._Awake, which adds the dispatcher handlers.
        _questRendererType = QuestRendererTypes.NeighbourQuestRenderer;
        base._Awake();

        // Prefabs.
        if (!Service.ContextService.dev) return;

        _recyclerBoxes = new Util.ObjectRecycler(UnityEngine.Resources.Load("neighbor.quests.box.prefab") as GameObject, 1);
        _recyclerSaleBoxes = new Util.ObjectRecycler(UnityEngine.Resources.Load("neighbor.quests.box.sale.prefab") as GameObject, 1);
        // Sprites
        foreach (Neighbor neighbor in neighbors)
        {
            neighbor.sprite.gameObject.SetActiveRecursively(false);
        }

        if (effectParent == null)
        {
            effectParent = this.transform;
        }

        spriteHatch.gameObject.SetActiveRecursively(true);

        // Every slot and every neighbor starts free.
        freeQuestSlots = allowedIndexes.Count;
        _freeNeighbours = allowedNeighborIndexes.Count;

        Service.QuestsService.instance.neigborQuestRenderer = this;

        if (deepGroupController == null)
        {
            deepGroupController = GetComponent<DeepGroupController>();
        }
    }

    public override void ServiceStageInit()
    {
        base.ServiceStageInit();

        // Registers this renderer with the quests service.
        Service.QuestsService.instance.neigborQuestRenderer = this;
    }

    public override void LinkStageInit()
    {
        base.LinkStageInit();

        // Falls back to a DeepGroupController on the same object.
        if (deepGroupController == null)
        {
            deepGroupController = GetComponent<DeepGroupController>();
        }
    }

    /// <summary>
    /// Creates both box pools from their prefabs, hides every neighbor sprite, shows the hatch, and
    /// counts the free slots and neighbors from the inspector lists.
    /// </summary>
    public override void ComponentStageInit()
    {
        base.ComponentStageInit();

        _recyclerBoxes = new Util.ObjectRecycler(UnityEngine.Resources.Load("neighbor.quests.box.prefab") as GameObject, 1);
        _recyclerSaleBoxes = new Util.ObjectRecycler(UnityEngine.Resources.Load("neighbor.quests.box.sale.prefab") as GameObject, 1);
        // Sprites
        foreach (Neighbor neighbor in neighbors)
        {
            neighbor.sprite.gameObject.SetActiveRecursively(false);
        }
        
        if (effectParent == null) {
            effectParent = this.transform;
        }
        
        spriteHatch.gameObject.SetActiveRecursively(true);

        freeQuestSlots = allowedIndexes.Count;
        _freeNeighbours = allowedNeighborIndexes.Count;
    }
}
