// The scene registry: each scene's builder under the name the code loads it by, in build order (the first is the
// start scene), and the prefabs the code loads from Resources or that data assets name. Each builder sets only what
// a scene file would hold; each scene's file implements its part.
using System;
using UnityEngine;

namespace Play
{
	public static partial class Scenes
	{
		public static void RegisterAll()
		{
			RegisterCommonPrefabs();
			RegisterOpening();
			RegisterMenu();
			RegisterMain();
			RegisterWeapons();
			RegisterCrises();
			RegisterTest();
			RegisterWall();
			RegisterEmu();
			RegisterGameOver();
		}

		static partial void RegisterCommonPrefabs();
		static partial void RegisterOpening();
		static partial void RegisterMenu();
		static partial void RegisterMain();
		static partial void RegisterWeapons();
		static partial void RegisterCrises();
		static partial void RegisterTest();
		static partial void RegisterWall();
		static partial void RegisterEmu();
		static partial void RegisterGameOver();

		static void Register(string name, Action build)
		{
			EngineLoop.SceneBuilders[name] = () => { Common.EventSystemObject(); build(); };
			EngineLoop.SceneOrder.Add(name);
		}
	}
}
