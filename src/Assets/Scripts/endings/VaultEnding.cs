/*
 * Plays a vault ending: the camera glides from cameraPos1 to cameraPos2 over duration while the
 * door, started doorStartX aside, rolls back into place after doorMoveTime and then slides along z
 * by its depth. Script lines appear one per time slot and showResult runs after the last slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class VaultEnding : EndingBase
{
    public Camera camera;
    public Text textField;
    public CountryBallBackground player;
    public Vector3 cameraPos1, cameraPos2;
    public Transform door;
    public float doorStartX;
    public float duration = 10f, doorMoveTime = 1f, doorMoveDuration = 1f;

    public override void startAnimation(GameOverController controller)
    {
        base.startAnimation(controller);

        MusicSoundController.playMusic(controller.soundLibrary.music, true);

        StartCoroutine("doAnimation");
    }

    IEnumerator doAnimation()
    {
        textField.text = string.Empty;

        yield return null;

        script = TextManager.endings.GetList(scriptKey).ToArray();

        setAvatar(player);

        camera.transform.position = cameraPos1;
        camera.transform.DOMove(cameraPos2, duration).SetEase(Ease.Linear).OnComplete(() =>
        {

        });

        Bounds doorBounds = door.GetComponent<MeshRenderer>().bounds;

        Vector3 cachePos = door.transform.position;

        door.transform.position += new Vector3(doorStartX, 0, 0);

        door.transform.DOMove(cachePos, doorMoveDuration).SetDelay(doorMoveTime).SetEase(Ease.Linear);

        // Degrees a wheel of radius half the door's height turns over doorStartX; with doorStartX
        // 5 and height 2 the circumference is about 6.28, giving about -286 degrees, tweened to 0
        // as the door moves.
        float doorRoll = -360 * doorStartX / (doorBounds.size.y / 2 * Mathf.PI * 2);

        DOTween.To(() => doorRoll, x =>
        {
            doorRoll = x;
            door.transform.localEulerAngles = new Vector3(0, 0, doorRoll);
        }, 0, doorMoveDuration).SetDelay(doorMoveTime).SetEase(Ease.Linear)
        .OnComplete(() =>
            {
                // 关门过程
                door.transform.DOMoveZ(door.transform.position.z + doorBounds.size.z, 3).SetDelay(0.5f).SetEase(Ease.Linear);
            });

        yield return null;

        // Duration is split into script.Length + 1 slots; with duration 10 and 4 lines each slot
        // is 2 seconds, line i appears after slot i, and the last slot only waits. A click ends
        // the current slot early.
        for (int i = 0; i <= script.Length; i++)
        {
            float time = duration / (script.Length + 1);
            while (time > 0 && !Input.GetMouseButtonDown(0))
            {
                time -= Time.deltaTime;
                yield return null;
            }

            if (i == script.Length)
            {
                break;
            }

            textField.text = script[i];

            yield return null;
        }

        controller.showResult();
    }

    private void OnDrawGizmos()
    {
        if (gameObject.activeSelf)
        {
            Gizmos.DrawLine(cameraPos1, cameraPos2);
            Gizmos.DrawLine(door.position, door.position + new Vector3(doorStartX, 0, 0));
        }
    }
}
