/*
 * Tip model with a settable quest reference and no text lines. Subclasses may change where the
 * quest comes from.
 */
using System.Collections.Generic;

public class PanelQuestItemDataModel : GODataModel
{
    protected BaseQuest _quest;

    public virtual BaseQuest quest
    {
        get { return _quest; }
        set { _quest = value; }
    }

    override public List<string> texts
    {
        get { return new List<string>(); }
    }
}
