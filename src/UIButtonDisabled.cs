/*
 * Extends an image button with a disabled state and a selected state, each shown by its own
 * sprites. Disable clears selection, shows the disabled sprite and turns off the box collider;
 * Enable shows the normal sprite and turns the collider back on. While disabled, OnEnable, Select,
 * hover and press all return early, so the disabled sprite stays in place. When selected, hover
 * and press use the selected variants and fall back to the selected sprite rather than the normal
 * one.
 */
using UnityEngine;

public class UIButtonDisabled : UIImageButton
{
	public BoxCollider boxCollider;
	public string disabledSprite;
	public string selectedSprite;
	public string hoverSelectedSprite;
	public string pressedSelectedSprite;

	bool _disabled;
	bool _selected;
	
	public bool disabled
	{
		get { return _disabled; }
		private set
		{
			if (_disabled != value) 
			{
				_disabled = value;
			}
		}
	}
	
	public bool selected
	{
		get { return _selected; }
		private set
		{
			if (_selected != value) 
			{
				_selected = value;
			}
		}
	}
	
	protected override void OnEnable()
	{
		if (disabled)
		{
			return;
		}
		
		base.OnEnable();
	}
	
	public void Disable()
	{
		selected = false;
		disabled = true;
		
		target.spriteName = disabledSprite;
		target.MakePixelPerfect();
		boxCollider.enabled = false;
	}
	
	public void Enable()
	{
		// Showing the normal sprite matches the selected flag, since Disable already cleared it.
		disabled = false;
		
		target.spriteName = normalSprite;
		target.MakePixelPerfect();
		boxCollider.enabled =true;		
	}
	
	public void Select( bool isSelected )
	{
		if (disabled)
		{
			return;
		}
		
		selected = isSelected;

		target.spriteName = selected ? selectedSprite : normalSprite;
		target.MakePixelPerfect();
	}
	
	void OnHover (bool isOver)
	{
		if (disabled)
		{
			return;
		}
		
		if (enabled && target != null)
		{
			string hoverSpriteName = (selected) ? hoverSelectedSprite : hoverSprite;
			string normalSpriteName = (selected) ? selectedSprite : normalSprite;
			
			// Set the sprite directly
			target.spriteName = isOver ? hoverSpriteName : normalSpriteName;
			target.MakePixelPerfect();
		}
	}
	void OnPress (bool pressed)
	{
		if (disabled)
		{
			return;
		}
		
		if (enabled && target != null)
		{
			string pressedSpriteName = (selected) ? pressedSelectedSprite : pressedSprite;
			string normalSpriteName = (selected) ? selectedSprite : normalSprite;
			
			target.spriteName = pressed ? pressedSpriteName : normalSpriteName;
			target.MakePixelPerfect();
		}
	}
	
	void Awake()
	{
		// Replaces any collider set in the inspector with this object's own; Disable and Enable
		// need it to be non-null.
		boxCollider = GetComponent<BoxCollider> ();
	}
}
