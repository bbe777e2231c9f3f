using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// On-screen panel listing the tasks of the level's quest, one row per child quest of a
/// ComposeQuest, or a single row for any other quest.
/// </summary>
public class NGUIQuestPanelController : MonoBehaviour
{
	public static NGUIQuestPanelController Instance;

	[SerializeField] List<QuestTask> tasks = new List<QuestTask>();

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Rows beyond the quest's tasks are hidden; tasks beyond the rows are not shown.
	/// </summary>
	public void Init(BaseQuest quest)
	{
		var composed = quest as ComposeQuest;
		List<BaseQuest> quests = composed != null ? composed.cachedChildQuests : new List<BaseQuest> { quest };

		for (int i = 0; i < tasks.Count; ++i)
		{
			var show = i < quests.Count;
			tasks[i].gameObject.SetActiveRecursively(show);
			if (show)
			{
				tasks[i].Init(quests[i], i);
			}
			tasks[i].Show(show);
		}
	}
}
