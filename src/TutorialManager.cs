/*
 * Keeps an index from each tutorial type to the TutorialControllers that serve it and exposes
 * itself as TutorialService.instance.tutorialManager. It installs itself in Awake only in dev
 * context, and otherwise through ServiceStageInit after InitContext has added it as a context
 * stage. TutorialManagerModel is a serializable record holding a single shownNPC flag.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TutorialManagerModel
{
    public bool shownNPC = false;
    
}

public class TutorialManager : MonoBehaviour, IServiceStageInit
{
    /// <summary>
    /// Lists are created on first registration for a type and stay in place, possibly empty, after
    /// removals.
    /// </summary>
    Dictionary<TutorialTypes, List<TutorialController>> _tcRepo = new Dictionary<TutorialTypes, List<TutorialController>>();

    /// <summary>
    /// Adds the controller to the list of each of its types and returns true when it has at least
    /// one. A type listed twice, or a second registration, adds the controller twice.
    /// </summary>
    public bool RegisterTutorialController(TutorialController tutorialController)
    {
        if (tutorialController == null)
        {
            return false;
        }

        bool registered = false;

        foreach (TutorialTypes t in tutorialController.tutorialTypes)
        {
            if (_tcRepo.ContainsKey(t))
            {
                _tcRepo[t].Add(tutorialController);
                registered = true;
            }
            else
            {
                List<TutorialController> tutorialControllers = new List<TutorialController>();
                tutorialControllers.Add(tutorialController);
                _tcRepo.Add(t, tutorialControllers);
                registered = true;
            }
        }
        return registered;
    }

    /// <summary>
    /// Removes one occurrence per listed type and returns true for any non-null controller, whether
    /// or not it was present.
    /// </summary>
    public bool UnregisterTutorialController(TutorialController tutorialController)
    {
        if (tutorialController == null)
        {
            return false;
        }

        List<TutorialController> tutorialControllers = null;

        foreach (TutorialTypes t in tutorialController.tutorialTypes)
        {
            if (_tcRepo.TryGetValue(t, out tutorialControllers))
            {
                tutorialControllers.Remove(tutorialController);
            }
        }
        return true;
    }

    /// <summary>
    /// Returns the live list, so changes made by callers affect the index; it returns null for a
    /// type never registered.
    /// </summary>
    public List<TutorialController> GetTutorialControllers(TutorialTypes tutorialType)
    {
        List<TutorialController> _loTutorialController = null;
        _tcRepo.TryGetValue(tutorialType, out _loTutorialController);
        return _loTutorialController;
    }

    #region MonoBehaviour

    void Awake()
    {
        if (!Service.ContextService.dev)
        {
            return;
        }
        
		Service.TutorialService.instance.tutorialManager = this;
    }

    #endregion //MonoBehaviour

    #region IServiceStageInit implementation

    public void InitContext()
    {
        _InitContext();
    }

    private void _InitContext()
    {
        // Adds this manager as a stage in the context service.
        Service.ContextService.instance.AddStage(this);
    }

    public void ServiceStageInit()
    {
		Service.TutorialService.instance.tutorialManager = this;
    }

    #endregion //IServiceStageInit implementation
}
