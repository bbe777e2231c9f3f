/*
 * Stores the bound quest and points its view at this transform; RepositionTable is an empty hook
 * for subclasses.
 */
using UnityEngine;
using Service;

public class QuestItem : BaseBehaviour
{
	private BaseQuest _quest;
	public BaseQuest quest{
		get{ return _quest; }
	}
    
	public virtual void Init(BaseQuest quest)
	{
		_quest = quest;
		_quest.view = cachedTransform;
	}
	
	public virtual void RepositionTable()
	{
	}
}
