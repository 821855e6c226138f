// What Unity does around the scenes: the settings of a run (data folder, seed, development build, screen), the
// registry of scene builders in build order, the first load and the frame loop.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Play
{
	public static class Game
	{
		public static void Start(string scene, int seed, string dataFolder, bool developmentBuild)
		{
			EngineLoop.Reset();
			Application.persistentDataPath = Path.GetFullPath(dataFolder);
			PlayerPrefs.Reload();
			UnityEngine.Random.InitState(seed);
			Debug.isDebugBuild = developmentBuild;
			Screen.width = 1280; Screen.height = 720;
			Scenes.RegisterAll();
			RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
			SceneManager.LoadScene(scene ?? EngineLoop.SceneOrder[0]);
			EngineLoop.Step();
		}

		// The game's [RuntimeInitializeOnLoadMethod] methods, as the player runs them at start.
		static void RunInitializers(RuntimeInitializeLoadType when)
		{
			var methods = typeof(GameController).Assembly.GetTypes()
				.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Where(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()?.loadType == when);
			foreach (MethodInfo m in methods) m.Invoke(null, null);
		}

		public static void Run(float seconds, ScriptInput input = null)
		{
			EngineLoop.Run(seconds, now => input?.Feed(now));
		}

		public static void PrintTexts()
		{
			foreach (UnityEngine.UI.Text text in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>())
				if (!string.IsNullOrEmpty(text.text)) Console.WriteLine("text " + text.name + ": " + text.text.Replace("\n", " / "));
		}
	}
}
