/*
 * On Start sets each non-null material of the Renderer to renderQueue, then removes this
 * component.
 */
using UnityEngine;

public class ForceRenderQuene : MonoBehaviour 
{
    public int renderQueue = 100;

    private void Start()
    {
        foreach (var mat in GetComponent<Renderer>().materials)
        {
            if (mat != null)
            {
                mat.renderQueue = renderQueue;
            }
        }

        Destroy(this);
    }
}
