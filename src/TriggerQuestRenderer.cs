/*
 * Quest renderer that accepts every quest and follows only start and completion, so its quests get
 * the base notifications and the complete event. It registers with the quests service in
 * ServiceStageInit, or in _Awake in dev context.
 */
using UnityEngine;

[AddComponentMenu("Quests/Renderers/TriggerQuestRenderer")]
public class TriggerQuestRenderer : QuestRenderer
{

    public override bool CanRender()
    {
        // No slots or limit: questLimit is not checked here.
        return true;
    }

    /// <summary>
    /// Follows its quests' start and completion, as the other renderers do.
    /// </summary>
    public override void QuestHandlers(BaseQuest quest, bool addHandlers)
    {
        base.QuestHandlers(quest, addHandlers);

        if (addHandlers)
        {
            quest.onStartQuest += OnStartQuest;
            quest.onCompleteQuest += OnCompleteQuest;
        }
        else
        {
            quest.onStartQuest -= OnStartQuest;
            quest.onCompleteQuest -= OnCompleteQuest;
        }
    }

    #region Unity lifecycle

    protected override void _Awake()
    {
        _questRendererType = QuestRendererTypes.TriggerQuestRenderer;
        base._Awake();

        if (!Service.ContextService.dev) return;

        Service.QuestsService.instance.triggerQuestRenderer = this;
    }

    public override void ServiceStageInit()
    {
        base.ServiceStageInit();

        Service.QuestsService.instance.triggerQuestRenderer = this;
    }

    #endregion
}
