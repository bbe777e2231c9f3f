// Stand-in of 2D Toolkit (sprite plug-in): tk2dAnimatedSprite, a sprite playing clips of its
// animation library frame by frame.
using UnityEngine;

public class tk2dAnimatedSprite : tk2dSprite
{
	public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);
	public delegate void AnimationEventDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum);

	public tk2dSpriteAnimation anim;
	public int clipId = 0;
	public bool playAutomatically = false;

	/// <summary>
	/// Called when a clip that plays once reaches its end.
	/// </summary>
	public AnimationCompleteDelegate animationCompleteDelegate;

	/// <summary>
	/// Set by the game for frame events; the stand-in's frames carry none, so it is never called.
	/// </summary>
	public AnimationEventDelegate animationEventDelegate;

	tk2dSpriteAnimationClip _currentClip;
	float _clipTime = 0f;
	int _lastStep = 0;
	bool _paused = false;

	public bool paused
	{
		get { return _paused; }
	}

	public bool isPlaying()
	{
		return _currentClip != null;
	}

	public void Play()
	{
		Play(clipId);
	}

	public void Play(string name)
	{
		Play((anim != null) ? anim.GetClipIdByName(name) : -1);
	}

	/// <summary>
	/// Starts the clip from its first frame; an unknown clip stops the sprite.
	/// </summary>
	public void Play(int id)
	{
		_paused = false;
		if (anim == null || id < 0 || id >= anim.clips.Length || anim.clips[id] == null)
		{
			_currentClip = null;
			return;
		}
		clipId = id;
		tk2dSpriteAnimationClip clip = anim.clips[id];
		_clipTime = 0f;
		_lastStep = 0;
		if (clip.frames.Length == 0)
		{
			_currentClip = null;
			return;
		}
		// A single frame clip shows its frame and is done.
		_currentClip = (clip.frames.Length == 1) ? null : clip;
		_ShowFrame(clip.frames[0]);
	}

	public void Stop()
	{
		_currentClip = null;
	}

	public void Pause()
	{
		_paused = true;
	}

	public void Resume()
	{
		_paused = false;
	}

	void Start()
	{
		if (playAutomatically)
		{
			Play(clipId);
		}
	}

	/// <summary>
	/// Advances the clip by its frames per second, passing each frame on the way.
	/// </summary>
	void Update()
	{
		if (_currentClip == null || _paused)
		{
			return;
		}
		tk2dSpriteAnimationClip clip = _currentClip;
		_clipTime += Time.deltaTime * clip.fps;
		int step = (int)_clipTime;
		int count = clip.frames.Length;

		while (_lastStep < step)
		{
			_lastStep++;
			if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && _lastStep >= count)
			{
				_currentClip = null;
				AnimationCompleteDelegate complete = animationCompleteDelegate;
				if (complete != null)
				{
					complete(this, clipId);
				}
				return;
			}
			_ShowFrame(clip.frames[_lastStep % count]);
		}
	}

	void _ShowFrame(tk2dSpriteAnimationFrame frame)
	{
		SwitchCollectionAndSprite((frame.spriteCollection != null) ? frame.spriteCollection : collection, frame.spriteId);
	}
}
