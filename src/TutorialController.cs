/*
 * Marks an object for the tutorial: it lists the tutorial types it serves, records which have been
 * executed, and shows or hides a pointing arrow above it. Register hands it to the
 * TutorialManager, which indexes it under each listed type; Unregister runs on destroy. Setup
 * happens in _Start (only in dev context) or in ComponentStageInit. Both register, publish the
 * controller to sharedData, seed the status table and hide spritePlace. The arrow is loaded on
 * first use, and ShowArrow must run before VisibleArrow has any effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class TutorialController : BaseBehaviour, IComparable
{
    public GameObject parentObject;
    /// <summary>
    /// Kept in step with the _tutorialStatus keys by AddTutorial and by the seeding in setup.
    /// </summary>
    public List<TutorialTypes> tutorialTypes;
    public TutorialArrowTypes arrowType = TutorialArrowTypes.Down;

    public TutorialArrowTargetTypes targetType;
	public int targetID;

    public MeshRenderer spritePlace;

    public FirstTimePosition firstTimePosition;

    public int orderNumber;

    /// <summary>
    /// Mirrors the manager's answer, so Register and Unregister never act twice in a row.
    /// </summary>
    bool _registered = false;
    TutorialArrow _cachedGoArrow = null;

    /// <summary>
    /// Set by ShowArrow and cleared by HideArrow; VisibleArrow does nothing while it is false.
    /// </summary>
    bool _isArrowShown = false;
    /// <summary>
    /// Marks an arrow hidden by VisibleArrowNow, so only that call can bring it back.
    /// </summary>
    bool _isArrowShownNow = false;
    bool _isArrowVisible = false;

    /// <summary>
    /// Holds ±1 per axis, preserving the mirroring signs of the prefab's own scale.
    /// </summary>
    Vector3 _baseScale;

    Dictionary<TutorialTypes, bool> _tutorialStatus = new Dictionary<TutorialTypes, bool>();

    public bool registered
    {
        get { return _registered; }
    }

    public bool isArrowShown
    {
        get { return _isArrowShown; }
    }

    public bool isArrowVisible
    {
        get { return _isArrowVisible; }
    }

    /// <summary>
    /// The first read loads the prefab chosen by arrowType and takes its TutorialArrow. It also
    /// records the scale signs and parents it under parentObject at a near-zero local position, so
    /// parentObject must be set before the first read. For example, a prefab scale of (-2, 1, 1)
    /// gives a _baseScale of (-1, 1, 1).
    /// </summary>
    public TutorialArrow goArrow
    {
        get
        {
            if (_cachedGoArrow == null)
            {
                string prefabName = null;
                switch (arrowType)
                {
                    case TutorialArrowTypes.Up:
                        prefabName = "tutorial.arrow.up.prefab"; break;
                    case TutorialArrowTypes.Down:
                        prefabName = "tutorial.arrow.down.prefab"; break;
                    case TutorialArrowTypes.Right:
                        prefabName = "tutorial.arrow.right.prefab"; break;
                    case TutorialArrowTypes.Left:
                        prefabName = "tutorial.arrow.left.prefab"; break;
                }
                _cachedGoArrow = (Service.ResourcesService.instance.resourceManager.LoadFromResources(prefabName) as GameObject).GetComponent<TutorialArrow>();

                _baseScale = Vector3.one;
                if (_cachedGoArrow.cachedTransform.localScale.x < 0) { _baseScale.x = -1f; }
                if (_cachedGoArrow.cachedTransform.localScale.y < 0) { _baseScale.y = -1f; }
                if (_cachedGoArrow.cachedTransform.localScale.z < 0) { _baseScale.z = -1f; }

                _cachedGoArrow.cachedTransform.parent = parentObject.transform;
                _cachedGoArrow.cachedTransform.localScale = _baseScale;
                _cachedGoArrow.cachedTransform.localPosition = GuiWindowManager.__vectorAlmostZero;
            }
            return _cachedGoArrow;
        }
    }

    #region IComparable

    /// <summary>
    /// Orders controllers by ascending orderNumber, then by GameObject name. Null and any other
    /// exact type, subclasses included, return 1, so they sort before this one. For example,
    /// orderNumber 2 against 5 gives -1.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (obj == null)
        {
            return 1;
        }

        if (!obj.GetType().Equals(typeof(TutorialController)))
        {
            return 1;
        }

        TutorialController tc = obj as TutorialController;
        if (this.orderNumber < tc.orderNumber)
        {
            return -1;
        }
        else if (this.orderNumber > tc.orderNumber)
        {
            return 1;
        }
        else
        {
            return this.gameObject.name.CompareTo(tc.gameObject.name);
        }
    }

    #endregion

    #region Tutorial

    /// <summary>
    /// Duplicates are ignored and a new type starts unexecuted. The manager indexes tutorialTypes
    /// only when Register runs, so a type added after registering is not looked up by the manager.
    /// </summary>
    public void AddTutorial(TutorialTypes type)
    {
        if (!_tutorialStatus.ContainsKey(type))
        {
            tutorialTypes.Add(type);
            _tutorialStatus.Add(type, false);
        }
    }

    public void ExecuteTutorial(TutorialTypes type, bool executed = true)
    {
        // Assigning through the indexer also creates the entry when the type was never added.
        _tutorialStatus[type] = executed;
    }

    public bool IsExecutedTutorial(TutorialTypes type)
    {
        // The indexer throws KeyNotFoundException for a type this controller does not hold.
        return _tutorialStatus[type];
    }

    #endregion //Tutorial

    public void Register()
    {
        // Only when a manager exists; the manager returns false when tutorialTypes is empty, which
        // leaves this unregistered.
        if (Service.TutorialService.instance.tutorialManager != null && !_registered)
        {
            _registered = Service.TutorialService.instance.tutorialManager.RegisterTutorialController(this);
        }
    }

    public void Unregister()
    {
        if (Service.TutorialService.instance.tutorialManager != null && _registered)
        {
            _registered = (!Service.TutorialService.instance.tutorialManager.UnregisterTutorialController(this));
        }
    }

    #region Arrow

    public void ShowArrow()
    {
        // Uses the animation flag from the tutorial quest renderer's arrow settings.
        this.ShowArrow(true, Service.QuestsService.instance.tutorialQuestRenderer.arrowSettings.arrowAnimation);
    }

    public void ShowArrow(bool show, bool arrowAnimation)
    {
        // Passing show as false still marks the arrow as shown, so a later VisibleArrow(true) can
        // reveal it.
        _isArrowShown = true;

        VisibleArrow(show, arrowAnimation);
    }

    /// <summary>
    /// A quest's "show me": the arrow for the tutorial arrow time, then hidden again.
    /// </summary>
    public IEnumerator ShowHelp()
    {
        ShowArrow();
        yield return new WaitForSeconds(Service.QuestsService.instance.tutorialQuestRenderer.arrowSettings.arrowAppearTime);
        HideArrow();
    }

    /// <summary>
    /// Hides the arrow and clears the shown mark, so the next ShowArrow starts it again.
    /// </summary>
    public void HideArrow()
    {
        // Hiding runs before the flag is cleared, because VisibleArrow ignores calls once
        // _isArrowShown is false.
        VisibleArrow(false, false);
        _isArrowShown = false;
    }

    /// <summary>
    /// Showing scales the arrow to _baseScale and hiding scales it to nearly zero. The animation is
    /// started every time and stopped at once when arrowAnimation is false. spritePlace follows the
    /// visibility, and firstTimePosition recalculates its place when the arrow appears.
    /// </summary>
    public void VisibleArrow(bool isVisible, bool arrowAnimation = false)
    {
        if (_isArrowShown)
        {
            goArrow.cachedTransform.localScale = isVisible ? _baseScale : GuiWindowManager.__vectorAlmostZero;
            goArrow.PlayAnimation();
            _isArrowVisible = isVisible;

            if (!arrowAnimation)
            {
                goArrow.StopAnimation();
            }

            if (spritePlace != null)
            {
                spritePlace.enabled = _isArrowVisible;
                if (_isArrowVisible && firstTimePosition != null)
                {
                    firstTimePosition.PublicFindPlace();
                }
            }
        }
    }

    /// <summary>
    /// Temporarily hides and restores the arrow. A hide acts only on a visible arrow and remembers
    /// it, and a show acts only on an arrow hidden this way. Show, then VisibleArrowNow(false),
    /// then VisibleArrowNow(true) brings the arrow back, while a fresh VisibleArrowNow(true) does
    /// nothing.
    /// </summary>
    public void VisibleArrowNow(bool isVisible, bool arrowAnimation)
    {
        if (!isVisible && _isArrowVisible)
        {
            _isArrowShownNow = true;
            VisibleArrow(isVisible, arrowAnimation);
        }

        if (isVisible && _isArrowShownNow)
        {
            _isArrowShownNow = false;
            VisibleArrow(isVisible, arrowAnimation);
        }
    }

    #endregion //Arrow

    #region Override

    protected override void OnResolveSharedData(SharedData sharedData)
    {
        base.OnResolveSharedData(sharedData);
        // Publishes this controller on the shared data once it is resolved.
        _sharedData.tutorialController = this;
    }
    #endregion //Override

    protected override void _Start()
    {
        base._Start();

        // Outside dev context nothing is set up here; ComponentStageInit performs the same setup
        // instead.
        if (!Service.ContextService.dev)
        {
            return;
        }

        Register();

        if (sharedData != null)
        {
            sharedData.tutorialController = this;
        }

        foreach (TutorialTypes t in tutorialTypes)
        {
            if (!_tutorialStatus.ContainsKey(t))
            {
                _tutorialStatus.Add(t, false);
            }
        }

        if (spritePlace != null)
        {
            spritePlace.enabled = false;
            // The sprite starts hidden at a fixed local offset, and VisibleArrow enables it later.
            spritePlace.transform.localPosition = new Vector3(0,-38,0);
        }
    }

    protected override void _OnDestroy()
    {
        // Unregistering first keeps the manager's lists from holding a destroyed controller.
        Unregister();
        base._OnDestroy();
    }

    #region Stage_Init

    public override void ComponentStageInit()
    {
        base.ComponentStageInit();

        Register();

        if (sharedData != null)
        {
            sharedData.tutorialController = this;
        }

        foreach (TutorialTypes t in tutorialTypes)
        {
            if (!_tutorialStatus.ContainsKey(t))
            {
                _tutorialStatus.Add(t, false);
            }
        }

        if (spritePlace != null)
        {
            spritePlace.enabled = false;
            spritePlace.transform.localPosition = new Vector3(0, -38, 0);
        }
    }

    #endregion //Stage_Init
}
