// Stand-in of NGUI (UI plug-in): UITable, laying its children out in rows and columns.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	/// <summary>
	/// Children per row; 0 puts them all in one row.
	/// </summary>
	public int columns = 0;
	public bool sorted = false;
	public bool hideInactive = true;

	/// <summary>
	/// Set to lay the table out again at the end of the frame.
	/// </summary>
	public bool repositionNow = false;

	protected List<Transform> mChildren = new List<Transform>();

	/// <summary>
	/// The active children to lay out, built while the list is empty.
	/// </summary>
	public virtual List<Transform> children
	{
		get
		{
			if (mChildren.Count == 0)
			{
				foreach (Transform child in transform)
				{
					if (child.gameObject.activeInHierarchy)
					{
						mChildren.Add(child);
					}
				}
			}
			return mChildren;
		}
	}

	public static int SortByName(Transform a, Transform b)
	{
		return string.Compare(a.name, b.name, System.StringComparison.Ordinal);
	}

	/// <summary>
	/// Places the children on a grid: each column as wide as its widest child, each row as tall as
	/// its tallest child, the first child's top left corner at the table's origin.
	/// </summary>
	public void Reposition()
	{
		mChildren.Clear();
		List<Transform> list = children;
		int count = list.Count;
		if (count == 0)
		{
			return;
		}

		int cols = (columns > 0) ? columns : count;
		int rows = (count + cols - 1) / cols;
		Vector3[] mins = new Vector3[count];
		Vector3[] maxs = new Vector3[count];
		float[] widths = new float[cols];
		float[] heights = new float[rows];

		for (int i = 0; i < count; i++)
		{
			_CalculateBounds(list[i], out mins[i], out maxs[i]);
			widths[i % cols] = Mathf.Max(widths[i % cols], maxs[i].x - mins[i].x);
			heights[i / cols] = Mathf.Max(heights[i / cols], maxs[i].y - mins[i].y);
		}

		float xOffset = 0f;
		float yOffset = 0f;
		for (int i = 0; i < count; i++)
		{
			int x = i % cols;
			int y = i / cols;
			if (x == 0)
			{
				xOffset = 0f;
				if (y > 0)
				{
					yOffset += heights[y - 1];
				}
			}

			Transform t = list[i];
			Vector3 pos = t.localPosition;
			pos.x = xOffset - mins[i].x;
			pos.y = -yOffset - maxs[i].y;
			t.localPosition = pos;

			xOffset += widths[x];
		}
	}

	void Start()
	{
		Reposition();
	}

	void LateUpdate()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>
	/// Bounds of the widgets under the child, in the child's local space scaled by its scale.
	/// </summary>
	static void _CalculateBounds(Transform root, out Vector3 min, out Vector3 max)
	{
		min = Vector3.zero;
		max = Vector3.zero;
		bool first = true;
		foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>())
		{
			Vector2 size = w.relativeSize;
			Vector2 offset = w.pivotOffset;
			float x0 = offset.x * size.x;
			float x1 = (offset.x + 1f) * size.x;
			float y0 = (offset.y - 1f) * size.y;
			float y1 = offset.y * size.y;
			Vector3[] corners = { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y0, 0f), new Vector3(x1, y1, 0f) };
			foreach (Vector3 corner in corners)
			{
				Vector3 v = root.InverseTransformPoint(w.cachedTransform.TransformPoint(corner));
				if (first)
				{
					min = v;
					max = v;
					first = false;
				}
				else
				{
					min = Vector3.Min(min, v);
					max = Vector3.Max(max, v);
				}
			}
		}
		min = Vector3.Scale(min, root.localScale);
		max = Vector3.Scale(max, root.localScale);
	}
}
