// What every scene holds: the main camera and the event system; and plain makers of objects as a scene file holds them.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Play
{
	public static class Common
	{
		public static Camera Camera(string name = "Main Camera")
		{
			var go = new GameObject(name);
			go.tag = "MainCamera";
			return go.AddComponent<Camera>();
		}

		public static EventSystem EventSystemObject()
		{
			return new GameObject("EventSystem").AddComponent<EventSystem>();
		}
	}
}
