// Stand-in for Unity's object model (Unity is not available here): Object, GameObject, Component,
// Behaviour, MonoBehaviour and Transform, with the active state, messages and coroutines that the
// game's scripts rely on. The frame loop itself is driven by StandIn.Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objName;

		public virtual string name { get { return objName; } set { objName = value; } }

		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Uses the short type name, so a GameObject named Cube prints as "Cube (GameObject)".
		/// Unity uses the full type name and prints "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj, float t = 0f)
		{
			if (!IsNull(obj))
				Engine.DestroyLater(obj, t);
		}

		/// <summary>
		/// Has an empty body here, so the call does nothing. In Unity it keeps the object alive
		/// when a new scene is loaded.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone(original, position, rotation); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Engine.Objects)
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					return go;
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c))
						return c;
			}
			return null;
		}

		internal Object MemberwiseCopy() { return (Object)MemberwiseClone(); }
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		Transform trans;

		public GameObject(string name, params Type[] componentTypes)
		{
			this.name = name;
			bool rect = componentTypes.Contains(typeof(RectTransform));
			trans = rect ? new RectTransform() : new Transform();
			trans.gameObject = this;
			components.Add(trans);
			Engine.Register(this);
			foreach (Type t in componentTypes)
				if (t != typeof(RectTransform) && t != typeof(Transform))
					AddComponent(t);
		}

		public Transform transform { get { return trans; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy { get { return !destroyed && activeSelfValue && (trans.parent == null || trans.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (value == activeSelfValue)
				return;
			bool wasActive = activeInHierarchy;
			activeSelfValue = value;
			bool nowActive = activeInHierarchy;
			if (!wasActive && nowActive)
				Engine.Activate(this);
			else if (wasActive && !nowActive)
				Engine.Deactivate(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform))
			{
				if (trans is RectTransform)
					return trans;
				RectTransform rt = new RectTransform();
				rt.CopyFrom(trans);
				components[components.IndexOf(trans)] = rt;
				trans = rt;
				return rt;
			}
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy)
				Engine.Wake(c);
			return c;
		}

		public T GetComponent<T>() { return trans.GetComponent<T>(); }
		public T[] GetComponents<T>() { return trans.GetComponents<T>(); }
		public T[] GetComponentsInParent<T>() { return trans.GetComponentsInParent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return trans.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return trans.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName, object value = null) { Engine.SendMessage(this, methodName, value); }
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, started;

		public GameObject gameObject { get { return go; } internal set { go = value; } }
		public Transform transform { get { return go == null ? null : go.transform; } }
		public override string name { get { return go == null ? base.name : go.name; } set { if (go != null) go.name = value; else base.name = value; } }

		public T GetComponent<T>()
		{
			foreach (Component c in go.components)
				if (c is T t && !c.destroyed)
					return t;
			return default(T);
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(transform, includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(Transform t, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy)
				return;
			foreach (Component c in t.gameObject.components)
				if (c is T tc && !c.destroyed)
					found.Add(tc);
			foreach (Transform child in t.children)
				Collect(child, includeInactive, found);
		}

		public void SendMessage(string methodName, object value = null) { go.SendMessage(methodName, value); }

		public T[] GetComponents<T>() { return go.components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

		/// <summary>
		/// Collects from every ancestor, whether active or not. Unity's GetComponentsInParent skips
		/// inactive GameObjects unless includeInactive is passed as true.
		/// </summary>
		public T[] GetComponentsInParent<T>()
		{
			List<T> found = new List<T>();
			for (Transform t = transform; t != null; t = t.parent)
				found.AddRange(t.GetComponents<T>());
			return found.ToArray();
		}
	}

	public class Behaviour : Component
	{
		bool enabledValue = true;

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (value == enabledValue)
					return;
				enabledValue = value;
				if (go != null && go.activeInHierarchy)
					Engine.SendMessage(this, value ? "OnEnable" : "OnDisable");
			}
		}

		public bool isActiveAndEnabled { get { return enabledValue && go != null && go.activeInHierarchy; } }
	}

	public class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal MonoBehaviour owner;
		internal object waiting;
		internal float resumeTime;
		internal int resumeFrame;
		internal bool done;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component
	{
		internal Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal void CopyFrom(Transform other)
		{
			gameObject = other.gameObject;
			parentValue = other.parentValue;
			children.AddRange(other.children);
			foreach (Transform c in children)
				c.parentValue = this;
			if (parentValue != null)
				parentValue.children[parentValue.children.IndexOf(other)] = this;
			localPosition = other.localPosition;
			localRotation = other.localRotation;
			localScale = other.localScale;
		}

		public Transform parent { get { return parentValue; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		/// <summary>
		/// Keeps localPosition, localRotation and localScale unchanged, so the world pose moves
		/// with the new parent. Unity's SetParent(parent) defaults to worldPositionStays true and
		/// changes the local values so the world pose stays the same.
		/// </summary>
		public void SetParent(Transform newParent)
		{
			bool wasActive = gameObject.activeInHierarchy;
			if (parentValue != null)
				parentValue.children.Remove(this);
			parentValue = newParent;
			if (newParent != null)
				newParent.children.Add(this);
			bool nowActive = gameObject.activeInHierarchy;
			if (!wasActive && nowActive)
				Engine.Activate(gameObject);
			else if (wasActive && !nowActive)
				Engine.Deactivate(gameObject);
		}

		public Quaternion rotation
		{
			get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
			set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}

		public Vector3 position
		{
			get { return parentValue == null ? localPosition : parentValue.TransformPoint(localPosition); }
			set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 scaled = new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
			Vector3 local = localPosition + localRotation * scaled;
			return parentValue == null ? local : parentValue.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = parentValue == null ? p : parentValue.InverseTransformPoint(p);
			Vector3 unrotated = Quaternion.Inverse(localRotation) * (local - localPosition);
			return new Vector3(Div(unrotated.x, localScale.x), Div(unrotated.y, localScale.y), Div(unrotated.z, localScale.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 0f)
				rotation = Quaternion.LookRotation(dir, Vector3.up);
		}

		public void SetAsLastSibling()
		{
			if (parentValue != null)
			{
				parentValue.children.Remove(this);
				parentValue.children.Add(this);
			}
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
		/// <summary>
		/// Reads and writes the plain local position. Unity measures anchoredPosition from the
		/// anchor reference point, not from the parent's origin.
		/// </summary>
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		/// <summary>
		/// Takes the size from sizeDelta alone. In Unity, sizeDelta is added to the span between
		/// the anchors scaled by the parent's size, so the two agree only when both anchors
		/// coincide.
		/// </summary>
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

		/// Bottom-left, top-left, top-right, bottom-right, as Unity orders them.
		public void GetWorldCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
			corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
			corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
			corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
		}
	}
}
