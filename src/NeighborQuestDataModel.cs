/*
 * Every frame while update is on, sends the remaining time of the sibling QuestItem's quest to
 * onTimeChanged.
 */
using UnityEngine;

public class NeighborQuestDataModel : GODataModel
{
    public delegate void TimeChangedHandler(float newTime);

    private QuestItem _questItem;

    private float _targetTime;
    private bool _update;

    private event NeighborQuestDataModel.TimeChangedHandler _onTimeChanged;

    public NeighborQuestDataModel.TimeChangedHandler onTimeChanged        
    {
        get { return _onTimeChanged; }
        set { _onTimeChanged = value; }
    }

    /// <summary>
    /// Write-only switch. When it is false, or no listener is set, Update does nothing.
    /// </summary>
    public bool update
    {
        set { _update = value; }
    }

    public float targetTime
    {
        get { return _targetTime; }
        set { _targetTime = value; }
    }


    public QuestItem questItem
    {
        get { return _questItem; }
    }

    private void Awake()
    {
        this._questItem = GetComponent<QuestItem>();
    }

    private void Update()
    {
        if (_update == true && _onTimeChanged != null)
        {
            // Remaining time is dueTime minus the quest timer, sent without clamping; for example,
            // 120 and 45 give 75.
            this._onTimeChanged(_questItem.quest.data.dueTime - _questItem.quest.timer);
        }
    }
}
