/*
 * Neighbor quest customer that sets its customer type and renderer to neighbor values only when
 * they are unset, and starts its update counter at the full interval during init.
 */
using UnityEngine;

[AddComponentMenu("Quests/Customers/NeighborQuestCustomer")]
public class NeighborQuestCustomer : QuestCustomer
{
    public NeighborQuestCustomer()
    {
    }

    protected override void _InitCustomerType()
    {
        if (_questCustomerType == QuestCustomerTypes.None)
            _questCustomerType = QuestCustomerTypes.Neighbor;
    }

    override protected void _Init()
    {
        if(questRendererType == QuestRendererTypes.None)
            questRendererType = QuestRendererTypes.NeighbourQuestRenderer;

        _updateTimeIntervalCounter = updateTimeInterval;
    }


    override protected void Statistic()
    {
       
    }

}
