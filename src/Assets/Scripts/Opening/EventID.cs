// The events a behaviour posts with PostEvent.
public enum EventID {
	UIBLOCK_ADD,
	UIBLOCK_REMOVE,
}
