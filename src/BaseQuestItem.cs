/*
 * Shows the base quest in the diary. The first Init subscribes to the quest, fills the title,
 * description and level labels, lays out the tasks and writes the gold, silver and bronze times.
 * Later Inits only re-run Init on the task components cached the first time. Task views are not
 * created here; they are taken from the diary controller's pre-made visual tasks, one per child of
 * a compose quest, or the first one for a plain quest. Every Init also re-inits the GUI manager's
 * deepController when one exists.
 */
using System;
using System.Collections.Generic;
using Service;
using UnityEngine;

public class BaseQuestItem : QuestItem
{
	public UILabel labelTitle;
	public UILabel labelDescription;
	public UILabel labelLevel;
	public UILabel labelTimeGold;
	public UILabel labelTimeSilver;
	public UILabel labelTimeBronze;
    
    private NGUIDiaryController diaryController;
	
	public UITable tableTasks;
	public UITable tableRewards;
	
	public UISprite reward_0;
	public UISprite reward_1;
	public UISprite reward_2;
	
	/// <summary>
	/// Number of Init calls made; only the first call does the full setup.
	/// </summary>
	protected int _initedCounter = 0;
	protected List<QuestTask> _cachedTasks = new List<QuestTask>();

	public override void Init(BaseQuest quest)
	{
		base.Init(quest);
		
		if (_initedCounter == 0)
		{
			quest.onCompleteQuest += OnCompleteQuest;
			quest.onFinishedQuest += OnFinishQuest;
			quest.onUpdateQuestStars += OnUpdateQuestStars;
		
			// The label's own text is the format string, with {0} replaced by 1. Running this only
			// on the first Init keeps the placeholder from being formatted again.
			labelLevel.text = string.Format(labelLevel.text, 1);
			labelTitle.text = quest.data.title;
			labelDescription.text = quest.data.description;
					
			_InitTasks(quest);
			tableTasks.repositionNow = true;
					
			_InitStars();
			_InitRewards();
		}
		else
		{
			foreach (var t in _cachedTasks)
			{
				t.Init(t.baseQuest, t.index);
			}
		}
		
		if (Service.GuiService.instance.guiManager.deepController != null)
		{
			Service.GuiService.instance.guiManager.deepController.Init();
		}
		
		_initedCounter++;
	}

	public override void RepositionTable()
	{
		if (tableTasks != null)
		{
			tableTasks.Reposition();
		}
		if (tableRewards != null)
		{
			tableRewards.Reposition();
		}
	}

	private void _InitStars()
	{
		if (!quest.data.isBaseQuest)
		{
			return;
		}
		if (quest.data.starRelativeTimes == null || quest.data.starRelativeTimes.Length != 3)
		{
			return;
		}

		// The three star times are steps: gold is the first, silver the first two summed, and
		// bronze all three. With 60, 30 and 30, the labels format 60, 90 and 120.
		labelTimeGold.text = GuiManager.timeToString2(quest.data.starRelativeTimes[0]);
		labelTimeSilver.text = GuiManager.timeToString2(quest.data.starRelativeTimes[0] + quest.data.starRelativeTimes[1]);
		labelTimeBronze.text = GuiManager.timeToString2(quest.data.starRelativeTimes[0] + quest.data.starRelativeTimes[1] + quest.data.starRelativeTimes[2]);
	}

	private void _InitRewards()
	{
		tableRewards.repositionNow = true;
	}

	private void _InitTasks(BaseQuest quest)
	{
		if (quest.data.questType == QuestTypes.Compose)
		{
			ComposeQuest cq = quest as ComposeQuest;
			int index = 0;
            
            Debug.Log(1);
            // The diary controller is fetched once and told to activate one visual task slot per
            // child quest.
            if (diaryController == null)
            {
                Debug.Log(2);
                diaryController = NGUIDiaryController.Instance;
                diaryController.ActivateVisualTasks(cq.cachedChildQuests.Count);
            }

            foreach (BaseQuest cq1 in cq.cachedChildQuests)
			{
                _AddTask(tableTasks.gameObject.transform, cq1, ++index);
                
			}
		}
		else
		{
			diaryController = NGUIDiaryController.Instance;
			_AddTask(tableTasks.gameObject.transform, quest, 1);
		}
	}

	private void _AddTask(Transform parentTransform, BaseQuest quest, int index)
	{
        // Index starts at 1, so row n uses VisualTasks[n - 1]. The diary must hold at least as
        // many visual tasks as there are rows.
        GameObject t_Prefab = diaryController.VisualTasks[index - 1];
        QuestTask t_Task = t_Prefab.GetComponent<QuestTask>();
        t_Task.Init(quest, index);
        _cachedTasks.Add(t_Task);
	}

	private void OnRestartQuest()
	{
		// Restarts the shown quest through the base quest customer.
		QuestCustomer qc = Service.QuestsService.instance.baseQuestCustomer;
		qc.RestartQuest(quest);
	}

	private void OnCompleteQuest(BaseQuest quest)
	{
	}

	private void OnFinishQuest(BaseQuest quest)
	{
	}
	
	private void OnUpdateQuestStars(BaseQuest quest)
	{
	}
	
	private void OnDataUpdated(BaseQuest quest)
	{
	}

}
