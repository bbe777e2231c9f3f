/*
 * Offers quests from questSettings in random order. When randomQuestAppearTime of step time has
 * built up, and the customer is not frozen, is below questLimit and its renderer can show more, it
 * rebuilds the eligible indexes and starts one chosen with UnityEngine.Random. A settings index
 * used before reuses its quest through the stored uid. On finish the quest is handed back to the
 * manager unless frozen, and then the base bookkeeping runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ArrayIndex = System.Int32;

[AddComponentMenu("Quests/Customers/RandomQuestCustomer")]
public class RandomQuestCustomer : QuestCustomer
{
	#region events
	/// <summary>
	/// Settings reset and manager re-add come before the base class detaches handlers and lowers
	/// the counter.
	/// </summary>
	protected override void OnFinishQuest(BaseQuest quest)
	{
		quest.questSettings.Reset();
		if (!this.frozen)
		{
		    Service.GameService.instance.questManager.AddQuest(quest, false, this._questCustomerType);
		}
		base.OnFinishQuest(quest);
	}
	#endregion
	
	#region vars
	public bool frozen = false;

	private float _randomTimer = 0f;
	public float randomQuestAppearTime = 10f;

	/// <summary>
	/// Settings index to the uid of the quest first created for it, so later picks reuse that
	/// quest.
	/// </summary>
	private Dictionary<ArrayIndex, int> _randomBaseQuests = 
		 new Dictionary<ArrayIndex, int>();
	/// <summary>
	/// Eligible indexes from the latest rebuild; the picked one is removed after starting.
	/// </summary>
	private List<ArrayIndex> _allowedIndexes = new List<ArrayIndex>();
	#endregion

	public void Reset()
	{
		this._randomBaseQuests.Clear();
		this._allowedIndexes.Clear();
		this._randomTimer = 0f;
		this.frozen = false;
	}

	#region inner methods
	protected override void _InitCustomerType()
	{
	    if (this._questCustomerType == QuestCustomerTypes.None)
	    {
		    this._questCustomerType = QuestCustomerTypes.Additional;
	    }
	}
	
	protected override void _Init()
	{
	    if (this.questRendererType == QuestRendererTypes.None)
	    {
		    this.questRendererType = QuestRendererTypes.RandomQuestRenderer;
	    }
		this._updateTimeIntervalCounter = this.updateTimeInterval;
	}	
	
	protected override void _ProcessQuestSettings(float updateTimeIntervalCounter)
	{
	    if (this.frozen || this.questSettings == null || this.questSettings.Length == 0) return;
		
	    // The timer resets only when a quest actually starts, so once it expires every pass tries
	    // again.
	    this._randomTimer += updateTimeIntervalCounter;
	    if (this._randomTimer < this.randomQuestAppearTime) return;
	    
	    if (this.questLimit != -1 && this._questCounter >= this.questLimit) return;
	    
	    if (this.questRenderer == null || !this.questRenderer.CanRender()) return;
	    
	    this._UpdateAllowedIndexes();
	    if (this._allowedIndexes.Count < 1) { return; }
			
	    QuestManager quests = Service.GameService.instance.questManager;
	    
	    // The int overload excludes its maximum, so any list position can be picked.
	    ArrayIndex rndIndex = UnityEngine.Random.Range(0, this._allowedIndexes.Count);
	    ArrayIndex settingsIndex = this._allowedIndexes[rndIndex];
	    int uid = -1;
	    BaseQuest quest = null;
	    
	    this._randomTimer = 0f;
	    this.questRenderer.freeQuestSlots--;

	    if (!this._randomBaseQuests.ContainsKey(settingsIndex))
	    {
		uid = this._AddQuest(this.questSettings[settingsIndex]);
		quest = quests.GetQuest(uid);
		quest.questSettings.Reset();
		this._randomBaseQuests.Add(settingsIndex, uid);
	    }
	    else
	    {
			// The reuse path skips _AddQuest, so it raises the counter itself.
			this._questCounter++;
			uid = this._randomBaseQuests[settingsIndex];
			quest = quests.GetQuest(uid);
			quest.Reset();
			quests.AddQuest(quest, true, this._questCustomerType);
	    }
		
		quest.settingsIndex = settingsIndex;
	    quest.questSettings.added = true;
	    quest.questSettings.addedTime = this._timer;
	    this._QuestHandlers(quest, true);
	    
	    this._addedQuests.Add(uid, quest);
	    
	    this._allowedIndexes.RemoveAt(rndIndex);
	}
	
	protected override void Statistic()
	{
		
	}
	#endregion
	
	#region private methods
	/// <summary>
	/// Skips null, added and duplicate settings and those whose condition fails. Of settings that
	/// are SoftEquals to one already listed, only the first is kept.
	/// </summary>
	private void _UpdateAllowedIndexes()
	{
	    QuestManager questManager = Service.GameService.instance.questManager;
	    this._allowedIndexes.Clear();
	    for (int i = 0; i < this.questSettings.Length; i++)
	    {
		    QuestSettings settings = this.questSettings[i];
		
		    if (settings == null) {Debug.LogWarning("[RandomQuestCustomer._UpdateAllowedIndexes] questSettings equlas 'null'"); continue;}
		
		    if (settings.added) { continue; }

		    bool eval = true;
		    // Unlike the base class, appearFromPrevious without a condition is treated as
		    // eligible.
		    if (settings.appearFromPrevious && settings.condition != null)
		    {
				eval = settings.condition.Eval();
		    }
		    if (eval)
		    {
				settings.questDescriptor.data.InitRandom();
				if (questManager.IsQuestAdded(settings.questDescriptor.data, ignoreDublicates)) { continue; }
			
				//проверка одинаковых условий - выборка заданий с одинаковыми условиями
				bool intersects = false;
				foreach (ArrayIndex index in this._allowedIndexes)
				{
					if (this.questSettings[index].questDescriptor.data.SoftEquals(settings.questDescriptor.data, false))
					{
						intersects = true;
						break;
					}
				}
				
				if (intersects) { continue; }
				this._allowedIndexes.Add(i);
		    }
	    }
	}
	#endregion
}
