// Stand-in of NGUI (UI plug-in): NGUITools, static helpers for game objects.
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
		{
			go.SetActive(state);
		}
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	/// <summary>
	/// The component on the object itself or on its nearest parent that has one.
	/// </summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
		{
			return null;
		}
		Transform t = go.transform;
		while (t != null)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
			{
				return comp;
			}
			t = t.parent;
		}
		return null;
	}

	/// <summary>
	/// A copy of the prefab hung under the parent (when there is one) with no offset, turn or scale of its
	/// own, on the parent's layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject copy = (GameObject)Object.Instantiate(prefab);
		if (parent == null)
		{
			return copy;
		}
		copy.layer = parent.layer;
		Transform place = copy.transform;
		place.parent = parent.transform;
		place.localScale = Vector3.one;
		place.localRotation = Quaternion.identity;
		place.localPosition = Vector3.zero;
		return copy;
	}

	/// <summary>
	/// Puts the object and everything under it on the layer.
	/// </summary>
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
		{
			SetLayer(child.gameObject, layer);
		}
	}
}
