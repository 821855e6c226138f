using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Shows one layer of the screen (one root per Layer) and moves to another scene behind a cover that fades in.
public class LayerTransitioner : MonoBehaviour
{
    public GameObject[] layers;
    public Graphic cover;

    static LayerTransitioner instance;

    void Awake()
    {
        instance = this;
    }

    public static void switchLayer(Layer layer)
    {
        // Only the root whose index equals the enum value stays active.
        for (int i = 0; i < instance.layers.Length; i++)
            instance.layers[i].SetActive(i == (int)layer);
    }

    public static void transTo(string scene, float delay, float duration)
    {
        instance.StartCoroutine(instance.doTrans(scene, delay, duration));
    }

    IEnumerator doTrans(string scene, float delay, float duration)
    {
        // Realtime waits and an unscaled fade keep the transition running even at Time.timeScale
        // 0.
        yield return new WaitForSecondsRealtime(delay);
        cover.gameObject.SetActive(true);
        cover.CrossFadeAlpha(1, duration, true);
        yield return new WaitForSecondsRealtime(duration);
        SceneManager.LoadScene(scene);
    }
}
