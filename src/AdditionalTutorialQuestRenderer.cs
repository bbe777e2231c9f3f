/*
 * Tutorial renderer variant with its own type. Only when ContextService.dev is set does it start
 * with one free quest slot.
 */
using Service;

internal class AdditionalTutorialQuestRenderer : TutorialQuestRenderer
{
	//-------------------------------------------------------------------------
	protected override void _Awake()
	{
		_questRendererType = QuestRendererTypes.AdditionalTutorialQuestRenderer;

		CallBaseAwake();

		if( !ContextService.dev ) return;

		freeQuestSlots = 1;
	}
}
