// Stand-in for UnityEngine (Unity 4.x engine): Transform (hierarchy, local and world position/rotation/scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _kids = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		internal Transform() { }

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }

		// World = parent's TRS applied to the local values, up the hierarchy.
		public Vector3 position
		{
			get { return _parent == null ? lp : _parent.Point(lp); }
			set { lp = _parent == null ? value : _parent.InvPoint(value); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? lr : _parent.rotation * lr; }
			set { lr = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		internal Vector3 Lossy { get { return _parent == null ? ls : Vector3.Scale(_parent.Lossy, ls); } }

		internal Vector3 Point(Vector3 p)
		{
			var v = lp + lr * Vector3.Scale(ls, p);
			return _parent == null ? v : _parent.Point(v);
		}

		Vector3 InvPoint(Vector3 w)
		{
			if (_parent != null) w = _parent.InvPoint(w);
			return Div(Quaternion.Inverse(lr) * (w - lp), ls);
		}

		static Vector3 Div(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}

		// Unity 4: keeps the world position, rotation and scale; the child goes last.
		public Transform parent
		{
			get { return _parent; }
			set
			{
				bool was = _go.activeInHierarchy;
				Vector3 wp = position, ws = Lossy;
				Quaternion wr = rotation;
				_parent?._kids.Remove(this);
				_parent = value;
				value?._kids.Add(this);
				position = wp;
				rotation = wr;
				localScale = value == null ? ws : Div(ws, value.Lossy);
				if (was != _go.activeInHierarchy) _go.Cascade(!was);
			}
		}

		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public int childCount { get { return _kids.Count; } }
		public Transform GetChild(int index) { return _kids[index]; }

		// Direct child by name, or a path "a/b".
		public Transform FindChild(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
			{
				t = t._kids.Find(k => k.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public void LookAt(Vector3 worldPosition)
		{
			var d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d);
		}

		public void Rotate(Vector3 eulerAngles) { lr = lr * Quaternion.Euler(eulerAngles); }

		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

		public IEnumerator GetEnumerator() { return _kids.ToArray().GetEnumerator(); }
	}
}
