// Stand-in for UnityEngine.UI's Selectable, Button, Toggle, Slider and InputField (Unity is not available here): they
// hold their values and raise their events when the event system delivers pointer events or the code sets values.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		[SerializeField] bool interactableValue = true;

		public bool interactable { get { return interactableValue; } set { interactableValue = value; } }

		// Interactable itself and not switched off by a CanvasGroup above it.
		public virtual bool IsInteractable() { return interactableValue && CanvasGroup.AllAllow(transform, g => g.interactable); }
		protected bool IsActive() { return isActiveAndEnabled; }
		// Unity registers the selectable and sets its transition state here; nothing here keeps either.
		protected virtual void OnEnable() { }

		// A selectable takes the press (so it, not an object behind it, gets the click); it shows no press state.
		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		/// <summary>
		/// Any pointer button clicks in this stub; Unity's Button and Toggle answer only the left
		/// button.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool on = true;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				onValueChanged.Invoke(value);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}

	public class Slider : Selectable, IDragHandler
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		public float minValue = 0f;
		public float maxValue = 1f;
		[SerializeField] float current;
		public SliderEvent onValueChanged = new SliderEvent();

		float Clean(float v)
		{
			return Mathf.Clamp(v, Mathf.Min(minValue, maxValue), Mathf.Max(minValue, maxValue));
		}

		/// <summary>
		/// Unity also rounds here when wholeNumbers is set, which this stub lacks.
		/// </summary>
		public void Set(float input, bool sendCallback)
		{
			float v = Clean(input);
			if (current == v) return;
			current = v;
			if (sendCallback) onValueChanged.Invoke(v);
		}

		// Pressing or dragging along a left-to-right slider sets the value at the pointer's place on its rectangle.
		public override void OnPointerDown(PointerEventData eventData) { SetFromPointer(eventData); }
		public void OnDrag(PointerEventData eventData) { SetFromPointer(eventData); }

		void SetFromPointer(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable() || !(transform is RectTransform rt)) return;
			Vector3[] corners = EventSystem.ScreenCorners(rt);
			if (corners == null || corners[3].x == corners[0].x) return;
			float t = Mathf.Clamp01((eventData.position.x - corners[0].x) / (corners[3].x - corners[0].x));
			Set(Mathf.Lerp(minValue, maxValue, t), true);
		}
	}

	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] string content = "";
		public OnChangeEvent onValueChanged = new OnChangeEvent();

		public string text
		{
			get { return content; }
			set
			{
				value = value ?? "";
				if (content == value) return;
				content = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}
