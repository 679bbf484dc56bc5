// Not part of Unity's API: the one class through which the start (host/) and the tests drive the
// Unity stand-in. It holds the scene's objects, runs the player loop (Awake/OnEnable/Start/
// FixedUpdate/Update/coroutines/Invoke/LateUpdate/end of frame), feeds input and can set up a fresh
// scene, since the engine's state is static as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace StandIn
{
	public static class Engine
	{
		/// Environment settings: the data folder (persistentDataPath and dataPath) and the host:port that
		/// WWW requests are sent to instead of the URL's host.
		public const string DataPathSetting = "GAME_DATA_PATH";
		public const string ContentHostSetting = "GAME_CONTENT_HOST";

		public static readonly List<GameObject> Objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
		static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

		public static readonly List<string> Log = new List<string>();
		public static bool QuitRequested { get; internal set; }
		public static int Frame { get; private set; }
		public static string ContentHost { get; set; }
		/// When set, frames are paced so that game time keeps up with the real clock, as on a device.
		public static bool RealTime { get; set; }
		internal static Stopwatch clock = Stopwatch.StartNew();

		// Input fed for the coming frames.
		static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static Vector3 mousePosition;
		static bool mouseHeld, mouseWasHeld;
		internal static bool mouseDown, mouseUp;
		internal static bool MouseHeld { get { return mouseWasHeld; } }
		internal static Touch[] touches = new Touch[0];

		/// Drops every object of the previous scene and starts a new one with its data in dataPath.
		public static void NewScene(string dataPath = null)
		{
			// Old objects are only flagged as destroyed here and get no OnDisable or OnDestroy,
			// unlike a scene unload in Unity, which sends both to every object it removes.
			foreach (GameObject go in Objects.ToList())
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			Objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			Log.Clear();
			pendingKeys.Clear();
			keysDown.Clear();
			touches = new Touch[0];
			mouseHeld = mouseWasHeld = mouseDown = mouseUp = false;
			mousePosition = Vector3.zero;
			QuitRequested = false;
			Frame = 0;
			Time.time = 0f;
			Time.deltaTime = 0f;
			clock = Stopwatch.StartNew();
			dataPath = dataPath ?? Environment.GetEnvironmentVariable(DataPathSetting) ?? Path.Combine(Environment.CurrentDirectory, "gamedata");
			Directory.CreateDirectory(dataPath);
			Application.persistentDataPath = Application.dataPath = Path.GetFullPath(dataPath);
			ContentHost = Environment.GetEnvironmentVariable(ContentHostSetting);
			PlayerPrefs.Load();
			Trollpants.CloudOnce.Cloud.Reset();
			Soomla.SoomlaStore.Reset();
			DarkTonic.MasterAudio.MasterAudio.Log.Clear();
			UnityEngine.Analytics.Analytics.Events.Clear();
			AndroidJavaObject.Calls.Clear();
			AndroidJavaObject.StartedActivities.Clear();
			Application.OpenedURLs.Clear();
		}

		internal static void Register(GameObject go) { Objects.Add(go); }

		internal static void Wake(Component c)
		{
			if (!c.awoken)
			{
				c.awoken = true;
				SendMessage(c, "Awake");
			}
			if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy)
				SendMessage(c, "OnEnable");
		}

		internal static void Activate(GameObject go)
		{
			foreach (Component c in go.components.ToList())
				if (!c.destroyed && go.activeInHierarchy)
					Wake(c);
			foreach (Transform child in go.transform.children.ToList())
				if (child.gameObject.activeSelf)
					Activate(child.gameObject);
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToList())
				if (child.gameObject.activeSelf)
					Deactivate(child.gameObject);
			foreach (Component c in go.components.ToList())
			{
				if (c is Behaviour b && b.enabled)
					SendMessage(c, "OnDisable");
				if (c is MonoBehaviour m)
					StopCoroutines(m);
			}
		}

		static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			if (!methodCache.TryGetValue(key, out MethodInfo found))
			{
				for (Type t = type; t != null && found == null; t = t.BaseType)
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethod);
				methodCache[key] = found;
			}
			return found;
		}

		/// Calls a message by name on one component; an exception is logged and the loop goes on, as in Unity.
		internal static bool SendMessage(Component c, string name, object arg = null)
		{
			MethodInfo m = FindMethod(c.GetType(), name, arg == null ? 0 : 1) ?? (arg == null ? null : FindMethod(c.GetType(), name, 0));
			if (m == null)
				return false;
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				m.Invoke(c, ps.Length == 0 ? null : new[] { ps[0].ParameterType.IsInstanceOfType(arg) ? arg : Convert.ChangeType(arg, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(c.GetType().Name + "." + name + ": " + e.InnerException);
			}
			return true;
		}

		internal static void SendMessage(GameObject go, string name, object arg)
		{
			foreach (Component c in go.components.ToList())
				if (!c.destroyed)
					SendMessage(c, name, arg);
		}

		static List<Behaviour> LiveBehaviours()
		{
			List<Behaviour> list = new List<Behaviour>();
			foreach (GameObject go in Objects.ToList())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is Behaviour b && b.enabled)
							list.Add(b);
			return list;
		}

		static bool Live(Behaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

		/// Calls Start on the live behaviours that have not had it, as at the top of a frame.
		static List<Behaviour> StartPending()
		{
			List<Behaviour> live = LiveBehaviours();
			foreach (Behaviour b in live)
				if (!b.started && Live(b))
				{
					b.started = true;
					SendMessage(b, "Start");
				}
			return live;
		}

		/// Runs one frame of dt seconds of game time.
		public static void Step(float dt = 1f / 60f)
		{
			if (RealTime && Time.time > clock.Elapsed.TotalSeconds)
				System.Threading.Thread.Sleep(TimeSpan.FromSeconds(Time.time - clock.Elapsed.TotalSeconds));
			Frame++;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			keysDown.Clear();
			keysDown.UnionWith(pendingKeys);
			pendingKeys.Clear();
			mouseDown = mouseHeld && !mouseWasHeld;
			mouseUp = !mouseHeld && mouseWasHeld;
			mouseWasHeld = mouseHeld;

			List<Behaviour> live = StartPending();
			// FixedUpdate runs exactly once per Step, with the same dt as Update, unlike Unity,
			// where FixedUpdate follows its own fixed timestep and can run zero or several times
			// in one frame.
			foreach (string phase in new[] { "FixedUpdate", "Update" })
				foreach (Behaviour b in live)
					if (Live(b) && b.started)
						SendMessage(b, phase);

			foreach (var inv in invokes.Where(i => i.time <= Time.time).ToList())
			{
				invokes.Remove(inv);
				if (!inv.owner.destroyed)
					SendMessage(inv.owner, inv.method);
			}
			ResumeCoroutines(false);
			foreach (Behaviour b in live)
				if (Live(b) && b.started)
					SendMessage(b, "LateUpdate");
			ResumeCoroutines(true);

			foreach (var d in destroyQueue.Where(d => d.time <= Time.time).ToList())
			{
				destroyQueue.Remove(d);
				DestroyNow(d.obj);
			}
		}

		/// Runs frames for the given seconds of game time, or until the game quits.
		public static void Run(float seconds, float dt = 1f / 60f)
		{
			for (float t = 0f; t < seconds && !QuitRequested; t += dt)
				Step(dt);
		}

		// ---- input ----
		public static void PressKey(KeyCode key) { pendingKeys.Add(key); }
		public static void SetMouse(Vector2 position, bool held)
		{
			mousePosition = position;
			mouseHeld = held;
		}
		public static void SetTouches(params Touch[] newTouches) { touches = newTouches; }

		/// Finds an object by name, active or not.
		public static GameObject Find(string name) { return Objects.FirstOrDefault(g => g.name == name && !g.destroyed); }

		/// The player taps a UI object, as the EventSystem would: pointer-down to its handlers, then its
		/// Button or Toggle; nothing happens while the GraphicRaycaster of its canvas is disabled. Like
		/// the EventSystem's, it comes after the Start of what has just been shown.
		public static bool Tap(GameObject go) { return Tap(go, new Vector2(0.5f, 0.5f)); }

		/// A tap at a point of the object's rectangle, given as fractions of its width and height.
		public static bool Tap(GameObject go, Vector2 at)
		{
			// No raycast is done, so the tap reaches this object even when another UI element
			// covers it, unlike Unity's EventSystem, which hands the pointer to the topmost
			// graphic hit.
			if (go == null || !go.activeInHierarchy)
				return false;
			StartPending();
			Canvas canvas = go.GetComponentsInParent<Canvas>().LastOrDefault();
			GraphicRaycaster raycaster = canvas == null ? null : canvas.GetComponent<GraphicRaycaster>();
			if (raycaster != null && !raycaster.enabled)
				return false;
			RectTransform rt = go.transform as RectTransform;
			if (rt != null)
			{
				Rect r = rt.rect;
				mousePosition = RectTransformUtility.WorldToScreenPoint(rt, rt.TransformPoint(new Vector3(r.xMin + at.x * r.width, r.yMin + at.y * r.height, 0f)));
			}
			PointerEventData data = new PointerEventData(null) { position = mousePosition };
			foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>())
				if (!(h is Behaviour b) || b.isActiveAndEnabled)
					h.OnPointerDown(data);
			// The Button's onClick fires right after pointer-down, with no pointer-up or click
			// events, whereas in Unity a Button reacts to a pointer click, that is, down and up on
			// the same object.
			Button button = go.GetComponent<Button>();
			if (button != null && button.IsInteractable())
				button.onClick.Invoke();
			Toggle toggle = go.GetComponent<Toggle>();
			if (toggle != null && toggle.IsInteractable())
				toggle.isOn = !toggle.isOn;
			return true;
		}

		// ---- coroutines and Invoke ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			while (!co.done && co.stack.Count > 0)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogError(co.owner.GetType().Name + " coroutine: " + e);
					co.done = true;
					break;
				}
				if (!moved)
				{
					co.stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					co.stack.Push(nested);
					continue;
				}
				co.waiting = y;
				co.resumeFrame = Frame;
				if (y is WaitForSeconds w)
					co.resumeTime = Time.time + w.seconds;
				return;
			}
			co.done = true;
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToList())
			{
				if (co.done || co.owner.destroyed)
				{
					coroutines.Remove(co);
					continue;
				}
				bool due;
				if (co.waiting is WaitForEndOfFrame)
					due = endOfFrame;
				else if (endOfFrame || co.resumeFrame >= Frame)
					due = false;
				else if (co.waiting is WaitForSeconds)
					due = Time.time >= co.resumeTime;
				else if (co.waiting is Coroutine other)
					due = other.done;
				else
					due = true;
				if (due)
					Advance(co);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == (object)owner)
					co.done = true;
		}

		internal static void Invoke(MonoBehaviour owner, string method, float delay) { invokes.Add((owner, method, Time.time + delay)); }

		// ---- destroy and instantiate ----
		internal static void DestroyLater(Object obj, float delay) { destroyQueue.Add((obj, Time.time + delay)); }

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy)
					Deactivate(go);
				if (go.transform.parent != null)
					go.transform.parent.children.Remove(go.transform);
				MarkDestroyed(go);
			}
			else if (obj is Component c)
			{
				if (c is Behaviour b && b.isActiveAndEnabled)
					SendMessage(c, "OnDisable");
				SendMessage(c, "OnDestroy");
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else
				obj.destroyed = true;
		}

		static void MarkDestroyed(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToList())
				MarkDestroyed(child.gameObject);
			foreach (Component c in go.components)
				SendMessage(c, "OnDestroy");
			foreach (Component c in go.components)
				c.destroyed = true;
			go.destroyed = true;
			Objects.Remove(go);
		}

		/// Copies an object with its children and components, pointing references inside the copied
		/// hierarchy at the copies, as Unity's Instantiate does.
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyHierarchy(source, map);
			copy.name = source.name + "(Clone)";
			foreach (Object o in map.Values.ToList())
				if (o is Component c && !(c is Transform))
					RemapFields(c, map);
			if (position.HasValue)
				copy.transform.position = position.Value;
			if (rotation.HasValue)
				copy.transform.rotation = rotation.Value;
			if (copy.activeInHierarchy)
				Activate(copy);
			return map[original];
		}

		static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
			copy.activeSelfValue = source.activeSelfValue;
			map[source] = copy;
			Transform st = source.transform, ct = copy.transform;
			ct.localPosition = st.localPosition;
			ct.localRotation = st.localRotation;
			ct.localScale = st.localScale;
			// Of the RectTransform settings only sizeDelta and pivot are copied, and the rest keep
			// the new object's defaults; Unity's Instantiate copies every serialized setting of
			// the transform.
			if (st is RectTransform srt)
			{
				((RectTransform)ct).sizeDelta = srt.sizeDelta;
				((RectTransform)ct).pivot = srt.pivot;
			}
			map[st] = ct;
			foreach (Component c in source.components)
			{
				if (c is Transform)
					continue;
				// This is a shallow field copy, so arrays and other reference fields are shared
				// with the original (RemapFields gives List<> fields new lists); Unity's
				// Instantiate gives the clone its own copies of serialized arrays and serializable
				// classes.
				Component cc = (Component)c.MemberwiseCopy();
				cc.gameObject = copy;
				cc.awoken = cc.started = false;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in st.children)
			{
				GameObject childCopy = CopyHierarchy(child.gameObject, map);
				childCopy.transform.parentValue = ct;
				ct.children.Add(childCopy.transform);
			}
			return copy;
		}

		static void RemapFields(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					// Only Object references held directly in a field or in a List<> field are
					// pointed at the copies; ones inside arrays or nested serializable classes
					// keep pointing at the original hierarchy, which Unity's Instantiate would
					// remap as well.
					if (v is Object o && !ReferenceEquals(o, null) && map.TryGetValue(o, out Object mapped))
						f.SetValue(c, mapped);
					else if (v is IList list && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
					{
						IList copy = (IList)Activator.CreateInstance(f.FieldType);
						foreach (object item in list)
							copy.Add(item is Object io && !ReferenceEquals(io, null) && map.TryGetValue(io, out Object mi) ? mi : item);
						f.SetValue(c, copy);
					}
				}
		}
	}
}
