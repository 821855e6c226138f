/*
 * Virtual no-op hooks a subclass overrides to add a CountryBall's animation clips, AI choices or
 * action coroutine.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdditionalAI : MonoBehaviour {

    public virtual void addAnimation(CountryBall ball, List<AnimationClip> list)
    {
        
    }

    public virtual void decideAI(CountryBall ball, List<CountryBallBase.RandomChoice> list)
    {
        
    }

    public virtual Coroutine doAction(CountryBall ball)
    {
        return null;
    }
}
