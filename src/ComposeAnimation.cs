/*
 * Serializable group of particle systems and Unity Animations that play together under one name,
 * plus an optional `animationByName` whose clip is looked up by that name. The hidden serialized
 * fields hold runtime state written by `TK2DAnimationController`: start time and duration in game
 * time, a played flag for finished one-shots, and playing, paused and stopped flags.
 */
using UnityEngine;
using System;

[Serializable]
public class ComposeAnimation
{
	public string animationName;
	public ParticleSystem[] particleSystems;
	public Animation[] animations;

	public Animation animationByName;

	public bool loop;

	[SerializeField][HideInInspector]
	private float _startedTime = 0;
	public float startedTime
	{
		get { return _startedTime; }
		set { _startedTime = value; }
	}
	[SerializeField][HideInInspector]
	private float _durationTime = 0;
	public float durtionTime
	{
		get { return _durationTime; }
		set { _durationTime = value; }
	}

	[HideInInspector][SerializeField]
	private bool _played = false;
	public bool played
	{
		get { return _played; }
		set { _played = value; }
	}

    /// <summary>
    /// -1 means no fixed duration, so the current `TimeState` supplies it; 0 gives speed 1000.
    /// </summary>
    public float animationByNameDuration = -1;

    [HideInInspector][SerializeField]
    private bool _isPlaying = false;
    public bool isPlaying
    {
        get
        {
			return _isPlaying;
        }
        set
        {
            _isPlaying = value;
        }
    }

	[HideInInspector][SerializeField]
	private bool _isPaused = false;
	public bool isPaused
	{
		get
		{
			return _isPaused;
		}
		set
		{
			_isPaused = value;
		}
	}

    [HideInInspector][SerializeField]
    private bool _isStoped = true;
    public bool isStoped
    {
        get
        {
            return _isStoped;
        }
        set
        {
            _isStoped = value;
        }
    }
}
