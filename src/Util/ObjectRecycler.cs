using UnityEngine;
using System.Collections.Generic;

namespace Util
{
	/// <summary>
	/// Pool of copies of one prefab: nextFree hands out an inactive copy, or a new one when none is
	/// left, and FreeObject takes a copy back and hides it.
	/// </summary>
	public class ObjectRecycler
	{
		private GameObject _prefab;
		private List<GameObject> _free = new List<GameObject>();

		public ObjectRecycler(GameObject prefab) : this(prefab, 0)
		{
		}

		/// <summary>
		/// Makes count copies at once.
		/// </summary>
		public ObjectRecycler(GameObject prefab, int count)
		{
			_prefab = prefab;
			for (int i = 0; i < count; i++)
			{
				GameObject go = Object.Instantiate(_prefab) as GameObject;
				go.active = false;
				_free.Add(go);
			}
		}

		/// <summary>
		/// The copy comes back active. Copies destroyed while in the pool (a scene change) are
		/// skipped.
		/// </summary>
		public GameObject nextFree
		{
			get
			{
				GameObject go = null;
				while (_free.Count > 0 && go == null)
				{
					go = _free[_free.Count - 1];
					_free.RemoveAt(_free.Count - 1);
				}
				if (go == null)
				{
					go = Object.Instantiate(_prefab) as GameObject;
				}
				go.active = true;
				return go;
			}
		}

		public void FreeObject(GameObject go)
		{
			go.active = false;
			_free.Add(go);
		}

		public void FreeObject(GameObject go, Transform parent)
		{
			go.transform.parent = parent;
			FreeObject(go);
		}
	}
}
