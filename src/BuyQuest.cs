/*
 * Drives a quest that is done by buying a shop lot and, for tutorial quests, guides the player
 * with arrows over tagged placement targets. cachedPlaces searches the scene lazily and keeps the
 * TutorialControllers still lacking this tutorial. It also tells the tutorial renderer whether
 * targets are needed. The shop callbacks run in order: start buy shows the first arrow, each
 * placement step checks whether the dragged object covers an arrowed place, and finish or cancel
 * clean up. OnGameEvent counts purchases of the matching lot.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyQuest : BaseQuest
{
    List<TutorialController> _cachedPlaces;
    /// <summary>
    /// Set once a search finds nothing usable. From then on the getter returns null without
    /// searching again.
    /// </summary>
    bool _searchFailed;

    public BuyQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType) : base(uid, data, customerType)
    {
    }

    public List<TutorialController> cachedPlaces
    {
        get
        {
            // The search runs at most until it succeeds or fails. Later reads return the stored
            // list or null.
            if (_cachedPlaces == null && _searchFailed == false)
            {                
                if (data.showTargets == false)
                {
                    _searchFailed = true;
                    Service.QuestsService.instance.tutorialQuestRenderer.needTargets = false;
                    return null;
                }
                
                GameObject[] found = GameObject.FindGameObjectsWithTag(data.targetTagName);
                if (found == null || found.Length == 0)
                {
                    _searchFailed = true;
                    Service.QuestsService.instance.tutorialQuestRenderer.needTargets = false;
                    return null;
                }
                
                // needTargets is set before filtering, so it stays true even if every found place
                // already has this tutorial.
                Service.QuestsService.instance.tutorialQuestRenderer.needTargets = true;
                TutorialController tc = null;
                foreach (var go in found)
                {
                    tc = go.GetComponent<TutorialController>();
                    if (tc != null && tc.IsExecutedTutorial(data.tutorialType) == false)
                    {
                        if (_cachedPlaces == null) _cachedPlaces = new List<TutorialController>();
                        _cachedPlaces.Add(tc);
                    }
                }
                // Every tagged place had already executed the tutorial, so this is recorded as a
                // failed search.
                if(_cachedPlaces == null)
                {
                    _searchFailed = true;
                    return _cachedPlaces;
                }
                // The sorted order decides which place gets the first arrow in OnStartBuy and
                // which counts as the next one in OnSetupTransactionNextStep.
                _cachedPlaces.Sort();
            }

            return _cachedPlaces;
        }
    }

    public override void ShowHelp()
    {
        var sl = Service.ShopService.instance.shopManager.FindLot(data.lot.objectType, data.lot);
        if (sl == null) return;
        if (sl.shopItem == null) return;
        var itemsManag = Service.GuiService.instance.guiManager.guiShopManager;
        itemsManag.Open();
        itemsManag.tabController.SetActiveTab(data.lot.objectType);   
        sl.shopItem.ShowHelp();
    }
    
    protected override void _CustomHandlers(GameProgressEventDispatcher eventDispatcher, bool addHandlers)
    {
        base._CustomHandlers(eventDispatcher, addHandlers);
		
        // The four shop handlers are attached only for tutorial quests. Removal checks the same
        // condition, so the adds and removes stay paired.
        if (addHandlers == true)
        {
            if (data.tutorialType != TutorialTypes.None)
            {
                Service.ShopService.instance.onSetupTransactionNextStepHandler += OnSetupTransactionNextStep;
                Service.ShopService.instance.onStartBuy += OnStartBuy;
                Service.ShopService.instance.onFinishBuy += OnFinishBuy;
                Service.ShopService.instance.onCancelBuy += OnCancelBuy;
            }
        }
        else
        {
            if (data.tutorialType != TutorialTypes.None)
            {
                Service.ShopService.instance.onSetupTransactionNextStepHandler -= OnSetupTransactionNextStep;
                Service.ShopService.instance.onStartBuy -= OnStartBuy;
                Service.ShopService.instance.onFinishBuy -= OnFinishBuy;
                Service.ShopService.instance.onCancelBuy -= OnCancelBuy;
            }
        }
    }

    void OnStartBuy(Lot lot)
    {
        TutorialQuestRenderer gui = Service.QuestsService.instance.tutorialQuestRenderer;
        if (data.lot.LotEquals(lot, true) == false) return;
        
        // The renderer's own arrow is hidden so that only the arrow over a place stays visible
        // while buying.
        if (gui != null && gui.isArrowShown)
        {
            gui.cachedTutoriaController.VisibleArrow(false);
        }
        
        if (cachedPlaces == null) return;
        
        foreach (TutorialController ctrl in cachedPlaces)
        {
            // The loop stops at the first place that already shows an arrow or at the first
            // unfinished place. Either way, at most one place arrow is shown.
            if(ctrl.isArrowVisible) break;
            if( ! ctrl.IsExecutedTutorial(data.tutorialType))
            {
                ctrl.ShowArrow();
                break;
            }
        }
    }
    
    void OnFinishBuy(Lot lot)
    {
        // Reading cachedPlaces here may run the first search.
        if (cachedPlaces == null) return;
        if (data.lot.LotEquals(lot, true) == false) return;
        
        
        // After RemoveAt, i and cnt both step back so the element that shifted into slot i is not
        // skipped. For example, with 3 places, removing index 1 moves the old index 2 to 1; i
        // returns to 0 and becomes 1 on the next pass, with cnt 2.
        for (int i = 0, cnt = cachedPlaces.Count; i < cnt; i++)
        {
            TutorialController ctrl = cachedPlaces[i];
            ctrl.HideArrow();
            if(ctrl.IsExecutedTutorial(data.tutorialType))
            {
                cachedPlaces.RemoveAt(i);
                i--;
                cnt--;
            }
        }
    }
    
    void OnCancelBuy(Lot lot)
    {
        TutorialQuestRenderer gui = Service.QuestsService.instance.tutorialQuestRenderer;
        if (data.lot.LotEquals(lot, true) == false) return;
        
        if (gui != null && gui.isArrowShown)
        {
            // The renderer arrow returns with its configured animation, undoing the hide done in
            // OnStartBuy.
            gui.cachedTutoriaController.VisibleArrow(true, gui.arrowSettings.arrowAnimation);
        }
        
        if (cachedPlaces == null) return;
        
        foreach (TutorialController ctrl in cachedPlaces)
        {
            ctrl.ExecuteTutorial(data.tutorialType, false);
            ctrl.VisibleArrow(false);
        }
    }
    
    void OnSetupTransactionNextStep(ShopTransaction transaction, int groupCountCounter, int groupCount, MouseFollowingController mfc)
    {
        if (cachedPlaces == null) return;
        if(_CheckStrickFlow() == false) return;
        // Steps that drag some other lot are ignored, as are steps without shared data.
        if(mfc.sharedData == null || mfc.sharedData.lot.LotEquals(_data.lot, true) == false) return;
        
        for (int i = 0, cnt = _cachedPlaces.Count; i < cnt; i++)
        {
            TutorialController ctrl = _cachedPlaces[i];
            if(ctrl.isArrowVisible == false) continue;
            Vector3 placePos = ctrl.cachedTransform.position;
            Vector3 draggedPos = mfc.cachedTransform.position;
            // Depth is zeroed so the containment test works in the XY plane only.
            placePos.z = 0.0f;
            draggedPos.z = 0.0f;
            // The box is centred on the dragged object with size targetPlaceSize. With size
            // (2,2,0) and the dragged object at (5,5), a place at (5.8,4.3) lies inside the range
            // 4 to 6 on both axes, so it matches.
            if (new Bounds(draggedPos, data.targetPlaceSize).Contains(placePos) == true)
            {
                if(data.needArrow == true)
                {
                    MouseFollowingController.allowedTutorialTargetPlace = true;
                    ctrl.ExecuteTutorial(data.tutorialType);
                    ctrl.VisibleArrow(false);
                    // The arrow moves to the next place in sorted order. After the last place, no
                    // arrow remains.
                    if (i < cnt - 1)
                    {
                        _cachedPlaces[i + 1].ShowArrow();
                    }
                }
                // Only the first arrowed place that matches is handled per step, even when
                // needArrow is false.
                break;
            }
        }
    }
    
    public override void OnGameEvent(GameEvent gameEvent)
    {
        if (_CheckStrickFlow() == false) return;
        
        if (gameEvent.lot.LotEquals(_data.lot, false) == false) return;
        if (gameEvent.lot.UpgradeLevelEquals(_data.lot) == false) return;
        
        //for branches
        if (gameEvent.lot.objectType == ShelfTypes.Seeds)
        {
            // Because && binds tighter than ||, a seeds event is rejected when it lacks exactly
            // one component, or when that component's fruit differs and the quest fruit is not
            // Any.
            if(gameEvent.components == null || gameEvent.components.Length != 1 || 
               gameEvent.components[0].componentType != _data.lot.fruitType && _data.lot.fruitType != Service.FruitTypes.Any) 
                return;
        }
        
        // Progress grows by the purchased group size, so buying a group of 5 adds 5.
        timesToCompleteCounter += gameEvent.lot.groupCount;
        base.OnGameEvent(gameEvent);
    }
}
