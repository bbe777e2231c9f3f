/*
 * Renders tutorial quests one at a time. On quest start it closes the shop or diary if the quest
 * asks, shows a guiding NPC with a text replica, and points arrows at the matching tutorial
 * controllers. On completion it hides all of these and frees its slot. For compose quests it
 * follows the children, re-pointing the arrow and moving the replica after each child completes.
 * Matching controllers are gathered in _cachedTCList and sorted by position. The first becomes the
 * current controller, or all of them blink in turn when several arrows are wanted. The NPC hides
 * while the shop or diary is shown, driven by the UI event handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Quests/Renderers/TutorialQuestRenderer")]
public class TutorialQuestRenderer : QuestRenderer
{
	/// <summary>
	/// Local positions the NPC takes for each side named in its settings.
	/// </summary>
	public Vector3 npcRightPosition;
	public Vector3 npcCenterPosition;
	public Vector3 npcLeftPosition;
	
	public TutorialArrowSettings arrowSettings;
	/// <summary>
	/// Indexed by a quest's settingsIndex, which is clamped to the last entry.
	/// </summary>
	[HideInInspector] public TutorialNPCSettings[] npcSettings;

	/// <summary>
	/// Controllers the arrows point at for the current quest; emptied whenever the arrow is hidden.
	/// </summary>
	private List<TutorialController> _cachedTCList = new List<TutorialController>();

	public bool needTargets
	{
		get { return _needTargets; }
		set { _needTargets = value; }
	}
	
	public bool isNeedMultiaction
	{
		get { return _isNeedMultiaction; }
	}

	public bool isNeedMultiarrow
	{
		get { return _isNeedMultiarrow; }
	}
	
	public bool isLockedAction
	{
		get { return _isLockedAction; }
	}

	public bool isArrowShown
	{
		get { return _isArrowShown; }
	}


	private GameObject _cachedGoNPC;
	/// <summary>
	/// Loaded on first use, then parented under this renderer at unit scale.
	/// </summary>
	public GameObject goNPC
	{
		get
		{
			if (_cachedGoNPC == null)
			{
				_cachedGoNPC = Service.ResourcesService.instance.resourceManager.LoadFromResources("tutorial.npc.prefab") as GameObject;
				_cachedGoNPC.transform.parent = cachedTransform;
				_cachedGoNPC.transform.localScale = Vector3.one;
			}
			return _cachedGoNPC;
		}
	}

	private NPC _cashedNPC;
	/// <summary>
	/// The first fetch also stores the sprite's scale, which becomes the unmirrored base when the
	/// NPC is placed.
	/// </summary>
	public NPC npc
	{
		get
		{
			if (_cashedNPC == null)
			{
				_cashedNPC = goNPC.GetComponent<NPC>();
				_baseScale = _cashedNPC.spriteNPC.transform.localScale;
			}
			return _cashedNPC;
		}
	}

	private bool _npcVisible = false;
	public bool npcVisible
	{
		get
		{
			return _npcVisible;
		}
		set
		{
			// Setting the same value does nothing, so the button is shown only when the NPC goes
			// from hidden to shown.
			if (_npcVisible == value)
			{
				return;
			}
			_npcVisible = value;
			goNPC.SetActiveRecursively(_npcVisible);
			if (_npcVisible)
			{
				npc.ShowButton();
			}
		}
	}

	public List<TutorialController> cachedTCList
	{
		get { return _cachedTCList; }
	}

	public TutorialController cachedTutoriaController
	{
		get { return _cachedTutorialController; }
	} 

	public TutorialTypes currentTutorial
	{
		get { return _currentTutorialType; }
	}

	private TutorialController _cachedTutorialController;
	private TutorialTypes _currentTutorialType = TutorialTypes.None;
	private bool _isArrowShown = false;
	private bool _isLockedAction = false;
	private bool _isNeedMultiaction = false;
	private bool _isNeedMultiarrow = false;

	private Vector3 _baseScale;

	bool _wereHandlersAdded = false;
	bool _isNPCShown = false;

	bool _needTargets = false;

	private GameObject animPrefab;

	public override void QuestHandlers(BaseQuest quest, bool addHandlers)
	{
		base.QuestHandlers(quest, addHandlers);
		
		if (addHandlers)
		{
			quest.onStartQuest += OnStartQuest;
			quest.onCompleteQuest += OnCompleteQuest;
		}
		else
		{
			quest.onStartQuest -= OnStartQuest;
			quest.onCompleteQuest -= OnCompleteQuest;
		}
	}

	/// <summary>
	/// Quest being shown; KillCurrent uses it and completion clears it.
	/// </summary>
	BaseQuest _currentQuest = null;

	public override bool CanRender()
	{ 
		// Renders only when a slot is free and the diary is closed.
		return freeQuestSlots > 0 && !Service.GuiService.instance.guiManager.guiDiaryManager.isOpened;
	}

	public void KillCurrent()
	{
		// Records the tutorial as complete in the profile, breaks the quest and runs the
		// completion path directly. Setting notAgain first keeps a child completion from
		// re-showing the arrow.
		if (_currentQuest != null)
		{
			Service.GameService.instance.gameProgress.profile.profileProgress.CompleteTutorial(currentTutorial); 
			this.notAgain = true;
			_currentQuest.Break();
			OnCompleteQuest(_currentQuest);
		}
	}

		
		/// <summary>
		/// Set by KillCurrent and cleared at each quest start; while it is set, child completions
		/// start no Again.
		/// </summary>
		bool notAgain;

	protected override void OnStartQuest(BaseQuest quest)
	{
		// Child events are followed only for compose quests; _CloseQuest removes these handlers.
		if (quest.data.questType == QuestTypes.Compose)
		{
			ComposeQuest cq = quest as ComposeQuest;
			cq.onCompleteChildQuest += OnCompleteChildQuest;
			cq.onStartChildQuest += OnStartChildQuest;
		}

		if (quest.data.closeShop)
		{
			Service.GuiService.instance.guiManager.guiShopManager.Close(false);
		}

		if (quest.data.closeDiary)
		{
			Service.GuiService.instance.guiManager.guiDiaryManager.Close(false);
		}

		_currentTutorialType = quest.data.tutorialType;
		
		_currentQuest = quest;
		notAgain = false;
		


		if (quest.data.showNPC)
		{
			// Started by name so that _HideNPC can stop it with StopCoroutine.
			StartCoroutine("_ShowNPC", quest);
		}

		if (quest.data.needArrow)
		{
			_ShowArrow(quest);
		}

		base.OnStartQuest(quest);
	}

	protected override void OnCompleteQuest(BaseQuest quest)
	{
		if (quest.data.showNPC)
		{
			_HideNPC();
		}
		
		if (quest.data.closeShopAfterComplete)
		{
			Service.GuiService.instance.guiManager.guiShopManager.Close(false);
			StartCoroutine("ShopClosed");
		}

		// Returns the slot the quest held and drops its child handlers before the arrow is hidden.
		_CloseQuest(quest);
		
		_HideArrow(quest);
		
		_currentTutorialType = TutorialTypes.None;
		_currentQuest = null;

		base.OnCompleteQuest(quest);
	}

	private void OnStartChildQuest(BaseQuest quest)
	{
		ComposeQuest cq = quest.parentQuest;
		// Under strict flow the starting child is compared with the next expected one, at index
		// childCompletedCounter.
		if (cq.data.strictChildQuestFlow)
		{
			if (quest != cq.cachedChildQuests[cq.childCompletedCounter])
			{
				return;
			}
		}
	}

	private void OnCompleteChildQuest(BaseQuest quest)
	{
		ComposeQuest cq = quest.parentQuest;

		if (quest.data.closeShopAfterComplete)
		{
			Service.GuiService.instance.guiManager.guiShopManager.Close(false);
			StartCoroutine("ShopClosed");
		}
		
		// Under strict flow, only the child just counted goes on. After the second completion the
		// counter is 2, so only cachedChildQuests[1] passes.
		if (cq.data.strictChildQuestFlow)
		{
			if (quest != cq.cachedChildQuests[cq.childCompletedCounter - 1])
			{
				return;
			}
		}
		
		// After the last child, the parent's own completion takes over, so no arrow is re-shown.
		if (quest.parentQuest.childCompletedCounter == quest.parentQuest.cachedChildQuests.Count)
		{
			return;
		}

		if (!notAgain)
			{
				// Re-points the arrow and replica to the next child after a short delay.
				StartCoroutine(Again(quest));
			}
		
	}
		
		
	private IEnumerator ShopClosed()
	{
		// Waits half a second after the shop closes, then selects the seeds tab.
		yield return new WaitForSeconds(0.5f);
		Service.GuiService.instance.guiManager.guiShopManager.tabController.SetActiveTab(ShelfTypes.Seeds, true);
	}
		
	private IEnumerator Again(BaseQuest quest)
	{
		yield return new WaitForSeconds(0.1f);
		// Showing the arrow for the parent descends to its next unfinished child.
		_ShowArrow(quest.parentQuest);
		int index = quest.parentQuest.settingsIndex;
		if (index >= npcSettings.Length)
		{
			index = npcSettings.Length - 1;
		}
		Vector3 target = Vector3.zero;
		_SetupNPCReplicaPosition(npc, npcSettings[index], quest, out target);
		// The NPC is hidden when the parent shows one but the completed child does not.
		if (quest.parentQuest.data.showNPC && !quest.data.showNPC)
		{
			_HideNPC();
		}
	}



	private void _CloseQuest(BaseQuest quest)
	{
		// Each finished quest returns its slot, so CanRender sees room again.
		freeQuestSlots ++;
		_isLockedAction = false;
		if (quest.data.questType == QuestTypes.Compose)
		{
			ComposeQuest cq = quest as ComposeQuest;
			cq.onCompleteChildQuest -= OnCompleteChildQuest;
			cq.onStartChildQuest -= OnStartChildQuest;
		}
	}

	private void _HideNPC()
	{
		// Stops a pending _ShowNPC so that it cannot show the NPC after this hide.
		StopCoroutine("_ShowNPC");
		// Reads the field rather than the property, so hiding never creates the NPC.
		if (_cashedNPC != null)
		{
			npc.replica.initedBasePosition = false;
			// Stops any replica movement; the next _SetupNPCReplicaPosition marks the base
			// position set again.
			npc.replica.movementController.FireAbortMovement("TutorialQuestRenderer._HideNPC");
			npc.relativePosition = false;
			_isNPCShown = false;
			npcVisible = false;
			if (animPrefab != null)
			{
				GameObject.Destroy(animPrefab);
			}
		}
	}

	/// <summary>
	/// Waits one frame first, so the arrow started right after it has picked its target; then
	/// places the NPC on its side, fills the replica and shows both unless the shop or the diary
	/// is up.
	/// </summary>
	private IEnumerator _ShowNPC(BaseQuest quest)
	{
		yield return null;

		// Clamped like Again, so a quest past the last NPC setting reuses the final one.
		int index = quest.settingsIndex;
		if (index >= npcSettings.Length)
		{
			index = npcSettings.Length - 1;
		}
		TutorialNPCSettings settings = npcSettings[index];

		// Fetching the NPC first captures the sprite's base scale.
		npc.showButton = settings.showOkButton;
		npc.replica.label.text = quest.data.description;

		// The NPC on the right faces the other way, so its sprite is mirrored from the base scale.
		Vector3 spriteScale = _baseScale;
		switch (settings.npcSide)
		{
			case NPCSide.Left:
				goNPC.transform.localPosition = npcLeftPosition; break;
			case NPCSide.Center:
				goNPC.transform.localPosition = npcCenterPosition; break;
			case NPCSide.Right:
				goNPC.transform.localPosition = npcRightPosition;
				spriteScale.x = -spriteScale.x;
				break;
		}
		npc.spriteNPC.transform.localScale = spriteScale;

		_isNPCShown = true;
		// While the shop or diary is shown, the NPC stays hidden. Because _isNPCShown is now set,
		// OnShopOpen and OnDiaryOpen show it later.
		npcVisible = !Service.GuiService.instance.guiManager.guiShopManager.isShown
			&& !Service.GuiService.instance.guiManager.guiDiaryManager.isShown;

		Vector3 target;
		_SetupNPCReplicaPosition(npc, settings, quest, out target);

		if (!string.IsNullOrEmpty(quest.data.animationPrefabName))
		{
			// The animation object hangs under the NPC and is destroyed by _HideNPC.
			animPrefab = Service.ResourcesService.instance.resourceManager.LoadFromResources(quest.data.animationPrefabName) as GameObject;
			animPrefab.transform.parent = goNPC.transform;
		}
	}

	/// <summary>
	/// A relative replica stands at npcReplicaPosition from the object the arrow points at, or from
	/// the NPC when there is none; otherwise at that offset from the NPC. A dynamic replica moves
	/// there, any other is put there at once.
	/// </summary>
	private void _SetupNPCReplicaPosition(NPC npc, TutorialNPCSettings settings, BaseQuest quest, out Vector3 target)
	{
		npc.replica.initedBasePosition = true;
		npc.relativePosition = settings.npcReplicRelativePosition;

		Transform anchor = npc.cachedTransform;
		if (npc.relativePosition && _cachedTutorialController != null)
		{
			anchor = _cachedTutorialController.cachedTransform;
		}
		// With the anchor at (2, 1, 0) and npcReplicaPosition (0, 3, 0), the target is (2, 4, 0).
		target = anchor.position + settings.npcReplicaPosition;

		if (settings.dynamicReplica)
		{
			npc.replica.movementController.FireTargetChanged(target, "TutorialQuestRenderer._SetupNPCReplicaPosition");
		}
		else
		{
			npc.replica.cachedTransform.position = target;
		}
	}




	private void _ShowArrow(BaseQuest quest)
	{
		// Removes any arrow from the previous step first, which also empties _cachedTCList.
		_HideArrow(quest);
		
		if (!quest.data.needArrow)
		{
			return;
		}

		if (quest.data.questType == QuestTypes.Compose)
		{
			ComposeQuest cq = quest as ComposeQuest;
			if (!cq.IsReadyToComplete())
			{
				// For a compose quest, the arrow goes to the next unfinished child, recursively.
				// Once every child is done, the NPC is hidden instead.
				_ShowArrow(cq.cachedChildQuests[cq.childCompletedCounter]);
			}
			else
			{
				_HideNPC();
			}
		}
		else
		{
			// For a purchase not aimed at an ID, the controller comes from the shop lot's shared
			// data. It is given this tutorial type if it lacks it, then registered.
			if (quest.data.questType == QuestTypes.Buy && quest.data.targetType != TutorialArrowTargetTypes.ID)
			{
				
				ShopLot lot = Service.ShopService.instance.shopManager.FindLot(quest.data.shopShelf, quest.data.lot);
				if (lot != null)
				{
					TutorialController tc = lot.shopItem.sharedData != null ? lot.shopItem.sharedData.tutorialController : null;
					if (lot.shopItem.sharedData != null && tc != null)
					{
						if (!tc.tutorialTypes.Contains(quest.data.tutorialType))
						{
							tc.AddTutorial(quest.data.tutorialType);
						}
						tc.Register();
						_cachedTCList.Add(tc);
					}
				}
			}
			
			// Otherwise the controllers registered for the tutorial type are filtered. Each must
			// have the same target type, the same ID when targeting by ID, no locked area, and the
			// approval of _Configure.
			if (_cachedTCList.Count == 0)
			{
				List<TutorialController> controllers = Service.TutorialService.instance.tutorialManager.GetTutorialControllers(quest.data.tutorialType);
				if (controllers != null)
				{
					foreach (TutorialController controller in controllers)
					{
						if (controller.targetType == quest.data.targetType)
						{
							if (controller.targetType != TutorialArrowTargetTypes.ID
								|| controller.targetID == quest.data.targetID)
							{
								if (controller.sharedData == null || !controller.sharedData.underLockedArea)
								{
									if (_Configure(controller, quest))
									{
										_cachedTCList.Add(controller);
									}
								}
							}
						}
					}
				}
			}

			if (_cachedTCList.Count > 0)
			{
				// Sorted left to right, then by lower y first; null entries go first.
				_cachedTCList.Sort(delegate(TutorialController a, TutorialController b)
				{
					if (a == null) { return -1; }
					if (b == null) { return 1; }
					if (a.cachedTransform.position.x < b.cachedTransform.position.x) { return -1; }
					if (a.cachedTransform.position.x > b.cachedTransform.position.x) { return 1; }
					if (a.cachedTransform.position.y < b.cachedTransform.position.y) { return -1; }
					if (a.cachedTransform.position.y > b.cachedTransform.position.y) { return 1; }
					return 0;
				});
				
				_isArrowShown = true;
				// These quest flags are exposed through the public properties while the arrow is
				// up.
				_isLockedAction = quest.data.lockedAction;
				_isNeedMultiaction = quest.data.needMultiaction;
				_isNeedMultiarrow = quest.data.needMultiarrow;
			
				// The leftmost controller becomes the current one. It gets the single arrow and
				// anchors a relative replica.
				_cachedTutorialController = _cachedTCList[0];
				
				// Blinking needs more than one target; otherwise one arrow is shown.
				if (_isNeedMultiarrow && _cachedTCList.Count > 1)
				{
					_PrepareMultiarrow(_cachedTCList);
					StartCoroutine("_ShowTutorialMultiArrow");
				}
				else
				{
					StartCoroutine("_CShowArrow");
				}
			}
		}
	}

	private void _PrepareMultiarrow(List<TutorialController> tcList)
	{
		tcList.Sort();
		foreach (TutorialController tc in tcList)
		{
			tc.ShowArrow(false, arrowSettings.arrowAnimation);
		}
	}

	private IEnumerator _CShowArrow()
	{	
		// Waits two frames, then shows the arrow unless this controller has already run the
		// tutorial.
		yield return null;
		yield return null;
		if (_cachedTutorialController != null
			&& !_cachedTutorialController.IsExecutedTutorial(_currentTutorialType))
		{
			_cachedTutorialController.ShowArrow();
		}
	}

	private IEnumerator _ShowTutorialMultiArrow()
	{
		// Each pass lights the controllers in list order, and each turn waits arrowAppearTime
		// divided by the count not yet skipped. With 1.2 and three pending controllers, each turn
		// waits 0.4. With arrowTail, arrows stay lit and are turned dark at once on every other
		// pass, when show is false. Without it, each arrow goes dark after its turn.
		bool show = true;
		int skipCounter = 0;
		int i;
		while (true){
			skipCounter = 0;
			TutorialController tc = null;
			i = 0;
			// Ends when fewer than two controllers remain.
			if (_cachedTCList.Count < 2)
			{
				break;
			}
			for (; i < _cachedTCList.Count; ++i)
			{
				tc = _cachedTCList[i];
				if (tc.IsExecutedTutorial(_currentTutorialType))
				{
					skipCounter++;
					continue;
				}
				if (!tc.isArrowShown)
				{
					tc.ShowArrow();
				}
				else
				{
					tc.VisibleArrow(true, false);
				}
				if (arrowSettings.arrowTail && !show)
				{
					tc.VisibleArrow(false, false);
				}
				yield return new WaitForSeconds(arrowSettings.arrowAppearTime / (_cachedTCList.Count - skipCounter));
				if (!arrowSettings.arrowTail)
				{
					tc.VisibleArrow(false, false);
				}
			}
			if (i == 0)
			{
				break;
			}
			show = !show;
			yield return new WaitForSeconds(arrowSettings.arrowAppearTime / (_cachedTCList.Count - skipCounter));
		}	
	}

	private void _HideTutorialMultiArrow()
	{
		StopCoroutine("_ShowTutorialMultiArrow");
		foreach (TutorialController tc in _cachedTCList)
		{
			if (tc != null)
			{
				tc.HideArrow();
			}
		}
		_cachedTCList.Clear();
	}

	private void _HideArrow(BaseQuest quest)
	{
		_isArrowShown = false;

		// Also stops the blinking and empties _cachedTCList, even when no current controller is
		// set.
		_HideTutorialMultiArrow();

		if (_cachedTutorialController == null)
		{
			return;
		}

		StopCoroutine("_CShowArrow");
		_cachedTutorialController.HideArrow();
		_cachedTutorialController = null;
	}

	private bool _Configure(TutorialController tc, BaseQuest quest)
	{
		// Only action and message quests need a matching action; every other quest type accepts
		// the controller.
		if (quest.data.questType != QuestTypes.Action
			&& quest.data.questType != QuestTypes.Message)
		{
			return true;
		}
		ActionController ac = tc.gameObject.GetComponent<ActionController>();
		// For ID targets, the action is checked only when checkTutorialAction is set, and against
		// the list without extensions.
		if (tc.targetType == TutorialArrowTargetTypes.ID)
		{
			if (quest.data.checkTutorialAction)
			{
				if (ac == null)
				{
					return false;
				}
				foreach (AbstractAction abst in ac.availableActionsListWithoutExt)
				{
					if (abst.availableAction.SoftEquals(quest.data.action))
					{
						return true;
					}
				}
				return false;
			}
			else
			{
				return true;
			}
		}
		if (ac == null)
		{
			return false;
		}
		// Otherwise an available action must match. The controller's lot must match too, unless
		// the tutorial is Neighbor or the controller has no shared data.
		foreach (AbstractAction abst in ac.availableActionsList)
		{
			if (abst.availableAction.SoftEquals(quest.data.action))
			{
				if ((quest.data.tutorialType == TutorialTypes.Neighbor)
					|| (tc.sharedData == null)
					|| tc.sharedData.lot.SoftEquals(quest.data.lot))
				{
					return true;
				}
			}
		}
		return false;
	}


	void OnDiaryOpen(UITypes dataType, bool isOpened, bool isShown)
	{
		// Ignored until _ShowNPC has run. The NPC hides while the diary is both opened and shown,
		// and on other diary events it returns unless the shop is shown.
		if (_isNPCShown)
		{
			if (isShown && isOpened)
			{
				npcVisible = false;
			}
			else if (!Service.GuiService.instance.guiManager.guiShopManager.isShown)
			{
				npcVisible = true;
			}
		}
	}

	void OnShopOpen(UITypes dataType, bool isOpened, bool isShown)
	{
		// Hides the NPC while the shop is shown, and shows it again once neither the shop nor the
		// diary is shown.
		if (_isNPCShown)
		{
			if (isShown)
			{
				npcVisible = false;
			}
			else if (!Service.GuiService.instance.guiManager.guiDiaryManager.isShown)
			{
				npcVisible = true;
			}
		}
	}

	protected override void _Handlers_Dirty(bool addHandlers)
	{	
		base._Handlers_Dirty(addHandlers);
		
		if (addHandlers)
		{
			// Shop and diary UI events are followed only while handlers are on.
			Service.GameService.instance.gameProgress.eventDispatcher[UITypes.Shop] += OnShopOpen;
			Service.GameService.instance.gameProgress.eventDispatcher[UITypes.Diary] += OnDiaryOpen;
		}
		else
		{
			Service.GameService.instance.gameProgress.eventDispatcher[UITypes.Shop] -= OnShopOpen;
			Service.GameService.instance.gameProgress.eventDispatcher[UITypes.Diary] -= OnDiaryOpen;
		}

	}

	protected override void _Awake()
	{
		// The renderer type must be set before the base _Awake runs.
		_questRendererType = QuestRendererTypes.TutorialQuestRenderer;
		base._Awake();
		// Outside the dev context, _Awake stops here. ServiceStageInit and ComponentStageInit then
		// do the same registration and slot setup.
		if (!Service.ContextService.dev)
		{
			return;
		}
		
		freeQuestSlots = 1;
		Service.QuestsService.instance.tutorialQuestRenderer = this;
	}

	public void CallBaseAwake()
	{
		// Runs the base _Awake alone, without setting the renderer type or the slot.
		base._Awake();
	}

	public override void ServiceStageInit ()
	{
		base.ServiceStageInit ();
		Service.QuestsService.instance.tutorialQuestRenderer = this;
	}

	public override void ComponentStageInit ()
	{
		base.ComponentStageInit ();
		// Allows one tutorial quest to render at a time.
		freeQuestSlots = 1;
	}
}
