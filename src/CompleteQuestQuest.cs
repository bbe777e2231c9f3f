/*
 * Completes once enough quests shown by chosen quest renderers have been completed. Adding
 * handlers subscribes to onCompleteQuest on each renderer listed in data.controlledQuestRenderers
 * that can be found. Removing handlers unsubscribes from the same set. Each completion raises the
 * counter and, at timesToComplete, moves the quest to PrepareToComplete.
 */
using UnityEngine;
using System.Collections.Generic;

public class CompleteQuestQuest : BaseQuest
{
    /// <summary>
    /// Holds the renderers this quest subscribed to, so that removal detaches exactly those
    /// renderers.
    /// </summary>
    Dictionary<QuestRendererTypes, QuestRenderer> _controlledRenderers = new Dictionary<QuestRendererTypes, QuestRenderer>();
	
    public CompleteQuestQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType) : base(uid, data, customerType)
    {
    }

    public override void OnGameEvent(GameEvent gameEvent)
    {
        if (_CheckStrickFlow() == false) return;
        
        base.OnGameEvent(gameEvent);
    }

    protected override void _CustomHandlers(GameProgressEventDispatcher eventDispatcher, bool addHandlers)
    {
        if (addHandlers)
        {
            foreach (var qrt in data.controlledQuestRenderers)
            {
                var qr = Service.QuestsService.S_GetRendererByType(qrt);
                // The key check stops a renderer listed twice, or a repeated add, from attaching
                // the handler a second time.
                if (qr != null && !_controlledRenderers.ContainsKey(qrt))
                {
                    _controlledRenderers.Add(qrt, qr);
                    qr.onCompleteQuest += OnCompleteQuest;
                }
            }
        }
        else
        {
            foreach (var qr in _controlledRenderers.Values)
            {
                qr.onCompleteQuest -= OnCompleteQuest;
            }
            // Clearing lets a later add subscribe all renderers again.
            _controlledRenderers.Clear();
        }
    }
	
    void OnCompleteQuest(BaseQuest quest)
    {
        timesToCompleteCounter++;

        _FireDataUpdated();

        if (_timesToCompleteCounter >= _data.timesToComplete)
        {
            _state = QuestStates.PrepareToComplete;
        }
    }
}
