/*
 * Shows a sale quest's remaining time and refreshes the label on each quest data update, but only
 * when the quest is time-limited.
 */
using UnityEngine;
using Service;

public class SaleQuestItem : QuestItem
{
	public UILabel labelTime;
	
	[HideInInspector]
	public int index;

	public override void Init(BaseQuest quest)
	{
		base.Init(quest);
		labelTime.text = string.Empty;

		quest.onDataUpdated += OnDataUpdated;
		OnDataUpdated(quest);
	}

	private void OnDataUpdated(BaseQuest quest)
	{
		if (quest.data.limitedTime)
		{
			labelTime.text = GuiManager.timeToString2(quest.data.dueTime - quest.timer);
		}
	}
}
