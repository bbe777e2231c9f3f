/*
 * Shows completed quests one at a time as achievement popups. Each completion is queued, and
 * _NextAchievement takes the head of the queue only while no popup is showing: it opens the
 * achievement panel, fills achievementQuestItem and plays a fanfare. The _AutoClose coroutine
 * later closes the panel and calls _NextAchievement again, which drains the queue. The _autoClose
 * flag is the busy marker the two methods share.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using Service;

[AddComponentMenu( "Quests/Renderers/AchievementQuestRenderer" )]
public class AchievementQuestRenderer : QuestRenderer
{
	//-------------------------------------------------------------------------
	public AchievementQuestItem achievementQuestItem;
	/// <summary>
	/// Completed quests waiting for their turn. OnCompleteQuest fills it, and each popup takes one
	/// entry.
	/// </summary>
	private Queue<BaseQuest> _achievementsQueue = new Queue<BaseQuest>();
	private GuiAchievementManager _guiAchievementQuestManager;
	//-------------------------------------------------------------------------
	private bool _autoClose;
	/// <summary>
	/// With the defaults one popup takes 3 s on screen plus a 2 s gap, so three quests completed
	/// together show at 0 s, 5 s and 10 s.
	/// </summary>
	public float showTime = 3.0f;
	public float waitForSecondsBeforeNext = 2.0f;
	//-------------------------------------------------------------------------
	public override void QuestHandlers( BaseQuest quest, bool addHandlers )
	{
		base.QuestHandlers( quest, addHandlers );

		if( addHandlers )
		{
			quest.onCompleteQuest += OnCompleteQuest;
		}
		else
		{
			quest.onCompleteQuest -= OnCompleteQuest;
		}
	}

	//-------------------------------------------------------------------------
	public override bool CanRender()
	{
		return true;
	}

	//-------------------------------------------------------------------------
	protected override void OnCompleteQuest( BaseQuest quest )
	{
		_achievementsQueue.Enqueue( quest );
		_NextAchievement();

		base.OnCompleteQuest( quest );
	}

	private void _NextAchievement()
	{
		if( _achievementsQueue.Count <= 0 ) return;

		// A popup is still running, so the quest stays queued and _AutoClose picks it up later.
		if( _autoClose ) return;

		BaseQuest quest = _achievementsQueue.Dequeue();

		if( _guiAchievementQuestManager == null )
		{
			_guiAchievementQuestManager = GuiService.instance.guiManager.guiAchievementManager;
		}

		if( !_guiAchievementQuestManager.isOpened )
		{
			_guiAchievementQuestManager.Open();
		}

		this.achievementQuestItem.Init( quest );

		GameService.instance.soundManager.PlayClip( SoundTypes.FanfareBonus );

		_autoClose = true;
		this.StartCoroutine( "_AutoClose" );
	}

	private IEnumerator _AutoClose()
	{	
		yield return new WaitForSeconds( this.showTime );

		if( _autoClose )
		{
			_guiAchievementQuestManager.Close();
		}

		yield return new WaitForSeconds( this.waitForSecondsBeforeNext );
		// The flag is cleared only after the gap, so quests completed during either wait just
		// queue up.
		_autoClose = false;
		_NextAchievement();
	}

	protected override void _Awake()
	{
		_questRendererType = QuestRendererTypes.AchievementQuestRenderer;

		base._Awake();

		QuestsService.instance.achievementQuestRenderer = this;
	}

	public override void ServiceStageInit()
	{
		base.ServiceStageInit();

		QuestsService.instance.achievementQuestRenderer = this;
	}
}
