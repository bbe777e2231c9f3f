/*
 * Shows base-quest progress as an executed/total label and a slider fraction, and redraws them
 * each time the base quest renderer reports a completed quest. Setup links the renderer,
 * subscribes the handler and draws the starting values. Start does this in dev mode; otherwise the
 * three stage methods that InitContext registers do the same steps in order. OnDestroy
 * unsubscribes the handler.
 */
using UnityEngine;

using Service;

[AddComponentMenu("Game/Guis/Controllers/Quests Statistic Controller")]
public class QuestsStatisticController : MonoBehaviour, ILinkStageInit, IHandlersStageInit, IComponentStageInit
{
	public UISlider slider;
	public UILabel labelStatistic;

	private BaseQuestRenderer _questRenderer;
	private int _baseQuestCount;

	private void _AddHandlers()
	{
		this._questRenderer.onCompleteQuest += this.CompleteQuestHandler;
	}

	private void _RemoveHandlers()
	{
		this._questRenderer.onCompleteQuest -= this.CompleteQuestHandler;
	}

	private void CompleteQuestHandler(BaseQuest quest)
	{
		int executed = QuestsService.instance.executedBaseQuest;
		int total = QuestsService.instance.baseQuestCount;

		this.labelStatistic.text = executed + "/" + total;
		// Converting to float avoids integer division: 3 executed of 8 gives 0.375.
		this.slider.sliderValue = System.Convert.ToSingle(executed) / total;
	}

	void Start ()
	{
		if (!ContextService.dev)
		{
			return;
		}

		this._questRenderer = QuestsService.instance.baseQuestRenderer;

		this._AddHandlers();

		// Draws the starting counts before any quest completes.
		this.CompleteQuestHandler(null);
	}

	void OnDestroy()
	{
		this._RemoveHandlers();
	}

	#region IContextStage implementation

	public void InitContext()
	{
		this._InitContext();
	}

	private void _InitContext()
	{
		ContextService.instance.AddStage<ILinkStageInit>(this);
		ContextService.instance.AddStage<IHandlersStageInit>(this);
		ContextService.instance.AddStage<IComponentStageInit>(this);
	}

	#endregion

	#region ILinkStageInit implementation

	public void LinkStageInit()
	{
		this._questRenderer = QuestsService.instance.baseQuestRenderer;
	}

	#endregion

	#region IHandlersStageInit implementation
	
	public void HandlersStageInit()
	{
		this._AddHandlers();
	}

	#endregion

	#region IComponentStageInit implementation
	
	public void ComponentStageInit()
	{
		this.CompleteQuestHandler(null);
	}

	#endregion
}
