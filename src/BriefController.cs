/*
 * Drives a tutorial comic animation in steps: a click jumps the clip ahead to the next stored time
 * mark, and a shared pause flag stops the clip and resumes it at the same point. Start picks the
 * mark table by clip name, Update watches the pause flag, and OnClick advances the clip or, past
 * the last mark, sets skipBriefStep.
 */
using UnityEngine;

using Service;

[AddComponentMenu("Game/Guis/BriefController")]
public class BriefController : MonoBehaviour
{
	float[] steps;

	bool startPlaying;

	float curPoint;

	void Start ()
	{
		// An unmatched clip name leaves steps null, so every click goes straight to skipBriefStep.
		switch (this.animation.clip.name)
		{
			case "tutorialComixLift":
				steps = new float[]{.5f, 4.2f, 7.2f};
				break;
			case "tutorialComixFrases":
				steps = new float[]{.5f, 4.2f, 7.2f, 11.0f, 14.6f, 20.5f, 24f, 27.2f};
				break;
			case "tutorialComixNeighbor":
				steps = new float[]{.5f, 4.5f};
				break;
			case "tutorialComplete2Roof":
				steps = new float[]{.5f, 4.2f};
				break;
			case "tutorial4Frases":
				steps = new float[]{.5f, 4.2f, 7.2f, 11.0f};
				break;
			case "tutorial4FrasesForStart4Roof":
				steps = new float[]{.5f, 8.5f, 11.7f, 17.5f};
				break;
		}
	}
	
	void Update ()
	{
		if (this.animation.isPlaying)
		{
			// Latched once the clip has played, so pause handling never starts a clip that has not
			// begun.
			startPlaying = true;
		}

		if (startPlaying) 
		{
			if (GameService.instance.gameWorkflow.briefPause)
			{
				if (this.animation.isPlaying)

				{
					// Animation.Stop rewinds the clip, so the time is saved first and restored
					// before Play on resume.
					curPoint = this.animation[this.animation.clip.name].time;
				
					this.animation.Stop ();
				}
			}
			else
			{
				if (!this.animation.isPlaying)
				{
					this.animation[this.animation.clip.name].time = curPoint;
				
					this.animation.Play ();
				}
			}
		}
	}

	void OnClick ()
	{
		for (int i = 0; steps != null && i < steps.Length; ++i)
		{
			// At time 5.0 with marks .5, 4.2 and 7.2 the first later mark is 7.2; from 7.5 no mark
			// is later.
			if (this.animation[this.animation.clip.name].time < steps[i])
			{
				this.animation[this.animation.clip.name].time = steps[i];

				GameService.instance.gameWorkflow.briefTimeCounter = steps[i];

				this.animation.Play ();

				return;
			}
		}

		GameService.instance.gameWorkflow.skipBriefStep = true;
	}
}
