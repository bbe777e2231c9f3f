/*
 * Stores profile-wide currencies, upgrade descriptors, achievements and best scores per level. The
 * currency setters ignore unchanged values and fire a change event with the old and new value
 * through the game event dispatcher, reached via the GameService singleton. Changing crystals also
 * adjusts the running crystal total here and in the current level's progress data. Best scores are
 * kept in a serialized list mirrored by a lazily built dictionary keyed by level, and achievements
 * in a list that is checked before each add. Most members read the current profile, roof and level
 * through GameService, so that chain must be set up before they run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Service
{
	[Serializable]
	public class ProfileProgressData
	{
		public float _crystals;	
		public float _allCrystals;	// all available game crystals - used for statistic
		public float _moneyBox;

		public List<AchievementTypes> _achievements = null;
		
		public float _stars;
		public UpgradeDescriptor_ _basketUpgradeDescriptor = null;
		public UpgradeDescriptor_ _canUpgradeDescriptor = null;	
		public UpgradeDescriptor_ _hoeUpgradeDescriptor = null;
		public UpgradeDescriptor_ _soilUpgradeDescriptor = null;		
		
		public AchievementsProgress achievementsProgress = new AchievementsProgress();
		public List<LevelScore> _levelBestScores = null;
		private Dictionary<LevelTypes, LevelScore> _cachedScores = null;
		
		#region Properties
		/// <summary>
		/// Refreshes the current level's record from the active profile before reading it, so the
		/// returned score reflects the level's current money.
		/// </summary>
		public LevelScore bestLevelScore
		{
			get
			{
				LevelScore score = null;
				Profile_ profile = GameService.instance.gameProgress.profile;
				
				UpdateBestResult(profile);
				TryGetLevelScore(profile.profileProgress.roofProgress.levelUid, out score);				
				return score;
			}
		}
		
		public int achievementsCount {
			get {return achievements.Count;}
		}
		
		public float crystals {
			get {return _crystals;}
			set 
			{
				if(_crystals == value)
					return;
				
				GameProgress_ gameProgress = GameService.instance.gameProgress;
				
				float oldValue 	= _crystals;
				_crystals 		= value;
				
				// The event goes out before the totals below are adjusted.
				gameProgress.eventDispatcher.FireEvent(DigitalDataTypes.Profile_Crystals, oldValue, value);				
				
				// The difference, not the new value, is added to both totals: raising crystals
				// from 10 to 15 adds 5, and lowering them from 15 to 12 subtracts 3.
				allCrystals += value - oldValue;
				GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.allCrystals += 
					value - oldValue;
			}
		}
		
		public int crystalsRoundInt {
			get {return Mathf.RoundToInt(crystals);}
		}
		
		public float allCrystals {
			get {return _allCrystals;}
			// Private, so the total changes only through the crystals setter, which also makes
			// this setter fire its own event.
			private set 
			{
				if(_allCrystals == value)
					return;
				
				GameProgress_ gameProgress = GameService.instance.gameProgress;
				float oldValue 	= _allCrystals;
				_allCrystals	= value;
				
				gameProgress.eventDispatcher.FireEvent(DigitalDataTypes.Profile_AllCrystals, oldValue, value);
			}
		}
		
		public int allCrystalsRoundInt {
			get {return Mathf.RoundToInt(allCrystals);}
		}
		
		public float moneyBox {
			get {return _moneyBox;}
			set 
			{
				if(_moneyBox == value)
					return;
				
				GameProgress_ gameProgress = GameService.instance.gameProgress;
				float oldValue 	= _moneyBox;
				_moneyBox		= value;
				
				gameProgress.eventDispatcher.FireEvent(DigitalDataTypes.Profile_MoneyBox, oldValue, value);
			}
		}
		
		public int moneyBoxRoundInt {
			get {return Mathf.RoundToInt(moneyBox);}
		}
		
		public float stars {
			get {return _stars;}
			set
			{
				// Stars only rise: a value equal to or below the current one is ignored, so
				// setting 2 when 3 is stored changes nothing and fires no event.
				if(_stars >= value)	
					return;
				
				GameProgress_ gameProgress = GameService.instance.gameProgress;
				float oldValue 	= _stars;
				_stars			= value;
				
				gameProgress.eventDispatcher.FireEvent(DigitalDataTypes.Profile_Stars, oldValue, value);
			}
		}
		
		public int starsRoundInt {
			get {return Mathf.RoundToInt(stars);}
		}
		
		/// <summary>
		/// Each upgrade descriptor is created for its tool type on first read and then kept.
		/// </summary>
		public UpgradeDescriptor_ basketUpgradeDescriptor {
			get { 
				if(_basketUpgradeDescriptor == null)
					_basketUpgradeDescriptor = new UpgradeDescriptor_(ToolTypes.Basket); 
				return _basketUpgradeDescriptor;} 
		}
		
		public UpgradeDescriptor_ canUpgradeDescriptor {
			get {
				if(_canUpgradeDescriptor == null)
					_canUpgradeDescriptor = new UpgradeDescriptor_(ToolTypes.Can);
				return _canUpgradeDescriptor;} 
		}
		
		public UpgradeDescriptor_ hoeUpgradeDescriptor {
			get {
				if(_hoeUpgradeDescriptor == null)
					_hoeUpgradeDescriptor = new UpgradeDescriptor_(ToolTypes.Hoe);
				return _hoeUpgradeDescriptor;} 
		}
		
		public UpgradeDescriptor_ soilUpgradeDescriptor {
			get {
				if(_soilUpgradeDescriptor == null)
					_soilUpgradeDescriptor = new UpgradeDescriptor_(ToolTypes.Soil);
				return _soilUpgradeDescriptor;} 
		}
		
		private List<AchievementTypes> achievements {
			get {
				if(_achievements == null)
					_achievements = new List<AchievementTypes>();
				return _achievements;
			}
		}
		
		private List<LevelScore> levelBestScores {
			get {
				if(_levelBestScores == null)
					_levelBestScores = new List<LevelScore>();
				return _levelBestScores;
			}
		}
		
		/// <summary>
		/// Built once from levelBestScores; UpdateBestResult adds each new record to both the list
		/// and this dictionary.
		/// </summary>
		private Dictionary<LevelTypes, LevelScore> cachedScores {
			get {
				if(_cachedScores == null)
					_cachedScores = _InitCache(levelBestScores);
				return _cachedScores;
			}
		}		
		#endregion

		#region Methods
		/// <summary>
		/// Adds each type once. Only the first add raises the current level's achievement count and
		/// fires the event keyed by the achievement type; a repeat returns false with no side
		/// effects.
		/// </summary>
		public bool AddAchievement(AchievementTypes type)
		{
			if(!_ContainsAchievement(type)) {
				achievements.Add(type);
				GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.achievementsCount++;
			}
			else			
				return false;
			
			GameService.instance.gameProgress.eventDispatcher.FireEvent(type);
			return true;
		}		
		#endregion
		#region Public Methods
		
		/// <summary>
		/// Keeps the highest money per level together with the name of the profile that reached it.
		/// Equal or lower money leaves the record and returns false, while a new or improved record
		/// returns true. For example, stored money 100 and level money 120 change the record to
		/// 120.
		/// </summary>
		public bool UpdateBestResult(Profile_ profile)
		{
			ProfileProgress progress= profile.profileProgress;
			LevelTypes levelUid 	= progress.roofProgress.levelUid;	
			LevelScore levelScore	= null;	
			
			if(TryGetLevelScore(levelUid, out levelScore)) {
				
				if(levelScore.money < progress.roofProgress.levelProgress.progressData.money) {
					levelScore.money 		= progress.roofProgress.levelProgress.progressData.money;
					levelScore.profileName	= profile.descriptor.name;
					return true;
				}
			}
			else {
				levelScore = new LevelScore();
				levelScore._levelUid	= levelUid;
				levelScore.money		= progress.roofProgress.levelProgress.progressData.money;
				levelScore.profileName	= profile.descriptor.name;
				
				levelBestScores.Add(levelScore);
				cachedScores.Add(levelScore.levelUid, levelScore);
				return true;
			}
			return false;
		}		
		
		public bool TryGetLevelScore(LevelTypes levelUid, out LevelScore score)
		{
			return cachedScores.TryGetValue(levelUid, out score);
		}
		#endregion		
		#region Private Methods

		private bool _ContainsAchievement(AchievementTypes type)
		{
			// A linear search over the list.
			return achievements.Contains(type);
		}

		private Dictionary<LevelTypes, LevelScore> _InitCache(List<LevelScore> cachingData) 
		{
			Dictionary<LevelTypes, LevelScore> cachedDictionary = new Dictionary<LevelTypes, LevelScore>(cachingData.Count);
			foreach(LevelScore score in cachingData)
				cachedDictionary.Add(score.levelUid, score);
			return cachedDictionary;
		}		
		#endregion
	}
}
