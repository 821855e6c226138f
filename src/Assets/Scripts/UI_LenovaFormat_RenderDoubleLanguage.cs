using UnityEngine;
using UnityEngine.UI;

// Renders the lines of its text key (from the general text pack) into the Text beside it.
public class UI_LenovaFormat_RenderDoubleLanguage : MonoBehaviour
{
    public string textKey;

    void LateUpdate()
    {
        // Re-joined every frame; an empty key leaves the Text as it is.
        if (!string.IsNullOrEmpty(textKey))
            GetComponent<Text>().text = string.Join("\n", TextManager.general.GetList(textKey).ToArray());
    }
}
