/*
 * Runs the game's scene flow and the end of each level. On start it either boots (splash, then
 * config, then either the profile-creation screen or the saved profile) or shows the main menu.
 * Moving between roofs goes through _LoadRoof, which loads the scene, plays the roof's briefs,
 * applies saved positions and starts the level timer. When a level ends, LevelCompleted starts six
 * bonus coroutines that each set one slot of a shared bool array, and also _Statistic, which waits
 * for _calculatingBonus to drop before filling the statistics window. isBriefPlaying, _skip and
 * briefPause are shared between brief playback and its waits. Many entry points call
 * StopAllCoroutines, which cancels every coroutine this component is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Service;
using UnityEngine;

public class GameWorkflow : MonoBehaviour
{
	/// <summary>
	/// Keys passed to ResourceManager.LoadFromResources to create UI prefabs.
	/// </summary>
	private const string SPLASH_PREFAB = "ui.splash.prefab1";
	private const string MAINMENU_PREFAB = "ui.mainmenu.prefab";
	private const string INIT_PROFILE_PREFAB = "ui.init.profile.prefab";
	private const string CARTOON_PREFAB = "ui.start.cartoon.prefab";
	private const string END_CARTOON_PREFAB = "ui.end.cartoon.prefab";
	private const string MAP_PREFAB = "ui.map.prefab";
	
	public Boolean devShowSplashInEditor;
	/// <summary>
	/// Inspector list that _InitRoofs copies into model.roofs, keyed by each roof's name, only
	/// while the model holds no roofs yet; the roof flagged isMainMenu also gives model.mainMenu
	/// its scene name.
	/// </summary>
	public List<Roof> roofs;
	
	private Boolean _devMode;
	private GameWorkflowModel _model;
	/// <summary>
	/// If set, _LoadRoof stops this coroutine before it loads anything, and it clears the field
	/// once loading is done.
	/// </summary>
	private Coroutine _currentOperation;
	/// <summary>
	/// Set by _OnExit before Application.Quit, so that OnApplicationQuit lets that quit through
	/// instead of cancelling it.
	/// </summary>
	private Boolean _quit;
	private GameObject _goInitProfile;
	private GameObject _goMainmenu;
	private GameObject _goCartoon;
	private GameObject _goMap;
	public float waitForSecondsBeforeComplete = 5f;

	/// <summary>
	/// Seconds each splash logo stays up, passed to Splash.ActivateProducerSplash and
	/// ActivateDevSplash.
	/// </summary>
	public float splashProducerShowTimeInSeconds = 3f;
	public float splashDevShowTimeInSeconds = 3f;
	/// <summary>
	/// While false, BreakableWaitStatistic stops counting time, so the pause before the statistics
	/// window lasts until the flag is set true again.
	/// </summary>
	public bool enableWaitStatistic = true;
	
	private Boolean _isBriefPlaying;
	/// <summary>
	/// Set true by _PlayBrief for its whole playback and false at its end. _LoadRoof,
	/// OnNextRoofCoroutine and briefs in queue mode poll it to wait.
	/// </summary>
	public Boolean isBriefPlaying
	{
		get { return _isBriefPlaying; }
		set { _isBriefPlaying = value; }
	}
	
	/// <summary>
	/// Fetched from GameService on first access and cached after that, so the first read must come
	/// after GameService holds its gameWorkflowModel.
	/// </summary>
	public GameWorkflowModel model
	{
		get
		{
			if (_model == null)
				_model = GameService.instance.gameWorkflowModel;
			return _model;
		}
	}
	
	/// <summary>
	/// Written through skipBriefStep. Each _BreakableWait resets it on entry and ends as soon as it
	/// sees it true, so one skip cuts only the wait segment that is running.
	/// </summary>
	private Boolean _skip;
	public Boolean skipBriefStep
	{
		set { _skip = value; }
	}
	
	private Boolean _briefPause;
	/// <summary>
	/// While true, the panel-based _BreakableWait stops its counter and disables the brief panel,
	/// its collider and its child panels. Clearing the flag turns them back on and lets the counter
	/// resume.
	/// </summary>
	public Boolean briefPause
	{
		get { return _briefPause; }
		set { _briefPause = value; }
	}
	
	/// <summary>
	/// True from the start of _CalculateBonus until all six bonus slots report done; _Statistic
	/// does not open the statistics window before then.
	/// </summary>
	private Boolean _calculatingBonus;
	
	/// <summary>
	/// On success it starts the bonus count and fires CompleteRoof if the finished level is
	/// Level_10, with count holding the roof uid cast to int. It then marks the level completed and
	/// unlocks the model's next roof. On failure it only zeroes the level's stars. Either way
	/// _Statistic runs alongside the bonus coroutines and waits for them itself.
	/// </summary>
	public void LevelCompleted(Boolean success)
	{
		GameService.instance.mode = GameModes.None;
		
		if (success)
		{
			StartCoroutine(_CalculateBonus());
			
			if (GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.uid == LevelTypes.Level_10)
			{
				var eventItem = new GameEvent(GameEventTypes.CompleteRoof, GameEventCategories.Roof);
				
				eventItem.count = (int)GameService.instance.gameProgress.profile.profileProgress.roofProgress.uid;
				GameService.instance.gameProgress.eventDispatcher.FireEvent(eventItem);
			}
			
			GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.completed = true;
			
			// When the model has no next roof, nothing is unlocked.
			if (model.nextRoof != null)
				GameService.instance.gameProgress.profile.profileProgress.UnlockLevel(model.nextRoof.levelType, model.nextRoof.roofType);
		}
		else
		{
			GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.stars = 0;
		}
		
		StartCoroutine(_Statistic(success));
	}

	/// <summary>
	/// A brief type that maps to a null or empty prefab name is ignored. Otherwise playback runs as
	/// its own coroutine on this component, so any StopAllCoroutines here cancels it too.
	/// </summary>
	public void PlayBrief(Brief brief)
	{
		var prefabName = Brief.TypeToPrefabName(brief._bd.type);
		if (!String.IsNullOrEmpty(prefabName))
			StartCoroutine(_PlayBrief(prefabName, brief));
	}
	
	/// <summary>
	/// Flips full screen and back over three frames; see _FirstApply.
	/// </summary>
	public void FirstApply()
	{
		StartCoroutine(_FirstApply());
	}
	
	public void ShowMainMenu()
	{
		// The profile-creation screen left by _FirstLaunch is destroyed before the menu is shown.
		if (_goInitProfile != null)
		{
			Destroy(_goInitProfile);
			_goInitProfile = null;
		}
			
		// In the main-menu scene _FirstLaunch has shown the menu already.
		if (_goMainmenu == null)
			_ShowMainMenu();
	}
	
	/// <summary>
	/// Always unlocks Level_1 of American_1, then loads the roof keyed "Map", with the current roof
	/// as the starting point.
	/// </summary>
	public void Map()
	{
		var progress = GameService.instance.gameProgress;
		var profileProgress = progress.profile.profileProgress;
		profileProgress.UnlockLevel(LevelTypes.Level_1, RoofTypes.American_1);
		
		// Cancels any load, brief, bonus or statistic coroutine of this component that is still
		// running before the map load starts.
		StopAllCoroutines();
		StartCoroutine(_LoadRoof(model.currentRoof, model["Map"]));
	}
	
	public void Play()
	{
		Play(model.currentRoofType, model.currentLevelType);
	}
	
	/// <summary>
	/// Does nothing when the model has no roof for this pair; otherwise LoadRoof looks the roof up
	/// again by the types stored on it.
	/// </summary>
	public void Play(RoofTypes roofUid, LevelTypes levelUid)
	{
		Roof roof = model[roofUid, levelUid];
		if (roof != null)
		{
			LoadRoof(roof.roofType, roof.levelType);
		}
	}
	
	/// <summary>
	/// Asks every exit-capable controller that has a live instance to show its exit UI, so more
	/// than one can react if several scenes' controllers exist at once.
	/// </summary>
	public void Exit()
	{
		Debug.Log("Exit");
		
		if (UIMainMenuController.Instance != null)
			UIMainMenuController.Instance.OnExitTapped();
		
		if (NGUIMapExitDialogController.Instance != null)
			NGUIMapExitDialogController.Instance.Show();
		
		if (NGUIPanelsController.Instance != null)
			NGUIPanelsController.Instance.ShowExitMenu();
		
		if (CartoonExitDialogController.Instance != null)
			CartoonExitDialogController.Instance.Show();
	}
	
	/// <summary>
	/// Unity calls this after a scene load. It frees unused assets, resets the GUI, player and game
	/// services, and sets canLoadPositions back to true (_LoadLevel cleared it) so that
	/// positionSaver.Load in _LoadRoof can go ahead. Finally it rebuilds the briefs of
	/// model.currentRoof.
	/// </summary>
	private void OnLevelWasLoaded(int level)
	{
		Resources.UnloadUnusedAssets();
		
		GC.Collect();
		
		if (GuiService.instance.guiManager != null && GuiService.instance.guiManager.guiStatisticLevelManager != null)
			GuiService.instance.guiManager.guiStatisticLevelManager.Close();
		
		if (GuiService.instance.guiFactory != null)
			GuiService.instance.guiFactory.Reset();
		
		PlayerService.instance.ResetActions();
		GameService.instance.Reset();
		
		GameService.instance.canLoadPositions = true;
		
		// Marks the saved positions as not yet applied, so they are applied once for the new
		// scene.
		GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver._loaded = false;
		
		GuiService.instance.Init();
		GameService.instance.soundManager.PlayStop();
		
		_SetupBriefs();
	}

	public void OnNextRoof()
	{
		StartCoroutine(OnNextRoofCoroutine());
	}

	/// <summary>
	/// Waits half a second, then for any brief still playing. The load is started after
	/// StopAllCoroutines so that call does not cancel it.
	/// </summary>
	IEnumerator OnNextRoofCoroutine()
	{
		yield return new WaitForSeconds(0.5f);
		while (isBriefPlaying)
			yield return 0;
		StopAllCoroutines();
		
		StartCoroutine(_LoadRoof(model.currentRoof, model.nextRoof));
	}

	/// <summary>
	/// Reloads the current roof as both source and target.
	/// </summary>
	public void OnReplayRoof()
	{
		StopAllCoroutines();
		
		// A replay brings the saved positions back once more.
		GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Replay();
		
		StartCoroutine(_LoadRoof(model.currentRoof, model.currentRoof));
	}

	public void OnPreviousRoof()
	{
		StopAllCoroutines();
		
		GuiService.instance.guiManager.guiStatisticLevelManager.Close(false);
		// The statistics window is closed before the previous roof loads.
		StartCoroutine(_LoadRoof(model.currentRoof, model.previousRoof));
	}

	/// <summary>
	/// Loads the main-menu scene directly, bypassing _LoadRoof, so no briefs, positions or timer
	/// are handled. Nothing happens if _InitRoofs found no roof flagged isMainMenu.
	/// </summary>
	public void OnMainMenu()
	{
		if (model.mainMenu != null)
			Application.LoadLevel(model.mainMenu);
	}
	
	public void LoadRoof(RoofTypes rType, LevelTypes lType)
	{
		StopAllCoroutines();
		StartCoroutine(_LoadRoof(rType, lType));
	}
	
	/// <summary>
	/// The pair must name a roof in the model: the overload below reads next's fields without
	/// checking them.
	/// </summary>
	private IEnumerator _LoadRoof(RoofTypes rType, LevelTypes lType)
	{
		Roof cur = model.currentRoof;
		Roof next = model[rType, lType];
		yield return StartCoroutine(_LoadRoof(cur, next));
	}

	/// <summary>
	/// Marks the game as loading and, for a real level, makes next the current roof and starts it
	/// in the profile. It then loads the scene, plays next's briefs, applies saved positions, waits
	/// for briefs to finish and starts the timer and crow. The mode returns to None at the end.
	/// </summary>
	private IEnumerator _LoadRoof(Roof cur, Roof next)
	{
		GameService.instance.mode = GameModes.LevelLoading;
		
		SoundManager sm = GameService.instance.soundManager;
		AudioSources sa = GameService.instance.audioSources;

		if (_currentOperation != null)
			StopCoroutine(_currentOperation);
		
		GameProgress_ progress = GameService.instance.gameProgress;
		ProfileProgress profileProgress = progress.profile.profileProgress;
		// The map and the main menu are no level and leave the current one as it is.
		bool isLevel = !next.isMap && !next.isMainMenu;
		if (isLevel)
		{
			model.currentRoof = next;
			profileProgress.StartLevel(next.roofType, next.levelType);
		}
		RoofProgressData progressData = profileProgress.roofProgress.progressData;
		// Read after StartLevel so that it reflects the target's own started flag. On a first
		// visit it is true: the flag is then stored, the background color is applied and every
		// brief plays. On later visits only briefs marked always play.
		Boolean firstTime = !profileProgress[next.roofType, next.levelType].started;
		if (firstTime)
			profileProgress[next.roofType, next.levelType].started = true;

		// Application.LoadLevel completes on a later frame, so the frames yielded around it let
		// the steps below run once the new scene is in.
		yield return 0;
		
		// загрузить новый уровень
		_LoadLevel(next.name);
				
		yield return 0;

		// The roof's background color is applied only on a first visit, and never for the main
		// menu.
		if (firstTime && !next.isMainMenu)
			if (Camera.main != null)
				Camera.main.backgroundColor = next.bgColor;

		// запуск брифа
		if (next.playBriefOnStart)
		{
			// Each brief first waits its own delay, one after another, so delays add up: with
			// delays 1 and 2, the second brief starts 3 s after the loop begins. PlayBrief starts
			// a separate coroutine, so briefs overlap unless they are in queue mode.
			var briefs = next.briefs;
			var len = briefs == null ? 0 : briefs.Length;
			for (var i = 0; i < len; i++)
			{
				var briefDescriptor = briefs[i];
				if (!firstTime && !briefDescriptor.always)
					continue;
				
				if (briefDescriptor.brief != null)
				{
					yield return new WaitForSeconds(briefDescriptor.delay);
					var subType = briefDescriptor.brief._bd != null ? briefDescriptor.brief._bd.type : BriefTypes.Custom;
					// A Map brief plays only if its openWithLevel's progress data has stars of
					// zero or more.
					if (subType == BriefTypes.Map)
					{
						var progressDataForRoof = profileProgress[briefDescriptor.brief.openWithLevel].progressData;
						if (progressDataForRoof.stars >= 0)
							PlayBrief(briefDescriptor.brief);
					}
					else
						PlayBrief(briefDescriptor.brief);
				}
			}
		}

		// Saved positions are applied once per level by Load, which itself waits for
		// OnLevelWasLoaded to set canLoadPositions back to true; the map and the main menu have none.
		if (isLevel)
			progressData.positionSaver.Load();

		// StartCoroutine runs _PlayBrief up to its first yield at once, so isBriefPlaying is
		// already true here if a brief started, and the timer waits for playback to end.
		yield return StartCoroutine(_WaitForBrief());
		
		// The countdown runs from the level's load, as _TimeBonus pays it (level time minus
		// currentTime); a negative level time starts no timer and keeps the label hidden.
		LevelTimeController levelTime = GameService.instance.levelTimeController;
		if (levelTime != null && isLevel)
		{
			levelTime.StartTimer(0f, 0f, GameService.instance.roofManager.levelTimeInSeconds);
			levelTime.Show(levelTime.started);
		}
		PetInteractionManager pets = PetService.instance.petInteractionManager;
		// The crow is activated only in levels, not on the map or main menu.
		if (pets != null && isLevel)
			pets.ActivateCrow();
		
		_currentOperation = null;

		GameService.instance.mode = GameModes.None;
	}

	private IEnumerator _WaitForBrief()
	{
		while (isBriefPlaying)
			yield return null;
	}
	
	/// <summary>
	/// Starts fireworks and fanfare, then waits until the money profile is no longer frozen. It
	/// then starts six bonus coroutines that each set their own index in status, and polls once per
	/// frame until every slot is true. For example, if seeds finish at 1.5 s and time at 2 s, the
	/// loop exits on the first frame after 2 s; after that the fireworks stop.
	/// </summary>
	private IEnumerator _CalculateBonus()
	{
		// Play Bonus Firework Feedback
		var fireworks = GameService.instance.effectManager.PlayFirewoksEffect(4, 1f);
		GameService.instance.soundManager.PlayClip(SoundTypes.FanfareBonus);
		
		_calculatingBonus = true;
		
		// ждем нормализации доходов
		while (GameService.instance.moneyProfileData.freeze)
		{
			yield return null;
		}

		LevelStatisticManager lsm = GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.statistic;
		
		// статус подготовки бонуса; каждый контроллер включает свой флаг
		bool[] status = new bool[6];
		
		// запуск корутин
		StartCoroutine(_TimeBonus(status, 0));
		StartCoroutine(_SeedsBonus(status, 1));
		StartCoroutine(_PlantsBonus(status, 2));
		StartCoroutine(_BasketBonus(status, 3));
		StartCoroutine(_QuestsBonus(status, 4));
		StartCoroutine(_FactoriesBonus(status, 5));
		
		Boolean completed = false;
		
		// Scans status every frame and stops at the first false slot; the loop ends only when all
		// six are true.
		while (!completed)
		{
			completed = true;
			foreach (var s in status)
			{
				if (!s)
				{
					completed = false;
					break;
				}
			}
			
			if (completed)
				break;
			
			yield return null;
		}

		// Stop Bonus Firework Feedback
		_calculatingBonus = false;
		foreach (var fw in fireworks)
		{
			if (fw != null)
			{
				fw.Pause();
				fw.Stop();
			}
		}
	}

	/// <summary>
	/// Pays for the seconds left: bonusTime = level time minus currentTime. With 120 s, 90 s used
	/// and timeScaleBonus 2, it pays 60 money; the effect shows the rounded value but the unrounded
	/// value is added. A level time of exactly -1 finishes the slot at once with no payout.
	/// </summary>
	private IEnumerator _TimeBonus(bool[] status, int index)
	{
		RoofManager roofManager = GameService.instance.roofManager;

		Single ct = GameService.instance.currentTime;
		Single lt = roofManager.levelTimeInSeconds;
		Single bonusTime = lt - ct;
		
		if (lt == -1)
		{
			status[index] = true;
			yield break;
		}
		
		
		LevelTimeController levelTime = GameService.instance.levelTimeController;
		FromToCounterEffect fromToCounter = levelTime.fromToCounter;
		// The timer stops before the payout, and its label is then set to zero time.
		levelTime.StopTimer();
		
		// Without a counter effect there is nothing to animate, so the slot is marked done with no
		// payout.
		if (fromToCounter == null)
		{
			status[index] = true;
			yield break;
		}
		
		Single timeMoney = bonusTime * roofManager.timeScaleBonus;
		Single duration = GameService.instance.effectManager.PlayMovableChangeEffect(Mathf.RoundToInt(timeMoney), CurrencyTypes.Money, true, null, fromToCounter.transform);
		fromToCounter.labelTarget.text = GuiManager.timeToString2(0);

		GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.money += timeMoney;

		yield return new WaitForSeconds(duration);

		status[index] = true;
	}

	/// <summary>
	/// For each seed with filled above zero, it pays price × filled from a buy descriptor looked up
	/// once per statistic item, using the first seed that has sharedData. For example, price 5 and
	/// filled 3 adds 15. duration keeps the longest effect, starting from -2, so with no payout the
	/// wait ends after about a frame.
	/// </summary>
	private IEnumerator _SeedsBonus(bool[] status, int index)
	{
		LevelProgress levelProgress = GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress;
		LevelStatisticManager statistic = levelProgress.statistic;
		
		float duration = -2f;
		AlphaEffect alphaEffect = null;
		
		foreach (StatisticItem<Seed> item in statistic.seeds)
		{
			ProductBuyDescriptor pbd = null;
			Int32 indexPBD = -1;
			
			foreach (Seed seed in item.components)
			{
				if (seed == null)
					continue;

				if (pbd == null && seed.sharedData != null)
				{
					pbd = ShopService.instance.priceManager.FindBuyDescriptor(seed.sharedData.lot, out indexPBD);
				}

				if (pbd != null && seed.filled > 0)
				{
					duration = Mathf.Max(duration, GameService.instance.effectManager.PlayMovableChangeEffect(Mathf.RoundToInt(pbd.price * seed.filled), pbd.currency, true, null, seed.cachedTransform));
					levelProgress.progressData.money += pbd.price * seed.filled;
				}
					

				// The fade uses the longest effect duration found so far, which is still -2 if no
				// seed has paid yet.
				if (Utils.GetValidatedComponent<AlphaEffect>(seed.gameObject, out alphaEffect))
					alphaEffect.StartEffect(duration);
			}
		}


		yield return new WaitForSeconds(duration);
		
		// After the effects, it also waits until the money counter stops animating before marking
		// the slot done.
		FromToCounterEffect moneyCounter = GameService.instance.moneyProfileData.fromToCounterEffect;
		if (moneyCounter != null)
			while (moneyCounter.started)
				yield return null;

		status[index] = true;
	}

	/// <summary>
	/// Pays for the fruit each plant can still ripen: count = maxRipe - ripeCounter, times the
	/// Basket sell price found once per item. For example, maxRipe 5 and ripeCounter 2 at price 4
	/// gives 12. Plants with count 0 are skipped entirely, fade included, and the total is added
	/// once after the loop.
	/// </summary>
	private IEnumerator _PlantsBonus(bool[] status, int index)
	{
		LevelProgress levelProgress = GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress;
		LevelStatisticManager statistic = levelProgress.statistic;
		
		float duration = -2f;
		float bonus = 0f;
		float price = 0f;
		AlphaEffect alphaEffect = null;
		
		foreach (StatisticItem<Plant> item in statistic.plants)
		{
			ProductSellDescriptor psd = null;
			
			foreach (Plant plant in item.components)
			{
				if (plant == null)
					continue;
				
				Int32 count = plant.maxRipe - plant.ripeCounter;
				
				if (count == 0)
					continue;

				if (psd == null)
				{
					psd = ShopService.instance.priceManager.FindSellDescriptor(ToolTypes.Basket, plant.fruit);
				}

				if (psd != null)
				{
					price = psd.price * count;
					duration = Mathf.Max(duration, GameService.instance.effectManager.PlayMovableChangeEffect(Mathf.RoundToInt(price), CurrencyTypes.Money, true, null, plant.cachedTransform));
					bonus += price;
				}

				if (Utils.GetValidatedComponent<AlphaEffect>(plant.gameObject, out alphaEffect))
					alphaEffect.StartEffect(duration);
			}
		}
		
		levelProgress.progressData.money += bonus;

		yield return new WaitForSeconds(duration);
		
		FromToCounterEffect moneyCounter = GameService.instance.moneyProfileData.fromToCounterEffect;
		if (moneyCounter != null)
			while (moneyCounter.started)
				yield return null;

		status[index] = true;
	}

	/// <summary>
	/// Values every gathered product at its single price × count × priceScale; for example, 2 items
	/// at 3 with priceScale 1.5 add 9. With no Basket tool the slot finishes at once. The total is
	/// added even when it is zero, but the effect plays only above zero.
	/// </summary>
	private IEnumerator _BasketBonus(bool[] status, int index)
	{
		var basket = ToolsService.instance.GetTool(ToolTypes.Basket) as Basket;
		AlphaEffect alphaEffect = null;
		
		if (basket == null)
		{
			status[index] = true;
			yield break;
		}
		
		var price = 0f;
		var duration = 0f;
		var pm = Service.ShopService.instance.priceManager;
		
		foreach (BaseProduct product in basket.gatheredProducts)
			price += pm.GetProductSinglePrice(product)*product.count * product.priceScale;
		
		GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.money += price;
		
		if (price > 0f)
			duration = Mathf.Max(duration, GameService.instance.effectManager.PlayMovableChangeEffect(Mathf.RoundToInt(price), CurrencyTypes.Money, true, null, basket.cachedTransform));
		
		if (Utils.GetValidatedComponent<AlphaEffect>(basket.gameObject, out alphaEffect))
			alphaEffect.StartEffect(duration);
		
		yield return new WaitForSeconds(duration);
		
		FromToCounterEffect moneyCounter = GameService.instance.moneyProfileData.fromToCounterEffect;
		if (moneyCounter != null)
			while (moneyCounter.started)
				yield return null;
		
		status[index] = true;
	}

	/// <summary>
	/// Takes the longer of the two quest renderers' effect times and waits that long, or about a
	/// frame when both return -2.
	/// </summary>
	private IEnumerator _QuestsBonus(bool[] status, int index)
	{
		Single price = 0f;
		float duration = -2f;

		if (QuestsService.instance.neigborQuestRenderer != null)
			duration = Mathf.Max(duration, _QuestBonus(QuestsService.instance.neigborQuestRenderer.actionQuests));

		if (QuestsService.instance.additionalQuestRenderer != null)
			duration = Mathf.Max(duration, _QuestBonus(QuestsService.instance.additionalQuestRenderer.actionQuests));

		yield return new WaitForSeconds(duration);
		
		status[index] = true;
	}

	/// <summary>
	/// Only PutFruit quests with a nonzero timesToCompleteCounter pay, at counter × the price of
	/// their lastGameEvent; 2 × 10 adds 20. Returns the longest effect duration, or -2 if none
	/// played.
	/// </summary>
	private Single _QuestBonus(List<BaseQuest> quests)
	{
		var duration = -2f;
		var bonus = 0f;
		AlphaEffect alphaEffect = null;

		foreach (BaseQuest quest in quests)
		{
			if (quest.data.action.actionType != ActionTypes.PutFruit)
				continue;

			if (quest.timesToCompleteCounter == 0)
				continue;

			bonus = quest.timesToCompleteCounter*quest.lastGameEvent.price;
			GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.money += bonus;

			if (bonus > 0f)
				duration = Mathf.Max(duration, GameService.instance.effectManager.PlayMovableChangeEffect(Mathf.RoundToInt(bonus), CurrencyTypes.Money, true, null, quest.view));

			if (Utils.GetValidatedComponent<AlphaEffect>(quest.view.gameObject, out alphaEffect))
				alphaEffect.StartEffect(duration);
		}

		return duration;
	}

	/// <summary>
	/// An idle factory is worth its loaded input slots at single price × count; a working one is
	/// worth its target recipe's output. Filled product slots are added in both cases. For example,
	/// an idle factory with 3 inputs at 2 and one ready slot worth 10 × 2 gives 26.
	/// </summary>
	private IEnumerator _FactoriesBonus(bool[] status, int index)
	{
		LevelProgress levelProgress = GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress;
		LevelStatisticManager statistic = levelProgress.statistic;
		
		var price = 0f;
		var duration = -2f;
		
		AlphaEffect alphaEffect = null;
		
		foreach (StatisticItem<RecipeFactory> item in statistic.factories)
		{
			foreach (RecipeFactory factory in item.components)
			{
				if (factory == null || factory.gameObject == null)
					continue;
				
				// The price is reset per factory, so each factory pays and animates its own total.
				price = 0f;
				
				if (!factory.isWorking)
				{
					PriceManager pm = ShopService.instance.priceManager;
					
					foreach (RecipeFactorySlot slot in factory.model.slots)
						if (slot.count > 0)
							price += pm.GetProductSinglePrice(slot.fruit) * slot.count;
				}
				else
					price += factory.targetRecipe.baseProduct.singlePrice * factory.targetRecipe.productCount;
				
				foreach (FactoryProductSlot slot in factory.productsRenderer.slots)
					if (!slot.free)
						price += slot.baseProduct.singlePrice * slot.recipe.productCount;
				
				GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.money += price;
							
				if (price > 0f)
					duration = Mathf.Max(duration, GameService.instance.effectManager.PlayMovableChangeEffect(Mathf.RoundToInt(price), CurrencyTypes.Money, true, null, factory.cachedTransform));
						
				if (Utils.GetValidatedComponent<AlphaEffect>(factory.gameObject, out alphaEffect))
					alphaEffect.StartEffect(duration);
			}
		}
		
		yield return new WaitForSeconds(duration);
		
		status[index] = true;
	}

	/// <summary>
	/// Waits 10 s on the first completion of American_3 Level_10 and 5 s otherwise. It then waits
	/// for the bonus count and for the game and exit menus to close. Next it moves the level money
	/// into the statistics window and adds it to the money box. On success it plays the pig
	/// animation and then lets the money box counter run.
	/// </summary>
	private IEnumerator _Statistic(bool success)
	{

		if (GameService.instance.gameProgress.profile.profileProgress.roofUid == RoofTypes.American_3
			&& GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelUid == LevelTypes.Level_10
			&& !GameService.instance.gameProgress.profile.profileProgress.progressData.achievementsProgress.lastLevelAchievGot)
		{
			yield return StartCoroutine(BreakableWaitStatistic(10f));
			GameService.instance.gameProgress.profile.profileProgress.progressData.achievementsProgress.lastLevelAchievGot = true;
		}
		else
		{
			yield return StartCoroutine(BreakableWaitStatistic(5f));
		}
		
		while (_calculatingBonus)
			yield return null;
		
		while (GuiService.instance.guiManager.gameMenuOpened || GuiService.instance.guiManager.exitMenuOpened)
			yield return null;

		ProfileData moneyProfileData = GameService.instance.moneyProfileData;

		GuiService.instance.guiManager.guiDiaryManager.Close(false);
		ProfileProgress profileProgress = GameService.instance.gameProgress.profile.profileProgress;
		NGUIStatisticLevelController statistic = GuiService.instance.guiManager.guiStatisticLevelManager.statisticController;
		float duration = 0f;
		
		// The level's money flies into the statistics window's money display, and the main money
		// label is reset to zero.
		duration = GameService.instance.effectManager.PlayMovableChangeEffect(profileProgress.roofProgress.levelProgress.progressData.moneyRoundInt, CurrencyTypes.Money, true, statistic.statisticMoneyProfileData, moneyProfileData.cachedTransform, false);
		moneyProfileData.label.text = "0";

		statistic.Init();
		GuiService.instance.guiManager.guiShopManager.Close(false);         
		GuiService.instance.guiManager.guiStatisticLevelManager.Open(false);

		GameService.instance.mode = GameModes.None;

		ProfileData moneyBoxProfileData = statistic.statisticMoneyBoxProfileData;
		FromToCounterEffect moneyBoxFromToCounter = moneyBoxProfileData.fromToCounterEffect;
		// The money box total rises here, but its counter is paused so it does not animate before
		// the pig animation; on failure it is not resumed here.
		profileProgress.progressData.moneyBox += profileProgress.roofProgress.levelProgress.progressData.money;
		if (moneyBoxFromToCounter != null)
			moneyBoxFromToCounter.Pause();

		yield return new WaitForSeconds(duration);

		FromToCounterEffect fromToCounter = statistic.statisticMoneyProfileData.fromToCounterEffect;
		if (fromToCounter != null)
			while (fromToCounter.started)
				yield return null;

		if (!success)
			yield break;

		float pigTime = statistic.PlayPigAnimation();
		yield return new WaitForSeconds(pigTime);

		if (moneyBoxFromToCounter != null)
		{
			moneyBoxFromToCounter.Resume();
			while (moneyBoxFromToCounter.started)
				yield return null;
		}
	}
	public Single briefTimeCounter = 0.0f;
	/// <summary>
	/// Counts frame time only while enableWaitStatistic is true; at t = 5 and 60 fps that is about
	/// 300 frames.
	/// </summary>
	private IEnumerator BreakableWaitStatistic(float t)
	{
		float curCounter = 0f;
		while (curCounter < t)
		{
			if(enableWaitStatistic)
			curCounter += Time.deltaTime;
			yield return null;
		}
	}
	
	private IEnumerator _PlayBrief(string prefabName, Brief brief)
	{
		// In queue mode a brief waits for the one playing to finish; otherwise it starts at once
		// and overlaps.
		Boolean queueMode = brief.queueMode;
		
		if (queueMode && isBriefPlaying)
		{
			while (isBriefPlaying)
				yield return null;
		}
			
		isBriefPlaying = true;
		
		if (brief.playSound)
			GameService.instance.soundManager.PlayClip(brief.briefSoundType);
		
		// The prefab comes from the resource manager. A UIPanel on it selects tweener-driven
		// timing; otherwise an NGUIAnimation, if present, drives timing.
		GameObject go = ResourcesService.instance.resourceManager.LoadFromResources(prefabName) as GameObject;
		UIPanel briefPanel = go.GetComponent<UIPanel>();
		Int32 len = 0;
		
		// проходим по всем детям брифа и запоминаем длительность анимации в массив
		
		if (briefPanel != null)
		{
			briefPanel.anchoringCamera = UICamera.mainCamera;

			UITweener[] items = briefPanel.GetComponentsInChildren<UITweener>();
			len = items.Length;
			
			// Each tweener's full length is its duration plus its delay.
			float[] animationLength = new float[len];
			
			for (Int32 i = 0; i < len; i++)
			{
				UITweener config = items[i];
				
				animationLength[i] = config.duration + config.delay;
			}
			
			len = items.Length;
			
			for (Int32 i = 0; i < len; i++)
			{
				// для всех
				UITweener config = items[i];
				Single postWait = 0f;
				
				// Starting at index 0, or 1 for the first tweener, adds items[j]'s length while
				// items[j] is this tweener's configurator parent. As the tweeners are distinct
				// objects, at most one length is added: for i = 2 with parent items[0] lasting 1 +
				// 0.5, postWait is 1.5.
				if (config.animationsConfigurator != null)
				{
					Int32 j = i > 0 ? 0 : 1;

					while (j < len)
					{
						if (config.animationsConfigurator.parent == items[j])
							postWait += animationLength[j++];
						else
							break;
					}
				}
				
				
				// A waiter tweener holds playback for its own duration, and that wait can be
				// paused or skipped.
				if (config.isWaiter)
					yield return StartCoroutine(_BreakableWait(briefPanel, config.duration));
				
				if (postWait > 0)
					yield return StartCoroutine(_BreakableWait(briefPanel, postWait));
			}
		}
		else
		{
			Int32 janim = 0;
			Single postWait = 0f;
			// Plays the Play clip and marks whole seconds 1 through ceil(length), so a 2.5 s clip
			// gives marks 1, 2 and 3. For each tweener, once its delay passes one or more marks,
			// the time gathered so far is waited and reset before its duration plus delay is
			// added. The remainder is waited at the end.
			NGUIAnimation anim = go.GetComponent<NGUIAnimation>();
			
			if (anim != null)
			{
				Int32 i = 0;
				anim.animation.Play(AnimationType.Play.ToString(), PlayMode.StopAll);
				AnimationState state = anim.animation[AnimationType.Play.ToString()];
				float[] times = new float[Mathf.CeilToInt(state.length)];
				float n = 0;
				len = times.Length;
				
				while (n < state.length)
				{
					++n;
					times[i] = n;
					++i;
				}
				
				foreach (UITweener c in anim.animation.GetComponents<UITweener>())
				{
					bool markPassed = false;

					while (janim < times.Length)
					{
						if (c.delay >= times[janim])
						{
							++janim;
							markPassed = true;
						}
						else
							break;
					}
					
					if (markPassed)
					{
						yield return StartCoroutine(_BreakableWait(postWait));
						postWait = 0.0f;
					}
					
					postWait += c.duration + c.delay;
				}
				
				yield return StartCoroutine(_BreakableWait(postWait));
			}
		}
		
		isBriefPlaying = false;
	}
	
	/// <summary>
	/// Always yields at least one frame before counting, and resets _skip first so an earlier skip
	/// cannot end this wait.
	/// </summary>
	private IEnumerator _BreakableWait(Single time)
	{
		Single timeCounter = 0;
		// A skip ends only the wait under way.
		_skip = false;
		
		while (true)
		{
			yield return null;
			timeCounter += Time.deltaTime;
			
			if (timeCounter >= time || _skip)
				break;
		}
	}

	/// <summary>
	/// Like the timed wait above, but its progress is kept in the public briefTimeCounter, and
	/// briefPause freezes the counter while disabling the panel.
	/// </summary>
	private IEnumerator _BreakableWait(UIPanel brief, Single time)
	{
		briefTimeCounter = 0;
		_skip = false;

		while (true)
		{
			yield return null;
			if (!briefPause)
			{
				if (!brief.enabled)
				{
					brief.enabled = true;
					brief.collider.enabled = true;
					foreach (var panel in brief.GetComponentsInChildren<UIPanel>())
						panel.enabled = true;
				}
				briefTimeCounter += Time.deltaTime;
			}
			else
			{
				if (brief.enabled)
				{
					brief.enabled = false;
					brief.collider.enabled = false;
					foreach (var panel in brief.GetComponentsInChildren<UIPanel>())
						panel.enabled = false;
				}
			}
			if (briefTimeCounter >= time || _skip)
				break;
		}
	}
	
	/// <summary>
	/// Applies the opposite fullScreen value, waits three frames, then applies the original value
	/// again.
	/// </summary>
	private IEnumerator _FirstApply()
	{
		VideoOptions video = GameService.instance.gameProgress.profile.options.videoOptions;
		video.fullScreen = !video.fullScreen;
		video.Apply();
		yield return null;
		yield return null;
		yield return null;
		video.fullScreen = !video.fullScreen;
		video.Apply();
	}

	/// <summary>
	/// While true, _RemindAnimating yields each frame without advancing the scale.
	/// </summary>
	private Boolean stopRemindCoroutines;

	public void StopRemind()
	{
		stopRemindCoroutines = true;
	}

	public void ResumeRemind()
	{
		stopRemindCoroutines = false;
	}

	/// <summary>
	/// Scales from baseScale toward targetScale at a constant speed of magnitude/duration, treating
	/// a duration of zero or less as 1 s. It stops once x passes the target in the given direction,
	/// so it can overshoot by up to one frame's step. For example, (1,1,1) to (1.2,1.2,1) over 0.5
	/// s moves x at 0.4/s. z stays at the base value.
	/// </summary>
	private IEnumerator _RemindAnimating(Transform target, Vector3 baseScale, Vector3 targetScale, float duration, Boolean forward)
	{
		var diff = targetScale - baseScale;
		var currentScale = baseScale;
		target.localScale = baseScale;
		if (diff.magnitude == 0)
			yield break;

		if (duration <= 0) duration = 1f;
		var speed = diff.magnitude/duration;

		var normDiff = diff.normalized;

		if (forward)
		{
			while (currentScale.x < targetScale.x)
			{
				// While paused it yields without moving, and the loop condition is checked again
				// on the next frame.
				if (stopRemindCoroutines) yield return 0;
				else
				{
					currentScale += normDiff * Time.deltaTime * speed;
					currentScale.z = baseScale.z;
					
					if (target == null)
						yield break;

					target.localScale = currentScale;
					yield return null;
				}
			}
		}
		else
		{
			while (currentScale.x > targetScale.x)
			{
				if (stopRemindCoroutines) yield return 0;
				else
				{
					currentScale += normDiff * Time.deltaTime * speed;
					currentScale.z = baseScale.z;
					
					if (target == null)
						yield break;

					target.localScale = currentScale;
					yield return null;
				}
			}
		}
	}

	/// <summary>
	/// Clears the level cache and blocks position loading until OnLevelWasLoaded allows it again,
	/// then requests the scene.
	/// </summary>
	private void _LoadLevel(String levelUid)
	{
		GameService.instance.ResetLevelCache();
		GameService.instance.canLoadPositions = false;
		GameService.instance.canLoadPositions = false;
		Application.LoadLevel(levelUid);
	}
	
	/// <summary>
	/// Waits a zero-second delay, then closes the diary and shop and opens the statistics window.
	/// </summary>
	private IEnumerator _WaitBeforeComplete()
	{
		float time = 0f;
		
		yield return new WaitForSeconds(time);
		
		GuiService.instance.guiManager.guiDiaryManager.Close(false);
		GuiService.instance.guiManager.guiStatisticLevelManager.statisticController.Init();
		GuiService.instance.guiManager.guiShopManager.Close(false);
		GuiService.instance.guiManager.guiStatisticLevelManager.Open(false);

		GameService.instance.mode = GameModes.None;
	}
	
	/// <summary>
	/// Clears the diary event handler and the statistics event, then calls Setup on the brief of
	/// every descriptor of the current roof. A roof with no briefs stops after the clearing.
	/// </summary>
	private void _SetupBriefs()
	{
		var roof = model.currentRoof;
		GameService.instance.gameProgress.eventDispatcher[UITypes.Diary] = null;
		NGUIStatisticLevelController.ClearEvent();
		if (roof == null || roof.briefs == null || roof.briefs.Length == 0)
			return;
		
		foreach (var brief in roof.briefs)
			brief.brief.Setup();
	}
	
	/// <summary>
	/// Only the instance named "workflow" registers itself with GameService. The config prefab is
	/// created once, guarded by the model's flag, so workflows in later scenes skip it.
	/// </summary>
	private void Awake()
	{
		if (name == "workflow")
			GameService.instance.gameWorkflow = this;

		if (!model._configConstructed)
		{
			Instantiate(Resources.Load("1.config.prefab"));
			model._configConstructed = true;
		}
	}

	/// <summary>
	/// Reads dev mode, fills the roofs if needed, and decides from the loaded scene's name whether
	/// this is the main menu. After resetting the GUI and camera, it dispatches.
	/// </summary>
	private void Start()
	{
		_devMode = DebugService.instance.devmode;
		
		if (model.roofs.Count == 0)
			_InitRoofs();
		
		model.isMainMenu = Application.loadedLevelName == model.mainMenu;
		
		GuiService.instance.Init();
		CameraService.instance.Reset();
		
		_DispatchWorkflow();
	}
	
	private void _InitRoofs()
	{
		foreach (var roof in roofs)
		{
			model.roofs.Add(roof.name, roof);
			if (roof.isMainMenu)
				model.mainMenu = roof.name;
		}
	}
	
	/// <summary>
	/// A boot pending in the model runs StartGame; otherwise only the main-menu scene shows the
	/// menu, and level scenes wait for _LoadRoof.
	/// </summary>
	private void _DispatchWorkflow()
	{
		if (model.startingGame)
			StartCoroutine(StartGame());
		else if (model.isMainMenu)
			_ShowMainMenu();
	}
	
	/// <summary>
	/// The flag is cleared first, so a workflow that starts later takes the other branch. The
	/// splash fully ends before the config loads.
	/// </summary>
	private IEnumerator StartGame()
	{
		model.startingGame = false;
		
		yield return StartCoroutine(_ShowSplash());
		yield return StartCoroutine(_LoadConfig());
	}
	
	private void _ShowMainMenu()
	{
		ResourceManager rm = ResourcesService.instance.resourceManager;
		
		_goMainmenu = rm.LoadFromResources(MAINMENU_PREFAB) as GameObject;
	}
	
	private IEnumerator _ShowSplash()
	{
		ResourceManager	rm = ResourcesService.instance.resourceManager;
		
		GameObject go = rm.LoadFromResources(SPLASH_PREFAB) as GameObject;
		
		Splash splash = go.GetComponent<Splash>();
		
		// Each logo shows in turn for its time, then the splash is waited for while it is alive.
		// Both are skipped in dev mode, in the Splash scene, or when the prefab has no Splash
		// component.
		if (!_devMode && !Application.loadedLevelName.Equals("Splash") && splash != null)
		{
			yield return splash.StartCoroutine(splash.ActivateProducerSplash(splashProducerShowTimeInSeconds));
			yield return splash.StartCoroutine(splash.ActivateDevSplash(splashDevShowTimeInSeconds));
		}
		while (!_devMode && !Application.loadedLevelName.Equals("Splash") && splash != null && splash.alive)
			yield return null;
	}
	
	/// <summary>
	/// The config loaded here decides firstLaunch: the first launch shows the profile-creation
	/// screen, and later launches load the saved profile.
	/// </summary>
	private IEnumerator _LoadConfig()
	{
		// загрузка конфигурации
		PercistanceService.instance.LoadConfig(_devMode);
		
		if (PercistanceService.instance.firstLaunch)
			yield return StartCoroutine(_FirstLaunch());
		else
			yield return StartCoroutine(_LoadProfile());
	}
	
	private IEnumerator _FirstLaunch()
	{
		ResourceManager	resourceManager = ResourcesService.instance.resourceManager;
		// Kept in _goInitProfile so that ShowMainMenu can destroy it.
		_goInitProfile = resourceManager.LoadFromResources(INIT_PROFILE_PREFAB) as GameObject;
		
		if (model.isMainMenu)
			_ShowMainMenu();

		yield break;
	}
	
	/// <summary>
	/// The main menu is shown only when LoadProfile returns true and this is the main-menu scene.
	/// </summary>
	private IEnumerator _LoadProfile()
	{
		// создание и загрузка профиля
		if (ProfileService.instance.LoadProfile(_devMode))
		{
			// показать главное меню
			if (model.isMainMenu)
				_ShowMainMenu();
		}
		
		yield break;
	}

    /// <summary>
    /// Sets _quit before Application.Quit so that OnApplicationQuit does not cancel this quit.
    /// Before quitting it saves the profile and releases the window mutex if a window script
    /// exists.
    /// </summary>
    public void _OnExit()
    {
        _quit = true;

        ProfileService.instance.SaveProfile(_devMode);

        if (WindowScript.Instance != null)
            WindowScript.Instance.ReleaseMutex();

        Application.Quit();
    }

	/// Для корректного выхода из игры лучше использовать GameWorkflow.Exit()
	/// чтобы убедиться что все нужные операции по сохранению профиля и т.д. выполнены
	private void OnApplicationQuit()
	{
		Debug.Log("OnApplicationQuit");

		// In the editor every quit saves and exits at once through _OnExit.
		if (Application.isEditor)
		{
			_OnExit();
			return;
		}

        // Outside the editor, a quit that does not come from _OnExit is cancelled and routed to
        // Exit, so only a quit made after _OnExit has set _quit goes through.
        if (!_quit)
        {
            Application.CancelQuit();
            Exit();
        }
    }
}
