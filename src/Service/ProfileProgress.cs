/*
 * Holds a player's progress per roof, the current roof selection, the last unlocked roof and
 * level, and the completed tutorials. Roof progress is looked up by roof uid through a dictionary
 * built lazily from the serialized list, and an entry is created the first time a roof is
 * requested. The current roof's progress is cached separately and dropped whenever the current
 * roof changes. Level progress is reached through a roof progress after its levelUid is set, so
 * methods that touch another roof or level set roofUid first and levelUid second. Statistics are
 * kept out of serialization and rebuilt on demand.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Service
{
	[Serializable]
	public class ProfileProgress
	{
		#region Constructors
		public	ProfileProgressData 	_progressData;
		public 	RoofTypes		 		_roofUid;
		public 	List<RoofProgress>		_roofProgresses;
		
		/// <summary>
		/// Excluded from serialization, so after loading it is null, and the statisticManager
		/// property creates and initializes a new one.
		/// </summary>
		[NonSerialized]
		public StatisticManager			_statisticManager;
		public RoofTypes				_lastUnlockedRoofUid;
		public LevelTypes				_lastUnlockedLevelUid;
		public 	List<TutorialDescriptor>		_completedTutorials;
		public bool						_skipCompletedTutorials;
		#endregion

		/// <summary>
		/// Progress of the current roof; the roofUid setter clears it when the roof changes, so the
		/// next roofProgress read looks it up again.
		/// </summary>
		private RoofProgress 						_cachedRoofProgress;
		private Dictionary<RoofTypes, RoofProgress> _cachedProgresses;
		private Dictionary<TutorialTypes, TutorialDescriptor> _cachedCompletedTutorials;
		
		#region Properties		
		public RoofProgress this [RoofTypes rUid] {
			get {
				return _GetRoofProgress(rUid);
			}
		}
		
		/// <summary>
		/// Resolves the level inside the current roof, as given by roofUid.
		/// </summary>
		public LevelProgress this [LevelTypes lUid] {
			get {
				return this[roofUid][lUid];
			}			
		}
		
		public LevelProgress this [RoofTypes rUid, LevelTypes lUid] {
			get {
				return this[rUid][lUid];
			}
		}
		
		public ProfileProgressData progressData {
			get {
				if(_progressData == null)
					_progressData = new ProfileProgressData();
				return _progressData;
			}
			set {
				_progressData = value;
			}
		}
		
		/// <summary>
		/// A roof uid of None falls back to the last unlocked roof, which is then stored as the
		/// current roof.
		/// </summary>
		public RoofTypes roofUid {
			get {
				if(_roofUid == RoofTypes.None)		
					_roofUid = lastUnlockedRoofUid;
				return _roofUid;
			}
			set {
				if(_roofUid != value)
					_cachedRoofProgress = null;
				_roofUid = value;
			}
		}
		
		public List<RoofProgress> roofProgresses {
			get {
				if(_roofProgresses == null)
					_roofProgresses = new List<RoofProgress>();
				return _roofProgresses;
			}
		}
		
		public RoofProgress roofProgress {
			get {
				if(_cachedRoofProgress == null)
						_cachedRoofProgress = _GetRoofProgress(roofUid);
				return _cachedRoofProgress;
			}
		}

		public StatisticManager statisticManager {
			get {
				if(_statisticManager == null) {
					_statisticManager = new StatisticManager();
					_statisticManager.Init();
				}
				return _statisticManager;
			}
		}
		/// <summary>
		/// The statistic manager stops listening and is rebuilt empty on next use.
		/// </summary>
		public void ResetStatistic()
		{
			if(_statisticManager != null)
				_statisticManager.Deinit();
			_statisticManager = null;
		}
		
		public RoofTypes lastUnlockedRoofUid {
			get { return _lastUnlockedRoofUid; }
		}

		public LevelTypes lastUnlockedLevelUid {
			get { return _lastUnlockedLevelUid; }
		}
		
		public bool skipCompletedTutorials {
			get { return _skipCompletedTutorials; }
			set { _skipCompletedTutorials = value; }
		}
		
		/// <summary>
		/// Built once from roofProgresses; roofs created later are added to both this dictionary
		/// and the list by _GetRoofProgress.
		/// </summary>
		private Dictionary<RoofTypes, RoofProgress> cachedProgresses {
			get {
				if(_cachedProgresses == null)
					_cachedProgresses = _InitCache(roofProgresses);
				return _cachedProgresses;
			}
		}
		
		private List<TutorialDescriptor> completedTutorials {
			get {
				if(_completedTutorials == null)
					_completedTutorials = new List<TutorialDescriptor>();
				return _completedTutorials;
			}
		}
		
		private Dictionary<TutorialTypes, TutorialDescriptor> cachedCompletedTutorials {
			get {
				if(_cachedCompletedTutorials == null)
					_cachedCompletedTutorials = _InitCache(completedTutorials);
				return _cachedCompletedTutorials;
			}
		}
		#endregion
		#region Methods	
		
		
		/// <summary>
		/// Switches to the target roof and level and clears their locked flags, recording each as
		/// last unlocked only if it was locked before. It then restores the previous roof and
		/// level, so the current selection is unchanged. The roof must be switched before levelUid
		/// is set, because roofProgress follows roofUid.
		/// </summary>
		public void UnlockLevel(LevelTypes levelUid, RoofTypes rUid)
		{
				RoofTypes 	__currRoof 	 = this.roofUid;	
				LevelTypes	__currLevel	 = this.roofProgress.levelUid;;
				this.roofUid 				 = rUid;
				this.roofProgress.levelUid 	 = levelUid;
				bool __roofLocked			 = this.roofProgress.locked;
				bool __levelLocked			 = this.roofProgress.levelProgress.locked;		
				this.roofProgress.locked 	 = false;
				this.roofProgress.levelProgress.locked 	 = false;

				if(__roofLocked) {
					_lastUnlockedRoofUid = this.roofProgress.uid;
				}
				if(__levelLocked) {
					_lastUnlockedLevelUid = this.roofProgress.levelProgress.uid;
				}
				
				this.roofUid 				= __currRoof;
				this.roofProgress.levelUid	= __currLevel;
		}

		#region profile data start
		public void StartLevel(RoofTypes rUid, LevelTypes levelUid)
		{
			// The roof is set first so that levelUid is written to the new roof's progress.
			roofUid 		= rUid;
			roofProgress.levelUid	= levelUid;
		}
		#endregion

		 #region Tutorial
		/// <summary>
		/// Records each tutorial type once, tagged with the current level; later calls for the same
		/// type keep the first level.
		/// </summary>
		public void CompleteTutorial(TutorialTypes type) 
		{
			TutorialDescriptor descriptor = null;
			if(!cachedCompletedTutorials.TryGetValue(type, out descriptor)) {
				descriptor = new TutorialDescriptor(type);
				descriptor.levelUid = roofProgress.levelUid;
				
				cachedCompletedTutorials.Add(type, descriptor);
				completedTutorials.Add(descriptor);
			}
		}
		
		/// <summary>
		/// Returns false only when the type has never been completed.
		/// </summary>
		public bool IsTutorialComlpleted(TutorialTypes type) 
		{
			TutorialDescriptor descriptor = null;
			if(!cachedCompletedTutorials.TryGetValue(type, out descriptor))
				return false;
			
			if(descriptor.levelUid.Equals(roofProgress.levelUid) && !skipCompletedTutorials) {
				return true;
			}
			else {
				return true;
			}
			
		}
		#endregion
		#endregion
		#region Private methods		
		private Dictionary<RoofTypes, RoofProgress> _InitCache(List<RoofProgress> cachingData) 
		{
			Dictionary<RoofTypes, RoofProgress> cachedDictionary = new Dictionary<RoofTypes, RoofProgress>(cachingData.Count);
			foreach(RoofProgress progress in cachingData)
				cachedDictionary.Add(progress.uid, progress);
			return cachedDictionary;
		}
			
		private Dictionary<TutorialTypes, TutorialDescriptor> _InitCache(List<TutorialDescriptor> cachingData) 
		{
			Dictionary<TutorialTypes, TutorialDescriptor> cachedDictionary = new Dictionary<TutorialTypes, TutorialDescriptor>(cachingData.Count);
			foreach(TutorialDescriptor descriptor in cachingData)
				cachedDictionary.Add(descriptor.uid, descriptor);
			return cachedDictionary;
		}
		
		private RoofProgress _CreateRoofProgress(RoofTypes rUid)
		{
			return new RoofProgress() { uid = rUid };
		}
		
		public RoofProgress _GetRoofProgress(RoofTypes rUid)
		{
			RoofProgress roofProgress = null;

			// The cached current roof is reused only when it is already loaded; otherwise the
			// dictionary is searched.
			if(rUid == roofUid && _cachedRoofProgress != null) { 
				return this.roofProgress;
			}
			
			// A missing roof is created on request, appended to the list and given its list
			// position as index: with two stored roofs the new one gets index 2.
			if(!cachedProgresses.TryGetValue(rUid, out roofProgress)) {
				roofProgress = _CreateRoofProgress(rUid);
				cachedProgresses.Add(roofProgress.uid, roofProgress);
				roofProgresses.Add(roofProgress);
				roofProgress.index = roofProgresses.Count -1 ;
			}		
			return roofProgress;
		}
		#endregion
	}	
}
