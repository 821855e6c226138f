/*
 * Runs the emu ending. The Australia ball and the avatar ball fire in endless bursts while
 * subtitle lines cut between player and emu cameras. startAnimation launches doAnimation plus one
 * doShooting loop per ball and keeps the loops' handles. doAnimation shows each line for up to 2
 * seconds, switches camera, then waits up to 2 more seconds, and a click can skip either wait. It
 * ends with a 3-second camera and bird move, stops both shooting loops, restarts music and calls
 * showResult.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class EmuEnding : EndingBase
{
    public AudioSource stepSound;
    public AudioClip shootSound;
    public AudioClip[] emuSound;
    public CountryBallBackground australiaBall;
    public CountryBallBackground avatarBall;
    public Text subtitle;
    public Camera[] playerCameras;
    public Camera[] emuCameras;
    public Camera finalCamera;
    public Transform finalCameraDst;
    public Transform birds;
    public Vector3 birdsFinalPos;
    public GameObject ground;
    /// <summary>
    /// doShooting never ends by itself, so doAnimation uses these handles to stop both loops.
    /// </summary>
    private Coroutine shooting1;
    private Coroutine shooting2;

    public override void startAnimation(GameOverController controller)
    {
        MusicSoundController.playMusic(null, true);
        subtitle.text = string.Empty;
        avatarBall.setCountry(MainData.avatarCountry);
        // The base activates the GameObject, which must happen before the coroutines below start,
        // since Unity can't start a coroutine on an inactive object.
        base.startAnimation(controller);
        this.StartCoroutine("doAnimation");
        shooting1 = base.StartCoroutine(doShooting(australiaBall.transform));
        shooting2 = base.StartCoroutine(doShooting(avatarBall.transform));
    }

    IEnumerator doAnimation()
    {
        for (int i = 0; i < playerCameras.Length; i++) {
            playerCameras[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < emuCameras.Length; i++) {
            emuCameras[i].gameObject.SetActive(false);
        }
        // Footsteps play only when sound volume is above zero, and the AudioSource adopts that
        // global volume.
        if (MusicSoundController.soundVolume > 0) {
            stepSound.volume = MusicSoundController.soundVolume;
            stepSound.Play();
        }
        yield return new WaitForSeconds(1);
        script = TextManager.endings.GetList(scriptKey).ToArray();
        for (int i = 0; i < script.Length; i++) {
            // Only the [a] tag is stripped; any other tag text stays visible.
            subtitle.text = script[i].Replace("[a]", string.Empty);
            float start = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - start < 2) {
                yield return null;
                if (Input.GetMouseButtonDown(0)) break;
            }
            if (i % 2 == 0) {
                for (int j = 0; j < playerCameras.Length; j++) {
                    playerCameras[j].gameObject.SetActive(i / 2 % playerCameras.Length == j);
                }
            }
            else {
                for (int j = 0; j < emuCameras.Length; j++) {
                    emuCameras[j].gameObject.SetActive(i / 2 % emuCameras.Length == j);
                }
            }
            start = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - start < 2) {
                yield return null;
                if (Input.GetMouseButtonDown(0)) break;
            }
        }
        for (int i = 0; i < playerCameras.Length; i++) {
            playerCameras[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < emuCameras.Length; i++) {
            emuCameras[i].gameObject.SetActive(false);
        }
        subtitle.text = string.Empty;
        ground.SetActive(false);
        finalCamera.gameObject.SetActive(true);
        finalCamera.transform.DOMove(finalCameraDst.position, 3).SetEase(Ease.Linear);
        birds.DOMove(birdsFinalPos, 3).SetEase(Ease.Linear);
        // Three seconds matches the duration of both tweens started above.
        yield return new WaitForSeconds(1 + 2);//Wait before show result screen. 
        finalCamera.gameObject.SetActive(false);
        stepSound.Stop();
        StopCoroutine(shooting1);
        StopCoroutine(shooting2);
        yield return new WaitForSeconds(1);
        MusicSoundController.playMusic(controller.soundLibrary.music, true);
        controller.showResult();
    }

    IEnumerator doShooting(Transform ball)
    {
        // Each burst turns the ball to a random yaw within ±25° of its starting rotation over
        // 0.2–0.4 seconds. It then fires 5–11 shots (Range's int max is exclusive) 0.2 seconds
        // apart. After each shot the gun is kicked one unit back along local z and eased home.
        Quaternion startRotation = ball.localRotation;
        GunFire gun = ball.GetComponentInChildren<GunFire>();
        Vector3 pos = gun.transform.localPosition;
        // A random 0–1 second delay keeps the two balls from firing in step.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 1f));
        while (true) {
            ball.DOLocalRotateQuaternion(startRotation * Quaternion.Euler(0, UnityEngine.Random.Range(-25f, 25f), 0), UnityEngine.Random.Range(0.2f, 0.4f)).SetEase(Ease.Linear);
            yield return new WaitForSeconds(0.3f);

            int shots = UnityEngine.Random.Range(5, 12);
            for (int i = 0; i < shots; i++) {
                gun.shoot();
                MusicSoundController.playSound(shootSound, 0.5f);
                yield return new WaitForSeconds(0.2f);
                gun.transform.localPosition = pos + new Vector3(0, 0, -1);
                gun.transform.DOLocalMove(pos, 0.2f);
            }
        }
    }
}
