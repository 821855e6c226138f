/*
 * Holds UI references for one cloned news row.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewsPanelV2Item : MonoBehaviour {
	public RawImage image;
	public Text title;
	public Text content;
	public Text date;
}
