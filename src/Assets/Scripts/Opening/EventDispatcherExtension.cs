using UnityEngine;

// this.PostEvent(EventID.X): raises the event on the game's event bus under its name.
public static class EventDispatcherExtension {
	public static void PostEvent(this MonoBehaviour sender, EventID eventID) {
		MainEventListener.Trigger(eventID.ToString());
	}
}
