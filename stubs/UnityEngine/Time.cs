// Stand-in of the Unity engine (UnityEngine): Time, Input and Screen; the frame loop drives Time, the host or a test sets Input.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		internal static float _time;
		internal static float _deltaTime;
		internal static float _unscaledTime;
		internal static int _frameCount;
		private static float _timeScale = 1f;

		/// <summary>
		/// Game time: the sum of the steps' deltaTime times timeScale.
		/// </summary>
		public static float time { get { return _time; } }
		public static float deltaTime { get { return _deltaTime; } }

		/// <summary>
		/// The sum of the steps' deltaTime, whatever timeScale.
		/// </summary>
		public static float realtimeSinceStartup { get { return _unscaledTime; } }
		public static int frameCount { get { return _frameCount; } }

		/// <summary>
		/// The game-time step of FixedUpdate.
		/// </summary>
		public static float fixedDeltaTime = 0.02f;

		public static float timeScale
		{
			get { return _timeScale; }
			set { _timeScale = Math.Max(0f, value); }
		}

		internal static void Reset()
		{
			_time = _deltaTime = _unscaledTime = 0f;
			_frameCount = 0;
			_timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}

	/// <summary>
	/// The host or a test sets the state: mousePosition, SetKey, SetAxis.
	/// A key pressed or released since the last frame reads as Down or Up during the next frame.
	/// </summary>
	public static class Input
	{
		private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _frameDown = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _frameUp = new HashSet<KeyCode>();
		private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

		public static Vector3 mousePosition = Vector3.zero;

		#region Setting the state

		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && _held.Add(key)) {
				_down.Add(key);
			} else if (!pressed && _held.Remove(key)) {
				_up.Add(key);
			}
		}

		public static void SetAxis(string axisName, float value)
		{
			_axes[axisName] = value;
		}

		/// <summary>
		/// Called by the frame loop at the start of a frame: the presses since the last frame become this frame's Down and Up.
		/// </summary>
		internal static void BeginFrame()
		{
			_frameDown.Clear();
			_frameUp.Clear();
			_frameDown.UnionWith(_down);
			_frameUp.UnionWith(_up);
			_down.Clear();
			_up.Clear();
		}

		internal static void Reset()
		{
			_held.Clear();
			_down.Clear();
			_up.Clear();
			_frameDown.Clear();
			_frameUp.Clear();
			_axes.Clear();
			mousePosition = Vector3.zero;
		}

		#endregion

		#region Reading the state

		public static bool GetKey(KeyCode key)
		{
			return _held.Contains(key) || _frameDown.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return _frameDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return _frameUp.Contains(key);
		}

		public static float GetAxis(string axisName)
		{
			float value;
			return _axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		#endregion
	}

	public enum KeyCode
	{
		Return = 13,
		Pause = 19,
		Escape = 27,
		Alpha1 = 49,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		E = 101,
		I = 105,
		L = 108,
		M = 109,
		N = 110,
		P = 112,
		T = 116,
		U = 117,
		Y = 121,
		F1 = 282,
		F2 = 283,
		F3 = 284,
		F4 = 285,
		F5 = 286,
		F6 = 287,
		F7 = 288,
		F8 = 289,
		F9 = 290,
		F10 = 291,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308
	}

	public struct Resolution
	{
		public int width;
		public int height;
	}

	/// <summary>
	/// The window: 1024x768 until SetResolution; the display is 1920x1080.
	/// </summary>
	public static class Screen
	{
		private static int _width = 1024;
		private static int _height = 768;
		private static bool _fullScreen;

		public static bool showCursor = true;

		public static int width { get { return _width; } }
		public static int height { get { return _height; } }

		public static bool fullScreen
		{
			get { return _fullScreen; }
			set { _fullScreen = value; }
		}

		public static Resolution currentResolution
		{
			get { return new Resolution { width = 1920, height = 1080 }; }
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			_width = width;
			_height = height;
			_fullScreen = fullscreen;
		}

		internal static void Reset()
		{
			_width = 1024;
			_height = 768;
			_fullScreen = false;
			showCursor = true;
		}
	}
}
