/*
 * Waits one frame, renames forceName to "usa", waits another frame, then plays the animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class Opening : MonoBehaviour
{
    public new Animation animation;
    public GameObject forceName;
   
    IEnumerator Start()
    {
        yield return null;
        forceName.name = "usa";
        yield return null;
        animation.Play();
    }
}
