// What every scene holds (the main camera, the event system) and plain makers of objects as a scene file or a prefab
// holds them: UI under an overlay canvas (its coordinates are screen pixels), blank art, clips with lengths and events.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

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

		// An object under a parent, at a local position.
		public static GameObject Go(string name, Transform parent = null, Vector3 position = default(Vector3))
		{
			var go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.localPosition = position;
			return go;
		}

		public static T Add<T>(string name, Transform parent = null, Vector3 position = default(Vector3)) where T : Component
		{
			return Go(name, parent, position).AddComponent<T>();
		}

		// A prefab (an asset only ever copied) under a Resources path, or none.
		public static T Prefab<T>(string path, Func<T> build) where T : UnityEngine.Object
		{
			T root = null;
			EngineLoop.Build(() => root = EngineLoop.MakePrefab(build(), path)); // an asset before the build's Awake calls
			return root;
		}

		// An overlay canvas filling the screen; children are laid out in screen pixels from its centre.
		public static RectTransform Canvas(string name = "Canvas", int sortingOrder = 0)
		{
			var go = new GameObject(name, typeof(RectTransform));
			var canvas = go.AddComponent<Canvas>();
			canvas.sortingOrder = sortingOrder;
			var rect = (RectTransform)go.transform;
			rect.sizeDelta = new Vector2(Screen.width, Screen.height);
			rect.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f);
			return rect;
		}

		public static RectTransform Rect(string name, Transform parent, float x = 0, float y = 0, float width = 100, float height = 100)
		{
			var go = new GameObject(name, typeof(RectTransform));
			var rect = (RectTransform)go.transform;
			rect.SetParent(parent, false);
			rect.localPosition = new Vector3(x, y);
			rect.sizeDelta = new Vector2(width, height);
			return rect;
		}

		public static T Ui<T>(string name, Transform parent, float x = 0, float y = 0, float width = 100, float height = 100) where T : Component
		{
			return Rect(name, parent, x, y, width, height).gameObject.AddComponent<T>();
		}

		public static Text Text(string name, Transform parent, string text = "", float x = 0, float y = 0, float width = 300, float height = 40)
		{
			var t = Ui<Text>(name, parent, x, y, width, height);
			t.text = text;
			t.raycastTarget = false;
			return t;
		}

		public static Image Image(string name, Transform parent, float x = 0, float y = 0, float width = 100, float height = 100, bool raycastTarget = false)
		{
			var image = Ui<Image>(name, parent, x, y, width, height);
			image.raycastTarget = raycastTarget;
			return image;
		}

		// A button whose onClick calls the given method as a scene's persistent call does.
		public static Button Button(string name, Transform parent, UnityAction onClick, float x = 0, float y = 0, float width = 160, float height = 60)
		{
			var button = Image(name, parent, x, y, width, height, true).gameObject.AddComponent<Button>();
			if (onClick != null) button.onClick.AddPersistentListener(onClick);
			return button;
		}

		public static AudioClip Sound(string name, float length = 1f)
		{
			return new AudioClip { name = name, length = length };
		}

		// A clip of the given length whose events call the named methods at their times.
		public static AnimationClip Clip(string name, float length = 1f, params (float time, string function)[] events)
		{
			var clip = new AnimationClip { name = name, length = length };
			foreach (var e in events) clip.AddEvent(new AnimationEvent { time = e.time, functionName = e.function });
			return clip;
		}
	}
}
