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

    #region Unity lifecycle

    protected override void _Awake()
    {
        _questRendererType = QuestRendererTypes.TriggerQuestRenderer;
        base._Awake();
    }

    #endregion
}
