// Stand-in for UnityEngine (Unity 4.x engine): Object (fake null, Destroy, Instantiate, Find), Component, Behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int ids;
		internal int _id = ++ids;
		internal bool _dead;
		string _name = "";

		public virtual string name { get { return _name; } set { _name = value; } }

		public int GetInstanceID() { return _id; }

		static bool IsNull(Object o) { return (object)o == null || o._dead; }

		public static bool operator ==(Object a, Object b)
		{
			if ((object)a == null || (object)b == null) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object o) { return o is Object x ? this == x : o == null && IsNull(this); }

		public override int GetHashCode() { return _id; }

		internal Object Copy()
		{
			var x = (Object)MemberwiseClone();
			x._id = ++ids;
			x._dead = false;
			return x;
		}

		// Destroyed at the end of the current frame, or now when called outside a frame.
		public static void Destroy(Object obj)
		{
			if (IsNull(obj)) return;
			if (EngineLoop.inFrame) { if (!EngineLoop.doomed.Contains(obj)) EngineLoop.doomed.Add(obj); }
			else Kill(obj);
		}

		/// <summary>
		/// allowDestroyingAssets is ignored here and Kill runs at once on any object, whereas Unity
		/// refuses to destroy an asset unless that argument is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { Kill(obj); }

		internal static void Kill(Object o)
		{
			if (IsNull(o)) return;
			if (o is GameObject g) KillTree(g);
			else if (o is Component c)
			{
				// Destroying a Transform returns here without any message, whereas Unity logs an
				// error and keeps it.
				if (c is Transform) return;
				KillComp(c, c._go.activeInHierarchy);
				c._go.comps.Remove(c);
			}
			else o._dead = true;
		}

		static void KillTree(GameObject g)
		{
			bool act = g.activeInHierarchy;
			foreach (var c in g.comps.ToArray()) KillComp(c, act);
			foreach (var k in g.transform._kids.ToArray()) KillTree(k._go);
			g.transform._parent?._kids.Remove(g.transform);
			g._dead = true;
			EngineLoop.all.Remove(g);
		}

		static void KillComp(Component c, bool act)
		{
			if (c is MonoBehaviour m)
			{
				m.StopAllCoroutines();
				m.CancelInvoke();
				if (m._awoke)
				{
					if (act && m.enabled) m.Call(Msg.OnDisable);
					m.Call(Msg.OnDestroy);
				}
			}
			c._dead = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var g = target as GameObject ?? (target as Component)?._go;
			if (g != null) g.transform.root._go._keep = true;
		}

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		// Live components (or GameObjects) of that type on active objects; the array is of that type.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (var g in EngineLoop.all)
			{
				if (!g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) found.Add(g);
				found.AddRange(g.comps.Where(type.IsInstanceOfType));
			}
			var a = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
			return (Object[])a;
		}

		public static Object Instantiate(Object original) { return Clone(original, null, Quaternion.identity); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }

		// A deep copy of the object tree; references inside the tree point at the copies.
		static Object Clone(Object o, Vector3? pos, Quaternion rot)
		{
			var src = o as GameObject ?? (o as Component)?._go;
			if (src == null)
			{
				var x = o.Copy();
				x.name = o.name + "(Clone)";
				return x;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var g = CopyTree(src, null, map);
			g.name = src.name + "(Clone)";
			g.transform.localPosition = pos ?? src.transform.position;
			g.transform.localRotation = pos.HasValue ? rot : src.transform.rotation;
			foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)).ToArray()) Remap(c, map);
			if (g._self) g.Cascade(true);
			return map[o];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, _self = src._self };
			Transform t = g.transform, st = src.transform;
			map[src] = g;
			map[st] = t;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			if (parent != null) { t._parent = parent; parent._kids.Add(t); }
			foreach (var c in src.comps)
			{
				if (c is Transform) continue;
				var n = (Component)c.Copy();
				n._go = g;
				(n as MonoBehaviour)?.Fresh();
				g.comps.Add(n);
				map[c] = n;
			}
			foreach (var k in st._kids) CopyTree(k._go, t, map);
			return g;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		// Every field (base classes too): tree references redirected, lists/arrays copied, events dropped.
		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			var type = c.GetType();
			if (!fieldCache.TryGetValue(type, out var fields))
			{
				var l = new List<FieldInfo>();
				for (var t = type; t != typeof(Object); t = t.BaseType)
					l.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
				fieldCache[type] = fields = l.ToArray();
			}
			foreach (var f in fields)
			{
				var v = f.GetValue(c);
				if (v is Object o) { if (!Serialized(f)) f.SetValue(c, null); else if (map.TryGetValue(o, out var n)) f.SetValue(c, n); }
				else if (v is Delegate) f.SetValue(c, null);
				else if (v is Array || v is IList && v.GetType().IsGenericType) f.SetValue(c, CopyList((IList)v, map));
			}
		}

		// As Unity copies only serialized fields, the game's private ones without [SerializeField] start unset in a copy.
		static bool Serialized(FieldInfo f)
		{
			return f.IsPublic && !f.IsNotSerialized || f.DeclaringType.Assembly == typeof(Object).Assembly || f.IsDefined(typeof(SerializeField), true);
		}

		static IList CopyList(IList l, Dictionary<Object, Object> map)
		{
			var n = l is Array a ? Array.CreateInstance(a.GetType().GetElementType(), a.Length) : (IList)Activator.CreateInstance(l.GetType());
			for (int i = 0; i < l.Count; i++)
			{
				var e = l[i];
				if (e is Object o && map.TryGetValue(o, out var m)) e = m;
				if (n is Array) n[i] = e;
				else n.Add(e);
			}
			return n;
		}
	}

	public class Component : Object
	{
		internal GameObject _go;

		public override string name { get { return _go.name; } set { _go.name = value; } }
		public GameObject gameObject { get { return _go; } }
		public Transform transform { get { return _go.transform; } }
		public string tag { get { return _go.tag; } set { _go.tag = value; } }
		public Camera camera { get { return _go.camera; } }
		public Collider collider { get { return _go.collider; } }
		public Renderer renderer { get { return _go.renderer; } }
		public Rigidbody rigidbody { get { return _go.rigidbody; } }

		public T GetComponent<T>() { return _go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return _go.GetComponents<T>(); }
		public Component GetComponent(Type type) { return _go.GetComponent(type); }
		public Component GetComponent(string type) { return _go.GetComponent(type); }
		public T GetComponentInChildren<T>() { return _go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _go.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		bool _on = true;

		// Toggling calls OnEnable/OnDisable on an awakened MonoBehaviour of an active object.
		public bool enabled
		{
			get { return _on; }
			set
			{
				if (_on == value) return;
				_on = value;
				if (this is MonoBehaviour m && m._awoke && _go.activeInHierarchy) m.Call(value ? Msg.OnEnable : Msg.OnDisable);
			}
		}
	}
}
