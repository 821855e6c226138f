/*
 * Swaps one chosen shared material on this renderer for a private copy and cycles that copy's
 * outline colour between two colours.
 */
using UnityEngine;

public class FlashingOutline : MonoBehaviour
{
    public Color color1 = Color.white;
    public Color color2 = Color.black;
    public float period = 1;
    public Material originalMaterial;

    Material material;

    void Start()
    {
        Renderer renderer = GetComponent<Renderer>();
        if (renderer == null)
        {
            Destroy(this);
            return;
        }
        var materials = renderer.sharedMaterials;
        for (int i = 0; i < materials.Length; ++i)
        {
            if (materials[i] == originalMaterial)
            {
                // Only the first slot matching originalMaterial is replaced, and the edited array
                // must be assigned back to take effect.
                materials[i] = material = Instantiate(originalMaterial);
                break;
            }
        }
        if (material == null)
        {
            Destroy(this);
        }
        renderer.sharedMaterials = materials;
    }
    
	void Update () {
        if (material == null) return;
        // PingPong runs 0 to 1 and back, so a full cycle takes two periods; with period 1 it
        // reaches color2 at 1 s and returns at 2 s.
        material.SetColor("_OutlineColor",
            Color.Lerp(color1, color2,
                Mathf.PingPong(Time.time / period, 1)));
    }

    void OnDestroy()
    {
        // Frees the copy made in Start.
        Destroy(material);
    }
}
