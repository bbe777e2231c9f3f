/*
 * Drives a tooltip from mouse events in stages. Hover starts a delay, then the tip is created
 * through the GUI factory and an auto-hide timer starts. Mouse exit, a click or the start of a
 * drag schedules a delayed release back to the factory's Tips recycler. Only one stage runs at a
 * time, because each transition first calls StopAllCoroutines. In _Awake the MouseDispatcher is
 * found or added, and _Start subscribes to its hover and click events.
 */
using System.Collections;
using UnityEngine;

public class TipsManager : EventDispatcher
{
    public GameObject parentObject;
    private TipsDefinition _tipsDefinition;
	private Tips _tips;
    public MouseDispatcher mouseDispatcher;
   
    //-------------------------------------------------
    public void SetTipsDefinition( TipsDefinition tipsDefinition )
    {
        _tipsDefinition = tipsDefinition;

        // If no tooltip object exists yet, the new definition is simply used when one is next
        // created, and a null one stops the pending show.
        if( _tips != null )
        {
            if( _tipsDefinition != null )
            {
                // A visible tip is refreshed in place with the new definition; a null definition
                // releases it instead.
                Service.GuiService.instance.guiFactory.UpdateTipsData( _tipsDefinition, _tips );
            }
            else
            {
                _ReleaseTips();
            }
        }
        else if( _tipsDefinition == null )
        {
            // With no tip yet, a null definition cancels a pending show, whose coroutine would
            // read the definition.
            StopAllCoroutines();
        }
    }

    //-------------------------------------------------
    private void HoverHandler(bool isOver)
    {
        // Hover is ignored while the inherited isAllowedUpdate is false.
        if (!isAllowedUpdate)
        {
            return;
        }

        if (isOver)
        {
            // No tip is started while the shared data reports a drag in progress.
            if (_sharedData != null && _sharedData.dragging) 
            {
                return;
            }
			// Re-entering cancels any pending hide or auto-hide and restarts the appear delay.
			StopAllCoroutines();
            if( _tipsDefinition != null )
            {
				StartCoroutine( "_ShowTips" );
            }
        }
        else
        {
            StopAllCoroutines();
            if (_tips != null)
            {
                // The hide delay is scheduled only when a tip exists; otherwise stopping the
                // coroutines is enough.
                StartCoroutine("_HideTips");
            }
        }
    }

    //------------------
    private void ClickHandler(int mBtnIndex)
    {
        // A click is handled like the mouse leaving.
        HoverHandler(false);
    }

    //------------------
    protected override void OnResolveSharedData(SharedData sharedData)
    {
        // The handler is removed from the previous shared data before the base class replaces it,
        // so no subscription is left on an old instance.
        if (_sharedData != null && _sharedData.onDraggingChanged != null)
        {
            _sharedData.onDraggingChanged -= OnDraggingChanged;
        }

        base.OnResolveSharedData(sharedData);

        if (sharedData != null)
        {
            sharedData.onDraggingChanged += OnDraggingChanged;
        }
    }

    //------------------
    private void OnDraggingChanged(bool isDragging)
    {
        if (isDragging)
        {
            HoverHandler(false);
        }
    }

    //-------------------------------------------------
    private void _GetTips()
    {
        if( _tips == null )
        {
            // An existing tip is reused; a new one is created only after the previous one was
            // released.
            _tips = Service.GuiService.instance.guiFactory.GetTips(_tipsDefinition, parentObject);
        }
        else 
        {
            // уже есть созданный объект
        }
    }
    
    private void _ReleaseTips()
    {
		StopAllCoroutines(); // останавливаем корутину для показа тинсов перед release, если был hover, а объект ещё не создан

        if( _tips != null )
        {
            // The object goes back to the factory under the Tips recycler type, and the reference
            // is cleared so the next show asks the factory again.
            Service.GuiService.instance.guiFactory.ReleaseObject(_tips.gameObject, Service.RecyclerTypes.Tips);
            _tips = null;
        }
        else 
        {
            // уже освобожден
        }
    }   
  
    //----------------------------------------------------------
    private IEnumerator _ShowTips() // 1-й этап - показать
    {
        // Example: appearMouseEnterTime 0.5 waits half a second before the tip is created.
        yield return StartCoroutine(_Timer(0.0f, _tipsDefinition.appearMouseEnterTime));
        _GetTips();
        // Auto-hide releases the tip after autoDisappearMouseEnterTime even while the pointer
        // stays over it.
        StartCoroutine("_AutoHideTips");
    }

    private IEnumerator _HideTips() // 4-й этап - скрыть
    {
        yield return StartCoroutine(_Timer(0.0f, _tipsDefinition.disappearMouseExitTime));
        _ReleaseTips();
    }

    private IEnumerator _AutoHideTips() // 2-й этап - ожидание автоскрытия
    {
        yield return StartCoroutine(_Timer(0.0f, _tipsDefinition.autoDisappearMouseEnterTime));
        _ReleaseTips();
    }
   
    //------------------
    private IEnumerator _Timer(float startTime, float endTime)
    {
        // Every caller passes startTime 0, so this waits endTime seconds.
        yield return new WaitForSeconds(endTime - startTime);
    }
    
    //----------------------------------------------------------
    protected override void _Awake()
    {
        base._Awake();

        // The definition comes from this GameObject by default; SetTipsDefinition can replace it
        // later.
        _tipsDefinition = GetComponent<TipsDefinition>();
        if (mouseDispatcher == null)
        {
            mouseDispatcher = GetComponent<MouseDispatcher>();
        }

        if (mouseDispatcher == null)
        {
            mouseDispatcher = gameObject.AddComponent<MouseDispatcher>();
            Debug.Log("[TipsManager] aut add mouse dispatcher");
        }
    }

    protected override void _Start()
    {
        base._Start();

        if (mouseDispatcher == null)
        {
            return;
        }
        // Subscribing in _Start relies on _Awake having found or added a dispatcher.
        mouseDispatcher.onHover += new MouseDispatcher.HoverHandler(HoverHandler);
        mouseDispatcher.onClick += new MouseDispatcher.ClickHandler(ClickHandler);
    }
}
