// Stand-in for UnityEngine (Unity 4.x engine): GameObject (components, activation, Find by name/path/tag).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool _self = true, _keep;

		/// <summary>
		/// Any string is kept here, while Unity throws when a tag that is not defined in its tag
		/// manager is set.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is kept here, while Unity takes only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public Transform transform { get; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { _go = this };
			comps.Add(transform);
			EngineLoop.all.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _self; } }
		public bool activeInHierarchy { get { return _self && (transform._parent == null || transform._parent._go.activeInHierarchy); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public void SetActive(bool value)
		{
			if (_self == value) return;
			bool was = activeInHierarchy;
			_self = value;
			if (was != activeInHierarchy) Cascade(value);
		}

		// This object and its self-active descendants became active (on) or inactive in the hierarchy.
		internal void Cascade(bool on)
		{
			// kids switched by this object's own OnEnable/OnDisable have had their cascade already
			var kids = transform._kids.Where(k => k._go._self).ToArray();
			foreach (var c in comps.ToArray())
				if (c is MonoBehaviour m && !m._dead)
				{
					if (on) m.Activate();
					else m.Deactivate();
				}
			foreach (var k in kids) if (k._go._self) k._go.Cascade(on);
		}

		public T AddComponent<T>() where T : Component { return (T)Add(typeof(T)); }

		Component Add(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null) Add(r.type);
			var c = (Component)Activator.CreateInstance(type);
			c._go = this;
			comps.Add(c);
			if (c is MonoBehaviour m && activeInHierarchy) m.Activate();
			return c;
		}

		public T GetComponent<T>() { return comps.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return comps.OfType<T>().ToArray(); }

		public Component GetComponent(Type type) { return comps.FirstOrDefault(type.IsInstanceOfType); }
		public Component GetComponent(string type) { return comps.FirstOrDefault(c => c.GetType().Name == type); }

		// Self first, then descendants; active objects only.
		public T GetComponentInChildren<T>() { return Tree(false).SelectMany(g => g.comps.OfType<T>()).FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Tree(includeInactive).SelectMany(g => g.comps.OfType<T>()).ToArray(); }

		IEnumerable<GameObject> Tree(bool inactive)
		{
			if (!inactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (var k in transform._kids.ToArray())
				foreach (var g in k._go.Tree(inactive)) yield return g;
		}

		// By name, or by path "a/b/c" from a root; active objects only.
		public static GameObject Find(string name)
		{
			var parts = name.Trim('/').Split('/');
			foreach (var g in EngineLoop.all)
			{
				if (!g.activeInHierarchy) continue;
				var t = g.transform;
				int i = parts.Length - 1;
				for (; i >= 0 && t != null && t.name == parts[i]; i--) t = t._parent;
				if (i < 0 && (parts.Length == 1 || t == null)) return g;
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives null, or an empty array below, in this stub, unlike
		/// Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

		public static GameObject[] FindGameObjectsWithTag(string tag) { return EngineLoop.all.Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
	}
}
