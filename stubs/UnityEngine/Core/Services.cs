// Stand-in for Unity's services (Unity is not available here): Debug, Application, Screen, PlayerPrefs (kept in a
// file in Application.persistentDataPath), Input (fed by the start program), SceneManager (runs the builder the
// start program registered for a scene name) and the attributes the scripts carry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild;
		public static void Log(object message) { EngineLoop.Print(message?.ToString() ?? "Null"); }
		public static void LogWarning(object message) { EngineLoop.Print("Warning: " + message); }
		public static void LogError(object message) { EngineLoop.Print("Error: " + message); }
		public static void LogException(Exception e) { EngineLoop.Print("Exception: " + e); }
		/// <summary>
		/// Does nothing in this stub; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0) { }
	}

	public enum RuntimePlatform { OSXPlayer, IPhonePlayer, LinuxPlayer }
	public enum SystemLanguage { English }

	public static class Application
	{
		public static bool isEditor;
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		/// <summary>
		/// A fixed value here; Unity reads the version from the player settings.
		/// </summary>
		public static string version = "1.0";
		public static string dataPath = FindAssets();
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		public static string persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "data");
		/// <summary>
		/// Only prints the address; Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { EngineLoop.Print("open url: " + url); }
		/// <summary>
		/// Only prints a line and the frame loop keeps running, while Unity's player would shut
		/// down.
		/// </summary>
		public static void Quit() { EngineLoop.Print("application quit"); }

		static string FindAssets()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "src", "Assets"))) return Path.Combine(d.FullName, "src", "Assets");
			return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720 here; Unity reports the real screen or window size.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null)
					values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
				return values;
			}
		}
		/// <summary>
		/// Each set writes the whole file at once, unlike Unity, which keeps changes in memory
		/// until Save or quit.
		/// </summary>
		static void Set(string key, object value)
		{
			Values[key] = JsonSerializer.SerializeToElement(value);
			Save();
		}
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
		// Forgets the values read so far, so that the next read comes from the file (a new data folder or a restart).
		public static void Reload() { values = null; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue; }
	}

	public enum KeyCode { None, Space, Escape, Menu, A, D, F, R, S, T }

	public static class Input
	{
		static bool held;
		static readonly HashSet<KeyCode> keysQueued = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
		public static Vector3 mousePosition;

		// Fed by the start program's script before a frame.
		public static void SetPointer(Vector2 position, bool pressed) { mousePosition = position; held = pressed; }
		public static void PressKey(KeyCode key) { keysQueued.Add(key); }

		internal static void BeginFrame()
		{
			downNow = held && !lastHeld;
			lastHeld = held;
			keysDown.Clear(); keysDown.UnionWith(keysQueued); keysQueued.Clear();
		}
		static bool lastHeld, downNow;
		internal static void Reset() { held = lastHeld = downNow = false; mousePosition = Vector3.zero; keysQueued.Clear(); keysDown.Clear(); }
		/// <summary>
		/// Only button 0 is fed by this stub; every other button always reads false, unlike Unity.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && downNow; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		/// <summary>
		/// One touch while the pointer is held: Unity counts only real touches, so a mouse press
		/// gives 0 there.
		/// </summary>
		public static int touchCount { get { return held ? 1 : 0; } }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation = true;
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } public RequireComponent(Type type, Type type2) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class SelectionBaseAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
	// Marks a static method that the player runs once when the game starts (the start program calls them).
	[AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
	{
		public RuntimeInitializeLoadType loadType;
		public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType = RuntimeInitializeLoadType.AfterSceneLoad) { this.loadType = loadType; }
	}

	public struct LayerMask
	{
		public int value;
		public static readonly List<string> layerNames = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "BG", "Objects" };
		public static int NameToLayer(string layerName) { return layerNames.IndexOf(layerName); }
		public static int GetMask(params string[] names) { return names.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l); }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		internal static string activeSceneName;
		static readonly List<(string scene, LoadSceneMode mode, AsyncOperation op)> loads = new List<(string, LoadSceneMode, AsyncOperation)>();
		static readonly List<(string scene, AsyncOperation op)> unloads = new List<(string, AsyncOperation)>();

		public static Scene GetActiveScene() { return new Scene { name = activeSceneName }; }
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(sceneName, mode); }
		// An unknown scene is refused at once, as Unity does: the error is logged, null is returned, the current scene stays.
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (!EngineLoop.SceneBuilders.ContainsKey(sceneName)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings"); return null; }
			var op = new AsyncOperation();
			loads.Add((sceneName, mode, op));
			return op;
		}
		public static AsyncOperation UnloadSceneAsync(Scene scene) { return UnloadSceneAsync(scene.name); }
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation();
			unloads.Add((sceneName, op));
			return op;
		}

		// Runs at the end of a frame: pending unloads, then the loads whose activation is allowed.
		internal static void ProcessLoads()
		{
			foreach (var u in unloads.ToList())
			{
				unloads.Remove(u);
				EngineLoop.Print("scene unloaded: " + u.scene);
				EngineLoop.UnloadScene(u.scene, false);
				u.op.progress = 1; u.op.isDone = true;
			}
			foreach (var l in loads.ToList())
			{
				l.op.progress = 0.9f;
				if (!l.op.allowSceneActivation) continue;
				loads.Remove(l);
				if (l.mode == LoadSceneMode.Single)
				{
					EngineLoop.UnloadScene(null, true);
					activeSceneName = l.scene;
				}
				EngineLoop.BuildScene(l.scene);
				l.op.progress = 1; l.op.isDone = true;
			}
		}

		internal static void ResetScenes() { loads.Clear(); unloads.Clear(); activeSceneName = null; }
	}
}
