/*
 * Holds the display settings and pushes them to Unity's Screen. Setters mark the options modified
 * only when a value changes. Commit applies them only when modified, while Apply, SetFullScreen
 * and SetWindowScreen apply in any case. An unset fullscreen size of -1 is derived from the
 * workflow's starting fullscreen size, with its aspect snapped to 16:9 or 4:3. A window larger
 * than the current screen resolution is refused, and the mode switches back to fullscreen.
 */
using System;
using UnityEngine;

namespace Service
{
	[Serializable]
	public class VideoOptions
	{
		public bool _wasModified;

		public int _windowWidth = 1024;   //Window width
		public int _windowHeight = 768;  //Window height
		/// <summary>
		/// -1 means not yet known; either fullscreen getter then derives both values together.
		/// </summary>
		public int _fullscreenWidth = -1; //Screen width
		public int _fullscreenHeight = -1;   //Screen height
		public int _preferredRefreshRate = 60;

		public bool _fullScreen = true; //On\off fullscreen

		private int _clientWidth = -1;
		private int _clientHeight = -1;

		private float _aspect16x9 = 16.0f / 9.0f;
		private float _aspect4x3 = 4.0f / 3.0f;

		private bool _firstApply = true;

		/// <summary>
		/// Size for the active mode: the fullscreen size when fullScreen is set, the window size
		/// otherwise.
		/// </summary>
		public int width
		{
			get
			{
				if (fullScreen)
				{
					return fullscreenWidth;
				}

				return windowWidth;
			}
		}

		public int height
		{
			get
			{
				if (fullScreen)
				{
					return fullscreenHeight;
				}

				return windowHeight;
			}
		}

		public int windowWidth
		{
			get
			{
				return _windowWidth;
			}
			set
			{
				if (_windowWidth != value)
				{
					_windowWidth = value;
					_wasModified = true;
				}
			}
		}

		public int windowHeight
		{
			get
			{
				return _windowHeight;
			}
			set
			{
				if (_windowHeight != value)
				{
					_windowHeight = value;
					_wasModified = true;
				}
			}
		}

		/// <summary>
		/// On first read this computes both fullscreen dimensions: the width is the client width,
		/// and the height is that width divided by the snapped aspect. A 1280x1024 client has ratio
		/// 1.25, which snaps to 4:3 and gives 1280x960. A 1366x768 client snaps to 16:9, and 1366 /
		/// 1.778 rounds to 768.
		/// </summary>
		public int fullscreenWidth
		{
			get
			{
				if (_fullscreenWidth == -1)
				{
					float aspect = _GetAspectRatio(Convert.ToSingle(clientWidth) / Convert.ToSingle(clientHeight));

					_fullscreenWidth = clientWidth;
					_fullscreenHeight = Convert.ToInt32(_fullscreenWidth / aspect);
				}

				return _fullscreenWidth;
			}
		}

		public int fullscreenHeight
		{
			get
			{
				if (_fullscreenHeight == -1)
				{
					float aspect = _GetAspectRatio(Convert.ToSingle(clientWidth) / Convert.ToSingle(clientHeight));

					_fullscreenWidth = clientWidth;
					_fullscreenHeight = Convert.ToInt32(_fullscreenWidth / aspect);
				}

				return _fullscreenHeight;
			}
		}

		public int preferredRefreshRate
		{
			get
			{
				return _preferredRefreshRate;
			}

			set
			{
				if (_preferredRefreshRate != value)
				{
					_preferredRefreshRate = value;
					_wasModified = true;
				}
			}
		}

		public bool fullScreen
		{
			get
			{
				return _fullScreen;
			}
			set
			{
				if (_fullScreen != value)
				{
					_fullScreen = value;
					_wasModified = true;
				}
			}
		}

		/// <summary>
		/// Read once from the workflow model's start fullscreen size and cached; -1 marks a value
		/// not yet read.
		/// </summary>
		private int clientWidth
		{
			get
			{
				if (_clientWidth == -1)
				{
					_clientWidth = GameService.instance.gameWorkflowModel.startFullscreenWidth;
				}

				return _clientWidth;
			}
		}

