/*
 * Shows a character's mood sprite and runs short timed mood changes on game events. The lasting
 * mood is kept in currentEmotion. A timed mood stays on screen until Invoke calls SetSavedEmotion,
 * which shows savedEmotion again. While a timed effect runs, lasting changes only update
 * savedEmotion, so the restore shows them, and new timed requests are dropped.
 */
using UnityEngine;

public enum EmotionType{
	SAD,
	NORMAL,
	HAPPY,
	VERY_HAPPY	
}

public class EmotionController : MonoBehaviour {
	[SerializeField] private UISprite target;
	/// <summary>
	/// Indexed by the EmotionType value, so it needs one entry per enum member, in enum order.
	/// </summary>
	[SerializeField] private string[] emotionSprite;
	[SerializeField] private EmotionType startEmotion;
	
	[SerializeField] private float emotionSwitchTime;
	
	private EmotionType currentEmotion;
	private EmotionType savedEmotion;
	
	public static EmotionController Instance;
	
	private bool isTimeEmotionEffect = false;
	
	void Awake(){
		Instance = this;
	}
	
	void Start(){
		currentEmotion = startEmotion;
		SetEmotion(startEmotion,false);
	}
		
	public void SetEmotion(EmotionType type, bool isTime = false){
		// A lasting mood becomes the current one; a timed one is only shown.
		if(!isTime) currentEmotion = type;
		if(isTimeEmotionEffect){
			savedEmotion = type;
			return;
		}
		target.spriteName = emotionSprite[(int)type];
	}
	
	public void SetSavedEmotion(){
		isTimeEmotionEffect = false;
		target.spriteName = emotionSprite[(int)savedEmotion];
	}
	
	public void SetEmotionForTime(EmotionType timeEmotion, float time){
		if(Service.GameService.instance.waitingFirstClick) return;
		if(isTimeEmotionEffect) return;
		SetEmotion(timeEmotion, true);
		isTimeEmotionEffect = true;
		// Stored after SetEmotion, so the restore target is the lasting mood and not the timed
		// one.
		savedEmotion = currentEmotion;
		
		Invoke("SetSavedEmotion", time);
	}
	
	public void OnCompleteTask(){
		// Clamped at VERY_HAPPY: from HAPPY (2), 2+2=4 becomes 3.
		var newEmotion = (EmotionType)Mathf.Min((int)EmotionType.VERY_HAPPY,(int)currentEmotion + 2);
		SetEmotionForTime(newEmotion,emotionSwitchTime);
	}
	
	public void OnProgressTask(){
		if((int)currentEmotion + 1 < 4 )
			SetEmotionForTime((EmotionType)((int)currentEmotion + 1),emotionSwitchTime);
	}
	
	public void OnFirstStarDown(){
		if((int)currentEmotion - 1 >= 0)
			SetEmotionForTime((EmotionType)((int)currentEmotion - 1),emotionSwitchTime);
	}
	
	public void OnSecondStarDown(){
		// During a timed effect, the drop starts from the mood to restore, and SetEmotion stores
		// the result as that restore target.
		var target = isTimeEmotionEffect ? savedEmotion : currentEmotion;
		if((int)target - 1 >= 0)
			SetEmotion((EmotionType)((int)target - 1),false);
	}
	
	public void OnThirdStarDown(){
		if((int)currentEmotion - 1 >= 0)
			SetEmotionForTime((EmotionType)((int)currentEmotion - 1),emotionSwitchTime);
	}
}
