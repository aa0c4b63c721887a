// Stand-in for the UnityEngine core (not served): objects, game objects with components, the
// transform tree, math types and a frame loop (EngineLoop.Step) that the example host drives.
// Destroyed objects compare equal to null, as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
	public enum FindObjectsSortMode { None, InstanceID }
	public enum FindObjectsInactive { Exclude, Include }

	public partial class Object : Il2CppInterop.Runtime.InteropTypes.Il2CppObjectBase
	{
		internal bool destroyed;
		public string name { get; set; } = "";
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() => (int)Pointer;

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;
		public override bool Equals(object other) => other is Object o ? this == o : other == null && this == null;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name;

		/// <summary>
		/// Both overloads destroy at once and the delay is ignored; Unity defers Destroy to the end
		/// of the frame, or until the delay has passed.
		/// </summary>
		public static void Destroy(Object obj) => DestroyImmediate(obj);
		public static void Destroy(Object obj, float delay) => DestroyImmediate(obj);
		public static void DestroyImmediate(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go) go.DestroyObject();
			else if (obj is Component c) c.DestroyComponent();
			else obj.destroyed = true;
		}
		/// <summary>
		/// Does nothing here, so EngineLoop.Reset still destroys the object; Unity keeps it across
		/// scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsByType<T>(FindObjectsSortMode.None);
		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => FindObjectsByType<T>(includeInactive ? FindObjectsInactive.Include : FindObjectsInactive.Exclude, FindObjectsSortMode.None);
		public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => FindObjectsByType<T>(FindObjectsInactive.Exclude, sortMode);
		public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode sortMode) where T : Object
		{
			// sortMode is ignored; results follow creation order in GameObject.All.
			var all = GameObject.All.Where(g => inactive == FindObjectsInactive.Include || g.activeInHierarchy);
			if (typeof(GameObject).IsAssignableFrom(typeof(T))) return all.OfType<T>().ToArray();
			return all.SelectMany(g => g.components).OfType<T>().Where(c => c != null).ToArray();
		}
	}

	public partial class GameObject : Object
	{
		internal static readonly List<GameObject> All = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		private bool activeSelfValue = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) { this.name = name; All.Add(this); AddComponent<Transform>(); }
		public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public bool activeSelf => activeSelfValue;
		public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Only flips the flag; unlike Unity, no OnEnable or OnDisable runs, and the same holds
		/// when Behaviour.enabled is set.
		/// </summary>
		public void SetActive(bool value) => activeSelfValue = value;

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type, true);
			component.gameObject = this;
			component.name = name;
			// A RectTransform takes the place of the plain transform.
			if (component is Transform && components.Count > 0) components[0] = component;
			else components.Add(component);
			// Awake runs here even when the object is inactive, and no OnEnable follows; Unity
			// delays Awake until the object is first active.
			EngineLoop.Invoke(component, "Awake");
			if (component is Behaviour) EngineLoop.Starting.Add(component);
			return component;
		}
		public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
		public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy).SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
		public T GetComponentInParent<T>() { for (var t = transform; t != null; t = t.parent) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; } return default; }

		public static GameObject Find(string name) => All.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			// The primitive gets no mesh and no collider here; Unity fills the MeshFilter with the
			// built-in shape and adds a matching collider.
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			return go;
		}

		internal void DestroyObject()
		{
			if (destroyed) return;
			foreach (var child in transform.children.ToList()) child.gameObject.DestroyObject();
			foreach (var c in components.ToList()) c.DestroyComponent();
			destroyed = true;
			All.Remove(this);
			transform.SetParent(null);
		}
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public partial class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
		internal void DestroyComponent()
		{
			if (destroyed) return;
			EngineLoop.Invoke(this, "OnDestroy");
			destroyed = true;
		}
	}

	public partial class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
		public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
	}

	public class Coroutine
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal float waitUntil;
		internal bool done;
		internal MonoBehaviour owner;
	}
	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction { public WaitForSeconds(float seconds) { Seconds = seconds; } public float Seconds { get; } }

	public partial class MonoBehaviour : Behaviour
	{
		public MonoBehaviour() { }
		public MonoBehaviour(IntPtr pointer) { }
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { owner = this };
			co.stack.Push(routine);
			EngineLoop.Coroutines.Add(co);
			EngineLoop.Advance(co);
			return co;
		}
	}

	/// <summary>The frame loop: Start, Update, LateUpdate and OnGUI on live behaviours, then coroutines.</summary>
	public static class EngineLoop
	{
		internal static readonly List<Component> Starting = new List<Component>();
		internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		public static int FrameCount { get; private set; }

		internal static void Invoke(object target, string method)
		{
			var m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (m == null) return;
			try { m.Invoke(target, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		/// <summary>Runs one frame of <paramref name="deltaTime"/> seconds.</summary>
		public static void Step(float deltaTime = 1f / 60f)
		{
			Time.deltaTime = deltaTime;
			Time.unscaledDeltaTime = deltaTime;
			Time.time += deltaTime;
			Time.unscaledTime += deltaTime;
			Time.realtimeSinceStartup += deltaTime;
			Time.frameCount = ++FrameCount;
			foreach (var c in Starting.ToList()) { if (c == null) { Starting.Remove(c); continue; } if (!((Behaviour)c).isActiveAndEnabled) continue; Starting.Remove(c); Invoke(c, "Start"); }
			var live = GameObject.All.ToList().SelectMany(g => g.components.ToList()).OfType<Behaviour>().ToList();
			foreach (var name in new[] { "Update", "LateUpdate", "OnGUI" })
				foreach (var b in live) if (b != null && b.isActiveAndEnabled && !Starting.Contains(b)) Invoke(b, name);
			// Coroutines resume after LateUpdate and OnGUI here; in Unity a coroutine that yields
			// null resumes after Update and before LateUpdate.
			foreach (var co in Coroutines.ToList()) if (Time.time >= co.waitUntil) Advance(co);
			Coroutines.RemoveAll(c => c.done);
		}

		internal static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				// Only a destroyed owner ends the coroutine; Unity also stops coroutines when the
				// owner's game object is deactivated.
				if (co.owner == null || co.stack.Count == 0) { co.done = true; return; }
				var top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.done = true; return; }
				if (!moved) { co.stack.Pop(); continue; }
				switch (top.Current)
				{
					case IEnumerator nested: co.stack.Push(nested); continue;
					case WaitForSeconds wait: co.waitUntil = Time.time + wait.Seconds; return;
					// Any other yielded value, such as null or a WaitForEndOfFrame, resumes on the
					// next Step here; Unity gives WaitForEndOfFrame and WaitForFixedUpdate their
					// own points in the frame.
					default: co.waitUntil = 0; return;
				}
			}
		}

		/// <summary>Destroys every object, as a scene unload with no survivors would.</summary>
		public static void Reset()
		{
			foreach (var g in GameObject.All.ToList()) g.DestroyObject();
			Starting.Clear();
			Coroutines.Clear();
		}
	}

	public static partial class Time
	{
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float deltaTime { get; internal set; } = 1f / 60f;
		public static float unscaledDeltaTime { get; internal set; } = 1f / 60f;
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static partial class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);
		public static void LogError(object message) => Console.WriteLine("[Error] " + message);
		public static void LogException(Exception exception) => Console.WriteLine("[Exception] " + exception);
	}

	public partial class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		private Transform parentValue;
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get => parentValue; set => SetParent(value); }
		public void SetParent(Transform newParent) => SetParent(newParent, true);
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			var pos = position; var rot = rotation;
			parentValue?.children.Remove(this);
			parentValue = newParent;
			newParent?.children.Add(this);
			if (worldPositionStays) { position = pos; rotation = rot; }
		}
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (var part in n.Split('/')) { t = t.children.FirstOrDefault(c => c.name == part || c.gameObject.name == part); if (t == null) return null; }
			return t;
		}
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
		internal IEnumerable<Transform> SelfAndDescendants() => new[] { this }.Concat(children.ToList().SelectMany(c => c.SelfAndDescendants()));

		public Quaternion rotation
		{
			get => parentValue == null ? localRotation : parentValue.rotation * localRotation;
			set => localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
		}
		public Vector3 position
		{
			get => parentValue == null ? localPosition : parentValue.TransformPoint(localPosition);
			set => localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value);
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var local = Quaternion.Inverse(rotation) * (p - position);
			var s = lossyScale;
			return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
		}
		public void LookAt(Vector3 worldPosition) { var d = worldPosition - position; if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d); }
		public void LookAt(Transform target) => LookAt(target.position);
	}

	public partial class RectTransform : Transform
	{
		/// <summary>
		/// These values are only stored and never move localPosition or size anything, unlike
		/// Unity, where a RectTransform's anchors and anchoredPosition drive its layout.
		/// </summary>
		public Vector2 anchoredPosition { get; set; }
		public Vector2 sizeDelta { get; set; }
		public Vector2 anchorMin { get; set; }
		public Vector2 anchorMax { get; set; }
		public Vector2 pivot { get; set; }
	}
}
