// Stand-in of the Unity engine (UnityEngine): Transform, the place of a GameObject in the hierarchy and in space.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		private Vector3 _localPosition = Vector3.zero;
		private Quaternion _localRotation = Quaternion.identity;
		private Vector3 _localScale = Vector3.one;

		internal Transform()
		{
		}

		#region Hierarchy

		public Transform parent
		{
			get { return _parent; }
			set { _SetParent(value); }
		}

		/// <summary>
		/// Keeps the world position, rotation and scale, as Unity's parent setter does.
		/// </summary>
		private void _SetParent(Transform newParent)
		{
			if ((object)newParent == _parent) {
				return;
			}
			for (Transform t = newParent; (object)t != null; t = t._parent) {
				if ((object)t == this) {
					Debug.LogError("Cannot make a transform a child of itself.");
					return;
				}
			}
			Vector3 position = this.position;
			Quaternion rotation = this.rotation;
			Vector3 scale = lossyScale;
			World.ChangeActivation(_gameObject, () => {
				if ((object)_parent != null) {
					_parent._children.Remove(this);
				}
				_parent = newParent;
				if ((object)newParent != null) {
					newParent._children.Add(this);
				}
			});
			this.position = position;
			this.rotation = rotation;
			Vector3 parentScale = (object)_parent != null ? _parent.lossyScale : Vector3.one;
			_localScale = new Vector3(_Divide(scale.x, parentScale.x), _Divide(scale.y, parentScale.y), _Divide(scale.z, parentScale.z));
		}

		private static float _Divide(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		public Transform root
		{
			get {
				Transform t = this;
				while ((object)t._parent != null) {
					t = t._parent;
				}
				return t;
			}
		}

		public int childCount
		{
			get { return _children.Count; }
		}

		public int GetChildCount()
		{
			return _children.Count;
		}

		public Transform GetChild(int index)
		{
			// An index out of range throws the list's ArgumentOutOfRangeException here, where
			// Unity throws a UnityException.
			return _children[index];
		}

		public IEnumerator GetEnumerator()
		{
			// This walks a copy of the child list, so reparenting children inside a foreach still
			// visits each of them. Unity's enumerator reads the live children by index, where
			// moving children out during the loop skips some.
			return _children.ToArray().GetEnumerator();
		}

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/')) {
				Transform next = null;
				foreach (Transform child in t._children) {
					if (child.name == part) {
						next = child;
						break;
					}
				}
				if ((object)next == null) {
					return null;
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		#endregion

		#region Local space

		public Vector3 localPosition
		{
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return _localRotation; }
			set { _localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return _localScale; }
			set { _localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return _localRotation.eulerAngles; }
			set { _localRotation = Quaternion.Euler(value); }
		}

		#endregion

		#region World space

		public Vector3 position
		{
			get { return (object)_parent != null ? _parent.TransformPoint(_localPosition) : _localPosition; }
			set { _localPosition = (object)_parent != null ? _parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return (object)_parent != null ? _parent.rotation * _localRotation : _localRotation; }
			set { _localRotation = (object)_parent != null ? Quaternion.Inverse(_parent.rotation) * value : value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return (object)_parent != null ? Vector3.Scale(_parent.lossyScale, _localScale) : _localScale; }
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = _localPosition + _localRotation * Vector3.Scale(_localScale, position);
			return (object)_parent != null ? _parent.TransformPoint(p) : p;
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = (object)_parent != null ? _parent.InverseTransformPoint(position) : position;
			p = Quaternion.Inverse(_localRotation) * (p - _localPosition);
			return new Vector3(_Divide(p.x, _localScale.x), _Divide(p.y, _localScale.y), _Divide(p.z, _localScale.z));
		}

		#endregion

		#region Moves

		public void Translate(Vector3 translation)
		{
			Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.World) {
				position += translation;
			} else {
				position += rotation * translation;
			}
		}

		public void Translate(float x, float y, float z)
		{
			Translate(new Vector3(x, y, z), Space.Self);
		}

		public void LookAt(Transform target)
		{
			_LookAt(target.position, Vector3.up);
		}

		private void _LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 forward = worldPosition - position;
			if (forward.sqrMagnitude > 0f) {
				rotation = Quaternion.LookRotation(forward, worldUp);
			}
		}

		#endregion
	}
}
