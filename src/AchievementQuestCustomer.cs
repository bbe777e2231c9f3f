/*
 * Quest customer for achievements that sets the achievement customer type and achievement renderer
 * only when they are left as None, restarts the update countdown at its full interval on init, and
 * records no statistics.
 */
using UnityEngine;
using Service;

[AddComponentMenu("Quests/Customers/AchievementQuestCustomer")]
public class AchievementQuestCustomer : QuestCustomer
{
    protected override void _InitCustomerType()
    {
        if (_questCustomerType == QuestCustomerTypes.None)
            _questCustomerType = QuestCustomerTypes.Achievement;
    }

    protected override void _Init()
    {
        if (questRendererType == QuestRendererTypes.None)
            questRendererType = QuestRendererTypes.AchievementQuestRenderer;
        _updateTimeIntervalCounter = updateTimeInterval;
    }

    protected override void Statistic()
    {
    }
}
