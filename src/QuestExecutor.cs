/*
 * Component that claims newly added quests by setting their hold flag, starts them through the
 * quest manager and tracks them by uid until they complete, time out or break. Ended quests are
 * queued and removed from the executing set on the next update, and a quest added again before
 * then only has its removal cancelled. The executing uids are saved with the scene and resolved
 * back to quests on load.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Service;

public class QuestExecutor : BaseBehaviour
{
    protected override void _OnLoadScene(MementoComponent mementoComponent)
    {
        base._OnLoadScene(mementoComponent);
        
        // Rebuilds the dictionary from the saved uids, resolving each one through the quest
        // manager at load time.
        var uids = mementoComponent.GetFieldValue<List<int>>(EXECUTING_QUESTS_UIDS);
        _executingQuests = new Dictionary<int, BaseQuest>(uids.Count);
        var manager = GameService.instance.questManager;
        foreach (int uid in uids)
            _executingQuests.Add(uid, manager.GetQuest(uid));
    }

    protected override void _OnSaveScene(MementoComponent mementoComponent)
    {
        base._OnSaveScene(mementoComponent);

        mementoComponent.AddField(EXECUTING_QUESTS_UIDS, new List<int>(_executingQuests.Keys));
    }

    private const string EXECUTING_QUESTS_UIDS = "_executingQuestsUids";

    private Dictionary<int, BaseQuest> _executingQuests = new Dictionary<int, BaseQuest>();
    private List<int> _executedQuests = new List<int>();

    private bool _handlersWereAdded = false;
    /// <summary>
    /// Prevents subscribing or unsubscribing twice: nothing happens when the requested state is
    /// already in effect.
    /// </summary>
    private void _Handlers(bool addHandlers)
    {
        if (addHandlers == _handlersWereAdded)
            return;
        _handlersWereAdded = addHandlers;
        _Handlers_Dirty(addHandlers);
    }

    protected virtual void _Handlers_Dirty(bool addHandlers)
    {
        if (addHandlers)
        {
            GameService.instance.gameProgress.eventDispatcher[QuestEventTypes.AddQuest] += OnAddQuest;
            GameService.instance.gameProgress.eventDispatcher[QuestEventTypes.CompleteQuest] += OnCompleteQuest;
            GameService.instance.gameProgress.eventDispatcher[QuestEventTypes.TimeoutQuest] += OnTimeoutQuest;
            GameService.instance.gameProgress.eventDispatcher[QuestEventTypes.BreakQuest] += OnBreakQuest;
        }
        else
        {
            GameService.instance.gameProgress.eventDispatcher[QuestEventTypes.AddQuest] -= OnAddQuest;
            GameService.instance.gameProgress.eventDispatcher[QuestEventTypes.CompleteQuest] -= OnCompleteQuest;
            GameService.instance.gameProgress.eventDispatcher[QuestEventTypes.TimeoutQuest] -= OnTimeoutQuest;
            GameService.instance.gameProgress.eventDispatcher[QuestEventTypes.BreakQuest] -= OnBreakQuest;
        }
    }

    protected virtual void OnAddQuest(BaseQuest quest)
    {
        // A quest already on hold is ignored and not started again here.
        if (quest.hold)
            return;

        quest.hold = true;

        // A uid still queued for removal is taken off the queue instead of being added, because
        // Add would throw while the key is still in the dictionary.
        if (!_executedQuests.Contains(quest.uid))
            _executingQuests.Add(quest.uid, quest);
        else
            _executedQuests.Remove(quest.uid);

        GameService.instance.questManager.StartQuest(quest.uid);
    }

    protected virtual void OnCompleteQuest(BaseQuest quest)
    {
        // Only quests this executor is tracking are released and queued for removal.
        if (!_executingQuests.ContainsKey(quest.uid))
            return;
        
        quest.hold = false;

        _executedQuests.Add(quest.uid);
    }

    protected virtual void OnTimeoutQuest(BaseQuest quest)
    {
        if (!_executingQuests.ContainsKey(quest.uid))
            return;

        quest.hold = false;

        _executedQuests.Add(quest.uid);
    }

    protected virtual void OnBreakQuest(BaseQuest quest)
    {
        if (!_executingQuests.ContainsKey(quest.uid))
            return;

        quest.hold = false;

        _executedQuests.Add(quest.uid);
    }

    protected override void _Start()
    {
        base._Start();

        // Outside the dev context, handlers are added only through HandlersStageInit.
        if (!ContextService.dev)
            return;

        _Handlers(true);
    }

    protected override void _Update()
    {
        base._Update();

        // Queued uids are dropped here, on the update after the quest ended.
        foreach (int uid in _executedQuests)
            _executingQuests.Remove(uid);
        _executedQuests.Clear();
    }

    protected override void _OnDestroy()
    {
        _Handlers(false);
        base._OnDestroy();
    }

    public override void HandlersStageInit()
    {
        base.HandlersStageInit();
        _Handlers(true);
    }
}
