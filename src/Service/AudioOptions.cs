/*
 * Holds the player's audio settings: sound and music on/off flags, their volumes and a separate
 * music-enable flag. Volume and music-enable changes notify the game progress event dispatcher
 * with Options_Audio, but only when the value actually changes. The on/off flags change without
 * any event.
 */
using System;
using UnityEngine;

namespace Service
{
	[Serializable]
	public class AudioOptions
	{
		public bool _isSoundTurnedOn = true; //Sound is turned On\Off
        public bool _isMusicTurnedOn = true; //Music is turned On\Off

        public float _soundVolume = 0.7f;    //Sound volume (saves and load by player)
        public float _musicVolume = 0.7f;    //Music volume

		private bool _isMusicEnable = true;

		public bool sound
		{
			get
			{
				return _isSoundTurnedOn;
			}
			set
			{
				_isSoundTurnedOn = value;
			}
		}

		public bool music
		{
			get
			{
				return _isMusicTurnedOn;
			}
			set
			{
                _isMusicTurnedOn = value;
			}
		}

		public float soundVolume
		{
			get
			{
                return _soundVolume;
			}
			set
			{
				// The old value is compared so that assigning the same volume again, as Set may
				// do, raises no event. Firing the event needs GameService.instance.gameProgress to
				// exist.
				float memo = _soundVolume;
                _soundVolume = value;
				if (memo != value)
				{
					GameService.instance.gameProgress.eventDispatcher.FireEvent(ProfileDataTypes_.Options_Audio);
				}
			}
		}

		public float musicVolume
		{
			get
			{
                return _musicVolume;
			}
			set
			{
				float memo = _musicVolume;
                _musicVolume = value;
				if (memo != value)
				{
					GameService.instance.gameProgress.eventDispatcher.FireEvent(ProfileDataTypes_.Options_Audio);
				}

                _musicVolume = value;

            }
        }

		public bool isMusicEnable
		{
			get
			{
				return _isMusicEnable;
			}
			set
			{
				if (_isMusicEnable != value)
				{
					_isMusicEnable = value;
					GameService.instance.gameProgress.eventDispatcher.FireEvent(ProfileDataTypes_.Options_Audio);
				}
			}
		}


		/// <summary>
		/// Volumes are copied through their setters, so a different value fires the audio event.
		/// isMusicEnable is not copied.
		/// </summary>
		public void Set(AudioOptions audio)
		{
			musicVolume = audio.musicVolume;
			soundVolume = audio.soundVolume;			
			music = audio.music;
			sound = audio.sound;
		}
	}
}
