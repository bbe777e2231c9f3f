/*
 * Base behaviour for tips attached to game objects. Visibility goes through the show property,
 * which calls _Show; on showing with the modified flag set, it refreshes the view through
 * _UpdateView, which clears the flag. _Show scales the tip to normal, mirrored or almost-zero size
 * and activates or deactivates the hierarchy. HideOnEnable defers a hide to the next Update.
 */
using UnityEngine;

public class GOTips : MonoBehaviour
{
	public Transform cachedTransform
	{
		get
		{
			if (this._cachedTransform == null)
			{
				this._cachedTransform = base.transform;
			}
			return this._cachedTransform;
		}
	}

	/// <summary>
	/// The base model holds nothing: get returns null and set is ignored, and subclasses keep their
	/// own typed model.
	/// </summary>
	public virtual GODataModel model
	{
		get
		{
			return null;
		}
		set
		{
		}
	}

	public Vector3 baseArrowScale
	{
		get
		{
			return this._baseArrowScale;
		}
		set
		{
			this._baseArrowScale = value;
		}
	}

	public bool isShown
	{
		get
		{
			return this._isShown;
		}
	}

	public virtual bool show
	{
		get
		{
			return this._goShown;
		}
		set
		{
			this._Show(value);
			if (value && this._modified)
			{
				this._UpdateView();
			}
			this._goShown = value;
		}
	}

	protected bool modified
	{
		get
		{
			return this._modified;
		}
		set
		{
			this._modified = value;
		}
	}

	public virtual void AddHandlers()
	{
	}

	public virtual void RemoveHandlers()
	{
	}

	public virtual void ShowTips()
	{
		this.show = true;
		this._isShown = true;
	}

	public virtual void HideTips()
	{
		this.show = false;
		this._isShown = false;
	}

	public virtual void Init()
	{
		this.AddHandlers();
	}

	public void HideOnEnable()
	{
		this._hideOnEnable = true;
	}

	protected virtual void _UpdateView()
	{
		this._modified = false;
	}

	protected virtual void _Show(bool visible)
	{
		if (visible)
		{
			// Needs a grandparent transform. When that transform is mirrored on x, the tip mirrors
			// itself too, so the two flips cancel (-1 times -1 is 1) and the tip is not shown
			// reversed.
			if (this.cachedTransform.parent.parent.localScale.x == -1f)
			{
				this.cachedTransform.localScale = new Vector3(-1f, 1f, 1f);
			}
			else
			{
				this.cachedTransform.localScale = Vector3.one;
			}
		}
		else
		{
			// Shrunk to almost zero as well as being deactivated.
			this.cachedTransform.localScale = GuiWindowManager.__vectorAlmostZero;
		}
		base.gameObject.SetActiveRecursively(visible);
	}

	private void Update()
	{
		// Update runs only while the object is active; _Show(false) deactivates it, so the
		// deferred hide happens once.
		if (!this._hideOnEnable)
		{
			return;
		}
		this._Show(false);
		this._hideOnEnable = false;
	}

	public UISprite spriteBackground;

	public UISprite spriteArrow;

	public TipsSector tipsSector;

	private bool _isShown;

	protected bool _goShown;

	private Vector3 _baseArrowScale;

	private bool _hideOnEnable;

	private bool _modified;

	private Transform _cachedTransform;
}
