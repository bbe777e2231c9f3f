/*
 * Panel quest model whose quest comes from the sibling PanelQuestTask, not from the inherited
 * field.
 */
using System.Collections.Generic;

public class PanelQuestDataModel : PanelQuestItemDataModel
{
    protected PanelQuestTask _task;

    public override BaseQuest quest
    {
        get { return this._task.baseQuest; }
    }

    public override List<string> texts
    {
        get { return new List<string>(); }
    }

    private void Awake()
    {
        // quest reads _task, so Awake must find a PanelQuestTask first.
        this._task = GetComponent<PanelQuestTask>();
    }
}
