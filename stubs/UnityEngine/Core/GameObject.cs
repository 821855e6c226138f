// Stand-in for UnityEngine.GameObject (Unity is not available here): components, activation with OnEnable/OnDisable,
// lookups by type (also interfaces and System.Type), by name and by tag.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool isAsset;
		[NonSerialized] internal bool keepOnLoad;
		[NonSerialized] internal bool awoken;
		[NonSerialized] internal string sceneName;
		bool active = true;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
			EngineLoop.Register(this);
			foreach (Type c in components) AddComponent(c);
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		RectTransform ToRectTransform()
		{
			Transform old = transform;
			var r = new RectTransform { localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
			r.gameObject = this;
			components[0] = r;
			r.parentTransform = old.parentTransform;
			if (r.parentTransform != null) r.parentTransform.children[r.parentTransform.children.IndexOf(old)] = r;
			foreach (Transform c in old.children) { c.parentTransform = r; r.children.Add(c); }
			old.destroyed = true;
			return r;
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool before = activeInHierarchy;
			active = value;
			if (before != activeInHierarchy) EngineLoop.ActivationChanged(this, !before);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		/// <summary>
		/// RequireComponent attributes on the type are not read here, so the components they name
		/// are not added, unlike Unity, which adds them along with the new one.
		/// </summary>
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) && !(transform is RectTransform)) return ToRectTransform();
			if (type == typeof(Transform) || type == typeof(RectTransform)) return transform;
			var c = (Component)Activator.CreateInstance(type, true);
			Cloner.FillSerializedDefaults(c);
			Attach(c);
			EngineLoop.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
		public T[] GetComponents<T>() { return components.Where(c => c is T).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type, bool includeInactive = false) { return transform.GetComponentInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }
		public Component GetComponentInParent(Type type) { return transform.GetComponentInParent(type); }

		/// <summary>
		/// The options argument is ignored: when no component has the method nothing happens,
		/// whereas Unity with RequireReceiver logs an error.
		/// </summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour m) m.Call(methodName, value);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				string[] parts = name.TrimStart('/').Split('/', 2);
				foreach (GameObject root in EngineLoop.LiveObjects().Where(g => g.transform.parent == null && g.activeInHierarchy && g.name == parts[0]))
				{
					Transform t = root.transform.Find(parts[1]);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return EngineLoop.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
