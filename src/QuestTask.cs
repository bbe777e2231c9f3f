/*
 * Shows one quest as a task row. Init binds a BaseQuest and points its view at this transform. It
 * then fills the description, statistic, icon and star count and clears the checkbox. It also
 * subscribes to the quest's completion and data-update events. Updates refresh the statistic and
 * notify EmotionController. Completion plays a sound, ticks and animates the checkbox, then passes
 * this task to onCompleteQuestTask. Subclasses can override Init, OnDataUpdate, OnCompleteQuest
 * and _Handlers_Dirty.
 */
using UnityEngine;

public class QuestTask : MonoBehaviour
{
	public delegate void CompleteQuestTaskHandler(QuestTask task);

	public delegate void TimeoutQuestTaskHandler(QuestTask task);

	public UILabel labelStatistic;

	public UILabel labelDescription;

	public UICheckbox checkboxComplete;

	public UISprite spriteIcon;

	public UISprite crystalSprite;

	public UILabel crystalNum;

	protected BaseQuest _quest;

	protected int _index;

	protected Transform _cachedTransform;

	private bool _handlersWereAdded;

	private event CompleteQuestTaskHandler _onCompleteQuestTask;

	private event TimeoutQuestTaskHandler _onTimeoutQuestTask;

	public Transform cachedTransform
	{
		get
		{
			if (_cachedTransform == null)
			{
				_cachedTransform = transform;
			}
			return _cachedTransform;
		}
	}

	public BaseQuest baseQuest
	{
		get
		{
			return _quest;
		}
	}

	public int index
	{
		get
		{
			return _index;
		}
	}

	/// <summary>
	/// This exposes the private event as a single delegate, so the setter replaces any handler
	/// already attached.
	/// </summary>
	public CompleteQuestTaskHandler onCompleteQuestTask
	{
		get
		{
			return _onCompleteQuestTask;
		}
		set
		{
			_onCompleteQuestTask = value;
		}
	}

	public virtual void Init(BaseQuest quest, int taskIndex)
	{
		// Detaches from the previous quest first, so the add below always runs, even if Init is
		// called again.
		_Handlers(false);
		_quest = quest;
		// The quest keeps this row's transform as its view.
		_quest.view = base.transform;
		_index = taskIndex;
		_Handlers(true);
		if (labelDescription != null)
		{
			labelDescription.text = quest.data.description;
		}
		if (labelStatistic != null)
		{
			labelStatistic.text = quest.statistic;
		}
		spriteIcon.spriteName = quest.data.iconSpriteName;
		// The star count is shown only when the quest gives stars; otherwise it shows "0".
		if (quest.data.giveStars)
		{
			crystalNum.text = quest.data.starsCount.ToString();
		}
		else
		{
			crystalNum.text = "0";
		}
		if (checkboxComplete != null)
		{
			checkboxComplete.isChecked = false;
		}
	}

	/// <summary>
	/// Like Init, the statistic and description labels are used here only when present.
	/// </summary>
	public void Show(bool isShow)
	{
		if (labelStatistic != null)
		{
			labelStatistic.enabled = isShow;
		}
		if (labelDescription != null)
		{
			labelDescription.enabled = isShow;
		}
		if (checkboxComplete != null)
		{
			checkboxComplete.enabled = isShow;
		}
		spriteIcon.enabled = isShow;
		crystalNum.enabled = isShow;
		crystalSprite.enabled = isShow;
	}

	public virtual void OnDataUpdate(BaseQuest quest)
	{
		EmotionController.Instance.OnProgressTask();
		if (labelStatistic != null)
		{
			labelStatistic.text = quest.statistic;
		}
	}

	protected void _Handlers(bool addHandlers)
	{
		// _Handlers_Dirty runs only when the state flips. On the first Init the remove call does
		// nothing, so the null _quest is never touched.
		if (addHandlers != _handlersWereAdded)
		{
			_handlersWereAdded = addHandlers;
			_Handlers_Dirty(addHandlers);
		}
	}

	protected virtual void _Handlers_Dirty(bool addHandlers)
	{
		if (addHandlers)
		{
			_quest.onCompleteQuest += OnCompleteQuest;
			_quest.onDataUpdated += OnDataUpdate;
		}
		else
		{
			_quest.onCompleteQuest -= OnCompleteQuest;
			_quest.onDataUpdated -= OnDataUpdate;
		}
	}

	protected virtual void OnCompleteQuest(BaseQuest quest)
	{
		EmotionController.Instance.OnCompleteTask();
		Service.GameService.instance.soundManager.PlayClip(SoundTypes.StarFall, false);
		if (checkboxComplete != null)
		{
			checkboxComplete.isChecked = true;
			if (checkboxComplete.animation != null)
			{
				checkboxComplete.animation.Play();
			}
		}
		if (this._onCompleteQuestTask != null)
		{
			this._onCompleteQuestTask(this);
		}
	}

	private void OnDestroy()
	{
		_Handlers(false);
	}
}
