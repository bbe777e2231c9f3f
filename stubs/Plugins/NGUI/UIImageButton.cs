// Stand-in of NGUI (UI plug-in): UIImageButton, a button switching its sprite on hover and press.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;

	protected virtual void OnEnable()
	{
		if (target != null)
		{
			target.spriteName = normalSprite;
		}
	}

	/// <summary>
	/// Without a target set, the first sprite found under the button is taken.
	/// </summary>
	void Awake()
	{
		if (target == null)
		{
			target = GetComponentInChildren<UISprite>();
		}
	}

	void OnHover(bool isOver)
	{
		_Show(isOver ? hoverSprite : normalSprite);
	}

	void OnPress(bool pressed)
	{
		_Show(pressed ? pressedSprite : normalSprite);
	}

	/// <summary>
	/// While the button is on, the target shows the named sprite, put on whole pixels.
	/// </summary>
	void _Show(string sprite)
	{
		if (!enabled || target == null)
		{
			return;
		}
		target.spriteName = sprite;
		target.MakePixelPerfect();
	}
}
