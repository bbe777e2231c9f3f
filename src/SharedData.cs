/*
 * Shared hub for the components of one game object. It holds references to sibling controllers,
 * drag, buy, lamp and basket state, and a string-keyed dictionary, and it hands itself to the
 * object and its children through an OnResolveSharedData broadcast. When initPBD is set, it looks
 * up the product buy descriptor for its lot and keeps the level statistic in step: the item is
 * counted while it is not under a locked area, added or removed as underLockedArea changes, and
 * removed on destroy. Setup can run through _Start or through ComponentStageInit; each does the
 * lookup, the initial count and the broadcast.
 */
using System.Collections.Generic;
using UnityEngine;

public class SDConstants
{
    public const string NAME = "n";

    public const string HARVEST_COUNTER = "h_c";

    public const string HARVEST_MAX = "h_m";

    public const string TIME_COUNTER = "t_c";

    public const string TIME_MAX = "t_m";

    public const string ACTION = "a";
}

public class SharedData : BaseBehaviour, IBroadcastStageInit
{
    public delegate void DraggingChangedHandler(bool newValue);

    public delegate void DataChangedHandler();

    /// <summary>
    /// When true, setup looks up the buy descriptor for lot and starts counting the item in the
    /// level statistic.
    /// </summary>
    public bool initPBD;

    public Dictionary<string, object> sharedDataDictionary = new Dictionary<string, object>();

    public Transform effectParent;

    public Lot lot;

    /// <summary>
    /// When false, no OnResolveSharedData broadcast is sent, so child components are not handed
    /// this instance here.
    /// </summary>
    public bool notify = true;

    private bool _isDragging;

    private bool _isBuying;

    private bool _isLampInstalled;

    private float _lampScale;

    private FruitConstraintsController _fruitConstraintsController;

    private ContainerConstraintsController _containerConstraintsController;

    public TipsController _tipsController;

    private int _basketCapacity;

    private ProductBuyDescriptor _pbd;

    /// <summary>
    /// The statistic code acts only when this is not -1, which is its value until a lookup sets
    /// another index.
    /// </summary>
    private int _indexPBD = -1;

    /// <summary>
    /// Public and true by default, so an object counts as locked and is not added to the statistic
    /// at setup until this becomes false.
    /// </summary>
    public bool _underLockedArea = true;

    /// <summary>
    /// Set once setup finds a descriptor. Before that, changing underLockedArea only stores the
    /// value and leaves the statistic alone.
    /// </summary>
    private bool _initedUnderLockedArea;

    private TutorialController _tutorialController;

    private AnimationSwitcher _animationSwitcher;

    private ActionController _targetActionController;

    private TaskController _taskController;

    private _3DController _3dController;

    public GFieldItem _gFieldItem;

    private PrizeCarpetSlot _prizeCarpetSlot;

    private bool _inbox = true;

    private event DataChangedHandler _onDataChanged;

    private event DraggingChangedHandler _onDraggingChanged;

    /// <summary>
    /// The property wraps the private event, so assigning it replaces every subscriber; the same
    /// holds for onDraggingChanged.
    /// </summary>
    public DataChangedHandler onDataChanged
    {
        get
        {
            return _onDataChanged;
        }
        set
        {
            _onDataChanged = value;
        }
    }

    public PrizeCarpetSlot prizeCarpetSlot
    {
        get
        {
            return _prizeCarpetSlot;
        }
        set
        {
            _prizeCarpetSlot = value;
        }
    }

    /// <summary>
    /// Reads return the child controller when one is attached, one level deep.
    /// </summary>
    public TipsController tipsController
    {
        get
        {
            if (_tipsController != null && _tipsController.childTipsController != null)
            {
                return _tipsController.childTipsController;
            }
            return _tipsController;
        }
        set
        {
            // Assigning a different controller while one exists does not replace it: the existing
            // one releases its tips and takes the new one as its child. Assigning null therefore
            // only clears the child.
            if (_tipsController != null && _tipsController != value)
            {
                _tipsController._ReleaseTips();
                _tipsController.childTipsController = value;
            }
            else
            {
                _tipsController = value;
            }
        }
    }

    public TutorialController tutorialController
    {
        get
        {
            return _tutorialController;
        }
        set
        {
            _tutorialController = value;
        }
    }

    public DraggingChangedHandler onDraggingChanged
    {
        get
        {
            return _onDraggingChanged;
        }
        set
        {
            _onDraggingChanged = value;
        }
    }

    public FruitConstraintsController fruitConstraintsController
    {
        get
        {
            return _fruitConstraintsController;
        }
        set
        {
            _fruitConstraintsController = value;
        }
    }

    public ContainerConstraintsController containerConstraintsController
    {
        get
        {
            return _containerConstraintsController;
        }
        set
        {
            _containerConstraintsController = value;
        }
    }

    public bool isLampInstalled
    {
        get
        {
            return _isLampInstalled;
        }
        set
        {
            _isLampInstalled = value;
        }
    }

