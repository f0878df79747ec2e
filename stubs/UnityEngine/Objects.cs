// Stand-in for the engine's object model: Object, GameObject, Component, Transform, Behaviour and
// MonoBehaviour. A destroyed or missing object tests false; messages are found by name.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objName;
		public virtual string name { get => objName; set => objName = value; }

		static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		public static implicit operator bool(Object o) => Alive(o);
		public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object other ? this == other : base.Equals(o);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name;

		/// <summary>Destroys a GameObject (with its children) or a component at the end of the frame, or t seconds later.</summary>
		public static void Destroy(Object obj, float t = 0) => Engine.Destroy(obj, t);

		/// <summary>Keeps a root object, with its children, through scene loads; as in the engine, a child is not kept.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go && go.transform.parent == null) go.keep = true;
			else Debug.Log("DontDestroyOnLoad only works for root GameObjects");
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keep;
		bool active = true;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; }
		public GameObject gameObject => this;

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			transform = new Transform();
			transform.owner = this;
			components.Add(transform);
			Engine.objects.Add(this);
			if (Engine.building) Engine.built.Add(this);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) Engine.HierarchyActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.owner = this;
			components.Add(c);
			if (c is Behaviour b && !Engine.building && activeInHierarchy) Engine.Wake(b);
			return c;
		}

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in components)
				if (c is T t && !c.destroyed) return t;
			return null;
		}

		public T GetComponentInChildren<T>() where T : class => transform.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class => transform.GetComponentsInChildren<T>(includeInactive);

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws a
		/// UnityException.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.objects)
				if (go.tag == tag && go.activeInHierarchy) return go;
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject owner;
		public GameObject gameObject => owner;
		public Transform transform => owner?.transform;
		public override string name { get => owner?.name; set { if (owner != null) owner.name = value; } }
		public string tag => owner.tag;
		public T GetComponent<T>() where T : class => owner.GetComponent<T>();
		public T GetComponentInChildren<T>() where T : class => transform.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class => transform.GetComponentsInChildren<T>(includeInactive);
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		internal bool awoken, started, onEnableSent;
		public bool enabled
		{
			get => isEnabled;
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (owner == null || Engine.building || !owner.activeInHierarchy || !awoken) return;
				if (value) { onEnableSent = true; Engine.Send(this, "OnEnable"); }
				else if (onEnableSent) { onEnableSent = false; Engine.Send(this, "OnDisable"); }
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<(string method, float due)> invokes = new List<(string, float)>();
		internal readonly List<(string name, IEnumerator routine)> coroutines = new List<(string, IEnumerator)>();

		/// <summary>Calls the named method once Time.time has moved on by time seconds.</summary>
		public void Invoke(string methodName, float time) => invokes.Add((methodName, Time.time + time));
		public void CancelInvoke(string methodName) => invokes.RemoveAll(i => i.method == methodName);

		public Coroutine StartCoroutine(string methodName)
		{
			var routine = Engine.Call(this, methodName) as IEnumerator;
			return routine == null ? null : StartCoroutine(routine, methodName);
		}

		public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			// The first part runs at once, up to its first yield.
			if (Engine.Step(routine)) coroutines.Add((methodName, routine));
			return new Coroutine();
		}

		public void StopCoroutine(string methodName) => coroutines.RemoveAll(c => c.name == methodName);
	}

	public sealed class Coroutine { }

	public sealed class Transform : Component, IEnumerable
	{
		Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get => parentT;
			set
			{
				// The engine refuses a parent that is the transform itself or one of its children.
				for (Transform t = value; t != null; t = t.parentT)
					if (ReferenceEquals(t, this)) { Debug.Log("Transform can't become its own parent: " + name); return; }
				Vector3 pos = position;
				Quaternion rot = rotation;
				bool was = owner.activeInHierarchy;
				parentT?.children.Remove(this);
				parentT = value;
				parentT?.children.Add(this);
				position = pos;
				rotation = rot;
				if (was != owner.activeInHierarchy) Engine.HierarchyActiveChanged(owner, !was);
			}
		}

		public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		Vector3 LocalToParent(Vector3 p) => localPosition + localRotation * Vector3.Scale(localScale, p);
		public Vector3 TransformPoint(Vector3 p) => parentT == null ? LocalToParent(p) : parentT.TransformPoint(LocalToParent(p));
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentT != null) p = parentT.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
		}
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

		public Vector3 position
		{
			get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
			set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentT == null ? localRotation : parentT.rotation * localRotation;
			set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
		public void Translate(Vector3 v) => position += rotation * v;
		public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
		public void Rotate(Vector3 e) => Rotate(e.x, e.y, e.z);
		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 point)
		{
			Vector3 d = point - position;
			if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, Vector3.up);
		}

		public Transform FindChild(string n) => children.Find(c => c.name == n);
		/// <summary>
		/// This stub looks only among direct children for an exact name, whereas Unity's
		/// Transform.Find also follows a slash-separated path down several levels.
		/// </summary>
		public Transform Find(string n) => FindChild(n);

		public new T GetComponentInChildren<T>() where T : class
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>The object's own components first, then its descendants' in hierarchy order.</summary>
		public new T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
		{
			var found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}

		void Collect<T>(List<T> found, bool includeInactive) where T : class
		{
			if (!includeInactive && !owner.activeInHierarchy) return;
			foreach (Component c in owner.components)
				if (c is T t && !c.destroyed) found.Add(t);
			foreach (Transform child in children) child.Collect(found, includeInactive);
		}
	}
}
