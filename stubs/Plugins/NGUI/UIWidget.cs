// Stand-in of NGUI (UI plug-in): UIWidget, the base of sprites and labels.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	/// <summary>
	/// The point of the widget its transform stands on: the middle of its top edge, or its centre.
	/// </summary>
	public enum Pivot
	{
		Top,
		Center,
	}

	[SerializeField] Color _color = Color.white;
	[SerializeField] Pivot _pivot = Pivot.Center;
	[SerializeField] Material _material;

	protected bool mChanged = true;

	public Color color
	{
		get { return _color; }
		set
		{
			if (_color != value)
			{
				_color = value;
				mChanged = true;
			}
		}
	}

	public float alpha
	{
		get { return _color.a; }
		set { color = new Color(_color.r, _color.g, _color.b, value); }
	}

	public Pivot pivot
	{
		get { return _pivot; }
		set
		{
			if (_pivot != value)
			{
				_pivot = value;
				mChanged = true;
			}
		}
	}

	public virtual Material material
	{
		get { return _material; }
	}

	public Transform cachedTransform
	{
		get { return transform; }
	}

	/// <summary>
	/// Size of the widget in its own local units (its transform scale turns it into pixels).
	/// </summary>
	public virtual Vector2 relativeSize
	{
		get { return Vector2.one; }
	}

	/// <summary>
	/// Where the widget's local rectangle starts from its transform, as a fraction of relativeSize: half
	/// its width to the left, and half its height up for the centre pivot.
	/// </summary>
	public Vector2 pivotOffset
	{
		get { return new Vector2(-0.5f, (_pivot == Pivot.Top) ? 0f : 0.5f); }
	}

	public virtual void MarkAsChanged()
	{
		mChanged = true;
	}

	/// <summary>
	/// Applies pending changes; returns whether anything had changed since the last call.
	/// </summary>
	public virtual bool OnUpdate()
	{
		bool changed = mChanged;
		mChanged = false;
		return changed;
	}

	/// <summary>
	/// Puts the widget on whole pixels.
	/// </summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = cachedTransform.localPosition;
		cachedTransform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z);
		mChanged = true;
	}
}
