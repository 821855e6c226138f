/*
 * Registers a UI Text with LocalisationManager and reapplies its keyed string on enable and on
 * inspector edits.
 */
using UnityEngine;
using UnityEngine.UI;
using XUPorterJSON;

public class LocalisedText : MonoBehaviour {
	public Text text;
	public string textKey = string.Empty;
	
	protected void OnEnable() {
		refresh();
	}
	
	protected void OnValidate() {
		refresh();
	}
	
	protected virtual void refresh() {
		// Falls back to a Text on this object when none is assigned.
		if (text == null) {
			text = this.GetComponent<Text>();
		}
		
		LocalisationManager.Instance.RegisterText(this);
		LocalisationManager.Instance.SetText(this);
	}

	protected void OnDestroy() {
		LocalisationManager.Instance.UnregisterText(this);
	}
}
