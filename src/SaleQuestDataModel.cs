/*
 * Reports a sale quest's remaining time. While the update flag is set and a handler is attached,
 * each Update calls the handler with the quest's due time minus its timer; for example, due 300
 * and timer 120 gives 180. The handler is called directly rather than through the base dispatcher,
 * and the question is the only text offered.
 */
using System.Collections.Generic;

public class SaleQuestDataModel : GODataModel
{
	public override List<string> texts
	{
		get
		{
			return new List<string>(new string[]
			{
				this.question
			});
		}
	}

	public SaleQuestDataModel.TimeChangedHandler onTimeChanged
	{
		get
		{
			return this._onTimeChanged;
		}
		set
		{
			this._onTimeChanged = value;
		}
	}

	public bool update
	{
		set
		{
			this._update = value;
		}
	}

	public float targetTime
	{
		get
		{
			return this._targetTime;
		}
		set
		{
			this._targetTime = value;
		}
	}

	public QuestItem questItem
	{
		get
		{
			return this._questItem;
		}
	}

	private void Awake()
	{
		// Update reads quest data through this QuestItem, which must be on the same object.
		this._questItem = base.GetComponent<QuestItem>();
	}

	private void Update()
	{
		if (this._update && this._onTimeChanged != null)
		{
			this._onTimeChanged(this.questItem.quest.data.dueTime - this.questItem.quest.timer);
		}
	}

	public string question;

	private event SaleQuestDataModel.TimeChangedHandler _onTimeChanged;

	private QuestItem _questItem;

	private float _targetTime;

	private bool _update;

	public delegate void TimeChangedHandler(float newTime);
}
