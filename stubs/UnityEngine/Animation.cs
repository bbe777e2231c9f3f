// Stand-in of the Unity engine (UnityEngine): the legacy Animation component, its states and clips; time runs with the frames, nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		ClampForever = 8
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public sealed class AnimationClip : Object
	{
		public float length;
		public float frameRate = 60f;
	}

	public sealed class AnimationState
	{
		internal Animation _animation;

		public string name;
		public AnimationClip clip;
		public bool enabled;
		public float speed = 1f;
		public float time;
		public int layer;
		public WrapMode wrapMode;

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		/// <summary>
		/// Moves time on; a state that is neither looped nor clamped forever stops at its end.
		/// </summary>
		internal void _Tick(float deltaTime)
		{
			time += deltaTime * speed;
			WrapMode wrap = wrapMode != WrapMode.Default ? wrapMode : _animation.wrapMode;
			if (wrap == WrapMode.Loop) {
				if (length > 0f) {
					time = Mathf.Repeat(time, length);
				}
			} else if (time >= length || time < 0f) {
				if (wrap == WrapMode.ClampForever) {
					time = Mathf.Clamp(time, 0f, length);
				} else {
					_Stop();
				}
			}
		}

		internal void _Stop()
		{
			enabled = false;
			time = 0f;
		}
	}

	/// <summary>
	/// Clips are not written: a clip name the animation does not hold gets a blank clip (length 0) when asked for.
	/// </summary>
	public sealed class Animation : Behaviour
	{
		[SerializeField]
		private AnimationClip[] _clips = new AnimationClip[0];
		private Dictionary<string, AnimationState> _states;

		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;

		private Dictionary<string, AnimationState> _States
		{
			get {
				if (_states == null) {
					_states = new Dictionary<string, AnimationState>();
					foreach (AnimationClip c in _clips) {
						if (c != null) {
							_states[c.name] = new AnimationState { _animation = this, name = c.name, clip = c };
						}
					}
					if (clip != null && !_states.ContainsKey(clip.name)) {
						_states[clip.name] = new AnimationState { _animation = this, name = clip.name, clip = clip };
					}
				}
				return _states;
			}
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

		/// <summary>
		/// Unity gives null for a name the component does not hold, but this stub adds a blank
		/// state under that name and returns it.
		/// </summary>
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
				states[newName] = new AnimationState { _animation = this, name = newName, clip = clip };
			}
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

		public bool Play()
		{
			return clip != null && Play(clip.name, PlayMode.StopSameLayer);
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		/// <summary>
		/// Starts the state from its time (0 after a stop, or where it was set), and stops the others of its layer (or all).
		/// </summary>
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = _State(animation);
			foreach (AnimationState other in _States.Values) {
				if (other != state && (mode == PlayMode.StopAll || other.layer == state.layer)) {
					other._Stop();
				}
			}
			state.enabled = true;
			// This stub always returns true, even for a name that had no clip, whereas Unity
			// returns false when there is no clip to play.
			return true;
		}

		/// <summary>
		/// Neither CrossFade overload fades here: the new state starts at once and the others on
		/// its layer stop. Unity fades the new state in over fadeLength (0.3 seconds by default)
		/// and fades the others out.
		/// </summary>
		public void CrossFade(string animation)
		{
			Play(animation, PlayMode.StopSameLayer);
		}

		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation, PlayMode.StopSameLayer);
		}

		public void Stop()
		{
			foreach (AnimationState state in _States.Values) {
				state._Stop();
			}
		}

		public void Rewind()
		{
			foreach (AnimationState state in _States.Values) {
				state.time = 0f;
			}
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
