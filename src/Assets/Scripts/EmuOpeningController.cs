/*
 * Plays the opening cutscene. It unlocks "emu" content, fades out a colour panel, then runs three
 * 20-second linear camera pans one after another. It then shows the logo and unlock text and loads
 * mainScene three seconds later. speak and doFlashback are separate coroutines that run alongside
 * Start without delaying it. The flashback loop never ends by itself and cycles images until this
 * object stops running coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EmuOpeningController : MonoBehaviour
{
    public Image color;
    public AudioClip music;
    public string speakKey = "emu_opening";
    public Camera shot1;
    public Vector3 shot1Pos1;
    public Vector3 shot1Pos2;
    public Camera shot2;
    public Vector3 shot2Pos1;
    public Vector3 shot2Pos2;
    public Camera shot3;
    public Vector3 shot3Pos1;
    public Vector3 shot3Pos2;
    public Image flashback;
    public Text subtitle;
    public Sprite[] flashbackPic;
    public GameObject logo;
    public GameObject unlockText;
    public string mainScene;

    IEnumerator Start()
    {
        MainData.unlockContent("emu");
        shot1.gameObject.SetActive(false);
        shot2.gameObject.SetActive(false);
        logo.SetActive(false);
        unlockText.SetActive(false);
        flashback.gameObject.SetActive(false);
        subtitle.text = string.Empty;

        color.gameObject.SetActive(true);
        MusicSoundController.playMusic(null, true);
        yield return new WaitForSeconds(2);
        // Subtitles advance on their own timing and are not synchronised with the 20-second shots.
        StartCoroutine("speak");
        color.CrossFadeAlpha(0, 2, false);
        MusicSoundController.playMusic(music, true);

        shot1.gameObject.SetActive(true);
        shot1.transform.position = shot1Pos1;
        shot1.transform.DOMove(shot1Pos2, 20).SetEase(Ease.Linear);
        // Each wait equals its tween's 20-second duration, so a shot is switched off as its camera
        // reaches the end point.
        yield return new WaitForSeconds(20);
        shot1.gameObject.SetActive(false);
        shot2.gameObject.SetActive(true);
        shot2.transform.position = shot2Pos1;
        shot2.transform.DOMove(shot2Pos2, 20).SetEase(Ease.Linear);
        StartCoroutine("doFlashback");
        yield return new WaitForSeconds(20);
        shot2.gameObject.SetActive(false);
        shot3.gameObject.SetActive(true);
        shot3.transform.position = shot3Pos1;
        shot3.transform.DOMove(shot3Pos2, 20).SetEase(Ease.Linear);
        yield return new WaitForSeconds(20);
        logo.SetActive(true);
        unlockText.SetActive(true);
        yield return new WaitForSeconds(3);
        SceneTransition.LoadSceneWithTransition(mainScene);
    }

    IEnumerator speak()
    {
        List<string> script = TextManager.general.GetList(speakKey);
        foreach (string text in script) {
            // Display time grows with text length: a 10-character line shows for 2 + 10 * 0.4 = 6
            // seconds of real time, unaffected by Time.timeScale.
            float time = 2 + text.Length * 0.4f;
            subtitle.text = text;
            float start = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - start < time) {
                yield return null;
                // The click is checked only after a yield, so a click that advanced the previous
                // line can't also skip this one. A later click skips to the next line.
                if (Input.GetMouseButtonDown(0)) {
                    break;
                }
            }
        }
        subtitle.text = string.Empty;
    }

    IEnumerator doFlashback()
    {
        // Alpha is zeroed immediately, and a frame passes, before the image is activated.
        flashback.CrossFadeAlpha(0, 0, false);
        yield return null;
        flashback.gameObject.SetActive(true);
        while (true) {
            flashback.sprite = flashbackPic[UnityEngine.Random.Range (0, flashbackPic.Length)];
            // Each cycle snaps the image to 0.6 alpha and fades it to 0.2 over 3 seconds, matching
            // the wait. The next cycle then picks another random sprite, which may repeat.
            flashback.CrossFadeAlpha(0.6f, 0, false);
            flashback.CrossFadeAlpha(0.2f, 3, false);
            yield return new WaitForSeconds(3);
        }
    }

    void OnDrawGizmos()
    {
        // Only the first shot's path is drawn in the editor.
        Gizmos.DrawLine(shot1Pos1, shot1Pos2);
    }
}
