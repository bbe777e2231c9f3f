// Stand-in of the Unity engine (UnityEngine): the legacy Animation component, its states and clips; time runs with the frames, nothing moves.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum QueueMode
	{
		CompleteOthers = 0,
		PlayNow = 2
	}

	public enum AnimationBlendMode
	{
		Blend = 0,
		Additive = 1
	}

	public sealed class AnimationClip : Object
	{
		public float length;
		public float frameRate = 60f;
		public WrapMode wrapMode;
		public Bounds localBounds;
	}

	public sealed class AnimationState
	{
		internal Animation _animation;
		private float _time;

		public string name;
		public AnimationClip clip;
		public bool enabled;
		public float speed = 1f;
		public float weight;
		public int layer;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;

		public float time
		{
			get { return _time; }
			set { _time = value; }
		}

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? _time / length : 0f; }
			set { _time = value * length; }
		}

		public float normalizedSpeed
		{
			get { return length > 0f ? speed / length : speed; }
			set { speed = value * length; }
		}

		internal WrapMode _Wrap()
		{
			if (wrapMode != WrapMode.Default) {
				return wrapMode;
			}
			if (_animation.wrapMode != WrapMode.Default) {
				return _animation.wrapMode;
			}
			return clip != null ? clip.wrapMode : WrapMode.Default;
		}

		/// <summary>
		/// Moves time on; a state that is neither looped nor clamped forever stops at its end.
		/// </summary>
		internal void _Tick(float deltaTime)
		{
			_time += deltaTime * speed;
			WrapMode wrap = _Wrap();
			if (wrap == WrapMode.Loop || wrap == WrapMode.PingPong) {
				if (length > 0f) {
					_time = Mathf.Repeat(_time, wrap == WrapMode.PingPong ? length * 2f : length);
				}
			} else if (_time >= length || _time < 0f) {
				if (wrap == WrapMode.ClampForever) {
					_time = Mathf.Clamp(_time, 0f, length);
				} else {
					enabled = false;
					weight = 0f;
					_time = 0f;
				}
			}
		}
	}

	/// <summary>
	/// Clips are not written: a clip name the animation does not hold gets a blank state (length 0) when asked for.
	/// </summary>
	public sealed class Animation : Behaviour, IEnumerable
	{
		[SerializeField]
		private AnimationClip[] _clips = new AnimationClip[0];
		private Dictionary<string, AnimationState> _states;

		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		public bool animatePhysics;
		public bool animateOnlyIfVisible = true;

		private Dictionary<string, AnimationState> _States
		{
			get {
				if (_states == null) {
					_states = new Dictionary<string, AnimationState>();
					foreach (AnimationClip c in _clips) {
						if (c != null) {
							_Add(c, c.name);
						}
					}
					if (clip != null && !_states.ContainsKey(clip.name)) {
						_Add(clip, clip.name);
					}
				}
				return _states;
			}
		}

		private AnimationState _Add(AnimationClip c, string stateName)
		{
			AnimationState state = new AnimationState { _animation = this, name = stateName, clip = c };
			_states[stateName] = state;
			return state;
		}

		private AnimationState _State(string stateName)
		{
			AnimationState state;
			if (!_States.TryGetValue(stateName, out state)) {
				AnimationClip blank = new AnimationClip();
				blank.name = stateName;
				AddClip(blank, stateName);
				state = _states[stateName];
			}
			return state;
		}

		public AnimationState this[string name]
		{
			get { return _State(name); }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			Dictionary<string, AnimationState> states = _States;
			List<AnimationClip> clips = new List<AnimationClip>(_clips);
			clips.Add(clip);
			_clips = clips.ToArray();
			AnimationState state;
			if (states.TryGetValue(newName, out state)) {
				state.clip = clip;
			} else {
				_Add(clip, newName);
			}
		}

		public void RemoveClip(string clipName)
		{
			_States.Remove(clipName);
		}

		public void RemoveClip(AnimationClip clip)
		{
			foreach (AnimationState state in new List<AnimationState>(_States.Values)) {
				if (state.clip == clip) {
					_states.Remove(state.name);
				}
			}
		}

		public int GetClipCount()
		{
			return _States.Count;
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState state;
			return _States.TryGetValue(name, out state) ? state.clip : null;
		}

		public bool isPlaying
		{
			get {
				foreach (AnimationState state in _States.Values) {
					if (state.enabled) {
						return true;
					}
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState state;
			return _States.TryGetValue(name, out state) && state.enabled;
		}

		public bool Play()
		{
			return Play(PlayMode.StopSameLayer);
		}

		public bool Play(PlayMode mode)
		{
			return clip != null && Play(clip.name, mode);
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = _State(animation);
			foreach (AnimationState other in _States.Values) {
				if (other != state && (mode == PlayMode.StopAll || other.layer == state.layer)) {
					other.enabled = false;
					other.weight = 0f;
					other.time = 0f;
				}
			}
			if (!state.enabled) {
				state.time = 0f;
			}
			state.enabled = true;
			state.weight = 1f;
			return true;
		}

		public void CrossFade(string animation)
		{
			Play(animation, PlayMode.StopSameLayer);
		}

		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation, PlayMode.StopSameLayer);
		}

		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			Play(animation, mode);
		}

		public void Blend(string animation)
		{
			Blend(animation, 1f);
		}

		public void Blend(string animation, float targetWeight)
		{
			AnimationState state = _State(animation);
			state.enabled = true;
			state.weight = targetWeight;
		}

		public AnimationState PlayQueued(string animation)
		{
			return PlayQueued(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
		}

		public AnimationState PlayQueued(string animation, QueueMode queue)
		{
			return PlayQueued(animation, queue, PlayMode.StopSameLayer);
		}

		public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
		{
			Play(animation, mode);
			return _State(animation);
		}

		public AnimationState CrossFadeQueued(string animation)
		{
			return PlayQueued(animation);
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength)
		{
			return PlayQueued(animation);
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode)
		{
			return PlayQueued(animation, queue, mode);
		}

		public void Stop()
		{
			foreach (AnimationState state in _States.Values) {
				state.enabled = false;
				state.weight = 0f;
				state.time = 0f;
			}
		}

		public void Stop(string name)
		{
			AnimationState state;
			if (_States.TryGetValue(name, out state)) {
				state.enabled = false;
				state.weight = 0f;
				state.time = 0f;
			}
		}

		public void Rewind()
		{
			foreach (AnimationState state in _States.Values) {
				state.time = 0f;
			}
		}

		public void Rewind(string name)
		{
			_State(name).time = 0f;
		}

		public void Sample()
		{
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(_States.Values).GetEnumerator();
		}

		internal override void _OnEnable()
		{
			if (playAutomatically && clip != null && !isPlaying) {
				Play();
			}
		}

		internal override void _Tick(float deltaTime)
		{
			foreach (AnimationState state in new List<AnimationState>(_States.Values)) {
				if (state.enabled) {
					state._Tick(deltaTime);
				}
			}
		}
	}
}
