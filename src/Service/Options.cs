/*
 * Groups the audio, video and language settings and keeps a one-level undo snapshot. Memo copies
 * the current audio settings and the video fullscreen flag into a private Options, once. Apply
 * drops the snapshot to accept changes, while Undo restores from it and then drops it.
 */
using System;

namespace Service
{
	[Serializable]
	public class Options
	{
		/// <summary>
		/// Shared static instance; its audio and video parts are created on first access, its
		/// language part stays as the field holds it.
		/// </summary>
		public static Options defaultOptions = new Options();

		public AudioOptions _audio;
		public VideoOptions _video;
		public LanguageOptions _language;

		public AudioOptions audioOptions
		{
			get
			{
				if (_audio == null)
				{
					_audio = new AudioOptions();
				}

				return _audio;
			}
		}

		public VideoOptions videoOptions
		{
			get
			{
				if (_video == null)
				{
					_video = new VideoOptions();
				}

				return _video;
			}
		}

		public LanguageOptions languageOptions
		{
			get
			{
				return _language;
			}
		}

		#region Private Methods

		private Options _memo;
		private Options memo
		{
			get
			{
				if (_memo == null)
				{
					_memo = new Options();
				}

				return _memo;
			}
		}

		public void Apply()
		{
			_memo = null;
		}

		public void Memo()
		{
			if (_memo != null)
			{
				return;
			}

			memo.audioOptions.Set(audioOptions);
			memo.videoOptions.Set(videoOptions);
		}

		public void Undo()
		{
			if (_memo == null)
			{
				return;
			}

			audioOptions.Set(memo.audioOptions);
			// Video is restored and re-applied only when the fullscreen flag differs, since
			// VideoOptions.Set copies just that flag.
			if (videoOptions.fullScreen != memo.videoOptions.fullScreen)
			{
				videoOptions.Set(memo.videoOptions);
				videoOptions.Apply();
			}
			_memo = null;
		}

		#endregion
	}

}
