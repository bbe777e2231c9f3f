/*
 * Shows a sprite cursor in place of the system cursor for the rotate and drag modes, and moves it
 * to the last touch position every frame. The spriteCursor property loads the cursor prefab on
 * first use and sets _inited once a tk2dSprite is found. Start forces that load, and SetCursor and
 * Update do nothing until it succeeds. SetCursor picks a sprite by name and hides the system
 * cursor; any other type brings back the system cursor and hides the sprite.
 */
using UnityEngine;

public class CursorManager : MonoBehaviour
{
    public string cursorPrefabName = "cursor.prefab";

    public string rotateSpriteName;
    public string dragSpriteName;

    public float zOffset = 2000.0f;
	
	private CursorTypes _currentCursorType;
	private GameObject _goCursor;
	private tk2dSprite _spriteCursor;
    private bool _inited = false;

    public tk2dSprite spriteCursor
    {
        get
        {
            if (_spriteCursor == null)
            {
                // Loading runs only while the sprite is null, so a failed load is tried again on
                // every access.
                _goCursor = Service.ResourcesService.instance.resourceManager.LoadFromResources(cursorPrefabName) as GameObject;
                _inited = Utils.GetValidatedComponent<tk2dSprite>(_goCursor, out _spriteCursor);
            }

            return _spriteCursor;
        }
    }
    public void SetCursor(CursorTypes type) 
    {
        if (!_inited)
        {
            return;
        }

        _currentCursorType = type;

        switch (type)
        {
            case CursorTypes.Rotate:
                {
                    _SetCursor(rotateSpriteName);
                } break;

            case CursorTypes.Drag:
                {
                    _SetCursor(dragSpriteName);
                } break;

            default:
                {
                    Screen.showCursor = true;

                    spriteCursor.renderer.enabled = false;
                } break;
        }
    }

    private void _SetCursor(string spriteName)
    {
        if (spriteCursor == null)
        {
            return;
        }

        Screen.showCursor = false;

        spriteCursor.spriteId = spriteCursor.GetSpriteIdByName(spriteName);

        spriteCursor.renderer.enabled = true;
    }

	#region Unity events

    private void Awake()
    {
	    Service.GameService.instance.cursorManager = this;
    }	
    
    // Use this for initialization
	private void Start()
    {
        _inited = spriteCursor != null;
	}
	
	// Update is called once per frame
	private void Update()
    {
        if (_currentCursorType == CursorTypes.Default || !_inited)
        {
            return;
        }

        // The z from ScreenToWorldPoint is replaced with -zOffset, which is -2000 with the default
        // value.
        Vector3 _worldPos = Camera.mainCamera.ScreenToWorldPoint(UICamera.lastTouchPosition);
        _worldPos.z = -zOffset;
        
        _goCursor.transform.localPosition = _worldPos;
	}

    #endregion
}
