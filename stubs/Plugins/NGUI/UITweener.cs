// Stand-in of NGUI (UI plug-in): UITweener, the base of tweens that move a value over time.
using System;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	/// <summary>
	/// Names the tween whose length a brief waits out after this one.
	/// </summary>
	[Serializable]
	public class AnimationsConfigurator
	{
		public UITweener parent;
	}

	public float duration = 1f;
	public float delay = 0f;

	/// <summary>
	/// Set by the game: a brief waits this tween's duration before going on.
	/// </summary>
	public bool isWaiter = false;
	public AnimationsConfigurator animationsConfigurator;

	float _factor = 0f;

	/// <summary>
	/// Applies the share of the way done, 0 at the start and 1 at the end.
	/// </summary>
	protected abstract void OnUpdate(float factor);

	/// <summary>
	/// Runs the tween once over its duration (a zero duration ends it on the next frame), then turns it off.
	/// </summary>
	void Update()
	{
		_factor += Time.deltaTime * ((duration > 0f) ? 1f / duration : 1000f);
		OnUpdate(Mathf.Clamp01(_factor));
		if (_factor > 1f)
		{
			enabled = false;
		}
	}
}
