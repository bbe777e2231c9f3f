/*
 * Quest customer for the trigger renderer: type defaults to Trigger and renderer to
 * TriggerQuestRenderer, which _CheckRenderer always accepts. It reports no statistics.
 */
using UnityEngine;

[AddComponentMenu("Quests/Customers/TriggerQuestCustomer")]
public class TriggerQuestCustomer : QuestCustomer
{
	#region inner methods
	protected override void _InitCustomerType()
	{
	    if (this._questCustomerType == QuestCustomerTypes.None)
	    {
		    this._questCustomerType = QuestCustomerTypes.Trigger;
	    }
	}
	#endregion
	
	protected override void _Init()
	{
	    if (this.questRendererType == QuestRendererTypes.None)
	    {
		    this.questRendererType = QuestRendererTypes.TriggerQuestRenderer;
	    }
		this._updateTimeIntervalCounter = this.updateTimeInterval;
	}	

	protected override void Statistic()
	{

	}
}
