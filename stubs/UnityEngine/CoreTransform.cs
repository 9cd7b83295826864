// Stand-in for the Unity engine: Transform and RectTransform, a real parent/child hierarchy with
// world and local position, rotation and scale (world = parent position + parent rotation * (parent scale * local)).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		private Vector3 _localPosition = Vector3.zero;
		private Quaternion _localRotation = Quaternion.identity;
		private Vector3 _localScale = Vector3.one;
		private Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();

		internal Transform() { }

		internal void MoveStateTo(Transform other)
		{
			other._localPosition = _localPosition;
			other._localRotation = _localRotation;
			other._localScale = _localScale;
			other._parent = _parent;
			if (_parent != null) _parent._children[_parent._children.IndexOf(this)] = other;
			other._children.AddRange(_children);
			foreach (Transform c in _children) c._parent = other;
			_children.Clear();
			_parent = null;
		}

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }

		public Vector3 TransformPoint(Vector3 local) { return position + rotation * Vector3.Scale(lossyScale, local); }

		public Vector3 InverseTransformPoint(Vector3 world)
		{
			Vector3 v = Quaternion.Inverse(rotation) * (world - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x != 0f ? v.x / s.x : 0f, s.y != 0f ? v.y / s.y : 0f, s.z != 0f ? v.z / s.z : 0f);
		}

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t._parent != null) t = t._parent;
				return t;
			}
		}

		public int childCount { get { return _children.Count; } }

		public Transform GetChild(int index) { return _children[index]; }

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == _parent) return;
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			if (_parent != null) _parent._children.Remove(this);
			_parent = parent;
			if (parent != null) parent._children.Add(this);
			else gameObject._scene = SceneManagement.SceneManager.GetActiveScene();
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
				_localScale = new Vector3(ps.x != 0f ? scale.x / ps.x : 0f, ps.y != 0f ? scale.y / ps.y : 0f, ps.z != 0f ? scale.z / ps.z : 0f);
			}
			bool isActive = gameObject.activeInHierarchy;
			if (isActive && !wasActive) Engine.Activate(gameObject);
			else if (!isActive && wasActive) Engine.Deactivate(gameObject);
		}

		public void DetachChildren()
		{
			foreach (Transform c in _children.ToArray()) c.SetParent(null, true);
		}

		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		/// <summary>
		/// The rect is always centred, as if the pivot were in the middle, while Unity places it by
		/// the pivot and, for stretched anchors, by the parent's size.
		/// </summary>
		public Rect rect { get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); } }
	}
}