		private int clientHeight
		{
			get
			{
				if (_clientHeight == -1)
				{
					_clientHeight = GameService.instance.gameWorkflowModel.startFullscreenHeight;
				}

				return _clientHeight;
			}
		}

		/// <summary>
		/// Copies only the fullscreen flag, writing the field directly so _wasModified is not set;
		/// Options.Undo calls Apply afterwards to push it.
		/// </summary>
		public void Set(VideoOptions video)
		{
			_fullScreen = video.fullScreen;	
		}

		/// <summary>
		/// Overwrites both fullscreen dimensions, so the lazy derivation in the getters no longer
		/// runs.
		/// </summary>
		public void SetResolution(int wi, int hi)
		{
			_fullscreenWidth = wi;
			_fullscreenHeight = hi;
			Debug.Log("SetResolution" + _fullscreenWidth.ToString() + "x" + _fullscreenHeight.ToString());
		}

		public void Apply()
		{
			Commit_Dirty(false);			
		}

		public bool Commit()
		{
			return Commit_Dirty(true);
		}

		public void SetFullScreen()
		{
			fullScreen = true;
			Commit_Dirty(false);
		}

		public void SetWindowScreen()
		{
			fullScreen = false;
			Commit_Dirty(false);
		}

		#region Private Methods

		/// <summary>
		/// Returns whichever of 16:9 and 4:3 is nearer to ratio, or of their inverses 9:16 and 3:4
		/// for ratios up to 1. A square ratio of 1.0 is 0.25 from 3:4 and 0.4375 from 9:16, so it
		/// gives 3:4.
		/// </summary>
		private float _GetAspectRatio(float ratio)
		{
			if (ratio > 1.0f)
			{
				if (Mathf.Abs(ratio - _aspect16x9) < Mathf.Abs(ratio - _aspect4x3))
				{
					return _aspect16x9;
				}
				return _aspect4x3;
			}
			else
			{
				if (Mathf.Abs(ratio - 1.0f / _aspect16x9) < Mathf.Abs(ratio - 1.0f / _aspect4x3))
				{
					return 1.0f / _aspect16x9;
				}
			}

			return 1.0f / _aspect4x3;
		}

		/// <summary>
		/// check false forces the apply whatever _wasModified says. In windowed mode the fullscreen
		/// size is first replaced by the screen's current resolution, which then bounds the window
		/// size.
		/// </summary>
		private bool Commit_Dirty(bool check)
		{
			if (_wasModified || !check)
			{
				if (_fullScreen)
				{
					Debug.Log("FullScreen: " + fullscreenWidth.ToString() + "x" + fullscreenHeight.ToString());

					Screen.SetResolution(fullscreenWidth, fullscreenHeight, true, _preferredRefreshRate);
					Screen.fullScreen = _fullScreen;
				}
				else
				{
					Debug.Log("CurrentResolution: " + Screen.currentResolution.width.ToString() + "x" + Screen.currentResolution.height.ToString());
					SetResolution(Screen.currentResolution.width, Screen.currentResolution.height);
					// A window wider or taller than that resolution switches back to fullscreen
					// and shows a label prefab from Resources. It then returns false without
					// clearing _wasModified or firing the video event.
					if (windowWidth > fullscreenWidth || windowHeight > fullscreenHeight)
					{
						_fullScreen = true;
						Screen.fullScreen = true;
						UnityEngine.Object.Instantiate(Resources.Load("ui.OnlyFullScreenModeLabel"));
						return false;
					}
					else
					{
						Screen.SetResolution(windowWidth, windowHeight, false, _preferredRefreshRate);
						Screen.fullScreen = _fullScreen;
					}
				}
				// Only a completed apply clears the modified flag and notifies the dispatcher with
				// Options_Video.
				_wasModified = false;

				GameService.instance.gameProgress.eventDispatcher.FireEvent(ProfileDataTypes_.Options_Video);
			}

			return true;
		}

		/// <summary>
		/// Calls the game workflow's FirstApply at most once per instance, guarded by _firstApply.
		/// </summary>
		private void _FirstApply()
		{
			if (!_firstApply)
			{
				return;
			}

			_firstApply = false;
			GameService.instance.gameWorkflow.FirstApply();
		}

		#endregion
	}
}
