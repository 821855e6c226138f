using System.Collections;
using DG.Tweening;
using UnityEngine;

// A ball on the earth in the background, hidden (scaled to nothing) until it shows out.
public class EarthBackground : MonoBehaviour
{
    public float showDuration = 0.3f;

    public static EarthBackground getBallByName(string name)
    {
        // Scans every instance and returns the first with a matching name, or null if none
        // matches.
        foreach (var ball in FindObjectsOfType<EarthBackground>())
            if (ball.name == name)
                return ball;
        return null;
    }

    public IEnumerator showOut()
    {
        // The wait matches the tween, so the caller resumes when the scale reaches 1.
        transform.DOScale(1, showDuration);
        yield return new WaitForSeconds(showDuration);
    }
}
