// Stand-in of the Unity engine (UnityEngine): Camera, with its projection between screen and world; it renders nothing.
using System;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>
		/// The first enabled camera tagged "MainCamera" on an active object, or null.
		/// </summary>
		public static Camera main
		{
			get {
				foreach (Object o in World.FindObjects(typeof(Camera), false)) {
					Camera camera = (Camera)o;
					if (camera._enabled && camera.tag == "MainCamera") {
						return camera;
					}
				}
				return null;
			}
		}

		public static Camera mainCamera
		{
			get { return main; }
		}

		/// <summary>
		/// The camera rendering now, or else the last one that rendered (null before any has).
		/// </summary>
		public static Camera current
		{
			get { return _current; }
		}

		internal static Camera _current;

		#region Projection

		private Rect _PixelRect()
		{
			return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
		}

		/// <summary>
		/// Half the height of the view at distance z (z is ignored when orthographic).
		/// </summary>
		private float _HalfHeight(float z)
		{
			return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
		}

		/// <summary>
		/// A screen point in pixels, z being the distance in front of the camera, to the world.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect r = _PixelRect();
			float aspect = r.height > 0f ? r.width / r.height : 1f;
			float vx = (position.x - r.x) / r.width, vy = (position.y - r.y) / r.height;
			float halfHeight = _HalfHeight(position.z);
			Vector3 local = new Vector3((vx * 2f - 1f) * halfHeight * aspect, (vy * 2f - 1f) * halfHeight, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Rect r = _PixelRect();
			float aspect = r.height > 0f ? r.width / r.height : 1f;
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = _HalfHeight(local.z);
			if (halfHeight == 0f) {
				return new Vector3(r.center.x, r.center.y, local.z);
			}
			float vx = (local.x / (halfHeight * aspect) + 1f) * 0.5f, vy = (local.y / halfHeight + 1f) * 0.5f;
			return new Vector3(r.x + vx * r.width, r.y + vy * r.height, local.z);
		}

		#endregion
	}
}
