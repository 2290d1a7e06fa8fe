// The engine stand-in's own runner (stands in for Unity's player loop); game code never calls it. Tests and the
// player drive frames through it: Reset, Frame, Frames, RunUntil, Touch/Drag/Release, QuitRequested, OpenedUrls,
// SubmitKeyboard, ApplicationPause.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Invocation { public MonoBehaviour owner; public string method; public float due, repeat; }

		/// <summary>
		/// Each frame advances time by this fixed step, whatever real time passes; Unity measures
		/// the real time a frame took.
		/// </summary>
		public static float FrameStep = 1f / 30f;
		public static bool QuitRequested;
		public static List<string> OpenedUrls = new List<string>();
		public static string ResourcesPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

		internal static double time, unscaledTime;
		internal static int frameCount;
		static List<GameObject> objects = new List<GameObject>();
		internal static List<ScriptableObject> assets = new List<ScriptableObject>();
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static HashSet<Object> dying = new HashSet<Object>();
		internal static string pendingScene, activeScene = "";

		public static void Reset()
		{
			foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
			foreach (ScriptableObject asset in assets) asset.destroyed = true;
			assets.Clear();
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); dying.Clear();
			pendingScene = null;
			activeScene = "";
			time = unscaledTime = 0;
			frameCount = 0;
			PlayerPrefs.DeleteAll();
			Application.ResetData();
			QuitRequested = false;
			OpenedUrls.Clear();
			Input.Clear();
			Resources.Clear();
		}

		public static void Touch(Vector2 screenPos) { Input.Queue(screenPos, true); }
		public static void Drag(Vector2 screenPos) { Input.Queue(screenPos, null); }
		public static void Release() { Input.Queue(Vector2.zero, false); }
		// A key pressed for one frame (Escape: the device's back button)
		public static void PressKey(KeyCode key) { Input.QueueKey(key); }

		// The player types the text on the open on-screen keyboard and presses done
		public static void SubmitKeyboard(string text)
		{
			TouchScreenKeyboard.current.text = text;
			TouchScreenKeyboard.current.done = true;
		}

		// The application goes to the background (true) or comes back (false)
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in behaviours.ToList())
				if (!mb.destroyed && mb.isActiveAndEnabled) Call(mb, "OnApplicationPause", paused);
		}

		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

		public static bool RunUntil(Func<bool> condition, float realSeconds = 10f)
		{
			Stopwatch sw = Stopwatch.StartNew();
			while (!condition() && sw.Elapsed.TotalSeconds < realSeconds)
			{
				Frame();
				Thread.Sleep(1);
			}
			return condition();
		}

		public static void Frame()
		{
			frameCount++;
			Input.Advance();
			if (pendingScene != null) LoadPendingScene();
			// Like Unity, a behaviour destroyed before its first frame (e.g. in Awake) never starts.
			foreach (MonoBehaviour mb in behaviours.ToList())
				if (!mb.destroyed && mb.awoken && !mb.started && mb.isActiveAndEnabled && !destroys.Any(d => d.Key == mb || d.Key == mb.gameObject))
				{
					mb.started = true;
					IEnumerator routine = Call(mb, "Start", null) as IEnumerator;
					if (routine != null) StartCoroutine(mb, routine, null);
				}
			// Coroutines resume here, ahead of Update; in Unity a yield null or WaitForSeconds
			// resumes after Update and before LateUpdate.
			foreach (Coroutine co in coroutines.ToList())
				if (!co.done && co.steppedFrame != frameCount && Ready(co)) Step(co);
			foreach (Invocation inv in invokes.ToList())
			{
				if (inv.due > time || !invokes.Contains(inv)) continue;
				if (inv.repeat >= 0f) inv.due += Math.Max(inv.repeat, 0.00001f); else invokes.Remove(inv);
				if (inv.owner) Call(inv.owner, inv.method, null);
			}
			// Frame sends no FixedUpdate, which Unity runs on its own fixed timestep.
			Send("Update");
			Send("LateUpdate");
			// The render, with no camera to leave: a renderer is in view while it is enabled and its object active; the
			// scripts beside it hear the change.
			foreach (MonoBehaviour mb in behaviours.ToList())
			{
				Renderer renderer = mb.destroyed || !mb.started ? null : mb.GetComponent<Renderer>();
				if (renderer != null && mb.visible != (renderer.enabled && mb.gameObject.activeInHierarchy))
				{
					mb.visible = !mb.visible;
					Call(mb, mb.visible ? "OnBecameVisible" : "OnBecameInvisible", null);
				}
			}
			foreach (Coroutine co in coroutines.ToList())
				if (!co.done && co.wait is WaitForEndOfFrame) Step(co);
			coroutines.RemoveAll(c => c.done);
			// Pending destroys happen after the WaitForEndOfFrame coroutines; Unity destroys
			// objects after the Update loop and before rendering.
			foreach (KeyValuePair<Object, float> d in destroys.ToList())
				if (d.Value <= time + 0.00001f) { destroys.Remove(d); DestroyNow(d.Key); }
			time += FrameStep;
			unscaledTime += FrameStep;
		}

		static void Send(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToList())
				if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Call(mb, message, null);
		}

		// ---- objects and life cycle ----

		internal static List<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed).ToList(); }

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static void Added(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			behaviours.Add(mb);
			if (c.gameObject.activeInHierarchy) Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake", null);
			}
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable", null);
		}

		// Puts a cloned or loaded tree into the scene and runs Awake/OnEnable on its active objects.
		internal static void Spawn(GameObject root)
		{
			List<GameObject> tree = new List<GameObject>();
			Walk(root, tree, false);
			foreach (GameObject go in tree)
			{
				go.inScene = true;
				objects.Add(go);
				behaviours.AddRange(go.components.OfType<MonoBehaviour>());
			}
			if (root.activeInHierarchy) ActiveChanged(root, true);
		}

		static void Walk(GameObject go, List<GameObject> into, bool activeOnly)
		{
			into.Add(go);
			foreach (Transform child in go.transform.children.ToList())
				if (!activeOnly || child.gameObject.activeSelf) Walk(child.gameObject, into, activeOnly);
		}

		internal static void ActiveChanged(GameObject root, bool nowActive)
		{
			List<GameObject> tree = new List<GameObject>();
			Walk(root, tree, true);
			foreach (GameObject go in tree)
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
				{
					if (mb.destroyed || go.activeInHierarchy != nowActive) continue;
					if (nowActive) Wake(mb);
					else
					{
						if (mb.enabled && mb.awoken) Call(mb, "OnDisable", null);
						StopCoroutines(mb, c => true);
					}
				}
		}

		internal static void EnabledChanged(Behaviour b, bool value)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb.awoken) return;
			Call(mb, value ? "OnEnable" : "OnDisable", null);
		}

		internal static void ScheduleDestroy(Object obj, float due)
		{
			if (!destroys.Any(d => ReferenceEquals(d.Key, obj))) destroys.Add(new KeyValuePair<Object, float>(obj, due));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed || !dying.Add(obj)) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<GameObject> tree = new List<GameObject>();
				Walk(go, tree, false);
				List<MonoBehaviour> mbs = tree.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
				foreach (MonoBehaviour mb in mbs)
					if (mb.awoken && mb.isActiveAndEnabled) Call(mb, "OnDisable", null);
				foreach (MonoBehaviour mb in mbs)
					if (mb.awoken) Call(mb, "OnDestroy", null);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				go.transform.m_Parent = null;
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components) Gone(c);
					Gone(g);
					objects.Remove(g);
				}
			}
			else if (obj is Transform)
			{
				dying.Remove(obj);
				Debug.LogError("Destroying the transform component is not permitted.");
				return;
			}
			else if (obj is Component)
			{
				MonoBehaviour mb = obj as MonoBehaviour;
				if (mb != null && mb.awoken && mb.isActiveAndEnabled) Call(mb, "OnDisable", null);
				if (mb != null && mb.awoken) Call(mb, "OnDestroy", null);
				Component c = (Component)obj;
				if (c.gameObject != null) c.gameObject.components.Remove(c);
				Gone(c);
			}
			else
			{
				if (obj is ScriptableObject) Call(obj, "OnDestroy", null);
				obj.destroyed = true;
			}
			dying.Remove(obj);
		}

		static void Gone(Object o)
		{
			o.destroyed = true;
			MonoBehaviour mb = o as MonoBehaviour;
			if (ReferenceEquals(mb, null)) return; // not ==, which takes the object just marked destroyed for null
			behaviours.Remove(mb);
			StopCoroutines(mb, c => true);
			invokes.RemoveAll(i => i.owner == mb);
		}

		// ---- messages by name ----

		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			string key = type.AssemblyQualifiedName + ":" + name + ":" + args;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
			methods[key] = m;
			return m;
		}

		internal static object Call(object target, string name, object arg)
		{
			MethodInfo m = arg != null ? FindMethod(target.GetType(), name, 1) : null;
			if (m == null) m = FindMethod(target.GetType(), name, 0);
			if (m == null && arg == null) m = FindMethod(target.GetType(), name, 1);
			if (m == null) return null;
			try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return null;
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			if (FindMethod(owner.GetType(), method, 0) == null)
			{
				Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
				return;
			}
			invokes.Add(new Invocation { owner = owner, method = method, due = Time.time + delay, repeat = repeat });
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == owner && which(co)) co.done = true;
		}

		static bool Ready(Coroutine co)
		{
			object w = co.wait;
			if (w == null) return true;
			if (w is WaitForSeconds) return time + 0.00001 >= co.until;
			if (w is WaitForEndOfFrame) return false;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return true;
		}

		static void Step(Coroutine co)
		{
			co.steppedFrame = frameCount;
			co.wait = null;
			while (!co.done)
			{
				if (co.stack.Count == 0) { co.done = true; return; }
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.done = true; return; }
				if (co.done) return;
				if (!moved) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				co.wait = y;
				if (y is WaitForSeconds) co.until = (float)time + ((WaitForSeconds)y).seconds;
				return;
			}
		}

		// ---- scenes ----

		static void LoadPendingScene()
		{
			string name = pendingScene;
			pendingScene = null;
			foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.dontDestroyOnLoad && !g.destroyed).ToList())
				DestroyNow(go);
			// Scenes load as views from Resources under Scenes/; Unity loads them from the scenes
			// in the build settings.
			List<GameObject> roots = Resources.LoadView("Scenes/" + name);
			if (roots == null)
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			activeScene = name;
			foreach (GameObject root in roots) Cloner.Instantiate(root, null, false);
		}
	}
}
