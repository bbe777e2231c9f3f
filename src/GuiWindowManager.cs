//------------------------------------------------------------------------------------------------------
using UnityEngine;

/// <summary>
/// Base window controller with two states. Opened means logically open; shown means the target
/// window is visible, and Show only succeeds while the window is opened. Subclasses change how
/// showing and hiding is done through the _Custom hooks.
/// </summary>
public class GuiWindowManager : MonoBehaviour 
{	
	//-- Members ---------------------------------
    public static Vector3 __vectorAlmostZero = new Vector3( 0.001f, 0.001f, 0.001f );
    public delegate void OpenHandler(bool isOpened, bool isShown);
    /// <summary>
    /// Receives (isOpened, isShown) after Open, Close, Show and Hide, including calls that change
    /// nothing.
    /// </summary>
    private event OpenHandler _onOpen = null;
    public OpenHandler onOpen
    {
        set { _onOpen = value; }
        get { return _onOpen; }
    }

    /// <summary>
    /// Used by _FireOpenEvent to tag the broadcast to the game progress dispatcher; subclasses
    /// override it to identify themselves.
    /// </summary>
    public virtual UITypes uiType{ get { return UITypes.Any; } }
    public Transform targetWindow = null;
	public TutorialController tutorialController = null;
    
    /// <summary>
    /// These are copied into the private state in Start without running the show or hide hooks.
    /// </summary>
    public  	bool 	initOpened 		= false;
    public  	bool 	initShown 		= false;
    private 	bool 	_isOpened		= false;
    private 	bool 	_isShown		= false;

    public bool isOpened{ get { return _isOpened; } } 
    public bool isShown{ get { return _isShown; } } 

	// LOCKED MODE --------------
	protected 	bool 	_locked 		= false;
	protected 	int 	_lockedCounter 	= 0;
	
	public int lockedCounter
	{ 
		// The setter assigns rather than increments, so callers read, adjust and write back. Any
		// positive value locks the window; zero or a negative value unlocks it and resets the
		// counter to 0, so setting -1 gives 0.
		set{ _lockedCounter = value;
			 if( _lockedCounter > 0 ) 	_locked = true;
			 else
			 {
			 	  _locked = false;
			 	  _lockedCounter = 0; 
			 }
		}
		get{ return _lockedCounter; }
	}
	
	public bool locked{ get{ return _locked; } }
	
    // API ---------------------------------------------------
	public void Hide()
    {
		Hide( true );
    }

    public void Hide( bool checkLock )
    {
        // A locked window ignores the call unless checkLock is false.
        if( ( true == checkLock ) && ( _locked == true ) )
        {
            return;
        }

        if ( _isShown == false )
        {
            // If the window is already hidden, listeners are only notified.
            _FireOpenEvent();

            return;
        }

        if (targetWindow == null)
        {
            // Without a target window nothing changes and no event fires.
            Debug.Log("[GuiWindowManager.Hide] target window is not set");

            return;
        }

        _isShown = false;

        _CustomHide();

        _FireOpenEvent();
    }

    public bool Show()
    {
		return Show( true );
    }

    public bool Show( bool checkLock )
    {
		// если panel заблокирована

        if( ( true == checkLock ) && ( _locked == true ) )
        {
            return ( false );
        }
		
        if ( _isShown == true )
        {
            _FireOpenEvent();

			return ( true );
        }

        if (targetWindow == null)
        {
            Debug.Log("[GuiWindowManager.Show] target window is not set");

            return ( false );
        }

        // A window that is not opened cannot be shown; listeners are notified and false is
        // returned.
        if (_isOpened == true)
        {
            _isShown = true;

            _CustomShow();

            _FireOpenEvent();

            return ( true );
        }
        else
        {
            _FireOpenEvent();

            return ( false );
        }
    }

    // ---
    public bool Open()
    {
        // The lock check for Open comes from _CheckLock, which returns true here, so subclasses
        // can let Open bypass the lock.
        return Open( _CheckLock() );

    }
	
    public bool Open( bool checkLock )
    {
		// если panel заблокирована
        if( ( true == checkLock ) &&  ( _locked == true ) )
        {
            return ( false );
        }

        if ( _isOpened == true )
        {
            _FireOpenEvent();
            // Opening an already opened window returns false after notifying listeners.
            return ( false );
        }

        if( targetWindow != null )
        {
            // _isOpened is set before Show because Show refuses windows that are not opened.
            _isOpened = true;

            _CustomOpenBeforeShow();

            Show( checkLock );

            _CustomOpenAfterShow();

            return ( true );
        }
        else
        {
            Debug.Log("[GuiWindowManager.Open] target window is not set : gameObject.name = " + this.gameObject.name );
            
            return ( false );
        }
    }

    public bool Close()
    {
		return Close( true );
    }
    
    public bool Close( bool checkLock )
    {
		// если panel заблокирована
        if( ( true == checkLock ) && ( _locked == true ) )
        {
            return ( false );
        }

        if ( _isOpened == false )
        {
            _FireOpenEvent();
            return ( false );
        }

        if( targetWindow != null )
        {
            // _isOpened is cleared before Hide, so the event fired inside Hide already reports the
            // window as closed.
            _isOpened = false;

            _CustomCloseBeforeHide();

            Hide( checkLock );

            _CustomCloseAfterHide();

            return ( true );
        }
        else 
        {
            Debug.Log("[GuiWindowManager.Close] target window is not set");
            return ( false );
        }
    }
    
    private void _BaseInit()
    {
		_isOpened = initOpened;
        _isShown = initShown;
       
        // Subclasses use _Init to make the target match the initial state, since no show or hide
        // hook runs here.
        _Init();
    }
  
  	protected void OnOpen()
    {
        Open();
    }

    protected void OnClose()
    {
        Close();
    }
    
    // ---
    protected virtual bool _CheckLock()
    {
        return ( true );
    }

    protected virtual void _CustomOpenBeforeShow()
    {
    }

    protected virtual void _CustomOpenAfterShow()
    {
    }  

    protected virtual void _CustomCloseBeforeHide()
    {
    }  

    protected virtual void _CustomCloseAfterHide()
    {
    }
    
    protected virtual void _CustomHide()
    {
        // Deactivates the whole target hierarchy and also disables a UIPanel on the target object
        // if one is found.
        targetWindow.gameObject.SetActiveRecursively( false );

        UIPanel panel;
        if(Utils.GetValidatedComponent<UIPanel>(targetWindow.gameObject, out panel ))
        {
            panel.enabled = false;
        }
    }

    protected virtual void _CustomShow()
    {
        targetWindow.gameObject.SetActiveRecursively( true );

        UIPanel panel;
        if( Utils.GetValidatedComponent<UIPanel>( targetWindow.gameObject, out panel ) )
        {
            panel.enabled = true;
        }
    }    
    
    // ---
    private void _FireOpenEvent()
    {
        if( _onOpen != null )
        {
            _onOpen( _isOpened, _isShown );
        }

        // Also broadcasts through the game progress dispatcher, which needs
        // Service.GameService.instance to be set up.
        Service.GameService.instance.gameProgress.eventDispatcher.FireEvent( uiType, _isOpened, _isShown );
    }
    
    // --------------------------------------------------------------
    // функция Awake нужна UIPanel в потомках, для создания наследника UIPanel
	void Start () 
	{
		// Falls back to a TutorialController on the same GameObject when none is assigned.
		if( tutorialController == null )
			tutorialController = GetComponent<TutorialController>();
			
        _BaseInit();
	}

    protected virtual void _Init()
    {
    }
    
}
//------------------------------------------------------------------------------------------------------
