// Stand-in of NGUI (UI plug-in): UITweener, the base of tweens that move a value over time.
using System;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public delegate void OnFinished(UITweener tween);

	/// <summary>
	/// Names the tween whose length a brief waits out after this one.
	/// </summary>
	[Serializable]
	public class AnimationsConfigurator
	{
		public UITweener parent;
	}

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float duration = 1f;
	public float delay = 0f;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	/// <summary>
	/// Set by the game: a brief waits this tween's duration before going on.
	/// </summary>
	public bool isWaiter = false;
	public AnimationsConfigurator animationsConfigurator;

	float _factor = 0f;
	float _amountPerDelta = 1f;
	float _delayLeft = -1f;

	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn:
				val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
				break;
			case Method.EaseOut:
				val = Mathf.Sin(0.5f * Mathf.PI * val);
				break;
			case Method.EaseInOut:
				val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
				break;
		}
		OnUpdate(val, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	void OnEnable()
	{
		_delayLeft = -1f;
	}

	void Update()
	{
		float delta = Time.deltaTime;
		if (_delayLeft < 0f)
		{
			_delayLeft = delay;
		}
		if (_delayLeft > 0f)
		{
			_delayLeft -= delta;
			if (_delayLeft > 0f)
			{
				return;
			}
			delta = -_delayLeft;
			_delayLeft = 0f;
		}

		float amount = (duration > 0f) ? 1f / duration : 1000f;
		_factor += ((_amountPerDelta < 0f) ? -amount : amount) * delta;

		if (style == Style.Loop)
		{
			if (_factor > 1f)
			{
				_factor -= Mathf.Floor(_factor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (_factor > 1f)
			{
				_factor = 1f - (_factor - Mathf.Floor(_factor));
				_amountPerDelta = -_amountPerDelta;
			}
			else if (_factor < 0f)
			{
				_factor = -_factor;
				_factor -= Mathf.Floor(_factor);
				_amountPerDelta = -_amountPerDelta;
			}
		}

		if (style == Style.Once && (_factor > 1f || _factor < 0f))
		{
			_factor = Mathf.Clamp01(_factor);
			Sample(_factor, true);
			// Disabled before the callbacks, so a callback may play the tween again.
			enabled = false;
			if (onFinished != null)
			{
				onFinished(this);
			}
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			Sample(_factor, false);
		}
	}
}
