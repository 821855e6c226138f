/*
 * Starts the scene's EndingBase with itself as controller and logs "test end" instead of showing
 * results.
 */
using UnityEngine;

public class EndingTester :GameOverController
{
	protected override void Start()
	{
        EndingBase ending =FindObjectOfType<EndingBase>();
        ending.startAnimation(this);
    }

    public override void showResult()
    {
        print("test end");
    }
}
