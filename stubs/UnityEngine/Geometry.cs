// Stand-in of the Unity engine (UnityEngine): Rect and Bounds.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Rect
	{
		private float _x;
		private float _y;
		private float _width;
		private float _height;

		public Rect(float x, float y, float width, float height)
		{
			_x = x;
			_y = y;
			_width = width;
			_height = height;
		}

		/// <summary>
		/// This stub gives these values no setters, while Unity's Rect lets x, y, width, height and
		/// the min and max edges be assigned.
		/// </summary>
		public float x { get { return _x; } }
		public float y { get { return _y; } }
		public float width { get { return _width; } }
		public float height { get { return _height; } }
		public float xMin { get { return _x; } }
		public float yMin { get { return _y; } }
		public float xMax { get { return _x + _width; } }
		public float yMax { get { return _y + _height; } }

		public Vector2 center
		{
			get { return new Vector2(_x + _width / 2f, _y + _height / 2f); }
		}

		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public bool Contains(Vector3 point)
		{
			return Contains(new Vector2(point.x, point.y));
		}

		public static bool operator ==(Rect a, Rect b)
		{
			return a._x == b._x && a._y == b._y && a._width == b._width && a._height == b._height;
		}

		public static bool operator !=(Rect a, Rect b)
		{
			return !(a == b);
		}
	}

	[Serializable]
	public struct Bounds
	{
		private Vector3 _center;
		private Vector3 _extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			_center = center;
			_extents = size * 0.5f;
		}

		/// <summary>
		/// This stub gives center and extents no setters, while Unity's Bounds lets them be
		/// assigned.
		/// </summary>
		public Vector3 center { get { return _center; } }
		public Vector3 extents { get { return _extents; } }
		public Vector3 min { get { return _center - _extents; } }
		public Vector3 max { get { return _center + _extents; } }

		public void Encapsulate(Vector3 point)
		{
			Vector3 lo = Vector3.Min(min, point), hi = Vector3.Max(max, point);
			_extents = (hi - lo) * 0.5f;
			_center = lo + _extents;
		}

		public bool Contains(Vector3 point)
		{
			Vector3 lo = min, hi = max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
		}

		public bool Intersects(Bounds bounds)
		{
			Vector3 lo = min, hi = max, olo = bounds.min, ohi = bounds.max;
			return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
		}
	}
}
