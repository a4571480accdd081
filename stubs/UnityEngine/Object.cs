// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform and Instantiate
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal string objName;
		internal bool destroyed;

		public string name {
			get { Component c = this as Component; return (object)c != null ? ((object)c.go != null ? c.go.objName : null) : objName; }
			set { Component c = this as Component; if ((object)c != null) c.go.objName = value; else objName = value; }
		}

		internal static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		// As in Unity, a destroyed object equals null.
		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Engine.Destroy(obj); }

		// Keeps a root object (and everything under it) when Application.LoadLevel replaces the scene.
		public static void DontDestroyOnLoad(Object obj) {
			GameObject g = obj as GameObject ?? ((Component)obj).gameObject;
			g.keep = true;
		}

		public static Object Instantiate(Object original) { return Clone(original, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }

		// Deep copy of the object, its children and components; references into the original lead into the copy.
		static Object Clone(Object original, bool placed, Vector3 pos, Quaternion rot) {
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<GameObject> made = new List<GameObject>();
			GameObject copy = CopyTree(src, null, map, made);
			copy.objName = src.objName + "(Clone)";
			foreach (KeyValuePair<Object, Object> kv in map) {
				Component from = kv.Key as Component;
				if ((object)from != null && !(from is Transform))
					CopyFields(from, (Component)kv.Value, map);
			}
			Engine.all.AddRange(made);
			if (placed) {
				copy.transform.localPosition = pos;
				copy.transform.localRotation = rot;
			}
			if (copy.activeInHierarchy)
				Engine.Refresh(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject g, Transform parent, Dictionary<Object, Object> map, List<GameObject> made) {
			GameObject c = new GameObject(g.objName, false);
			c.active = g.active;
			Transform t = c.transform, o = g.transform;
			map[g] = c;
			map[o] = t;
			t.lpos = o.lpos; t.lrot = o.lrot; t.lscale = o.lscale;
			if ((object)parent != null) {
				t.par = parent;
				parent.children.Add(t);
			}
			made.Add(c);
			foreach (Component oc in g.comps) {
				if (oc is Transform || oc.destroyed) continue;
				Component nc = (Component)Activator.CreateInstance(oc.GetType(), true);
				c.Attach(nc);
				map[oc] = nc;
				Behaviour ob = oc as Behaviour;
				if ((object)ob != null) ((Behaviour)nc).on = ob.on;
			}
			foreach (Transform ch in o.children)
				if (!ch.go.destroyed) CopyTree(ch.go, t, map, made);
			return c;
		}

		// Every instance field of the component's own classes, up to the engine's base classes.
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
			// Unity's Instantiate copies only serialized fields and deep-copies nested
			// serializable classes, leaving other fields at their defaults; this copies every
			// instance field, public or private, builds new arrays and List<T> with their entries
			// remapped, and shares any other reference, such as a dictionary or plain class
			// instance, with the original.
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(to, Remap(f.GetValue(from), map));
		}

		static object Remap(object v, Dictionary<Object, Object> map) {
			Object o = v as Object;
			if ((object)o != null) {
				Object m;
				return map.TryGetValue(o, out m) ? m : o;
			}
			Array a = v as Array;
			if (a != null) {
				if (a.Rank != 1) return a.Clone();
				Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Remap(a.GetValue(i), map), i);
				return r;
			}
			if (v != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
				IList l = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v) l.Add(Remap(e, map));
				return l;
			}
			return v;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> comps = new List<Component>();
		internal bool active = true, keep;
		readonly Transform tr;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool register) {
			objName = name;
			tr = new Transform();
			Attach(tr);
			if (register) Engine.all.Add(this);
		}

		internal void Attach(Component c) {
			c.go = this;
			comps.Add(c);
		}

		public Transform transform { get { return tr; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && ((object)tr.par == null || tr.par.go.activeInHierarchy); } }

		public void SetActive(bool value) {
			if (value == active || destroyed) return;
			active = value;
			Engine.Refresh(this);
		}

		public T GetComponent<T>() where T : Component {
			foreach (Component c in comps) {
				T t = c as T;
				if ((object)t != null && !c.destroyed) return t;
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component {
			List<T> r = new List<T>();
			foreach (Component c in comps) {
				T t = c as T;
				if ((object)t != null && !c.destroyed) r.Add(t);
			}
			return r.ToArray();
		}

		public T AddComponent<T>() where T : Component {
			T c = (T)Activator.CreateInstance(typeof(T), true);
			Attach(c);
			Engine.RefreshComp(c);
			return c;
		}

		public void SendMessage(string method) { Engine.Send(this, method, false, null); }
		public void SendMessage(string method, object value) { Engine.Send(this, method, true, value); }
		public void BroadcastMessage(string method) { Engine.Broadcast(this, method, false, null); }
		public void BroadcastMessage(string method, object value) { Engine.Broadcast(this, method, true, value); }
	}

	public class Component : Object {
		internal GameObject go;
		internal bool awoken, isOn, started;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public void BroadcastMessage(string method) { go.BroadcastMessage(method); }
	}

	public class Behaviour : Component {
		internal bool on = true;
		public bool enabled {
			get { return on; }
			set {
				if (on == value) return;
				on = value;
				if ((object)go != null) Engine.RefreshComp(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		public void StartCoroutine(IEnumerator routine) { Engine.StartCoroutine(this, routine); }
		public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component {
		internal Transform par;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 lpos, lscale = Vector3.one;
		internal Quaternion lrot = Quaternion.identity;

		public Vector3 localPosition { get { return lpos; } set { lpos = value; } }
		public Vector3 localScale { get { return lscale; } set { lscale = value; } }
		public Quaternion localRotation { get { return lrot; } set { lrot = value; } }
		public Vector3 localEulerAngles { set { lrot = Quaternion.Euler(value); } }

		Vector3 lossyScale { get { return (object)par == null ? lscale : Vector3.Scale(par.lossyScale, lscale); } }
		public Quaternion rotation { get { return (object)par == null ? lrot : Quaternion.Mul(par.rotation, lrot); } }

		public Vector3 position {
			get { return (object)par == null ? lpos : par.position + Quaternion.Rotate(par.rotation, Vector3.Scale(par.lossyScale, lpos)); }
			set {
				if ((object)par == null) { lpos = value; return; }
				Vector3 d = Quaternion.Rotate(Quaternion.Inverse(par.rotation), value + par.position * -1f), s = par.lossyScale;
				lpos = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
			}
		}

		// Keeps the local values, as the scripts expect.
		public Transform parent {
			get { return par; }
			set {
				if ((object)value == par) return;
				if ((object)par != null) Engine.RemoveRef(par.children, this);
				// Unity's parent setter keeps the world position, rotation and scale by changing
				// the local values; here only the link changes, so the object's world placement
				// moves with the new parent.
				par = value;
				if ((object)value != null) value.children.Add(this);
				Engine.Refresh(go);
			}
		}

		public Transform root { get { Transform t = this; while ((object)t.par != null) t = t.par; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public Transform Find(string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				Transform f = null;
				foreach (Transform c in t.children)
					if (c.go.objName == part) { f = c; break; }
				if ((object)f == null) return null;
				t = f;
			}
			return t;
		}
	}
}
