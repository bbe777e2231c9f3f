/*
 * Gives a tool a grid cell of its own in the scene, copied from the tool's grid item, that follows
 * the tool between its box and the player's hands. Init links the area to a tool once and hooks
 * the area onto the tool's inbox and in-hands states and onto the arrival events of its
 * DraggingController. Those handlers turn the cell and click input on while the tool is in hand
 * and off while it is in the box. A click while the player holds the tool returns the tool.
 * OnDestroy removes the hooks and destroys the cell only if Init completed the link.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Service;

public class ToolArea : MonoBehaviour
{
    public Tool tool;
    public GFieldItem baseGFieldItem;
    public GFieldItem gFieldItem;
    public MouseDispatcher standInputDispatcher;

    public tk2dSprite spriteShadow;
    public bool autoInitOnStart = true;
    /// <summary>
    /// Set on each inbox activation after the first, and cleared by the next arrival once the cell
    /// has been reparented.
    /// </summary>
    private bool _inboxActivated;
    private bool _inboxActivatedFirstTime = true;
    private bool _inited;

    /// <summary>
    /// Runs once per area, guarded by _inited. The link needs the tool, this area's grid item and a
    /// base grid item, which is taken from the tool when not assigned.
    /// </summary>
    public void Init(Tool baseTool)
    {
        if (_inited)
        {
            return;
        }
        _inited = true;

        if (baseTool != null && gFieldItem != null && baseGFieldItem == null)
            baseGFieldItem = baseTool.GetComponent<GFieldItem>();
        if (baseTool != null && gFieldItem != null && baseGFieldItem != null)
        {
            tool = baseTool;
            tool.toolArea = this;


            baseTool.inboxState.onStateActivate += InboxStateActivateHandler;
            baseTool.inboxState.onStateDeactivate += InboxStateDeactivateHandler;
            baseTool.inhandsState.onStateActivate += InhandsStateActivateHandler;
            DraggingController _toolDraggingController = baseTool.GetComponent<DraggingController>();
            if (_toolDraggingController != null)
            {
                // Arrival handlers go on the DraggingController; OnDestroy takes them off again.
                _toolDraggingController.onArrived += ArrivedHandler;
                _toolDraggingController.onCompleteArrive += CompleteArriveHandler;
            }
            baseTool.inhandsState.onStateDeactivate += InhandsStateDeactivateHandler;


            // Marks the copied cell as a tool-area cell before copying the base item's data into
            // it.
            gFieldItem._itemType = RawGField.GameCellType.ToolArea;
            baseGFieldItem.DublicateTo(gFieldItem);
            if (spriteShadow != null)
                spriteShadow.renderer.enabled = true;
        }
    }

	private void _AddHandlers()
	{
		if (standInputDispatcher == null)
			return;

		standInputDispatcher.onClick += ClickHandler;
	}

    private void ClickHandler(int mBtnIndex)
    {

        PlayerService playerService = PlayerService.instance;
        // Acts only when the player's hand slot for this tool's hand holds this tool.
        if (playerService.playerHands[System.Convert.ToInt32(tool.hand)] == tool)
        {
            TutorialQuestRenderer _tutorialQuestRenderer = QuestsService.instance.tutorialQuestRenderer;
            // Stays silent while the tutorial arrow is shown or when the return fails; the stand
            // animation plays only after a successful return.
            if ((_tutorialQuestRenderer != null && _tutorialQuestRenderer.isArrowShown) || !playerService.ReturnTool(tool.hand, false, false, false, tool.cachedTransform.position))
                return;
            playerService.taskController.PlayStandAnimation();
        }
    }

    private void InboxStateActivateHandler(AbstractState state)
    {
        // The first inbox activation only clears the first-time flag; later ones mark that the
        // cell must be reparented when the tool arrives.
        if (!_inboxActivatedFirstTime)
            _inboxActivated = true;
        else
            _inboxActivatedFirstTime = false;

        if (standInputDispatcher != null)
            standInputDispatcher.enabled = false;
    }
    private void InboxStateDeactivateHandler(AbstractState state)
    {
        // When the tool leaves the box, the cell is parented to the box object, and clicks are
        // accepted again.
        gFieldItem.cachedTransform.parent = tool.boxObject.transform;
        if (standInputDispatcher != null)
            standInputDispatcher.enabled = true;
    }
    private void InhandsStateActivateHandler(AbstractState state)
    {
        gFieldItem.enabled = true;
        gFieldItem.cachedTransform.localScale = Vector3.one;
        if (standInputDispatcher != null)
            standInputDispatcher.enabled = true;
        if (spriteShadow != null)
            spriteShadow.renderer.enabled = false;

        // Normalizing is started by name and waits one frame before it runs.
        StartCoroutine("_Normalize");
    }
    private void InhandsStateDeactivateHandler(AbstractState state)
    {
        gFieldItem.enabled = false;
        gFieldItem.cachedTransform.localScale = Vector3.one;
        if (standInputDispatcher != null)
            standInputDispatcher.enabled = false;
    }

    private void ArrivedHandler()
    {
        if (_inboxActivated)
        {
            _inboxActivated = false;
            // Brings the cell back under this area after a return to the box.
            gFieldItem.cachedTransform.parent = transform;
            gFieldItem.cachedTransform.localScale = Vector3.one;
        }
    }
    private void CompleteArriveHandler()
    {
        // After arrival completes, the cell is snapped onto the base grid item's position.
        gFieldItem.transform.position = baseGFieldItem.transform.position;
    }

    private IEnumerator _Normalize()
    {
        yield return null;
        gFieldItem.NormalizePosition(true);
    }

    private void Awake()
    {
        if (gFieldItem == null)
            gFieldItem = GetComponentInChildren<GFieldItem>();
        if (standInputDispatcher == null)
            standInputDispatcher = GetComponent<MouseDispatcher>();
        _AddHandlers();
    }
    private void Start()
    {
        // When no tool is assigned, the tool on the parent object is used, so an auto-started area
        // needs a parent.
        if (autoInitOnStart)
        {
            if (tool == null)
                tool = transform.parent.gameObject.GetComponent<Tool>();
            Init(tool);
        }
    }

    private void OnDestroy()
    {
        // Hooks and the cell are removed only when Init completed the link, so an area that was
        // never linked destroys nothing.
        if (tool != null && gFieldItem != null && baseGFieldItem != null && _inited)
        {
            tool.inboxState.onStateActivate -= InboxStateActivateHandler;
            tool.inboxState.onStateDeactivate -= InboxStateDeactivateHandler;
            tool.inhandsState.onStateActivate -= InhandsStateActivateHandler;
            tool.inhandsState.onStateDeactivate -= InhandsStateDeactivateHandler;

            DraggingController _toolDraggingController = tool.GetComponent<DraggingController>();
            if (_toolDraggingController != null)
            {
                _toolDraggingController.onArrived -= ArrivedHandler;
                _toolDraggingController.onCompleteArrive -= CompleteArriveHandler;
            }
            Destroy(gFieldItem.gameObject);
        }
    }
}
