// Stand-in of the Unity engine (UnityEngine): Rect, Bounds and Ray.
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

		public Rect(Rect source) : this(source._x, source._y, source._width, source._height)
		{
		}

		public static Rect MinMaxRect(float left, float top, float right, float bottom)
		{
			return new Rect(left, top, right - left, bottom - top);
		}

		public float x { get { return _x; } set { _x = value; } }
		public float y { get { return _y; } set { _y = value; } }
		public float width { get { return _width; } set { _width = value; } }
		public float height { get { return _height; } set { _height = value; } }
		public float xMin { get { return _x; } set { float xMax = this.xMax; _x = value; _width = xMax - _x; } }
		public float yMin { get { return _y; } set { float yMax = this.yMax; _y = value; _height = yMax - _y; } }
		public float xMax { get { return _x + _width; } set { _width = value - _x; } }
		public float yMax { get { return _y + _height; } set { _height = value - _y; } }
		public float left { get { return _x; } }
		public float right { get { return _x + _width; } }
		public float top { get { return _y; } }
		public float bottom { get { return _y + _height; } }

		public Vector2 position
		{
			get { return new Vector2(_x, _y); }
			set { _x = value.x; _y = value.y; }
		}

		public Vector2 size
		{
			get { return new Vector2(_width, _height); }
			set { _width = value.x; _height = value.y; }
		}

		public Vector2 center
		{
			get { return new Vector2(_x + _width / 2f, _y + _height / 2f); }
			set { _x = value.x - _width / 2f; _y = value.y - _height / 2f; }
		}

		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public bool Contains(Vector3 point)
		{
			return Contains(new Vector2(point.x, point.y));
		}

		public bool Overlaps(Rect other)
		{
			return other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;
		}

		public static bool operator ==(Rect a, Rect b)
		{
			return a._x == b._x && a._y == b._y && a._width == b._width && a._height == b._height;
		}

		public static bool operator !=(Rect a, Rect b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return other is Rect && this == (Rect)other;
		}

		public override int GetHashCode()
		{
			return _x.GetHashCode() ^ (_width.GetHashCode() << 2) ^ (_y.GetHashCode() >> 2) ^ (_height.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", _x, _y, _width, _height);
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

		public Vector3 center { get { return _center; } set { _center = value; } }
		public Vector3 extents { get { return _extents; } set { _extents = value; } }
		public Vector3 size { get { return _extents * 2f; } set { _extents = value * 0.5f; } }
		public Vector3 min { get { return _center - _extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return _center + _extents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			_extents = (max - min) * 0.5f;
			_center = min + _extents;
		}

		public void Encapsulate(Vector3 point)
		{
			SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
		}

		public void Encapsulate(Bounds bounds)
		{
			Encapsulate(bounds.min);
			Encapsulate(bounds.max);
		}

		public void Expand(float amount)
		{
			_extents += new Vector3(amount, amount, amount) * 0.5f;
		}

		public void Expand(Vector3 amount)
		{
			_extents += amount * 0.5f;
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

		public float SqrDistance(Vector3 point)
		{
			Vector3 closest = Vector3.Max(min, Vector3.Min(max, point));
			return (closest - point).sqrMagnitude;
		}

		public bool IntersectRay(Ray ray)
		{
			float distance;
			return IntersectRay(ray, out distance);
		}

		/// <summary>
		/// Slab test; the distance is 0 when the ray starts inside.
		/// </summary>
		public bool IntersectRay(Ray ray, out float distance)
		{
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			Vector3 lo = min, hi = max;
			for (int i = 0; i < 3; i++) {
				float o = ray.origin[i], d = ray.direction[i];
				if (Math.Abs(d) < 1e-8f) {
					if (o < lo[i] || o > hi[i]) {
						distance = 0f;
						return false;
					}
					continue;
				}
				float t1 = (lo[i] - o) / d, t2 = (hi[i] - o) / d;
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			if (far < Math.Max(near, 0f)) {
				distance = 0f;
				return false;
			}
			distance = Math.Max(near, 0f);
			return true;
		}

		public static bool operator ==(Bounds a, Bounds b)
		{
			return a._center == b._center && a._extents == b._extents;
		}

		public static bool operator !=(Bounds a, Bounds b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return other is Bounds && _center.Equals(((Bounds)other)._center) && _extents.Equals(((Bounds)other)._extents);
		}

		public override int GetHashCode()
		{
			return _center.GetHashCode() ^ (_extents.GetHashCode() << 2);
		}

		public override string ToString()
		{
			return "Center: " + _center + ", Extents: " + _extents;
		}
	}

	public struct Ray
	{
		private Vector3 _origin;
		private Vector3 _direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			_origin = origin;
			_direction = direction.normalized;
		}

		public Vector3 origin { get { return _origin; } set { _origin = value; } }
		public Vector3 direction { get { return _direction; } set { _direction = value.normalized; } }

		public Vector3 GetPoint(float distance)
		{
			return _origin + _direction * distance;
		}

		public override string ToString()
		{
			return "Origin: " + _origin + ", Dir: " + _direction;
		}
	}
}
