/*
 * Behaviour whose Start and Update hooks contain no statements.
 */
using UnityEngine;

public class AnimationBoardcast : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
