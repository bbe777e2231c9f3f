/*
 * Quest conditions are components whose Eval returns a true or false verdict, and the base class
 * always returns true. ComposeQuestCondition combines other condition components with And, Or or
 * Not, so conditions form trees of references. SimpleQuestCondition tests the start or finish
 * state of quests on a quest customer, and TimeIntervalQuestCondition tests whether a time value
 * falls within a range. Both find their customer in the parent hierarchy during Awake when none is
 * assigned, so Eval depends on Awake having run.
 */
using UnityEngine;
using System;
using Service;

[Serializable]
public class BaseQuestCondition : MonoBehaviour
{
    public virtual bool Eval()
    {
        return true;
    }
}

[Serializable]
[AddComponentMenu("Quests/QuestConditions/ComposeQuestCondition")]
public class ComposeQuestCondition : BaseQuestCondition
{
    [SerializeField]
    [HideInInspector]
    private BaseQuestCondition _operand_1;
    
    [HideInInspector]
    [SerializeField]
    private QuestConditionOperations _operation;

    [HideInInspector]
    [SerializeField]
    private BaseQuestCondition _operand_2;

    public BaseQuestCondition operand_1
    {
        get
        {
            return _operand_1;
        }
        set
        {
            _operand_1 = value;
        }
    }

    public QuestConditionOperations operation
    {
        get
        {
            return _operation;
        }
        set
        {
            _operation = value;
        }
    }

    public BaseQuestCondition operand_2
    {
        get
        {
            return _operand_2;
        }
        set
        {
            _operand_2 = value;
        }
    }

    /// <summary>
    /// And and Or short-circuit, so operand_2 is not evaluated when operand_1 already decides the
    /// result. Not ignores operand_2, and any other operation value yields true.
    /// </summary>
    public override bool Eval()
    {
        switch (operation)
        {
            case QuestConditionOperations.And:
                return operand_1.Eval() && operand_2.Eval();

            case QuestConditionOperations.Or:
                return operand_1.Eval() || operand_2.Eval();

            case QuestConditionOperations.Not:
                return !operand_1.Eval();
        }

        return true;
    }
}

[Serializable]
[AddComponentMenu("Quests/QuestConditions/SimpleQuestCondition")]
public class SimpleQuestCondition : BaseQuestCondition
{
    public PreviousQuestState previousQuestState;
    public QuestCustomer previousQuestCustomer;
    public int[] previousQuestIndexes;
    /// <summary>
    /// Every listed quest whose index is in range must agree on the chosen state, and that shared
    /// value is returned. For example, finished flags true, true give true; true, false return
    /// false at the second index; an empty list or only out-of-range indexes give false.
    /// </summary>
    public override bool Eval()
    {

        if (previousQuestCustomer == null)
        {
            Debug.LogWarning("[SimpleQuestCondition.Eval] previous quest customer equals 'null' ");
            return false;
        }      
        bool firstCycle = true;
        bool firstValue = false;
        foreach (int questIndex in previousQuestIndexes)
        {
            bool currentState = false;
            // Indexes outside the customer's questSettings array are skipped instead of failing
            // the check.
            if (questIndex < 0 || questIndex >= previousQuestCustomer.questSettings.Length)
                continue;
            QuestSettings settings = previousQuestCustomer.questSettings[questIndex];
            // A state value not handled below leaves currentState false.
            switch (previousQuestState)
            {
                case PreviousQuestState.AfterFinish:
                    currentState = settings.finished;
                    break;
                case PreviousQuestState.AfterStart:
                    currentState = settings.started;
                    break;
                case PreviousQuestState.BeforeFinish:
                    currentState = !settings.finished;
                    break;
                case PreviousQuestState.BeforeStart:
                    currentState = !settings.started;
                    break;
            }

            if (firstCycle)
            {
                firstCycle = false;
                firstValue = currentState;
            }
            else
            {
                if (firstValue != currentState)
                    return false;
            }
        }
        return firstValue;
    }
    /// <summary>
    /// When no customer was assigned in the inspector, it uses the nearest QuestCustomer in the
    /// parent hierarchy.
    /// </summary>
    private void Awake()
    {
        if (previousQuestCustomer == null)
            previousQuestCustomer = NGUITools.FindInParents<QuestCustomer>(gameObject);
    }
}

[Serializable]
[AddComponentMenu("Quests/QuestConditions/TimeIntervalQuestCondition")]
public class TimeIntervalQuestCondition : BaseQuestCondition
{
    public float intervalMinValue;
    public float intervalMaxValue;
    public bool relativeTime;
    [HideInInspector]
    [SerializeField]
    private QuestCustomer _questCustomer;
    [HideInInspector]
    [SerializeField]
    private int _questSettingIndex;
    [HideInInspector]
    [SerializeField]
    private PreviousQuestState _conditionState = PreviousQuestState.AfterFinish;

    public PreviousQuestState conditionState
    {
        get
        {
            return _conditionState;
        }
        set
        {
            _conditionState = value;
        }
    }

    public QuestCustomer questCustomer
    {
        get
        {
            return _questCustomer;
        }
        set
        {
            _questCustomer = value;
        }
    }

    public int questSettingIndex
    {
        get
        {
            return _questSettingIndex;
        }

        set
        {
            _questSettingIndex = value;
        }
    }

    private void Awake()
    {
        if (_questCustomer == null)
            _questCustomer = NGUITools.FindInParents<QuestCustomer>(gameObject);
    }

    /// <summary>
    /// Without relativeTime, the range is tested against the absolute game time. With relativeTime,
    /// it is tested against the time elapsed since the referenced quest started or finished, as
    /// chosen by conditionState.
    /// </summary>
    public override bool Eval()
    {
        float counter = 0;
        float currTime = GameService.instance.currentTime;
        if (!relativeTime)
        {
            counter = currTime;
        }
        else
        {
            // A missing customer, an out-of-range index, a quest not yet in the required state, or
            // any state other than AfterStart or AfterFinish all give false.
            if (_questCustomer == null)
                return false;
            if (_questSettingIndex < 0 || _questSettingIndex >= _questCustomer.questSettings.Length)
                return false;
            QuestSettings settings = _questCustomer.questSettings[_questSettingIndex];
            switch (_conditionState)
            {
                case PreviousQuestState.AfterStart:
                    if (settings.started)
                    {
                        counter = currTime - settings.startedTime;
                    }
                    else
                        return false;
                    break;
                case PreviousQuestState.AfterFinish:
                    if (settings.finished)
                    {
                        counter = currTime - settings.finishedTime;
                    }
                    else
                        return false;
                    break;
                default:
                    return false;
            }
        }

        // Both bounds are inclusive: finishedTime 100, current time 130 and a range of 20 to 40
        // give 30, which passes.
        if (counter >= intervalMinValue && counter <= intervalMaxValue)
            return true;

        return false;
    }
}
