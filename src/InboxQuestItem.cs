/*
 * Starts the shown inbox quest by its uid when the entry is opened.
 */
using UnityEngine;

public class InboxQuestItem : QuestItem
{
	private void OnOpenQuest()
	{
		Service.GameService.instance.questManager.StartQuest(quest.uid);
	}
}
