// Stand-in of the Unity engine (UnityEngine): Camera, with its projection between screen and world; it renders nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public sealed class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public Texture targetTexture;
		public bool isOrthoGraphic
		{
			get { return orthographic; }
			set { orthographic = value; }
		}

		/// <summary>
		/// The first enabled camera tagged "MainCamera" on an active object, or null.
		/// </summary>
		public static Camera main
		{
			get {
				foreach (Camera camera in allCameras) {
					if (camera.CompareTag("MainCamera")) {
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
		/// The camera rendering now; nothing renders here, so null.
		/// </summary>
		public static Camera current
		{
			get { return null; }
		}

		public static Camera[] allCameras
		{
			get {
				List<Camera> cameras = new List<Camera>();
				foreach (Object o in World.FindObjects(typeof(Camera), false)) {
					if (((Camera)o)._enabled) {
						cameras.Add((Camera)o);
					}
				}
				return cameras.ToArray();
			}
		}

		public static int allCamerasCount
		{
			get { return allCameras.Length; }
		}

		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}

		public float pixelWidth
		{
			get { return pixelRect.width; }
		}

		public float pixelHeight
		{
			get { return pixelRect.height; }
		}

		public float aspect
		{
			get { return pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; }
		}

		public Vector3 velocity
		{
			get { return Vector3.zero; }
		}

		#region Projection

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfHeight = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * position.z;
			Vector3 local = new Vector3((position.x * 2f - 1f) * halfHeight * aspect, (position.y * 2f - 1f) * halfHeight, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
			if (halfHeight == 0f) {
				return new Vector3(0.5f, 0.5f, local.z);
			}
			return new Vector3((local.x / (halfHeight * aspect) + 1f) * 0.5f, (local.y / halfHeight + 1f) * 0.5f, local.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
			return new Ray(near, far - near);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}

		#endregion

		public void Render()
		{
		}

		public void CopyFrom(Camera other)
		{
			orthographic = other.orthographic;
			orthographicSize = other.orthographicSize;
			fieldOfView = other.fieldOfView;
			nearClipPlane = other.nearClipPlane;
			farClipPlane = other.farClipPlane;
			depth = other.depth;
			cullingMask = other.cullingMask;
			backgroundColor = other.backgroundColor;
			clearFlags = other.clearFlags;
			rect = other.rect;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}
	}
}
