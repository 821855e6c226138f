// Stand-in for UnityEngine.EventSystems (Unity is not available here): each frame the pointer state that Play feeds to
// Input becomes pointer events, as Unity's standalone input module makes them: the press goes to the topmost UI graphic
// under the pointer (else the 3D collider the main camera's ray hits) and up its parents to the first handler; moving
// past the drag threshold begins a drag; release sends up, click (to the press target, when it is still the click
// handler under the pointer and no other object took the drag) and end-drag. EventTrigger turns them into its entries.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public enum EventTriggerType { PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, BeginDrag = 13, EndDrag = 14 }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public Vector2 pressPosition;
		public Vector2 delta;
		public bool dragging;
		public GameObject pointerDrag;
		internal GameObject pointerPress;
		internal bool eligibleForClick;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public class EventSystem : MonoBehaviour
	{
		public int pixelDragThreshold = 10;

		static PointerEventData press;
		internal static void Reset() { press = null; }

		public static EventSystem current { get { return EngineLoop.Live<EventSystem>().FirstOrDefault(e => e.enabled); } }

		// Called once per frame by the engine loop, right after Input.BeginFrame.
		internal static void Step()
		{
			Vector2 pos = Input.mousePosition;
			if (Input.GetMouseButtonDown(0)) Press(pos);
			else if (press != null && Input.GetMouseButton(0)) Move(pos);
			else if (press != null) Release(pos);
		}

		static void Press(Vector2 pos)
		{
			var data = new PointerEventData(current) { position = pos, pressPosition = pos, delta = Vector2.zero, eligibleForClick = true };
			press = data;
			GameObject over = Raycast(pos);
			if (over == null) return;
			data.pointerPress = ExecuteHierarchy<IPointerDownHandler>(over, h => h.OnPointerDown(data)) ?? HandlerOf<IPointerClickHandler>(over);
			data.pointerDrag = HandlerOf<IDragHandler>(over);
		}

		static void Move(Vector2 pos)
		{
			PointerEventData data = press;
			data.delta = pos - data.position;
			data.position = pos;
			if (data.pointerDrag == null || data.delta == Vector2.zero) return;
			if (!data.dragging)
			{
				Vector2 moved = pos - data.pressPosition;
				EventSystem es = current;
				float threshold = es != null ? es.pixelDragThreshold : 10;
				if (moved.x * moved.x + moved.y * moved.y < threshold * threshold) return;
				Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
				data.dragging = true;
			}
			if (data.pointerPress != data.pointerDrag)
			{
				Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
				data.eligibleForClick = false;
				data.pointerPress = null;
			}
			Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
		}

		static void Release(Vector2 pos)
		{
			PointerEventData data = press;
			press = null;
			data.delta = pos - data.position;
			data.position = pos;
			Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
			GameObject over = Raycast(pos);
			GameObject clickHandler = over == null ? null : HandlerOf<IPointerClickHandler>(over);
			if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
				Execute<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
			if (data.pointerDrag != null && data.dragging)
				Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
			data.dragging = false;
			data.pointerDrag = null;
			data.pointerPress = null;
		}

		// Play's direct click on an object: a press and release at its place, to it or its first handling parent.
		public static bool Click(GameObject target)
		{
			if (target == null) return false;
			Vector2 pos = ScreenPosition(target);
			var data = new PointerEventData(current) { position = pos, pressPosition = pos, eligibleForClick = true };
			GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data)) ?? HandlerOf<IPointerClickHandler>(target);
			if (pressed == null) return false;
			data.pointerPress = pressed;
			Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
			if (HandlerOf<IPointerClickHandler>(target) == pressed) Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(data));
			return true;
		}

		static bool Receives(Component c) { return !(c is Behaviour b) || b.isActiveAndEnabled; }

		static GameObject HandlerOf<T>(GameObject go)
		{
			for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
				if (t.gameObject.GetComponents<Component>().Any(c => c is T && Receives(c))) return t.gameObject;
			return null;
		}

		static bool Execute<T>(GameObject target, Action<T> call)
		{
			if (target == null) return false;
			bool handled = false;
			foreach (Component c in target.GetComponents<Component>())
			{
				if (!(c is T handler) || !Receives(c)) continue;
				handled = true;
				try { call(handler); }
				catch (Exception e) { Debug.LogException(e); }
			}
			return handled;
		}

		static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> call)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
				if (Execute(t.gameObject, call)) return t.gameObject;
			return null;
		}

		// The object under a screen point: the topmost UI graphic that takes raycasts, else what the main camera sees.
		internal static GameObject Raycast(Vector2 pos)
		{
			Graphic top = null;
			List<int> topKey = null;
			List<GameObject> roots = null;
			foreach (Graphic g in EngineLoop.Live<Graphic>())
			{
				if (!g.raycastTarget || !g.isActiveAndEnabled || !(g.transform is RectTransform rt)) continue;
				Canvas canvas = g.canvas;
				if (canvas == null || !canvas.isActiveAndEnabled) continue;
				if (!CanvasGroup.AllAllow(g.transform, cg => cg.blocksRaycasts)) continue;
				Vector3[] corners = ScreenCorners(rt);
				if (corners == null || !Inside(corners, pos)) continue;
				roots = roots ?? EngineLoop.LiveObjects().Where(o => o.transform.parent == null).ToList();
				List<int> key = SortKey(g, canvas, roots);
				if (top == null || Compare(key, topKey) > 0) { top = g; topKey = key; }
			}
			if (top != null) return top.gameObject;
			Camera cam = Camera.main;
			if (cam != null && Physics.Raycast(cam.ScreenPointToRay(pos), out RaycastHit hit)) return hit.collider.gameObject;
			return null;
		}

		// Overlay canvases over the others, then the canvas camera's depth, then sorting order, then hierarchy order
		// (later is drawn on top).
		static List<int> SortKey(Graphic g, Canvas canvas, List<GameObject> roots)
		{
			var path = new List<int>();
			Transform t = g.transform;
			for (; t.parent != null; t = t.parent) path.Insert(0, t.GetSiblingIndex());
			path.Insert(0, roots.IndexOf(t.gameObject));
			path.Insert(0, canvas.sortingOrder);
			Camera cam = canvas.EventCamera;
			path.Insert(0, cam == null ? 0 : (int)cam.depth);
			path.Insert(0, cam == null ? 1 : 0);
			return path;
		}

		static int Compare(List<int> a, List<int> b)
		{
			for (int i = 0; i < Math.Min(a.Count, b.Count); i++)
				if (a[i] != b[i]) return a[i].CompareTo(b[i]);
			return a.Count.CompareTo(b.Count);
		}

		// A RectTransform's corners in screen pixels (world units are pixels on a screen-space canvas, which Unity lays
		// over its camera's view).
		internal static Vector3[] ScreenCorners(RectTransform rt)
		{
			var corners = new Vector3[4];
			rt.GetWorldCorners(corners);
			Canvas canvas = rt.GetComponentInParent<Canvas>();
			if (canvas == null || canvas.renderMode != RenderMode.WorldSpace) return corners;
			Camera cam = canvas.EventCamera;
			if (cam == null) return null;
			for (int i = 0; i < 4; i++) corners[i] = cam.WorldToScreenPoint(corners[i]);
			return corners;
		}

		// Whether the point lies inside the quad given by its corners in order.
		static bool Inside(Vector3[] c, Vector2 p)
		{
			int sign = 0;
			for (int i = 0; i < 4; i++)
			{
				Vector3 a = c[i], b = c[(i + 1) % 4];
				float cross = (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
				if (cross == 0) continue;
				int s = cross > 0 ? 1 : -1;
				if (sign == 0) sign = s;
				else if (s != sign) return false;
			}
			return sign != 0;
		}

		static Vector2 ScreenPosition(GameObject go)
		{
			if (go.transform is RectTransform rt)
			{
				Vector3[] c = ScreenCorners(rt);
				if (c != null) return (c[0] + c[2]) * 0.5f;
			}
			Camera cam = Camera.main;
			return cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : Vector2.zero;
		}
	}

	public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField] List<Entry> entries = new List<Entry>();
		public List<Entry> triggers { get { return entries; } set { entries = value; } }

		void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (Entry e in entries.ToList())
				if (e.eventID == id && e.callback != null) e.callback.Invoke(eventData);
		}

		public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
		public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
		public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
		public virtual void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }
		public virtual void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
		public virtual void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }
	}
}
