// Stand-in of the Unity engine (UnityEngine): colliders, ray-cast hits and layers; nothing is simulated.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		private bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		/// <summary>
		/// The world box around the collider's local box.
		/// </summary>
		public Bounds bounds
		{
			get {
				Bounds local = _LocalBounds();
				Vector3 min = local.min, max = local.max;
				Bounds world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
				for (int i = 0; i < 8; i++) {
					world.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
				}
				return world;
			}
		}

		internal virtual Bounds _LocalBounds()
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal override Bounds _LocalBounds()
		{
			return new Bounds(Vector3.zero, size);
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
	}

	public struct LayerMask
	{
		private static readonly List<string> _names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		/// <summary>
		/// Layers are not written: a name not seen before gets the next free layer.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) {
				return -1;
			}
			int index = _names.IndexOf(layerName);
			if (index < 0 && _names.Count < 32) {
				_names.Add(layerName);
				index = _names.Count - 1;
			}
			return index;
		}
	}
}
