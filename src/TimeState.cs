/*
 * State that completes after durationTime seconds of accumulated frame time, optionally scaled by
 * a data model's timeScale, and plays a sound while active. DoUpdate adds scaled delta time until
 * the counter reaches the duration. Then it resets, marks itself done, sends the complete message
 * and fires stateflow finished. The model comes from the tips controller, or from its child when
 * one exists, and is read at the link stage or one frame after _Start. The counter is saved and
 * restored with the scene.
 */
using UnityEngine;

using Service;

[AddComponentMenu("Game/States/Time State")]
public class TimeState : AbstractState
{
	private const string FLOAT_COUNTER_DURATION = "_counterDuration";

	public float durationTime = 1.0f;
	public float durationCounter
	{
		get { return _counterDuration; }
	}

	protected GODataModel _goDataModel;

	public bool ignoreTimeScale;

	public AudioSource curAudioSource;
	public SoundTypes soundType;
	public bool soundLoop;

	protected float _counterDuration;

	public override void Reset()
	{
		base.Reset();
		this._counterDuration = 0f;
	}

	protected override void _OnLoadScene(MementoComponent mementoComponent)
	{
		base._OnLoadScene(mementoComponent);
		this._counterDuration = mementoComponent.GetFieldValue<float>(FLOAT_COUNTER_DURATION);
	}

	protected override void _OnSaveScene(MementoComponent mementoComponent)
	{
		base._OnSaveScene(mementoComponent);
		mementoComponent.AddField(FLOAT_COUNTER_DURATION, this._counterDuration);
	}

	#region AbstractState implementation

	protected override void _InitStateType()
	{
		if (this.stateType == StateTypes.None)
		{
			this.stateType = StateTypes.TimeState;
		}
	}
	protected override void DoUpdate()
	{
		// A set done flag also ends counting, so the completion branch runs on the next update.
		if (this._counterDuration < this.durationTime && !this.done)
		{
			float timeScale = 1f;
			if (!this.ignoreTimeScale && this._goDataModel != null)
			{
				timeScale = this._goDataModel.timeScale;
			}

			// At a timeScale of 0.5, a 2 s duration takes 4 s of real time.
			this._counterDuration += Time.deltaTime * timeScale;

			if (this._goDataModel != null)
			{
				this._goDataModel.SetValue(this, true);
			}
		}
		else
		{
			if (this._goDataModel != null)
			{
				this._goDataModel.SetValue(this, true);
			}

			// Reset zeroes the counter for the next run; _done is set only after it.
			this.Reset();
			this._done = true;

			this._SendOnCompleteMessage();

			this.FireStateflowFinished(this);
		}

		this.UpdateSounds();
	}

	protected override void _Start()
	{
		base._Start();

		this.StartCoroutine("_Init");
	}

	private System.Collections.IEnumerator _Init()
	{
		// Waits one frame, so the Start methods of other components run first before sharedData is
		// read.
		yield return null;

		if (this.sharedData != null && this.sharedData.tipsController != null)
		{
			if (this.sharedData.tipsController.childTipsController != null)
			{
				this._goDataModel = this.sharedData.tipsController.childTipsController.model;
			}
			else
			{
				this._goDataModel = this.sharedData.tipsController.model;
			}
		}
	}

	public override void LinkStageInit()
	{
		base.LinkStageInit();

		if (this.sharedData != null && this.sharedData.tipsController != null)
		{
			if (this.sharedData.tipsController.childTipsController != null)
			{
				this._goDataModel = this.sharedData.tipsController.childTipsController.model;
			}
			else
			{
				this._goDataModel = this.sharedData.tipsController.model;
			}
		}
	}

	protected override void DoNoUpdate()
	{
		this.UpdateSounds();
	}

	private void UpdateSounds()
	{
		if (this.curAudioSource == null)
		{
			return;
		}
		
		// Outside the allowed game modes a playing sound is paused and nothing else is updated.
		if (!IsAllowedGameMode(this.allowedGameModes))
		{
			if(this.curAudioSource.isPlaying)
			{
				this.curAudioSource.Pause();
			}
			
			return;
		}

		if (!this.curAudioSource.isPlaying)
		{
			this.curAudioSource.Play();
		}
		
		// Volume follows the profile's sound option and is written only when it has changed.
		float value = GameService.instance.gameProgress.profile.options.audioOptions.soundVolume;
		if (this.curAudioSource.volume != value)
		{
			this.curAudioSource.volume = value;
		}
	}

	public override void Activate()
	{
		base.Activate();
		
		if (this.curAudioSource != null)
		{
			// The clip is chosen by soundType on each activation, and the source is stopped on
			// deactivation.
			this.curAudioSource.clip = GameService.instance.soundManager._GetClipBySoundType(this.soundType);
			this.curAudioSource.loop = this.soundLoop;
			this.curAudioSource.Play();
		}
	}

	public override void Deactivate(bool force)
	{
		base.Deactivate(force);
		
		if (this.curAudioSource != null)
		{
			this.curAudioSource.Stop();
		}
	}
	
	#endregion
}
