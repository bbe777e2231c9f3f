// Stand-in of NGUI (UI plug-in): UIWidget, the base of sprites and labels.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] Color _color = Color.white;
	[SerializeField] Pivot _pivot = Pivot.Center;
	[SerializeField] Material _material;

	Transform _trans;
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
		set
		{
			Color c = _color;
			c.a = value;
			color = c;
		}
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
		get
		{
			if (_trans == null)
			{
				_trans = transform;
			}
			return _trans;
		}
	}

	/// <summary>
	/// Size of the widget in its own local units (its transform scale turns it into pixels).
	/// </summary>
	public virtual Vector2 relativeSize
	{
		get { return Vector2.one; }
	}

	/// <summary>
	/// Offset of the widget's local rectangle from its transform, as a fraction of relativeSize:
	/// x in [-1, 0] from the left edge, y in [0, 1] from the top edge.
	/// </summary>
	public Vector2 pivotOffset
	{
		get
		{
			float x = (_pivot == Pivot.TopLeft || _pivot == Pivot.Left || _pivot == Pivot.BottomLeft) ? 0f
				: (_pivot == Pivot.TopRight || _pivot == Pivot.Right || _pivot == Pivot.BottomRight) ? -1f : -0.5f;
			float y = (_pivot == Pivot.TopLeft || _pivot == Pivot.Top || _pivot == Pivot.TopRight) ? 0f
				: (_pivot == Pivot.BottomLeft || _pivot == Pivot.Bottom || _pivot == Pivot.BottomRight) ? 1f : 0.5f;
			return new Vector2(x, y);
		}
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
