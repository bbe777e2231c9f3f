/*
 * Holds the serializable save data for roofs, levels, per-level object statistics and
 * achievements, plus a small singleton that passes profile load, save and delete to
 * PercistanceService. The public underscore fields are the stored state, and the properties wrap
 * them, creating nested objects on first read and firing events through
 * GameService.instance.gameProgress.eventDispatcher when a value changes. Progress flows upward: a
 * level's money adds to its allMoney, and a level's star gain is added to the current roof's
 * stars, whose setter adds the same gain to the profile's stars. Lookup dictionaries are built
 * from the stored lists on first use and kept in step with them on each insert.
 * GameService.instance.gameProgress must exist before any event-raising setter runs.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

#region roof&level container classes 
namespace Service
{
    // ROOF ====================================================================
    [Serializable]public class RoofProgressData
    {
        /// <summary>
        /// Stored values behind money, allMoney and stars. Writing these fields directly skips the
        /// events and the propagation done by the properties.
        /// </summary>
        public float _money=0;
        public float _allMoney = 0;
        public float _stars=0;
		
        /// <summary>
        /// Left null until positionSaver is first read, which creates it on demand.
        /// </summary>
        public PositionSaver _positionSaver;

        /// <summary>
        /// An equal value does nothing. Otherwise the setter fires Roof_Money with the old and new
        /// values, then adds the difference to allMoney. Example: 10 to 7 subtracts 3 from
        /// allMoney, because the roof's allMoney setter only skips equal values and so can go down.
        /// </summary>
        public float money
        {
            get { return _money; }
            set
            {
                if (_money == value) return;
                var gameProgress = GameService.instance.gameProgress;
                var old = _money;
                _money = value;
                gameProgress.eventDispatcher.FireEvent(DigitalDataTypes.Roof_Money, old, value);
                allMoney += _money - old;
            }
        }

        /// <summary>
        /// Mathf.RoundToInt sends halves to the even neighbour, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public int moneyRoundInt { get { return Mathf.RoundToInt(money); } }

        public float allMoney
        {
            get { return _allMoney; }
            // Private, so the money setter is the only place this changes, and it always changes
            // by money's delta.
            private set
            {
                if (_allMoney == value) return;
                var gameProgress = GameService.instance.gameProgress;
                var old = _allMoney;
                _allMoney = value;
				gameProgress.eventDispatcher.FireEvent(DigitalDataTypes.Roof_AllMoney, old, value);
            }
        }

        public int allMoneyRoundInt { get { return Mathf.RoundToInt(allMoney); } }



        /// <summary>
        /// Stars only rise: any value not above the current one is ignored, so setting 2 and then 1
        /// leaves 2. On a rise, the same gain is added to the profile's progressData.stars, so the
        /// profile total grows by the sum of all roof gains.
        /// </summary>
        public float stars
        {
            get { return _stars; }
            set
            {
                if (_stars >= value) return;
                var gameProgress = GameService.instance.gameProgress;
                var old = _stars;
                _stars = value;
				gameProgress.eventDispatcher.FireEvent(DigitalDataTypes.Roof_Stars, old, value);

                var profileProgress = GameService.instance.gameProgress.profile.profileProgress;
                profileProgress.progressData.stars += value - old;

            }
        }

        public int starsRoundInt { get { return Mathf.RoundToInt(stars); } }

        /// <summary>
        /// There is no setter, so the saver is replaced only through the public field. A null field
        /// after loading is filled here on first read.
        /// </summary>
        public PositionSaver positionSaver
        {
            get {
                if (_positionSaver == null) _positionSaver = new PositionSaver();
                return _positionSaver;
            }
        }
		
    }
    [Serializable]public class RoofProgress
    {
        /// <summary>
        /// A new roof starts with index -1 and locked until a caller assigns these.
        /// </summary>
        public int _index=-1;
        public bool _locked=true;

        public RoofProgressData _progressData;
        public RoofTypes _uid;
        public LevelTypes _levelUid;
        /// <summary>
        /// The list is the stored record of levels. _cachedProgresses indexes the same objects by
        /// uid, and _cachedLevelProgress holds the entry for levelUid.
        /// </summary>
        public List<LevelProgress> _levelProgresses;

        private Dictionary<LevelTypes, LevelProgress> _cachedProgresses;
        private LevelProgress _cachedLevelProgress;

        /// <summary>
        /// Reading through the indexer never returns null, because _GetLevelProgress creates and
        /// stores an entry for a uid it has not seen.
        /// </summary>
        public LevelProgress this[LevelTypes lUid] { get { return _GetLevelProgress(lUid); } }

        public RoofProgressData progressData
        {
            get {
                if (_progressData == null) _progressData = new RoofProgressData();
                return _progressData;
            }
            set { _progressData = value; }
        }

        public RoofTypes uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        /// <summary>
        /// When the stored uid is None, the getter copies the profile's lastUnlockedLevelUid into
        /// the field. Later reads return that value until it is set again.
        /// </summary>
        public LevelTypes levelUid {
            get
            {
                if (_levelUid == LevelTypes.None)
                    _levelUid = GameService.instance.gameProgress.profile.profileProgress.lastUnlockedLevelUid;
                return _levelUid;
            }
            // Only a different uid drops the cached entry, so the next levelProgress read looks
            // the level up again.
            set {
                if (_levelUid != value) _cachedLevelProgress = null;
                _levelUid = value;
            }
        }

        public List<LevelProgress> levelProgresses
        {
            get {
                if (_levelProgresses == null) _levelProgresses = new List<LevelProgress>(10);
                return _levelProgresses;
            }
        }

        public LevelProgress levelProgress {
            get
            {
                // Resolved once through _GetLevelProgress, which may create the level, then reused
                // until levelUid changes.
                if (_cachedLevelProgress == null) _cachedLevelProgress = _GetLevelProgress(levelUid);
                return _cachedLevelProgress;
            }
        }

        public int index
        {
            get { return _index; }
            set { _index = value; }
        }

        public bool locked
        {
            get { return _locked; }
            set { _locked = value; }
        }

        /// <summary>
        /// Sums each level's rounded stars rather than rounding the total. Two levels at 2.6 give 3
        /// + 3 = 6, where the raw sum 5.2 would round to 5. This is computed apart from
        /// progressData.stars, which the level star setter feeds.
        /// </summary>
        public int stars
        {
            get {
                var stars = 0;
                foreach(var levelProgress in levelProgresses)
                {
                    stars += levelProgress.progressData.starsRoundInt;
                }
                return stars; 
            }
        }

        private Dictionary<LevelTypes, LevelProgress> cachedProgresses
        {
            get {
                // Built from levelProgresses on first use. Entries added later are put into both
                // collections by _GetLevelProgress.
                if (_cachedProgresses == null) _cachedProgresses = _InitCache(levelProgresses);
                return _cachedProgresses;
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the list holds two levels with the same uid,
        /// so the stored list must keep uids unique.
        /// </summary>
        private Dictionary<LevelTypes, LevelProgress> _InitCache(List<LevelProgress> cachingData)
        {
            var cache = new Dictionary<LevelTypes, LevelProgress>(cachingData.Count);
            foreach (var progress in cachingData)
            {
                cache.Add(progress.uid, progress);
            }
            return cache;
        }

        private LevelProgress _CreateLevelProgress(LevelTypes lUid)
        {
            return new LevelProgress() { uid = lUid };
        }

        /// <summary>
        /// When lUid is the current level and its entry is already cached, that entry is returned
        /// at once. Otherwise the uid is looked up in the dictionary. A miss creates a
        /// LevelProgress, adds it to both the dictionary and the list, and sets its index to its
        /// position in the list, so the first new level in an empty list gets index 0. The levelUid
        /// read here may pull the uid from the profile when it is None.
        /// </summary>
        public LevelProgress _GetLevelProgress(LevelTypes lUid)
        {
            LevelProgress progress = null;
            if (lUid == levelUid && _cachedLevelProgress != null) return levelProgress;
            if (!cachedProgresses.TryGetValue(lUid, out progress))
            {
                progress = _CreateLevelProgress(lUid);
                cachedProgresses.Add(progress.uid, progress);
                levelProgresses.Add(progress);
                progress.index = levelProgresses.Count - 1;
            }
            return progress;
        }


    }

    // STATISTIC =============================================
    [Serializable] public class StatisticItem<T>
        where T : MonoBehaviour
    {
        /// <summary>
        /// The running total for one type. Which of type, familyType or factoryType is set depends
        /// on the Add method that created the item, and the other two keep their defaults.
        /// </summary>
        public int _count;
        public List<T> _components;
        public FruitTypes _type;
        public FruitFamilyTypes _familyType;
        public FactoryTypes _factoryType;

        public int count
        {
            get { return _count; }
            set { _count = value; }
        }
        
        public List<T> components
        {
            get {
                // Created empty on first read. A null list assigned through the setter is replaced
                // on the next read.
                if (_components == null) _components = new List<T>();
                return _components;
            }
            set { _components = value; }
        }
        
        public FruitTypes type
        {
            get { return _type; }
            set { _type = value; }
        }

        public FruitFamilyTypes familyType
        {
            get { return _familyType; }
            set { _familyType = value; }
        }

        public FactoryTypes factoryType
        {
            get { return _factoryType; }
            set { _factoryType = value; }
        }


    }
    /// <summary>
    /// Tracks how many objects of each kind a level holds, grouped by fruit, soil family, factory
    /// type or an int index.
    /// </summary>
    [Serializable] public class LevelStatisticManager
    {
        public List<StatisticItem<Seed    >> _seeds;
        public List<StatisticItem<Plant   >> _plants;
        public List<StatisticItem<Soil>> _soils;
        public List<StatisticItem<RecipeFactory>> _factories;
        /// <summary>
        /// plantsCount totals every plant type and fires an event on each change. The three lists
        /// are the stored per-type records that the private dictionaries index.
        /// </summary>
        public int _plantsCount=0;
        public bool _dryingYellow = false;
        public bool _breakNeighborQuest = false;

        // DICTIONARIES (CachedStatistic)
        private Dictionary<FruitTypes,       StatisticItem<Seed    >> _cachedSeeds;
        private Dictionary<FruitTypes,       StatisticItem<Plant   >> _cachedPlants;
        private Dictionary<FruitFamilyTypes, StatisticItem<Soil >> _cachedSoils;
        /// <summary>
        /// Counts keyed by a plain int. Unlike the typed statistics they are never clamped at zero,
        /// and each change fires an event whose key is the int itself.
        /// </summary>
        private Dictionary<int, int> _pbdStatistic;
        private Dictionary<FactoryTypes, StatisticItem<RecipeFactory>> _cachedFactories;

        public int plantsCount
        {
            get { return _plantsCount; }
            // A negative result is stored as 0, but the event is passed the old value and the
            // value as requested.
            private set {
                if (_plantsCount == value) return;

                int old = _plantsCount;
                _plantsCount = value;
                if (_plantsCount < 0) _plantsCount = 0;
                GameService.instance.gameProgress.eventDispatcher.FireEvent(DigitalDataTypes.Statistic_PlantsCount, old, value);
            }
        }

        public bool dryingYellow
        {
            get { return _dryingYellow; } 
            set { 
                _dryingYellow = value; 
            }
        }

        public bool breakNeighborQuest
        {
            get { return _breakNeighborQuest; }
            set { _breakNeighborQuest = value; }
        }

        public List<StatisticItem<Seed>> seeds
        {
            get {
                if (_seeds == null) _seeds = new List<StatisticItem<Seed>>();
                return _seeds;
            }
        }

        public List<StatisticItem<Plant>> plants
        {
            get {
                if (_plants == null) _plants = new List<StatisticItem<Plant>>();
                return _plants;
            }
        }
        
        public List<StatisticItem<Soil>> soils
        {
            get {
                if (_soils == null) _soils = new List<StatisticItem<Soil>>();
                return _soils;
            }
        }

        private Dictionary<int, int> pbdStatistic
        {
            get {
                if (_pbdStatistic == null) _pbdStatistic = new Dictionary<int, int>();
                return _pbdStatistic;
            }
        }
        public List<StatisticItem<RecipeFactory>> factories
        {
            get {
                if (_factories == null) _factories = new List<StatisticItem<RecipeFactory>>();
                return _factories;
            }
        }

        private Dictionary<FruitTypes, StatisticItem<Seed>> cachedSeeds
        {
            get {
                // The cache is built from the stored list on first use. After that, the Add
                // methods add new entries to both collections together.
                if (_cachedSeeds == null) _cachedSeeds = _InitCache(seeds);
                return _cachedSeeds;
            }
        }

        private Dictionary<FruitTypes, StatisticItem<Plant>> cachedPlants
        {
            get {
                if (_cachedPlants == null) _cachedPlants = _InitCache(plants);
                return _cachedPlants;
            }
        }

        private Dictionary<FruitFamilyTypes, StatisticItem<Soil>> cachedSoils
        {
            get {
                if (_cachedSoils == null) _cachedSoils = _InitCache(soils);
                return _cachedSoils;
            }
        }

        private Dictionary<FactoryTypes, StatisticItem<RecipeFactory>> cachedFactories
        {
            get {
                if (_cachedFactories == null) _cachedFactories = _InitCache(factories);
                return _cachedFactories;
            }

        }

        // // #Events: Add/Remove Seed/Plant/Soil
        // instances
        public void AddSeed(Seed item, int count)
        {
            // Looks up the entry by item.product, creating a zero-count entry in both the
            // dictionary and the list on a miss. The component is registered only once, but count
            // always grows. Example: AddSeed(s, 1) twice leaves components [s] and count 2.
            StatisticItem<Seed> statistic = null;
            if (!cachedSeeds.TryGetValue(item.product, out statistic))
            {
                statistic = new StatisticItem<Seed>();
                statistic.count = 0;
                statistic.type = item.product;
                cachedSeeds.Add(item.product, statistic);
                seeds.Add(statistic);
            }
            if (!statistic.components.Contains(item)) statistic.components.Add(item);
            statistic.count += count;
        }

        public void RemoveSeed(Seed item, int count, bool destroy)
        {
            // An unknown product only logs a warning. A known one loses count and, if destroy is
            // set, drops this component. A result below zero is clamped to 0 with a warning, so
            // count 1 minus 3 gives 0.
            StatisticItem<Seed> statistic = null;
            if (cachedSeeds.TryGetValue(item.product, out statistic))
            {
                statistic.count -= count;
                if (destroy) statistic.components.Remove(item);
            }

            if (statistic == null) Debug.LogWarning("[LevelStatisticManager.RemoveSeed] statistic is null");
            else
            if (statistic.count < 0)
            {
                statistic.count = 0;
                Debug.LogWarning("[LevelStatisticManager.RemoveSeed] statistic < 0");
            }
        }

        /// <summary>
        /// The same find-or-create step as AddSeed, keyed by item.fruit. It also raises plantsCount
        /// by count, which fires Statistic_PlantsCount.
        /// </summary>
        public void AddPlant(Plant item, int count)
        {
            StatisticItem<Plant> statistic = null;
            if (!cachedPlants.TryGetValue(item.fruit, out statistic))
            {
                statistic = new StatisticItem<Plant>();
                statistic.count = 0;
                statistic.type = item.fruit;
                cachedPlants.Add(item.fruit, statistic);
                plants.Add(statistic);
            }
            if (!statistic.components.Contains(item)) statistic.components.Add(item);
            statistic.count += count;
            plantsCount += count;
        }

        public void RemovePlant(Plant item, int count, bool destroy)
        {
            // The per-type removal and clamping match RemoveSeed.
            StatisticItem<Plant> statistic = null;
            if (cachedPlants.TryGetValue(item.fruit, out statistic))
            {
                statistic.count -= count;
                if (destroy) statistic.components.Remove(item);
            }

            if (statistic == null) Debug.LogWarning("[LevelStatisticManager.RemovePlant] statistic is null");
            else
            if (statistic.count < 0)
            {
                statistic.count = 0;
                Debug.LogWarning("[LevelStatisticManager.RemovePlant] statistic < 0");
            }
            // plantsCount is reduced even when no entry exists for the fruit, and its setter keeps
            // the stored total at 0 or above.
            plantsCount -= count;
        }

        public void AddSoil(Soil item, int count)
        {
            StatisticItem<Soil> statistic = null;
            // Keyed by item.soilType, which is stored in familyType, the field the soil cache is
            // rebuilt from.
            if (!cachedSoils.TryGetValue(item.soilType, out statistic))
            {
                statistic = new StatisticItem<Soil>();
                statistic.count = 0;
                statistic.familyType = item.soilType;
                cachedSoils.Add(item.soilType, statistic);
                soils.Add(statistic);
            }
            if (!statistic.components.Contains(item)) statistic.components.Add(item);
            statistic.count+=count;
        }

        public void RemoveSoil(Soil item, int count, bool destroy)
        {
            // The same removal and clamping as RemoveSeed, keyed by soilType.
            StatisticItem<Soil> statistic = null;
            if (cachedSoils.TryGetValue(item.soilType, out statistic))
            {
                statistic.count -= count;
                if (destroy) statistic.components.Remove(item);
            }

            if (statistic == null) Debug.LogWarning("[LevelStatisticManager.RemoveSoil] statistic is null");
            else
            if (statistic.count < 0)
            {
                statistic.count = 0;
                Debug.LogWarning("[LevelStatisticManager.RemoveSoil] statistic < 0");
            }
        }

        
        /// <summary>
        /// A new index is stored with count, and the event gets old value 0. An existing one is
        /// increased. Example: AddItem(5, 2) fires (5, 0, 2), then AddItem(5, 3) fires (5, 2, 5).
        /// </summary>
        public void AddItem(int index, int count)
        {
            var oldValue = 0;
            var newValue = count;
            if (pbdStatistic.ContainsKey(index))
            {
                oldValue = pbdStatistic[index];
                pbdStatistic[index] += count;
                newValue = pbdStatistic[index];
            }
            else
            {
                pbdStatistic.Add(index, count);
            }
            GameService.instance.gameProgress.eventDispatcher.FireEvent(index, oldValue, newValue);
        }

        /// <summary>
        /// An existing index is decreased with no floor, so the count can go negative. An unknown
        /// index logs a warning and leaves the dictionary unchanged, but the event still fires.
        /// </summary>
        public void RemoveItem(int index, int count)
        {
            var oldValue = 0;
            var newValue = count;
            if (pbdStatistic.ContainsKey(index))
            {
                oldValue = pbdStatistic[index];
                pbdStatistic[index] -= count;
                newValue = pbdStatistic[index];
            }
            else
            {
                Debug.LogWarning(string.Format("[LevelStatisticManager.RemoveItem] item({0}) wasn't added to scene",index));
            }
            GameService.instance.gameProgress.eventDispatcher.FireEvent(index, oldValue, newValue);
        }

        /// <summary>
        /// Indexes never added give 0.
        /// </summary>
        public int GetItemCount(int index)
        {
            if (pbdStatistic.ContainsKey(index))
                return pbdStatistic[index];
            return 0;
        }

        public void AddRecipeFactory(RecipeFactory item, int count)
        {
            StatisticItem<RecipeFactory> statistic = null;
            // Keyed by item.model.factoryType, so item.model must be set before the factory is
            // counted.
            if (!cachedFactories.TryGetValue(item.model.factoryType, out statistic))
            {
                statistic = new StatisticItem<RecipeFactory>();
                statistic.count = 0;
                statistic.factoryType = item.model.factoryType;
                cachedFactories.Add(item.model.factoryType, statistic);
                factories.Add(statistic);
            }
            if (!statistic.components.Contains(item)) statistic.components.Add(item);
            statistic.count += count;
        }

        public void RemoveRecipeFactory(RecipeFactory item, int count, bool destroy)
        {
            // The same removal and clamping as RemoveSeed, keyed by the factory type.
            StatisticItem<RecipeFactory> statistic = null;
            if (cachedFactories.TryGetValue(item.model.factoryType, out statistic))
            {
                statistic.count -= count;
                if (destroy) statistic.components.Remove(item);
            }

            if (statistic == null) Debug.LogWarning("[LevelStatisticManager.RemoveRecipeFactory] statistic is null");
            else
            if (statistic.count < 0)
            {
                statistic.count = 0;
                Debug.LogWarning("[LevelStatisticManager.RemoveRecipeFactory] statistic < 0");
            }
        }

        /// <summary>
        /// These overloads rebuild a lookup from a stored list. Duplicate keys in a list make
        /// Dictionary.Add throw, so the Add methods keep at most one entry per key.
        /// </summary>
        private Dictionary<FruitTypes, StatisticItem<Seed>> _InitCache(List<StatisticItem<Seed>> cachingData)
        {
            var cache = new Dictionary<FruitTypes, StatisticItem<Seed>>(cachingData.Count);
            foreach (var statistic in cachingData)
            {
                cache.Add(statistic.type, statistic);
            }
            return cache;
        }

        private Dictionary<FruitTypes, StatisticItem<Plant>> _InitCache(List<StatisticItem<Plant>> cachingData)
        {
            var cache = new Dictionary<FruitTypes, StatisticItem<Plant>>(cachingData.Count);
            foreach (var statistic in cachingData)
            {
                cache.Add(statistic.type, statistic);
            }
            return cache;
        }

        private Dictionary<FruitFamilyTypes, StatisticItem<Soil>> _InitCache(List<StatisticItem<Soil>> cachingData)
        {
            var cache = new Dictionary<FruitFamilyTypes, StatisticItem<Soil>>(cachingData.Count);
            foreach (var statistic in cachingData)
            {
                cache.Add(statistic.familyType, statistic);
            }
            return cache;
        }

        private Dictionary<FactoryTypes, StatisticItem<RecipeFactory>> _InitCache(List<StatisticItem<RecipeFactory>> cachingData)
        {
            var cache = new Dictionary<FactoryTypes, StatisticItem<RecipeFactory>>(cachingData.Count);
            foreach (var statistic in cachingData)
            {
                cache.Add(statistic.factoryType, statistic);
            }
            return cache;
        }


    }

    //LEVEL ========================================================================================
    [Serializable]public class LevelProgress
    {
        /// <summary>
        /// Stored per-level state. _wipeValues is the snapshot Init takes and Wipe restores, and
        /// _inited records whether that snapshot exists.
        /// </summary>
        public int _index=-1;
        public bool _locked=true;


        public LevelProgressData _wipeValues;
        public bool _inited = false;

        public LevelTypes _uid;
        public bool _completed=false;
        public bool _started=false;
        public LevelProgressData _progressData;

        /// <summary>
        /// Never saved, so a loaded level starts with an empty statistic, which the getter creates
        /// on first read.
        /// </summary>
        [NonSerialized]
        private LevelStatisticManager _levelStatisticManager;

        public LevelProgressData progressData
        {
            get {
                if (_progressData == null) _progressData = new LevelProgressData();
                return _progressData;
            }
            set { _progressData = value; }
        }

        public LevelTypes uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        public int index
        {
            get { return _index; }
            set { _index = value; }
        }

        public bool locked
        {
            get { return _locked; }
            set { _locked = value; }
        }

        public bool completed
        {
            get { return _completed; }
            set { _completed = value; }
        }

        /// <summary>
        /// Set once the level has been loaded for the first time.
        /// </summary>
        public bool started
        {
            get { return _started; }
            set { _started = value; }
        }

        public LevelStatisticManager statistic
        {
            get {
                if (_levelStatisticManager == null) _levelStatisticManager = new LevelStatisticManager();
                return _levelStatisticManager;
            }
        }

        /// <summary>
        /// Only the first call after creation or Deinit takes the snapshot. SetValues copies money,
        /// allMoney, allCrystals, stars, bonus and time. If _progressData is still null, SetValues
        /// ignores it and the snapshot stays all zero.
        /// </summary>
        public void Init()
        {
            if (_inited) return;
            _wipeValues = new LevelProgressData();
            _wipeValues.SetValues(_progressData);
            _inited = true;
        }

        /// <summary>
        /// Restores the snapshot by writing fields directly, so no events fire and roof or profile
        /// stars gained meanwhile are not taken back. Without a prior Init, _wipeValues is null and
        /// progressData is left as it is. The statistic is then dropped and starts empty.
        /// </summary>
        public void Wipe()
        {
            progressData.SetValues(_wipeValues);
            _levelStatisticManager = null;
        }
        /// <summary>
        /// Clearing the snapshot and the flag lets the next Init capture the values as they are
        /// after this wipe.
        /// </summary>
        public void Deinit()
        {
            Wipe();
            _wipeValues = null;
            _inited = false;
        }

        /// <summary>
        /// Unlike Wipe, this leaves progressData untouched.
        /// </summary>
        public void ResetStatistic()
        {
            _levelStatisticManager = null;
        }

    }
    [Serializable]public class LevelProgressData
    {
        public float _money = 0;
        public float _allMoney = 0;
        public float _allCrystals = 0;
        public float _stars = 0;
        /// <summary>
        /// Not saved. It holds the last value given to stars, including lower ones that stars
        /// ignores.
        /// </summary>
        [NonSerialized]
        private float _lastLevelStars;
        public float _bonus = 0;
        public float _time=0;
        public int _achievmentsCount;


        /// <summary>
        /// An equal value is skipped. Otherwise the setter fires Level_Money, then an Earn
        /// GameEvent with the delta converted by Convert.ToInt32, which rounds halves to even (0.5
        /// gives 0, 1.5 gives 2, and a spend of 10 gives -10). It then passes the delta to
        /// allMoney.
        /// </summary>
        public float money	
		{
            get { return _money;}
            set 
			{
                if (_money == value) return;
                var gameProgress = GameService.instance.gameProgress;
                var old = _money;
                _money = value;
                gameProgress.eventDispatcher.FireEvent(DigitalDataTypes.Level_Money, old, value);
                gameProgress.eventDispatcher.FireEvent(new GameEvent(GameEventCategories.Earn, CurrencyTypes.Money, Convert.ToInt32(value - old)));
                allMoney += value - old;
            }
        }

        public int moneyRoundInt { get { return Mathf.RoundToInt(money); } }

        public float allMoney
        {
            get { return _allMoney; }
            // Values not above the current total are ignored, so spending never lowers a level's
            // allMoney. Money going 10 to 7 leaves it unchanged, while 7 to 12 raises it by 5.
            private set
            {
                if (_allMoney >= value) return;
                var gameProgress = GameService.instance.gameProgress;
                var old = _allMoney;
                _allMoney = value;
                gameProgress.eventDispatcher.FireEvent(DigitalDataTypes.Level_AllMoney, old, value);
            }
        }

        public int allMoneyRoundInt { get { return Mathf.RoundToInt(allMoney); } }



        public float allCrystals
        {
            get { return _allCrystals; }
            set
            {
                // Only rises, like allMoney, but the setter is public, so callers set the new
                // total directly.
                if (_allCrystals >= value) return;
                var gameProgress = GameService.instance.gameProgress;
                var old = _allCrystals;
                _allCrystals = value;
				gameProgress.eventDispatcher.FireEvent(DigitalDataTypes.Level_AllCrystals, old, value);
            }
        }

        public int allCrystalsRoundInt { get { return Mathf.RoundToInt(allCrystals); } }

        /// <summary>
        // Последнее значение устанавливается всегда, чтобы можно было получить данные об окончании уровня.
        // Логика для профиля и самого уровня здесь.
        /// </summary>
        public float stars
        {
            get { return _stars; }
            // The rise is passed to the current roof's stars, whose setter adds the same rise to
            // the profile. Example: best 2, a run of 1 leaves stars at 2 and lastLevelStars at 1,
            // and a later run of 3 makes stars 3 and adds 1 to the roof.
            set {
                _lastLevelStars = value;
                if (_stars >= value) return;
                var gameProgress = GameService.instance.gameProgress;
                var old = _stars;
                _stars = value;
                gameProgress.eventDispatcher.FireEvent(DigitalDataTypes.Level_Stars, old, value);

                var profileProgress = GameService.instance.gameProgress.profile.profileProgress;
                profileProgress.roofProgress.progressData.stars += value - old;

            }
        }

        public int lastLevelStars { get { return Mathf.RoundToInt(_lastLevelStars); } }

        public int starsRoundInt { get { return Mathf.RoundToInt(stars); } }

        /// <summary>
        /// Read-only. It changes only through the _bonus field or SetValues.
        /// </summary>
        public float bonus
        {
            get { return _bonus; }
        }

        public int bonusRoundInt { get { return Mathf.RoundToInt(bonus); } }

        public float time
        {
            get { return _time; }
            set { _time = value; }
        }


        public int achievementsCount
        {
            get { return _achievmentsCount; }
            set { _achievmentsCount = value; }
        }



        /// <summary>
        /// Copies six stored fields straight across without going through the setters, so no events
        /// fire and nothing propagates to roof or profile. A null source changes nothing, and
        /// achievementsCount and _lastLevelStars are not copied.
        /// </summary>
        public void SetValues(LevelProgressData pd)
        {
            if (pd != null)
            {
                _money = pd._money;
                _allMoney = pd._allMoney;
                _allCrystals = pd._allCrystals;
                _stars = pd._stars;
                _bonus = pd._bonus;
                _time = pd._time;
            }
        }

        /// <summary>
        /// Reads the current number for dataType and invokes the dispatcher entry for it with that
        /// number as both old and new value, so listeners get the present value with no change.
        /// Profile_Crystals reads the profile's crystals, and every other type, including
        /// Level_Stars, reports money. Nothing is invoked when no entry is registered.
        /// </summary>
        public void UpdateDigitalView(DigitalDataTypes dataType)
        {
            var gameProgress = GameService.instance.gameProgress;
            var number = 0f;

            switch (dataType)
            {
                case DigitalDataTypes.Level_Money:
                    number = money;
                    break;
                case DigitalDataTypes.Profile_Crystals:
                    number = gameProgress.profile.profileProgress.progressData.crystals;
                    break;
                default:
                    number = money;
                    break;
            }
            if (gameProgress.eventDispatcher[dataType] != null)
                gameProgress.eventDispatcher[dataType].
                    Invoke(dataType, number, number);
        }

    }
    [Serializable]
    public class AchievementsProgress 
    {
        public bool lastLevelAchievGot = false;
        /// <summary>
        /// The constructor fills this with one AchievementProgress for every AchievementTypes value
        /// except None.
        /// </summary>
        public Dictionary<AchievementTypes, AchievementProgress> achievements = new Dictionary<AchievementTypes, AchievementProgress>();

        public AchievementsProgress()
        {
            // Enum.GetValues lists the values in order, so entries are added in that order.
            // Duplicate underlying values would make Add throw.
            var achTypes = Enum.GetValues(typeof(AchievementTypes));
            foreach (AchievementTypes achType in achTypes)
            {
                if (achType == AchievementTypes.None)
                    continue;

                var achProgress = new AchievementProgress(achType);
                achievements.Add(achType, achProgress);
            }
        }
    }

    [Serializable]
    public class AchievementProgress 
    {
        public AchievementTypes achievementType;
        /// <summary>
        /// Private, and reached only through completed. It starts false for each new achievement.
        /// </summary>
        private bool _completed = false;
        public int progress = 0;



		public AchievementProgress(AchievementTypes achType)
		{
            achievementType = achType;
		}

        public bool completed
        {
            get { return _completed; }
            set { _completed = value; }
        }
    }
    #endregion roof&level container classes
    public sealed class ProfileService
    {
		#region const
        const string PROFILE_EXT = ".profile";
        /// <summary>
        /// Any of these characters, including the space, makes _ValidateProfileName reject a name.
        /// </summary>
        const string INVALID_CHARS = "@#$%&/\\\"'`~!;%^:;*()[]{}| ";
		#endregion
	
		#region singletone

        /// <summary>
        /// The single instance is created when Nested is first initialised, and the runtime runs
        /// type initialisers only once, even when several threads race.
        /// </summary>
        public static ProfileService instance { get { return Nested.__instance; } }
        class Nested
        {
            internal static readonly ProfileService __instance = new ProfileService();
        }
        ProfileService()
        {

        }
		#endregion

        /// <summary>
        /// Returns PercistanceService's list as it is, so changes to it happen there.
        /// </summary>
        public List<string> profiles { get { return PercistanceService.instance.profiles; } }

        public bool LoadProfile(bool devMode)
        {
            // The config is saved only after a successful load. A failed load returns false and
            // writes nothing.
            if(PercistanceService.instance.LoadProfile(devMode))
            {
                PercistanceService.instance.SaveConfig(devMode);
                return true;
            }
            return false;
        }

        public bool SaveProfile(bool devMode = false)
        {
            // The config is saved before the profile, and the return value reflects only the
            // profile save.
            PercistanceService.instance.SaveConfig(devMode);
            return PercistanceService.instance.SaveProfile(devMode);
        }

        public bool DeleteProfile(string profileName)
        {
            // Returns true whatever the delete call does.
            PercistanceService.instance.DeleteProfile(profileName);
            return true;
        }

        private bool _ValidateProfileName(string profileName)
        {
            // A name whose .profile file already exists under Application.dataPath is rejected
            // before its characters are checked.
            if (File.Exists(Application.dataPath + "/" + profileName + PROFILE_EXT)) return false;

            var charArr = new List<char>(profileName.ToCharArray());
            var invalidChars = new List<char>(INVALID_CHARS.ToCharArray());
            // RemoveAll returns how many characters matched INVALID_CHARS, so any match fails
            // validation. Example: "my farm" removes the space, returns 1 and is rejected.
            var removed = charArr.RemoveAll(ch => invalidChars.Contains(ch));
            
            return removed == 0;
        }
    }
}
