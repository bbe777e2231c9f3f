/*
 * Keeps the saved game state: progress data, the profile uid counter, the current profile uid, the
 * profile descriptors and the first-launch flag. The current profile is loaded on first read from
 * PercistanceService using profileUid. Assigning a profile clears the first-launch flag and fires
 * a Profile event. CreateProfile draws new uids from the counter. Sub-objects are created on first
 * access, so fields left null after deserialization still yield usable objects.
 */
using System;
using System.Collections.Generic;

namespace Service
{
	[System.Serializable]
	public class GameProgress_
	{
		public GameProgressData _progressData; // игровой прогресс
		public int _lastProfileUid;	// uid последнего созданного профиля 
		public int _profileUid = -1; // uid текущего профиля
		public List<ProfileDescriptor> _profileDescriptors;
		public bool _isFirstLaunch = true;
		private Profile_ _profile; // профиль
		private GameProgressEventDispatcher _gameProgressEventDipatcher; // обработчик событий игрового профиля
		private Dictionary<int, ProfileDescriptor> _cachedProfileDescriptors; // кешкированый массив дескрипторов профилей
		public GameProgressData progressData
		{
			get
			{
				if(this._progressData == null)
				{
					this._progressData = new GameProgressData();
				}
				return this._progressData;
			}
			set
			{
				this._progressData = value;
			}
		}

		/// <summary>
		/// Each read increments and stores the counter, so reading it consumes a uid: with
		/// _lastProfileUid at 4 it returns 5 and leaves 5.
		/// </summary>
		public int generatedProfileUid
		{
			get
			{
				return ++this._lastProfileUid;
			}
		}

		public int profileUid
		{
			get
			{
				// While a profile is held, its descriptor uid overwrites the stored value;
				// otherwise the stored value, -1 by default, is returned.
				if(this._profile != null)
					this._profileUid = this._profile.descriptor.uid;
				return this._profileUid;
			}
		}

		public Profile_ profile
		{
			get
			{
				if(this._profile == null)
				{
					this._profile = PercistanceService.instance.LoadProfile(this.profileUid);

					// Video options are applied only on this load path, not when a profile is
					// assigned through the setter.
					this._profile.options.videoOptions.Apply();
				}
				return this._profile;
			}
			set
			{
				this._isFirstLaunch = false;
				this._profile = value;
				this.eventDispatcher.FireEvent(ProfileDataTypes_.Profile);
			}
		}

		public Profile_ CreateProfile(string name) {
			return new Profile_(name)
			{
				descriptor =
				{
					uid = this.generatedProfileUid	
				}
			};
		}

		public GameProgressEventDispatcher eventDispatcher
		{
			get
			{
				if(this._gameProgressEventDipatcher == null)
				{
					this._gameProgressEventDipatcher = new GameProgressEventDispatcher();
				}
				return _gameProgressEventDipatcher;
			}
		}

		public bool isFirstLaunch
		{
			get
			{
				return this._isFirstLaunch;
			}
		}

		private List<ProfileDescriptor> profileDescriptors
		{
			get
			{
				if(this._profileDescriptors == null)
				{
					this._profileDescriptors = new List<ProfileDescriptor>();
				}
				return this._profileDescriptors;
			}
		}

		private Dictionary<int, ProfileDescriptor> cachedProfileDescriptors
		{
			get
			{
				if(this._cachedProfileDescriptors == null)
				{
					this._cachedProfileDescriptors = this._InitCache(this.profileDescriptors);
				}
				return this._cachedProfileDescriptors;
			}
		}

		private Dictionary<int, ProfileDescriptor> _InitCache(List<ProfileDescriptor> cachingData)
		{
			Dictionary<int, ProfileDescriptor> cache = new Dictionary<int, ProfileDescriptor>(cachingData.Count);
			// The cache is built once on first access, and Dictionary.Add throws if two
			// descriptors share a uid.
			foreach (ProfileDescriptor item in cachingData) {
				cache.Add(item.uid, item);
			}
			return cache;
		}
	}
}
