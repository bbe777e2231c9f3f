/*
 * Fills the level diary window from a composed quest. It builds a title from localized roof and
 * level text, sets a clock with the level time, and fills one visual row per child quest. Init
 * activates as many rows as there are child quests and deactivates the rest, then hands each row
 * its quest and index. PositElements resizes and moves the frame only when the row count differs
 * from the previous call.
 */
using UnityEngine;
using Service;
using System.Collections.Generic;

[System.Serializable]
public class VisualTask {
	public UILabel desription;
	public UISprite person;
	public UISprite background;
}

public class NGUIDiaryController : MonoBehaviour
{
	
	public static NGUIDiaryController Instance;
	[SerializeField] private UILabel levelTitle;
	[SerializeField] private GuiManager guiManager;
	[SerializeField] List<GameObject> visualTasks;
	private Dictionary<GameObject, QuestTask> questVisualTasks;
	public List<GameObject> VisualTasks {get {return visualTasks;}}
	[SerializeField] private UILabel timeLabel;
	[SerializeField] private UIPanel clockPanel;
	
	[SerializeField] private UILabel levelDesription;
	
	private bool isShown = false;
	
	void Awake()
	{
		Instance = this;
	}
	
	void Start()
	{
	}
	
	[SerializeField] private Transform clockBlock;
	[SerializeField] private Transform buttonOk;
	[SerializeField] private Transform background;
	[SerializeField] private Transform foreground;
	[SerializeField] private Transform itemsForeground;
	[SerializeField] private Transform[] horizSeparators;
	[SerializeField] private Transform[] vertSeparators;
	
	/// <summary>
	/// Row count of the last layout; -1 forces a layout on the first Init.
	/// </summary>
	private int lastCount=-1;
	private string _titleKey;
	public void Init(BaseQuest quest)
	{
		var profileProgress = Service.GameService.instance.gameProgress.profile.profileProgress;
		
		var locManager = Service.LocalizationService.instance.localizationManager;
		var title = string.Empty;
		if(locManager != null)
			title = locManager.Translate(LocalizationRepositoryTypes.None, profileProgress.roofUid.ToString());
		// The title key is the label's text from the scene, kept once.
		if(_titleKey == null)
			_titleKey = levelTitle.text;
		title = title + " "+locManager.Translate(LocalizationRepositoryTypes.None, _titleKey) + " ";
		// Appends the part of the level uid after its first underscore; with no underscore,
		// IndexOf returns -1 and the whole uid is kept.
		title += profileProgress.roofProgress.levelUid.ToString().Substring(profileProgress.roofProgress.levelUid.ToString().IndexOf("_")+1);
		levelTitle.text = title;
		
		var time = Service.GameService.instance.roofManager.levelTimeInSeconds;
		
		// A negative level time hides the clock panel.
		clockPanel.enabled = time >= 0;
		timeLabel.text  = GuiManager.timeToString2(time);
		var composed = quest as ComposeQuest;
		// Init expects a ComposeQuest; for any other quest type the as-cast yields null.
		ActivateVisualTasks(composed.cachedChildQuests.Count);
		levelDesription.text = quest.data.description;
		
		CheckDescription();
		int index = 0;
		foreach(var task in composed.cachedChildQuests)
		{
			AddTask(task,index++);
		}
		if(index!=lastCount)
			PositElements(index);
	}
	private void PositElements(int numQuests)
	{
		lastCount = numQuests;
		// Sizes grow by one row height per row; with 3 rows the background is 204+174=378 high and
		// the OK button sits at y=-174.
		const float rowHeight = 58f;
		clockBlock.localPosition = new Vector3(110,65f-rowHeight*numQuests,0);
		buttonOk.localPosition = new Vector3(0,-rowHeight*numQuests,0);
		background.localScale = new Vector3(540,204f+rowHeight*numQuests,1);	
		background.localPosition = new Vector3(0,80 - 25*(numQuests),0);
		foreground.localScale = new Vector3(492,166f+rowHeight*numQuests,1);
		foreground.localPosition = background.localPosition;
		itemsForeground.localScale = new Vector3(460,(rowHeight+2)*numQuests,1);
		itemsForeground.localPosition = new Vector3(0,90-30*(numQuests),0);
		for(int i = 0;i<horizSeparators.Length;++i)
		{
			// Separators sit between rows, so n rows show the first n-1 separators.
			horizSeparators[i].GetComponent<UISprite>().enabled = numQuests-1 > i;
		}
		for(int i = 0 ; i < vertSeparators.Length; ++i)
		{
			vertSeparators[i].localScale =new Vector3(rowHeight * numQuests, 2, 1);
			vertSeparators[i].localPosition = new Vector3(vertSeparators[i].localPosition.x,90 - 30*numQuests,vertSeparators[i].localPosition.z);
		}
	}
	 
	public void ActivateVisualTasks(int index)
	{
		for(int i = 0;i<visualTasks.Count;++i)
		{
			var needShow = i < index;
			// Rows at or beyond the count have their object tree deactivated and their QuestTask
			// told to hide.
			visualTasks[i].SetActiveRecursively(needShow);
			visualTasks[i].GetComponent<QuestTask>().Show(needShow);
		}
			
	}
	
	private void AddTask(BaseQuest quest, int index)
	{
		// The index must be below visualTasks.Count, so there must be at least as many rows as
		// child quests.
		var task = visualTasks[index].GetComponent<QuestTask>();
		task.Init(quest, index);
	}
	
	private void OnOkPressed()
	{
		guiManager.OnDiaryExit();
	}
	
	public void CheckDescription()
	{
		// Moves the description's parent 2000 units along y on every call.
		levelDesription.transform.parent.Translate(0,2000f,0);
	}
}
