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
			set { SetParent(value, true); }
		}

		public void SetParent(Transform newParent)
		{
			SetParent(newParent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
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
			if (worldPositionStays) {
				this.position = position;
				this.rotation = rotation;
				Vector3 parentScale = (object)_parent != null ? _parent.lossyScale : Vector3.one;
				_localScale = new Vector3(_Divide(scale.x, parentScale.x), _Divide(scale.y, parentScale.y), _Divide(scale.z, parentScale.z));
			}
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
			return _children[index];
		}

		public IEnumerator GetEnumerator()
		{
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

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; (object)t != null; t = t._parent) {
				if ((object)t == parent) {
					return true;
				}
			}
			return false;
		}

		public void DetachChildren()
		{
			foreach (Transform child in _children.ToArray()) {
				child.parent = null;
			}
		}

		public int GetSiblingIndex()
		{
			return (object)_parent != null ? _parent._children.IndexOf(this) : 0;
		}

		public void SetAsFirstSibling()
		{
			if ((object)_parent != null) {
				_parent._children.Remove(this);
				_parent._children.Insert(0, this);
			}
		}

		public void SetAsLastSibling()
		{
			if ((object)_parent != null) {
				_parent._children.Remove(this);
				_parent._children.Add(this);
			}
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

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get {
				Matrix4x4 local = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
				return (object)_parent != null ? _parent.localToWorldMatrix * local : local;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = _localPosition + _localRotation * Vector3.Scale(_localScale, position);
			return (object)_parent != null ? _parent.TransformPoint(p) : p;
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = (object)_parent != null ? _parent.InverseTransformPoint(position) : position;
			p = Quaternion.Inverse(_localRotation) * (p - _localPosition);
			return new Vector3(_Divide(p.x, _localScale.x), _Divide(p.y, _localScale.y), _Divide(p.z, _localScale.z));
		}

		public Vector3 InverseTransformPoint(float x, float y, float z)
		{
			return InverseTransformPoint(new Vector3(x, y, z));
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 TransformDirection(float x, float y, float z)
		{
			return TransformDirection(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}

		public Vector3 TransformVector(Vector3 vector)
		{
			return TransformPoint(vector) - TransformPoint(Vector3.zero);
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
				position += TransformDirection(translation);
			}
		}

		public void Translate(float x, float y, float z)
		{
			Translate(new Vector3(x, y, z), Space.Self);
		}

		public void Translate(float x, float y, float z, Space relativeTo)
		{
			Translate(new Vector3(x, y, z), relativeTo);
		}

		public void Translate(Vector3 translation, Transform relativeTo)
		{
			position += (object)relativeTo != null ? relativeTo.TransformDirection(translation) : translation;
		}

		public void Rotate(Vector3 eulerAngles)
		{
			Rotate(eulerAngles, Space.Self);
		}

		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			Quaternion delta = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) {
				_localRotation = _localRotation * delta;
			} else {
				rotation = delta * rotation;
			}
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			Rotate(axis, angle, Space.Self);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			Quaternion delta = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self) {
				_localRotation = _localRotation * delta;
			} else {
				rotation = delta * rotation;
			}
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion delta = Quaternion.AngleAxis(angle, axis);
			position = point + delta * (position - point);
			rotation = delta * rotation;
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, Vector3.up);
		}

		public void LookAt(Transform target, Vector3 worldUp)
		{
			LookAt(target.position, worldUp);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 forward = worldPosition - position;
			if (forward.sqrMagnitude > 0f) {
				rotation = Quaternion.LookRotation(forward, worldUp);
			}
		}

		#endregion
	}
}
