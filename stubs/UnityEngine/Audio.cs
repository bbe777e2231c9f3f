// Stand-in of the Unity engine (UnityEngine): audio sources and clips, and particle systems; time runs with the frames, nothing sounds or shows.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Sounds are not written: a clip is blank, of length 0.
	/// </summary>
	public sealed class AudioClip : Object
	{
		public bool isReadyToPlay
		{
			get { return true; }
		}
	}

	public sealed class AudioSource : Behaviour
	{
		private bool _isPlaying;

		public AudioClip clip;
		public float volume = 1f;
		public bool loop;

		/// <summary>
		/// The clips given to PlayOneShot, latest last.
		/// </summary>
		public readonly List<AudioClip> oneShots = new List<AudioClip>();

		public bool isPlaying
		{
			get { return _isPlaying; }
		}

		public void Play()
		{
			_isPlaying = clip != null;
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip != null) {
				oneShots.Add(clip);
			}
		}

		public void Stop()
		{
			_isPlaying = false;
		}

		public void Pause()
		{
			_isPlaying = false;
		}

		/// <summary>
		/// The clips are of length 0, so one that is not looped ends on the first frame.
		/// </summary>
		internal override void _Tick(float deltaTime)
		{
			if (_isPlaying && !loop) {
				Stop();
			}
		}
	}

	public sealed class ParticleSystem : Component
	{
		private bool _isPlaying;
		private bool _isPaused;
		private float _time;

		public float duration = 5f;
		public bool loop = true;
		public float playbackSpeed = 1f;

		public bool isPlaying
		{
			get { return _isPlaying; }
		}

		public bool isPaused
		{
			get { return _isPaused; }
		}

		public float time
		{
			get { return _time; }
			set { _time = value; }
		}

		private IEnumerable<ParticleSystem> _Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		public void Play()
		{
			Play(true);
		}

		/// <summary>
		/// From the start, or on from where a pause left it.
		/// </summary>
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in _Systems(withChildren)) {
				if (!system._isPaused) {
					system._time = 0f;
				}
				system._isPlaying = true;
				system._isPaused = false;
			}
		}

		public void Pause()
		{
			Pause(true);
		}

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem system in _Systems(withChildren)) {
				if (system._isPlaying) {
					system._isPlaying = false;
					system._isPaused = true;
				}
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem system in _Systems(withChildren)) {
				system._isPlaying = false;
				system._isPaused = false;
			}
		}

		/// <summary>
		/// Restarts, moves time on by t and leaves the system paused, as Unity does.
		/// </summary>
		public void Simulate(float t)
		{
			foreach (ParticleSystem system in _Systems(true)) {
				system._time = 0f;
				system._isPlaying = true;
				system._Advance(t);
				system._isPlaying = false;
				system._isPaused = true;
			}
		}

		private void _Advance(float deltaTime)
		{
			_time += deltaTime;
			if (_time >= duration) {
				if (loop && duration > 0f) {
					_time = Mathf.Repeat(_time, duration);
				} else {
					_time = duration;
					_isPlaying = false;
				}
			}
		}

		/// <summary>
		/// A system plays from its Awake.
		/// </summary>
		internal override void _Awake()
		{
			Play(false);
		}

		internal override void _Tick(float deltaTime)
		{
			if (_isPlaying) {
				_Advance(deltaTime * playbackSpeed);
			}
		}
	}
}
