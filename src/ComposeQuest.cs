/*
 * Runs a parent quest made of child quests built from the descriptor's child list. The constructor
 * registers each child with the quest manager, links it back to this quest and listens to its
 * events. Start, Break and Complete pass on to the children. Child completions and timeouts drive
 * progress in two modes. In base-quest mode, completed and timed-out children together finish a
 * round. Otherwise only completions count, and a timeout breaks the whole quest. When a round ends
 * before timesToComplete, counters reset and all children restart. With strictChildQuestFlow, the
 * number of finished children is the index of the next child to run.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ComposeQuest : BaseQuest
{
    List<BaseQuest> _cachedChildQuests;
    int _childCompletedCounter;
    int _childTimeoutCounter;
    int _childStartedCounter;
    /// <summary>
    /// Stays null when no child is flagged as a key child. _CheckKeyChilds then returns false, so
    /// finishing on start never happens.
    /// </summary>
    List<BaseQuest> _keyChildQuests = null;
	
    public delegate void CompleteChildQuestHandler(BaseQuest quest);
    event CompleteChildQuestHandler _onCompleteChildQuest;
    /// <summary>
    /// This property exposes the event's delegate with a setter, so callers can replace every
    /// handler rather than only add one.
    /// </summary>
    public CompleteChildQuestHandler onCompleteChildQuest { get { return _onCompleteChildQuest; } set { _onCompleteChildQuest = value; } }
	
    public delegate void StartChildQuestHandler(BaseQuest quest);
    event StartChildQuestHandler _onStartChildQuest;
    public StartChildQuestHandler onStartChildQuest { get { return _onStartChildQuest; } set { _onStartChildQuest = value; } }

    public List<BaseQuest> cachedChildQuests { get { return _cachedChildQuests; } }
    public int childCompletedCounter { get { return _childCompletedCounter; } }
    
    public ComposeQuest(int uid, QuestDescriptor questDescriptor, QuestCustomerTypes customerType) : base(uid, questDescriptor.data, customerType)
    {
        QuestManager questManager = Service.GameService.instance.questManager;
        System.Collections.Generic.List<int> childQuestUids = new System.Collections.Generic.List<int>(questDescriptor.childQuests.Length);
        _cachedChildQuests = new List<BaseQuest>(questDescriptor.childQuests.Length);
        //создаём дочерние квесты и добавляем их во внутренний инвентарь
        foreach (QuestDescriptor child in questDescriptor.childQuests)
        {
            // Skipped entries make childQuestUids shorter than childQuests. Its length, not the
            // descriptor's, is the total used in the completion checks.
            if (child == null) continue;
            int childUid = questManager.AddQuest(child, null, false, questCustomerType);
            BaseQuest childQuest = questManager.GetQuest(childUid);
            childQuest.parentQuest = this;
            childQuestUids.Add(childUid);
            _cachedChildQuests.Add(childQuest);

            if (childQuest.data.keyChildQuest)
            {
                if (_keyChildQuests == null) _keyChildQuests = new List<BaseQuest>();
                _keyChildQuests.Add(childQuest);
            }

            //начинем прослушавать дочерний квест
            AddHandlers(childQuest);
        }
        // childQuestUids.Length is later used as the number of children needed to finish a round.
        _data.childQuestUids = childQuestUids.ToArray();
    }

    public override void Start()
    {
        base.Start();
        _childCompletedCounter = 0;
        _childTimeoutCounter = 0;
        _childStartedCounter = 0;
        foreach (var cq in _cachedChildQuests)
        {
            cq.Start();
        }
    }

    public override void Break()
    {
        base.Break();
        foreach (var cq in _cachedChildQuests)
        {
            cq.Break();
        }
    }
    
    public override void Complete()
    {
        foreach (var cq in _cachedChildQuests)
        {
            cq.Complete();
        }
    }

    void AddHandlers(BaseQuest quest)
    {
        quest.onStartQuest += OnStartChildQuest;
        quest.onCompleteQuest += OnCompleteChildQuest;
        quest.onTimeoutQuest += OnTimeoutChildQuest;
        quest.onDataUpdated += OnChildDataUpdated;
    }

    void RemoveHandlers(BaseQuest quest)
    {
        quest.onStartQuest -= OnStartChildQuest;
        quest.onCompleteQuest -= OnCompleteChildQuest;
        quest.onTimeoutQuest -= OnTimeoutChildQuest;
        quest.onDataUpdated -= OnChildDataUpdated;
    }

    bool _CheckKeyChilds()
    {
        if (_keyChildQuests == null) return false;
       
        // The counter starts at the key-child count and drops for each ready child. With 3 key
        // children and 2 ready, 1 is left and the result is false.
        int counter = _keyChildQuests.Count;
        foreach (BaseQuest childQuest in _keyChildQuests)
        {
            if (childQuest.ReadyToComplete())
            {
                counter--;
            }
        }
		
        if (counter <= 0) return true;
		
        return false;
    }

    protected override void _CustomHandlers(GameProgressEventDispatcher eventDispatcher, bool addHandlers) {}

    void OnStartChildQuest(BaseQuest quest)
    {
        _childStartedCounter++;

        if (_onStartChildQuest != null)
        {
            _onStartChildQuest(quest);
        }
		
        // The quest completes as soon as every child has started and all key children are ready.
        // For example, with 4 children, the fourth start completes it if the key children are
        // ready by then.
        if (_childStartedCounter >= _data.childQuestUids.Length && _CheckKeyChilds() == true)
        {
            Complete();
        }
    }

    public bool IsReadyToComplete()
    {
        if (_completed) return true;
        //если какой-то внутренний квет не завершён, то возвращаем false
        foreach (var cq in cachedChildQuests)
        {
            // A child waiting in PrepareToComplete already counts as finished here.
            if (cq.state != QuestStates.Completed && cq.state != QuestStates.PrepareToComplete)
                return false;
        }

        return true;
    }

    void OnCompleteChildQuest(BaseQuest quest)
    {
        _childCompletedCounter++;
		
        if (data.isBaseQuest && quest.data.giveStars)
        {
            // In base-quest mode the last finishing child skips the crystal animation. For
            // example, with 3 children and one timed out, the second completion makes 2 + 1 = 3.
            if (_childCompletedCounter + _childTimeoutCounter == cachedChildQuests.Count)
            {
                quest.animatingCrystals = false;
            }
        }
	    
        Service.QuestsService.S_GiveCrystals(quest, quest.animatingCrystals);
		
        if (_onCompleteChildQuest != null)
        {
            _onCompleteChildQuest(quest);
        }

        // The base-quest branch returns before the counting below, so that counting never sees
        // timeouts.
        if (data.isBaseQuest)
        {
            int counter = _childCompletedCounter + _childTimeoutCounter;
            _BaseQuestCheckComplete(counter);
            if (_data.strictChildQuestFlow)
            {
                // The finished count is the index of the next child to prepare. With 2 of 4
                // finished, child 2 is prepared; once all 4 are finished, nothing is prepared.
                if (counter >= _cachedChildQuests.Count) return;
                _cachedChildQuests[counter]._CustomPrepareToStart();
            }

            return;
        }

        if (_childCompletedCounter >= _data.childQuestUids.Length) //выполнение количества квестов задания
        {
            timesToCompleteCounter++;
            if (_timesToCompleteCounter >= _data.timesToComplete)
            {
                _state = QuestStates.PrepareToComplete;
            }
            else //prepare for next try
            {
                // This path resets only the completed counter. The base-quest reset in
                // _BaseQuestCheckComplete also clears timeouts.
                _childCompletedCounter = 0;
                foreach (BaseQuest childQuest in _cachedChildQuests)
                {
                    childQuest.Start();
                }

                _FireDataUpdated();
            }
        }
		
        // The index is the sum of completions and timeouts after any reset, so it points at the
        // child that follows the last finished one.
        _StartNextChildQuest(_childCompletedCounter + _childTimeoutCounter);
    }
	
    private void _BaseQuestCheckComplete(int finishedChildCounter)
    {
        // Finished here means completed plus timed out. A round ends when that sum reaches the
        // number of created children.
        if (finishedChildCounter >= _data.childQuestUids.Length) //выполнение количества квестов задания
        {
            timesToCompleteCounter++;
            if (_timesToCompleteCounter >= _data.timesToComplete)
            {
                _state = QuestStates.PrepareToComplete;
            }
            else //prepare for next try
            {
                _childCompletedCounter = 0;
                _childTimeoutCounter = 0;
                foreach (BaseQuest childQuest in _cachedChildQuests)
                {
                    childQuest.Start();
                }

                _FireDataUpdated();
            }
        }
    }

    void OnTimeoutChildQuest(BaseQuest quest)
    {
        // In base-quest mode a timeout counts as a finished child. Otherwise the next child is
        // started, the timeout is reported, and the whole quest and its children are broken.
        if (data.isBaseQuest)
        {
            _childTimeoutCounter++;
            _BaseQuestCheckComplete(_childCompletedCounter + _childTimeoutCounter);
            return;
        }
        _StartNextChildQuest(_childCompletedCounter + _childTimeoutCounter);
        _FireTimeoutQuest();
        Break();
    }

    void OnChildDataUpdated(BaseQuest quest) {}

    /// <summary>
    /// This only does something in strict flow. Without it, children run on their own after Start.
    /// </summary>
    void _StartNextChildQuest(int index)
    {
        if (data.strictChildQuestFlow && index < _cachedChildQuests.Count)
        {
            _cachedChildQuests[index].Start();
        }
    }

    protected override void _FireInboxTimeoutQuest(BaseQuest quest)
    {
        // The children are broken before the timeout is reported, so none keeps running after its
        // parent times out.
        foreach (var cq in _cachedChildQuests)
        {
            cq.Break();
        }
        base._FireInboxTimeoutQuest(quest);
    }

    protected override void _FireTimeoutQuest(BaseQuest quest)
    {
        foreach (var cq in _cachedChildQuests)
        {
            cq.Break();
        }
        base._FireTimeoutQuest(quest);
    }
}
