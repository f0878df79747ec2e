// Stand-in for the engine's player loop and scene loading. The host (the runner or a test)
// registers the build's scenes, loads one and plays frames; the engine never sleeps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;
		const float FixedStep = 0.02f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static List<GameObject> built = new List<GameObject>();
		internal static bool building;
		static readonly SortedDictionary<int, (string name, Action build)> scenes = new SortedDictionary<int, (string, Action)>();
		static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
		static int? pendingLoad;
		static float fixedAccumulator;
		internal static int loadedLevel = -1;

		/// <summary>Raised on the main thread at the end of every frame.</summary>
		public static event Action FrameEnded;
		/// <summary>Raised by Reset, before the engine's state is cleared.</summary>
		public static event Action Resetting;
		/// <summary>Raised after a scene is built: its index and name.</summary>
		public static event Action<int, string> SceneLoaded;
		/// <summary>Raised when a scene is asked for that the build does not hold.</summary>
		public static event Action<string> SceneMissing;
		public static bool QuitRequested { get; internal set; }
		/// <summary>The exceptions that scripts have thrown since the last Reset.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		/// <summary>Every live GameObject, in creation order.</summary>
		public static IReadOnlyList<GameObject> Objects => objects;

		/// <summary>Clears every object, scene, input, time and in-memory setting, as a fresh start of the app.</summary>
		public static void Reset(int seed = 1)
		{
			Resetting?.Invoke();
			foreach (GameObject go in objects.ToArray()) DestroyNow(go);
			objects.Clear();
			scenes.Clear();
			destroys.Clear();
			pendingLoad = null;
			fixedAccumulator = 0;
			loadedLevel = -1;
			QuitRequested = false;
			Errors.Clear();
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reload();
			Physics.contacts.Clear();
			Gizmos.Clear();
			Debug.lines.Clear();
			QualitySettings.level = 0;
			AudioListener.pause = false;
			Social.Active = null;
			Random.rng = new System.Random(seed);
		}

		public static void AddScene(int index, string name, Action build) => scenes[index] = (name, build);
		public static string SceneName(int index) => scenes.TryGetValue(index, out var s) ? s.name : null;

		/// <summary>Loads a scene at once (the host's first load); the game's loads wait for the end of the frame.</summary>
		public static void LoadScene(int index) { pendingLoad = index; DoPendingLoad(); }

		internal static void RequestLoad(int index)
		{
			if (!scenes.ContainsKey(index)) { Missing("index " + index); return; }
			pendingLoad = index;
		}

		internal static void RequestLoad(string name)
		{
			foreach (var s in scenes)
				if (s.Value.name == name) { pendingLoad = s.Key; return; }
			Missing(name);
		}

		static void Missing(string scene)
		{
			Debug.Log("Scene '" + scene + "' couldn't be loaded because it has not been added to the build settings");
			SceneMissing?.Invoke(scene);
		}

		static void DoPendingLoad()
		{
			if (pendingLoad == null) return;
			int index = pendingLoad.Value;
			pendingLoad = null;
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.keep) DestroyNow(go);
			building = true;
			built = new List<GameObject>();
			loadedLevel = index;
			try { scenes[index].build(); }
			finally { building = false; }
			foreach (GameObject go in built)
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is Behaviour b) Wake(b);
			SceneLoaded?.Invoke(index, scenes[index].name);
		}

		/// <summary>Plays one frame: fixed steps with their physics messages, Update, Invokes, coroutines, LateUpdate, destroys, a pending load.</summary>
		public static void Frame()
		{
			Time.Advance(FrameTime);
			Debug.lines.Clear();
			fixedAccumulator += Time.deltaTime;
			while (fixedAccumulator >= FixedStep)
			{
				fixedAccumulator -= FixedStep;
				StartPending();
				ForEachRunning(b => { if (b.started) Send(b, "FixedUpdate"); });
				Physics.Step();
			}
			StartPending();
			ForEachRunning(b => { if (b.started) Send(b, "Update"); });
			ForEachRunning(RunInvokes, false);
			ForEachRunning(RunCoroutines);
			ForEachRunning(b => { if (b.started) Send(b, "LateUpdate"); });
			Input.EndFrame();
			foreach (var d in destroys.ToArray())
				if (d.due <= Time.time) { destroys.Remove(d); DestroyNow(d.obj); }
			DoPendingLoad();
			FrameEnded?.Invoke();
		}

		public static void Frames(int n) { for (int i = 0; i < n && !QuitRequested; i++) Frame(); }
		public static void Play(float seconds) => Frames((int)Math.Round(seconds / FrameTime));

		/// <summary>The app leaves the screen (true) or comes back (false).</summary>
		public static void ApplicationPause(bool paused) => ForEachRunning(b => Send(b, "OnApplicationPause", paused));

		/// <summary>Calls OnDrawGizmos on every active behaviour, as the editor's scene view does.</summary>
		public static void DrawGizmos() { Gizmos.Clear(); ForEachRunning(b => Send(b, "OnDrawGizmos")); }

		static void StartPending()
		{
			ForEachRunning(b =>
			{
				if (b.started) return;
				b.started = true;
				object r = Call(b, "Start");
				if (r is IEnumerator routine && b is MonoBehaviour mb) mb.StartCoroutine(routine);
			});
		}

		static void ForEachRunning(Action<MonoBehaviour> act) => ForEachRunning(act, true);
		static void ForEachRunning(Action<MonoBehaviour> act, bool enabledOnly)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour b && !b.destroyed && b.awoken && (b.enabled || !enabledOnly) && go.activeInHierarchy)
						act(b);
			}
		}

		static void RunInvokes(MonoBehaviour b)
		{
			foreach (var inv in b.invokes.ToArray())
				if (inv.due <= Time.time && !b.destroyed && b.invokes.Remove(inv)) Call(b, inv.method);
		}

		static void RunCoroutines(MonoBehaviour b)
		{
			foreach (var co in b.coroutines.ToArray())
				if (b.coroutines.Contains(co) && !Step(co.routine)) b.coroutines.Remove(co);
		}

		/// <summary>Runs a coroutine on to its next yield; false once it has ended or thrown.</summary>
		internal static bool Step(IEnumerator routine)
		{
			try { return routine.MoveNext(); }
			catch (Exception e) { Errors.Add(e); Debug.Log(e); return false; }
		}

		internal static void Wake(Behaviour b)
		{
			if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
			if (b.enabled && !b.onEnableSent && b.gameObject.activeInHierarchy) { b.onEnableSent = true; Send(b, "OnEnable"); }
		}

		internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
		{
			if (building) return;
			foreach (Component c in go.components.ToArray())
			{
				if (c is not Behaviour b) continue;
				if (nowActive) Wake(b);
				else
				{
					if (b is MonoBehaviour mb) mb.coroutines.Clear();
					if (b.onEnableSent) { b.onEnableSent = false; Send(b, "OnDisable"); }
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) HierarchyActiveChanged(child.gameObject, nowActive);
		}

		internal static void Destroy(Object obj, float t)
		{
			if (obj is Transform) { Debug.Log("Can't destroy Transform component of '" + obj.name + "'"); return; }
			if (obj) destroys.Add((obj, Time.time + t));
		}

		static void DestroyNow(Object obj)
		{
			if (obj is Component comp)
			{
				if (comp.destroyed) return;
				if (comp is Behaviour b && b.onEnableSent) { b.onEnableSent = false; Send(b, "OnDisable"); }
				comp.destroyed = true;
				comp.gameObject.components.Remove(comp);
				return;
			}
			if (obj is not GameObject go || go.destroyed) return;
			foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
			if (go.activeInHierarchy) HierarchyActiveChanged(go, false);
			go.transform.parent?.children.Remove(go.transform);
			foreach (Component c in go.components) c.destroyed = true;
			go.destroyed = true;
			objects.Remove(go);
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		static MethodInfo Find(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			return methods[(type, name)] = m;
		}

		/// <summary>Calls a message by name, private or public, if the behaviour has it.</summary>
		internal static object Call(Component target, string name, object arg = null)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null) return null;
			// As in the engine, a script's exception is logged and the frame goes on.
			try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
			catch (TargetInvocationException e)
			{
				Errors.Add(e.InnerException);
				Debug.Log(e.InnerException);
				return null;
			}
		}

		internal static void Send(Behaviour b, string name, object arg = null) { if (!b.destroyed) Call(b, name, arg); }
	}

	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get; set; } = 1;

		internal static void Reset() { deltaTime = time = realtimeSinceStartup = 0; timeScale = 1; }
		internal static void Advance(float dt)
		{
			deltaTime = dt * timeScale;
			time += deltaTime;
			realtimeSinceStartup += dt;
		}
	}

	public static class Application
	{
		public static bool isEditor => false;
		public static int loadedLevel => Engine.loadedLevel;
		public static string loadedLevelName => Engine.SceneName(Engine.loadedLevel);
		public static void LoadLevel(int index) => Engine.RequestLoad(index);
		public static void LoadLevel(string name) => Engine.RequestLoad(name);
		public static void Quit() => Engine.QuitRequested = true;
	}

	public static class QualitySettings
	{
		internal static int level;
		public static void SetQualityLevel(int index) => level = index;
		public static int GetQualityLevel() => level;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}

	public static class Debug
	{
		internal static readonly List<(Vector3 start, Vector3 end, Color color)> lines = new List<(Vector3, Vector3, Color)>();
		/// <summary>The lines asked for in the current frame.</summary>
		public static IReadOnlyList<(Vector3 start, Vector3 end, Color color)> DrawnLines => lines;
		public static void Log(object message) => Console.Error.WriteLine(message);
		public static void DrawLine(Vector3 start, Vector3 end, Color color) => lines.Add((start, end, color));
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static readonly List<(Vector3 from, Vector3 to, Color color)> Lines = new List<(Vector3, Vector3, Color)>();
		public static readonly List<(Vector3 center, float radius, Color color)> Spheres = new List<(Vector3, float, Color)>();
		internal static void Clear() { Lines.Clear(); Spheres.Clear(); }
		public static void DrawLine(Vector3 from, Vector3 to) => Lines.Add((from, to, color));
		public static void DrawWireSphere(Vector3 center, float radius) => Spheres.Add((center, radius, color));
	}
}

namespace UnityEngine.SceneManagement
{
	/// <summary>Present for the scripts' using directive; they load scenes through Application.</summary>
	public static class SceneManager { }
}
