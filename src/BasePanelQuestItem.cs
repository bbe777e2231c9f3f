/*
 * Builds the panel entry for a running quest. Init resets the counters, destroys task rows from an
 * earlier call, sets up the star timer and subscribes to the quest's events. It then adds one task
 * row per child of a compose quest, or a single row for any other quest. Each row is a prefab
 * loaded from resources and parented under the task table, and its completion and timeout events
 * bump counters here. The background sprite follows the quest's customer. _Awake must run before
 * Init, because Init writes the quest into the model component that _Awake fetches.
 */
using System.Collections.Generic;
using UnityEngine;

public class BasePanelQuestItem : QuestItem
{
	public GameObject targetStar;
	public UILabel labelTitle;
	public UITable tableTasks;
	public Transform boxDescription;
	public UISprite spriteBackground;
	public StarsStatisticController starsController;
	
	/// <summary>
	/// Counts of rows added, completed and timed out since the last Init.
	/// </summary>
	int _childCount = 0;
	int _completedChildCounter = 0;
	int _timeoutChildCounter = 0;

	PanelQuestItemDataModel _model;
	/// <summary>
	/// Rows created by _AddTask. _ClearCache destroys them at the next Init, so old rows don't pile
	/// up under the table.
	/// </summary>
	List<GameObject> _cachedQuestTasks = new List<GameObject>();

	public override void Init(BaseQuest quest)
	{
		base.Init(quest);

		_model.quest = quest;

		_ClearCache();
		_InitStars(quest);
		
		_childCount = 0;
		_completedChildCounter = 0;
		_timeoutChildCounter = 0;

		quest.onCompleteQuest += OnCompleteQuest;
		quest.onFinishedQuest += OnFinishQuest;

		_InitTasks(quest);
		// Asks the table to lay out the rows just added.
		tableTasks.repositionNow = true;
		_SetupPersonCustomer(quest.data.personCustomer);
	}



	private void _SetupPersonCustomer(PersonCustomerTypes person)
	{
		switch(person)
		{
		case PersonCustomerTypes.Auntie:
			spriteBackground.spriteName = "grandma_with_contur";
			break;
		case PersonCustomerTypes.Father:
			spriteBackground.spriteName = "father_with_contur";
			break;
		case PersonCustomerTypes.GG:
			spriteBackground.spriteName = "GG_with_contur";
			break;
		case PersonCustomerTypes.Giuzeppe:
			spriteBackground.spriteName = "giuzeppe_with_contur";
			break;
		case PersonCustomerTypes.Huan:
			spriteBackground.spriteName = "huan_with_contur";
			break;
		case PersonCustomerTypes.Bond_James_Bond:
			spriteBackground.spriteName = "james_with_contur";
			break;
		// Any other customer gets the same sprite as Auntie.
		default:
			spriteBackground.spriteName = "grandma_with_contur";
			break;
		}
	}

		
		
	private void _InitStars(BaseQuest quest)
	{
			
		if (quest.data.starRelativeTimes == null){return;}
		if (starsController == null){return;}
		// With more than three times, j picks the last three. With five entries, j is 2, so
		// bronze, silver and gold read entries 2, 3 and 4.
		int j = 0;
		if (quest.data.starRelativeTimes.Length > 3)
		{
			j = quest.data.starRelativeTimes.Length - 3;
		}
		
		float t_star_Bronze = 0;
		float t_star_Silver = 0;
		float t_star_Gold = 0;
		
		// Shorter arrays fill from gold downward and leave the missing stars at 0. One entry sets
		// only gold; two set silver and gold.
		if (quest.data.starRelativeTimes.Length == 0)
		{
			t_star_Bronze = t_star_Silver = t_star_Gold = 0;
		}
		else if (quest.data.starRelativeTimes.Length == 1)
		{
			t_star_Bronze = 0;
			t_star_Silver = 0;
			t_star_Gold = quest.data.starRelativeTimes[0];
		}
		else if (quest.data.starRelativeTimes.Length == 2)
		{
			t_star_Bronze = 0;
			t_star_Silver = quest.data.starRelativeTimes[0];
			t_star_Gold = quest.data.starRelativeTimes[1];
		}
		else
		{ 
			t_star_Bronze = quest.data.starRelativeTimes[j];
			t_star_Silver = quest.data.starRelativeTimes[j + 1];
			t_star_Gold =  quest.data.starRelativeTimes[j + 2];
		}
		
		starsController.Init (t_star_Bronze,t_star_Silver,t_star_Gold, quest.questSettings.startedTime);
	}
	
	private void _InitTasks(BaseQuest quest)
	{
		if (quest.data.questType == QuestTypes.Compose)
		{
			ComposeQuest cq = quest as ComposeQuest;
			int index = 0;
			// Row numbers start at 1, so the pre-increment gives the first child index 1.
			foreach (BaseQuest cq1 in cq.cachedChildQuests)
			{
				_AddTask(tableTasks.gameObject, cq1, ++index);
			}
		}
		else
		{
			_AddTask(tableTasks.gameObject, quest, 1);
		}
	}
	
	private void _AddTask(GameObject goParent, BaseQuest quest, int index)
	{
		_childCount ++;
		GameObject go = Service.ResourcesService.instance.resourceManager.LoadFromResources("base.panel.quest.task.prefab") as GameObject;
		PanelQuestTask panelTask = go.GetComponent<PanelQuestTask>();
		// Clicks on the row go to the object named ControllerHUD, which is looked up again for
		// each row.
		go.GetComponent<UIButtonMessage>().target = GameObject.Find("ControllerHUD");
		_cachedQuestTasks.Add(go);
		go.transform.parent = goParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		panelTask.onCompleteQuestTask += OnCompleteQuestTask;
		if (quest.data.limitedTime)
		{
			panelTask.onTimeoutQuestTask += OnTimeoutQuestTask;
		}
		panelTask.onCompleteQuestTask += OnCompleteQuestTask;
		panelTask.Init(quest, index);
	}

	private void OnCompleteQuest(BaseQuest quest)
	{
	}

	private void OnFinishQuest(BaseQuest quest)
	{
		if (starsController != null)
		{
			// Writes -1 into the star controller's accumulated time once the quest finishes.
			starsController.accTime = -1;
		}
	}

	private void OnCompleteQuestTask(QuestTask questTask)
	{
		// Unsubscribes after the first completion, so each row is counted once.
		_completedChildCounter ++;
		questTask.onCompleteQuestTask -= OnCompleteQuestTask;
	}
	
	private void OnTimeoutQuestTask(QuestTask questTask)
	{
		_timeoutChildCounter ++;
		questTask.onCompleteQuestTask -= OnTimeoutQuestTask;
	}


	protected void _ClearCache()
	{
		foreach (GameObject go in _cachedQuestTasks)
		{
			GameObject.DestroyObject(go);
		}
		_cachedQuestTasks.Clear();
	}



	/// <summary>
	/// Fetches the model from the same object; Init depends on it being set.
	/// </summary>
	protected override void _Awake()
	{
		base._Awake();
		_model = GetComponent<PanelQuestItemDataModel>();
	}
}
