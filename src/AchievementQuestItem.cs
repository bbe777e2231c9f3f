/*
 * Shows an achievement quest as a title, description and icon, and sizes the icon's holder by the
 * icon's scale.
 */
using UnityEngine;

public class AchievementQuestItem : QuestItem
{
	public Transform spriteScaler;
	public UISprite spriteIcon;
	public UILabel labelTitle;
	public UILabel labelDescription;
	
	public override void Init(BaseQuest quest)
	{
		base.Init(quest);
		
		labelTitle.text = quest.data.title;
		labelDescription.text = quest.data.description;
		spriteIcon.spriteName = quest.data.titleIconSpriteName;
		spriteIcon.MakePixelPerfect();
		
		// A sprite whose x scale after MakePixelPerfect is over 150 is shown at 0.4. For example,
		// one at 200 gets 0.4 and one at 120 gets 0.5.
		if (spriteIcon.transform.localScale.x > 150)
		{
			spriteScaler.localScale = new Vector3(0.4f, 0.4f, 1f);
		}
		else
		{
			spriteScaler.localScale = new Vector3(0.5f, 0.5f, 1f);
		}
	}
}
