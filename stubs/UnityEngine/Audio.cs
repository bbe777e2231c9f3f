// Stand-in of the Unity engine (UnityEngine): audio sources, clips and the listener, and particle systems; time runs with the frames, nothing sounds or shows.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length;
		public int samples;
		public int channels = 2;
		public int frequency = 44100;

		public bool isReadyToPlay
		{
			get { return true; }
		}
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public sealed class AudioSource : Behaviour
	{
		private bool _isPlaying;
		private float _time;

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public bool ignoreListenerVolume;
		public bool ignoreListenerPause;
		public int priority = 128;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public float panLevel = 1f;
		public float pan;

		/// <summary>
		/// The clips given to PlayOneShot, latest last.
		/// </summary>
		public readonly List<AudioClip> oneShots = new List<AudioClip>();

		public bool isPlaying
		{
			get { return _isPlaying; }
		}

		public float time
		{
			get { return _time; }
			set { _time = value; }
		}

		public void Play()
		{
			_isPlaying = clip != null;
			_time = 0f;
		}

		public void Play(ulong delay)
		{
			Play();
		}

		public void PlayDelayed(float delay)
		{
			Play();
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null) {
				oneShots.Add(clip);
			}
		}

		public void Stop()
		{
			_isPlaying = false;
			_time = 0f;
		}

		public void Pause()
		{
			_isPlaying = false;
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
		}

		internal override void _Awake()
		{
			if (playOnAwake && clip != null) {
				Play();
			}
		}

		internal override void _Tick(float deltaTime)
		{
			if (!_isPlaying) {
				return;
			}
			_time += deltaTime * pitch;
			if (_time >= clip.length) {
				if (loop && clip.length > 0f) {
					_time = Mathf.Repeat(_time, clip.length);
				} else if (!loop) {
					Stop();
				}
			}
		}
	}

	public sealed class ParticleSystem : Component
	{
		private bool _isPlaying;
		private bool _isPaused;
		private float _time;
		private int _emitted;

		public float duration = 5f;
		public bool loop = true;
		public float playbackSpeed = 1f;
		public bool playOnAwake = true;
		public bool enableEmission = true;
		public float emissionRate = 10f;
		public float startDelay;
		public float startLifetime = 5f;
		public float startSpeed = 5f;
		public float startSize = 1f;
		public float startRotation;
		public Color startColor = Color.white;
		public float gravityModifier;
		public int maxParticles = 1000;
		public uint randomSeed;

		public bool isPlaying { get { return _isPlaying; } }
		public bool isPaused { get { return _isPaused; } }
		public bool isStopped { get { return !_isPlaying && !_isPaused; } }
		public int particleCount { get { return _isPlaying || _isPaused ? _emitted : 0; } }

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

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in _Systems(withChildren)) {
				if (!system._isPaused) {
					system._time = 0f;
					system._emitted = 0;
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

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem system in _Systems(withChildren)) {
				system._emitted = 0;
			}
		}

		public void Emit(int count)
		{
			_emitted += count;
		}

		public bool IsAlive()
		{
			return IsAlive(true);
		}

		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem system in _Systems(withChildren)) {
				if (system._isPlaying || system._isPaused) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Moves time on by t and leaves the system paused, as Unity does.
		/// </summary>
		public void Simulate(float t)
		{
			Simulate(t, true, true);
		}

		public void Simulate(float t, bool withChildren)
		{
			Simulate(t, withChildren, true);
		}

		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (ParticleSystem system in _Systems(withChildren)) {
				if (restart) {
					system._time = 0f;
				}
				system._isPlaying = true;
				system._Advance(t);
				system._isPlaying = false;
				system._isPaused = true;
			}
		}

		private void _Advance(float deltaTime)
		{
			_time += deltaTime;
			if (enableEmission) {
				_emitted += (int)(emissionRate * deltaTime);
			}
			if (_time >= duration) {
				if (loop && duration > 0f) {
					_time = Mathf.Repeat(_time, duration);
				} else {
					_time = duration;
					_isPlaying = false;
				}
			}
		}

		internal override void _Awake()
		{
			if (playOnAwake) {
				Play(false);
			}
		}

		internal override void _Tick(float deltaTime)
		{
			if (_isPlaying) {
				_Advance(deltaTime * playbackSpeed);
			}
		}
	}
}