    public float lampScale
    {
        get
        {
            return _lampScale;
        }
        set
        {
            _lampScale = value;
        }
    }

    public bool dragging
    {
        get
        {
            return _isDragging;
        }
        set
        {
            // Handlers are told only on a real change, and they receive the new value.
            if (_isDragging != value)
            {
                _isDragging = value;
                if (_onDraggingChanged != null)
                {
                    _onDraggingChanged(_isDragging);
                }
            }
        }
    }

    public bool buying
    {
        get
        {
            return _isBuying;
        }
        set
        {
            if (_isBuying != value)
            {
                _isBuying = value;
            }
        }
    }

    public ActionController targetActionController
    {
        get
        {
            return _targetActionController;
        }
        set
        {
            _targetActionController = value;
        }
    }

    public GFieldItem gFieldItem
    {
        get
        {
            return _gFieldItem;
        }
        set
        {
            _gFieldItem = value;
        }
    }

    public bool inbox
    {
        get
        {
            return _inbox;
        }
        set
        {
            _inbox = value;
        }
    }

    public int basketCapacity
    {
        get
        {
            return _basketCapacity;
        }
        set
        {
            _basketCapacity = value;
        }
    }

    public ProductBuyDescriptor pbd
    {
        get
        {
            return _pbd;
        }
    }

    public int indexPBD
    {
        get
        {
            return _indexPBD;
        }
    }

    public bool underLockedArea
    {
        get
        {
            return _underLockedArea;
        }
        set
        {
            // Becoming locked removes one from the statistic and becoming unlocked adds one, so
            // the statistic tracks how many of these objects are currently unlocked.
            if (value != _underLockedArea)
            {
                if (_indexPBD != -1 && _initedUnderLockedArea)
                {
                    if (value)
                    {
                        Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.statistic.RemoveItem(_indexPBD, 1);
                    }
                    else
                    {
                        Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.statistic.AddItem(_indexPBD, 1);
                    }
                }
                _underLockedArea = value;
            }
        }
    }

    public _3DController d3Controller
    {
        get
        {
            return _3dController;
        }
        set
        {
            _3dController = value;
        }
    }

    public AnimationSwitcher animationSwitcher
    {
        get
        {
            return _animationSwitcher;
        }
        set
        {
            _animationSwitcher = value;
        }
    }

    public TaskController taskController
    {
        get
        {
            return _taskController;
        }
        set
        {
            _taskController = value;
        }
    }

    /// <summary>
    /// onDataChanged is invoked only from this method, so data changes reach listeners only if the
    /// caller calls it.
    /// </summary>
    public void FireDataChangedEvent()
    {
        if (_onDataChanged != null)
        {
            _onDataChanged();
        }
    }

    protected override void _Start()
    {
        base._Start();
        if (initPBD)
        {
            // FindBuyDescriptor fills _indexPBD through the out parameter; an index of -1 skips
            // the statistic setup.
            _pbd = Service.ShopService.instance.priceManager.FindBuyDescriptor(lot, out _indexPBD);
            if (_indexPBD != -1)
            {
                _InitPBDStatistic();
            }
        }
        if (notify)
        {
            // BroadcastMessage reaches this object and all its children. Receivers are optional,
            // so objects without OnResolveSharedData are ignored.
            gameObject.BroadcastMessage("OnResolveSharedData", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void _InitPBDStatistic()
    {
        _initedUnderLockedArea = true;
        // The item is counted here only if it starts outside a locked area; otherwise the add
        // happens later, when underLockedArea turns false.
        if (!underLockedArea)
        {
            Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.statistic.AddItem(_indexPBD, 1);
        }
    }

    protected override void _OnDestroy()
    {
        // Reverses the add made at setup or on unlock; an item under a locked area was already
        // removed or never added.
        if (_indexPBD != -1 && !underLockedArea) {
            Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.statistic.RemoveItem(_indexPBD, 1);
        }
        
        base._OnDestroy();
    }

    protected override void _InitContext()
    {
        base._InitContext();
        Service.ContextService.instance.AddStage(this);
    }

    /// <summary>
    /// Sends the same broadcast as the end of _Start, for objects set up through the stage path.
    /// </summary>
    public void BroadcastStageInit()
    {
        if (notify)
        {
            gameObject.BroadcastMessage("OnResolveSharedData", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Repeats the descriptor lookup and initial count from _Start, with _InitPBDStatistic written
    /// out inline.
    /// </summary>
    public override void ComponentStageInit()
    {
        base.ComponentStageInit();
        if (initPBD)
        {
            _pbd = Service.ShopService.instance.priceManager.FindBuyDescriptor(lot, out _indexPBD);
            if (_indexPBD != -1)
            {
                _initedUnderLockedArea = true;
                if (!underLockedArea)
                {
                    Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.statistic.AddItem(_indexPBD, 1);
                }
            }
        }
    }
}
