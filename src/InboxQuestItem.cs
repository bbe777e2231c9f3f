using UnityEngine;
using Engine.Sources.Services;
using Engine.Sources.Services.Gui;
using Engine.Sources.Services.Gui.UITypes;

public class InboxQuestItem : QuestItem
{
	/// <summary>
	/// Starts this quest through the game quest manager by its uid.
	/// </summary>
	private void OnOpenQuest()
	{
		Service.GameService.instance.questManager.StartQuest(quest.uid);
	}
}
