using UnityEngine;

[AddComponentMenu("Quests/Renderers/TriggerQuestRenderer")]
public class TriggerQuestRenderer : QuestRenderer
{

    /// <summary>
    /// Always accepts quests, no slot or limit checks.
    /// </summary>
    public override bool CanRender()
    {
        return true;
    }

    /// <summary>
    /// Mended: the renderer joined none of its quests' events, as every other renderer does, so it
    /// never knew its last started quest nor told CompleteQuestQuest of a completed one.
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

        // Mended: unlike every other renderer this one never registered with QuestsService, so
        // CompleteQuestQuest (S_GetRendererByType) and the Alt+P+6 cheat found no trigger renderer.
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
