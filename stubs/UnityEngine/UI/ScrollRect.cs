// Stand-in for UnityEngine.UI's ScrollRect (Unity is not available here): dragging it moves its content by the
// pointer's movement along the allowed axes, through SetContentAnchoredPosition (which subclasses override).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler
	{
		public RectTransform content;
		public bool horizontal = true;
		public bool vertical = true;

		[NonSerialized] Vector2 pointerStart, contentStart;

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (!isActiveAndEnabled || content == null) return;
			pointerStart = eventData.position;
			contentStart = content.anchoredPosition;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!isActiveAndEnabled || content == null) return;
			Vector3 move = eventData.position - pointerStart;
			if (content.parent != null) move = content.parent.InverseTransformVector(move);
			SetContentAnchoredPosition(contentStart + (Vector2)move);
		}

		protected virtual void SetContentAnchoredPosition(Vector2 position)
		{
			if (!horizontal) position.x = content.anchoredPosition.x;
			if (!vertical) position.y = content.anchoredPosition.y;
			if (position != content.anchoredPosition) content.anchoredPosition = position;
		}
	}
}
