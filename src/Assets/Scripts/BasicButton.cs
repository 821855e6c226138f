using UnityEngine;
using UnityEngine.EventSystems;

// A button that calls its onClick when tapped.
public class BasicButton : MonoBehaviour, IPointerClickHandler
{
    public event System.Action onClick;

    /// <summary>
    /// With no subscriber, a tap does nothing.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
            onClick();
    }
}
