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
	/// Called for each frame marked triggerEvent that the clip passes.
	/// </summary>
	public AnimationEventDelegate animationEventDelegate;

	tk2dSpriteAnimationClip _currentClip;
	float _clipTime = 0f;
	int _lastStep = 0;
	int _plays = 0;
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
		_plays++;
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
		_currentClip = (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Single || clip.frames.Length == 1) ? null : clip;
		_ShowFrame(clip, 0);
	}

	public void Stop()
	{
		_plays++;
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
		int plays = _plays;

		// A Play or Stop from an event delegate ends this pass.
		while (_lastStep < step && plays == _plays)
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
			_ShowFrame(clip, _FrameAt(clip, _lastStep));
		}
	}

	int _FrameAt(tk2dSpriteAnimationClip clip, int step)
	{
		int count = clip.frames.Length;
		switch (clip.wrapMode)
		{
			case tk2dSpriteAnimationClip.WrapMode.LoopSection:
				int start = Mathf.Clamp(clip.loopStart, 0, count - 1);
				return (step < start) ? step : start + (step - start) % (count - start);
			case tk2dSpriteAnimationClip.WrapMode.PingPong:
				int period = count * 2 - 2;
				int f = step % period;
				return (f < count) ? f : period - f;
			case tk2dSpriteAnimationClip.WrapMode.Once:
				return Mathf.Min(step, count - 1);
			default:
				return step % count;
		}
	}

	void _ShowFrame(tk2dSpriteAnimationClip clip, int index)
	{
		tk2dSpriteAnimationFrame frame = clip.frames[index];
		SwitchCollectionAndSprite((frame.spriteCollection != null) ? frame.spriteCollection : collection, frame.spriteId);
		if (frame.triggerEvent && animationEventDelegate != null)
		{
			animationEventDelegate(this, clip, frame, index);
		}
	}
}
