/*
 * Quest customer for tutorial quests. It picks the additional or regular tutorial renderer by the
 * game object's name and hands it the NPC settings. Quest processing pauses while a brief plays. A
 * quest is accepted only if its tutorial is not yet completed and its optional extra condition
 * holds, and completing a quest records its tutorial as completed.
 */
using UnityEngine;
[UnityEngine.AddComponentMenu("Quests/Customers/TutorialQuestCustomer")]
public class TutorialQuestCustomer : QuestCustomer {		
	public TutorialNPCSettings[] npcSettings;
	public bool lockDnDOnStart;
	protected override void _InitCustomerType() {
		// A customer type set beforehand is kept; only None becomes Tutorial.
		if(_questCustomerType == QuestCustomerTypes.None )
			_questCustomerType = QuestCustomerTypes.Tutorial;			
	}
	
	protected override void _Init() {	
		DraggingController.lockDragging = lockDnDOnStart;
		TutorialQuestRenderer tqr=null;
		
		if( name=="CommonTutorialQuests" ) {
			questRendererType = QuestRendererTypes.AdditionalTutorialQuestRenderer;	
			tqr=questRenderer as AdditionalTutorialQuestRenderer;			
		} else {
			questRendererType = QuestRendererTypes.TutorialQuestRenderer;
			tqr=questRenderer as TutorialQuestRenderer;
		}
		
		// An empty npcSettings array leaves the renderer's own settings in place.
		if(tqr!=null && npcSettings.Length>0 )
			tqr.npcSettings=npcSettings;
		
			
		_updateTimeIntervalCounter = updateTimeInterval;
	}
	
	protected override void _ProcessQuestSettings(float updateTimeIntervalCounter) {	
		if(Service.GameService.instance.gameWorkflow.isBriefPlaying)
			return;
			
		base._ProcessQuestSettings(updateTimeIntervalCounter);
	}
	
	protected override bool _CheckConstraints(QuestSettings settings) {		
		QuestDescriptorData data = settings.questDescriptor.data;
		if(Service.GameService.instance.gameProgress.profile.profileProgress.IsTutorialComlpleted( data.tutorialType )) {
			// For an already completed tutorial, unfinished settings are marked added, started,
			// once completed and finished, with all three times set to now; the quest is refused
			// either way.
			if(!settings.finished) {
				settings.added=true;
				settings.started=true;
				settings.onceCompleted=true;
				settings.finished=true;
				settings.finishedTime=settings.startedTime=settings.addedTime=Service.GameService.instance.currentTime;
			}			
			return false;
		}
		
		if(settings.questDescriptor.additionalIf==null) 
			return true;

		if(settings.questDescriptor.additionalIf.CheckComplete() )
			return true;			
			
		return false;
	}
	
	protected override void OnCompleteQuest(BaseQuest quest) {
		Service.GameService.instance.gameProgress.profile.profileProgress.CompleteTutorial( quest.data.tutorialType );
		base.OnCompleteQuest(quest);
	}
	
	protected override void Statistic() {
		
	}	
}
