// Stand-in for Unity's player loop (Unity is not available here). The start program (Play) drives it: it registers
// scene builders and prefabs, then steps frames at a fixed step. Each frame: time, input, Start,
// physics, Update, coroutines, animation/tweens/audio, LateUpdate, end-of-frame coroutines, destruction,
// scene loads. A behaviour made after this frame's Start pass gets its Update and LateUpdate from the next frame on.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class EngineLoop
	{
		static readonly List<GameObject> live = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
		static readonly List<GameObject> pendingAwake = new List<GameObject>();
		static int deferDepth;
		internal static string buildingScene;

		public static float FixedStep = 1f / 30f;
		public static Action<string> Output = Console.WriteLine;
		public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
		public static readonly List<string> SceneOrder = new List<string>();
		public static readonly Dictionary<string, Object> Prefabs = new Dictionary<string, Object>();
		public static event Action FrameHooks;

		public static void Print(string line) { Output?.Invoke("[" + Time.time.ToString("0.00") + "] " + line); }

		internal static IEnumerable<GameObject> LiveObjects() { return live.Where(g => !g.destroyed).ToList(); }
		// The components of type T on live, active objects (not prefabs), in creation order.
		internal static List<T> Live<T>() { return live.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList(); }

		// Objects made inside Build wait, like a scene file's or a prefab copy's, until all their fields are set.
		public static void Build(Action build)
		{
			deferDepth++;
			try { build(); }
			finally { deferDepth--; }
			if (deferDepth == 0) AwakePending();
		}

		// Turns a built object tree into an asset (a prefab): it never gets messages and is only copied.
		public static T MakePrefab<T>(T root, string resourcePath = null) where T : Object
		{
			GameObject go = root as GameObject ?? (root as Component).gameObject;
			foreach (Transform t in go.transform.SelfAndDescendants(true))
			{
				t.gameObject.isAsset = true;
				live.Remove(t.gameObject);
				pendingAwake.Remove(t.gameObject);
			}
			if (resourcePath != null) Prefabs[resourcePath] = go;
			return root;
		}

		internal static void Register(GameObject go)
		{
			go.sceneName = buildingScene ?? SceneManagement.SceneManager.activeSceneName;
			live.Add(go);
			if (deferDepth > 0) pendingAwake.Add(go);
			else go.awoken = true;
		}

		static void AwakePending()
		{
			List<GameObject> list = pendingAwake.ToList();
			pendingAwake.Clear();
			foreach (GameObject go in list) go.awoken = true;
			foreach (GameObject go in list)
				if (!go.isAsset && !go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToList()) Wake(c);
		}

		internal static void ComponentAdded(Component c)
		{
			if (c is MonoBehaviour m) behaviours.Add(m);
			if (deferDepth > 0 || c.gameObject.isAsset) return;
			if (c.gameObject.activeInHierarchy) Wake(c);
		}

		static void Wake(Component c)
		{
			if (!(c is MonoBehaviour m) || m.destroyed) return;
			if (!m.awakeDone) { m.awakeDone = true; m.Call("Awake"); }
			if (m.enabled && !m.enableSent && m.gameObject.activeInHierarchy && !m.destroyed) { m.enableSent = true; m.Call("OnEnable"); }
		}

		static void Sleep(MonoBehaviour m)
		{
			m.StopAllCoroutines();
			if (m.enableSent) { m.enableSent = false; m.Call("OnDisable"); }
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (go.isAsset || !go.awoken) return;
			foreach (Transform t in go.transform.SelfAndDescendants(true).ToList())
			{
				if (nowActive && !t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.components.ToList())
				{
					if (nowActive) Wake(c);
					else if (c is MonoBehaviour m) Sleep(m);
				}
			}
		}

		internal static void EnabledChanged(Behaviour b, bool nowEnabled)
		{
			if (!(b is MonoBehaviour m)) return;
			if (nowEnabled) Wake(m);
			else if (m.enableSent) { m.enableSent = false; m.Call("OnDisable"); }
		}

		internal static void ScheduleDestroy(Object obj, float t) { destroyQueue.Add((obj, Time.time + t)); }

		/// <summary>
		/// Destroying a Transform only marks it destroyed in this stub, so it turns fake-null while
		/// its GameObject lives on; Unity refuses this, logs an error and asks for the GameObject
		/// to be destroyed instead.
		/// </summary>
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform t in go.transform.SelfAndDescendants(true).Reverse().ToList())
				{
					foreach (Component c in t.gameObject.components.ToList()) DestroyComponent(c);
					t.gameObject.destroyed = true;
					live.Remove(t.gameObject);
				}
				go.transform.parentTransform?.children.Remove(go.transform);
			}
			else if (obj is Component c && !(c is Transform)) { DestroyComponent(c); c.gameObject.components.Remove(c); }
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour m)
			{
				if (m.gameObject.activeInHierarchy) Sleep(m);
				m.StopAllCoroutines();
				if (m.awakeDone) m.Call("OnDestroy");
				behaviours.Remove(m);
			}
			c.destroyed = true;
		}

		// Destroys every object of a scene but those kept with DontDestroyOnLoad.
		internal static void UnloadScene(string scene, bool all)
		{
			foreach (GameObject go in live.Where(g => g.transform.parent == null && !g.keepOnLoad && (all || g.sceneName == scene)).ToList())
				DestroyNow(go);
		}

		internal static void BuildScene(string scene)
		{
			Action builder = SceneBuilders[scene];
			Print("scene loaded: " + scene);
			buildingScene = scene;
			try { Build(builder); }
			finally { buildingScene = null; }
		}

		static void ForBehaviours(Action<MonoBehaviour> act)
		{
			foreach (MonoBehaviour m in behaviours.ToList())
				if (!m.destroyed && !m.gameObject.isAsset && m.awakeDone && m.isActiveAndEnabled) act(m);
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (MonoBehaviour m in behaviours.ToList())
			{
				if (m.destroyed || !m.gameObject.activeInHierarchy) continue;
				foreach (Coroutine c in m.coroutines.ToList())
					if (c.Ready(endOfFrame)) c.MoveNext();
			}
		}

		public static void Step()
		{
			Time.Advance(FixedStep);
			Input.BeginFrame();
			EventSystems.EventSystem.Step();
			ForBehaviours(m => { if (!m.startDone) { m.startDone = true; m.Call("Start"); } });
			Physics.Step();
			ForBehaviours(m => { if (m.startDone) m.Call("Update"); });
			RunCoroutines(false);
			Animation.StepAll();
			AudioSource.StepAll();
			DG.Tweening.DOTween.Step();
			UI.Graphic.StepAll();
			FrameHooks?.Invoke();
			ForBehaviours(m => { if (m.startDone) m.Call("LateUpdate"); });
			RunCoroutines(true);
			while (destroyQueue.Any(d => d.time <= Time.time)) // as Unity, also what OnDestroy destroys
				foreach (var d in destroyQueue.Where(d => d.time <= Time.time).ToList())
				{
					destroyQueue.Remove(d);
					DestroyNow(d.obj);
				}
			SceneManagement.SceneManager.ProcessLoads();
		}

		public static void Run(float seconds, Action<float> beforeFrame = null)
		{
			float end = Time.unscaledTime + seconds;
			while (Time.unscaledTime + FixedStep / 2 < end)
			{
				beforeFrame?.Invoke(Time.unscaledTime);
				Step();
			}
		}

		// Clears every object, time and the registries, for a fresh start (tests).
		public static void Reset()
		{
			foreach (GameObject go in live.ToList()) DestroyNow(go);
			live.Clear(); behaviours.Clear(); destroyQueue.Clear(); pendingAwake.Clear();
			SceneBuilders.Clear(); SceneOrder.Clear(); Prefabs.Clear();
			FrameHooks = null;
			DG.Tweening.DOTween.Reset();
			Time.ResetClock();
			SceneManagement.SceneManager.ResetScenes();
			Resources.ClearCache();
			Input.Reset(); EventSystems.EventSystem.Reset(); ParticleSystem.ResetRandom();
			Object.ResetIds(); Physics.Reset(); Shader.Reset();
		}
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// Unlike Unity, where this is real time since the player started, this stub returns the
		/// stepped unscaled clock, so it grows by exactly FixedStep per frame however long a frame
		/// really takes.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;

		/// <summary>
		/// Every frame lasts exactly FixedStep here, scaled by timeScale for deltaTime: with the
		/// default 1/30 and timeScale 0.5, deltaTime is about 0.0167 while unscaledDeltaTime stays
		/// about 0.0333; Unity measures the real frame time instead.
		/// </summary>
		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			unscaledTime += step;
			deltaTime = step * timeScale;
			time += deltaTime;
		}
		internal static void ResetClock() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0; frameCount = 0; timeScale = 1; }
	}
}
