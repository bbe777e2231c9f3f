/*
 * Saves and restores a game object's transform and active state through SceneService. On save it
 * builds a Memento from the prefab name and uid, stores the transform, lets onSaveScene listeners
 * add to it and appends it to the list the service supplies. On load it applies the memento
 * assigned through loadedMemento and then raises onLoadScene. It subscribes to SceneService in
 * Awake and in the handlers stage, and unsubscribes on destroy.
 */
using UnityEngine;
using System.Collections.Generic;
using Service;

public class Savable : EventDispatcher {
    //~const variables
    public const int EMPTY_UID = -1;
    public const int ROOT_UID = -1;

    //~private variables
    private string _prefabName;
    private Memento _loadedMemento;
    /// <summary>
    /// Both start at -1: there is no uid and the parent is the root until they are assigned.
    /// </summary>
    private int _uid = EMPTY_UID;
    private int _parentUid = ROOT_UID;

    //~get&set
    [SerializeField]
    public string prefabName { get { return _prefabName; } set { _prefabName = value; } }
    public Memento loadedMemento { set { _loadedMemento = value; } }
    public int uid { get { return _uid; } set { _uid = value; } }
    public int parent { get { return _parentUid; } set { _parentUid = value; } }

    //~public events
    public SaveSceneHandler onSaveScene {
        get { return _onSaveScene; }
        set { _onSaveScene = value; }
    }
    public LoadSceneHandler onLoadScene {
        get { return _onLoadScene; }
        set { _onLoadScene = value; }
    }




    public Savable() {

    }

    //~handler (Savable events dispatching methods)
    public delegate void SaveSceneHandler(Memento safeMemento);
    public delegate void LoadSceneHandler(Memento loadedMemento);

    //~ for fidelity event firing methods
    private void _FireSaveScene(Memento safeMemento) {
        if (_onSaveScene != null) {
            // The memento goes to the dispatcher as the only argument, under the given event name.
            _DispatchEvent(_onSaveScene, new object[] { safeMemento }, "Savable.OnSaveScene");
        }
    }
    private void _FireLoadScene(Memento loadedMemento) {
        if (_onLoadScene != null) {
            _DispatchEvent(_onLoadScene, new object[] { loadedMemento }, "Savable.OnLoadScene");
        }
    }


    //~Scene Service handlers
    private void OnSaveScene(List<Memento> returnedList) {
        // The memento is keyed by prefab name and uid, so both should be set before saving.
        Memento memento = new Memento(_prefabName, uid);
        memento.SetTransform(cachedTransform, gameObject.active);
        // Listeners run before the memento is added to the list, so anything they add to it is
        // stored.
        _FireSaveScene(memento);
        returnedList.Add(memento);
    }

    //~private events
    private event SaveSceneHandler _onSaveScene;
    private event LoadSceneHandler _onLoadScene;
    private void OnLoadScene() {
        // loadedMemento must be assigned before the service's load event fires. Local values are
        // written after world values, so the local ones are what remain.
        cachedTransform.position = _loadedMemento.position;
        cachedTransform.localPosition = _loadedMemento.localPosition;
        cachedTransform.localScale = _loadedMemento.localScale;
        cachedTransform.rotation = _loadedMemento.rotation;
        cachedTransform.localRotation = _loadedMemento.localRotation;
        gameObject.active = _loadedMemento.active;
        // Listeners are called after the transform and active state are restored.
        _FireLoadScene(_loadedMemento);
    }


    //~Unity method
    protected override void _Awake() {
        base._Awake();
        SceneService.instance.onLoadScene += OnLoadScene;
        SceneService.instance.onSaveScene += OnSaveScene;
    }
    protected override void _OnDestroy() {
        base._OnDestroy();
        SceneService.instance.onLoadScene -= OnLoadScene;
        SceneService.instance.onSaveScene -= OnSaveScene;
    }

    //~IStage interface
    public override void HandlersStageInit() {
        base.HandlersStageInit();
        SceneService.instance.onLoadScene += OnLoadScene;
        SceneService.instance.onSaveScene += OnSaveScene;
    }
}
