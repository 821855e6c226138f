// The scene registry: each scene's builder under the name the code loads it by, in build order (the first is the
// start scene). Each builder sets only what a scene file would hold.
using UnityEngine;

namespace Play
{
	public static partial class Scenes
	{
		public static void RegisterAll()
		{
			Register("empty", () => Common.Camera());
		}

		static void Register(string name, System.Action build)
		{
			EngineLoop.SceneBuilders[name] = () => { Common.EventSystemObject(); build(); };
			EngineLoop.SceneOrder.Add(name);
		}
	}
}
