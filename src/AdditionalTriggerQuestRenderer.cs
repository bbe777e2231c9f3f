/*
 * Quest renderer that tags itself as AdditionalTriggerQuestRenderer and accepts every quest. It
 * adds no handlers or display beyond the base class.
 */
using Service;
using Util;
using UnityEngine;

internal class AdditionalTriggerQuestRenderer : QuestRenderer
{
	//-------------------------------------------------------------------------
	public override bool CanRender()
	{
		return true;
	}

	//-------------------------------------------------------------------------
	protected override void _Awake()
	{
		_questRendererType = QuestRendererTypes.AdditionalTriggerQuestRenderer;

		base._Awake();
	}
}
