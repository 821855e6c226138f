/*
 * Plays a two-camera dialogue ending: music starts, then a coroutine shows the scriptKey lines in
 * the first camera's bubble until a [camera] entry switches to the second camera and bubble. Each
 * line stays up to 4 seconds or until a click, and showResult runs after the last one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SanctionEnding : EndingBase
{
    public Camera camera1, camera2;
    public GameObject textBubble1, textBubble2;
    public CountryBallBackground player;

    void Awake()
    {
        setAvatar(player);
    }

    public override void startAnimation(GameOverController controller)
    {
        base.startAnimation(controller);

        MusicSoundController.playMusic(controller.soundLibrary.music, true);

        // Started by name, so the string must match the coroutine method's name.
        StartCoroutine("doAnimation");
    }

    IEnumerator doAnimation()
    {
        textBubble1.SetActive(false);
        textBubble2.SetActive(false);

        camera1.gameObject.SetActive(true);
        camera2.gameObject.SetActive(false);

        yield return null;

        script = TextManager.endings.GetList(scriptKey).ToArray();

        if (MainData.avatarCountry)
        {
            player.country = MainData.avatarCountry;
        }

        yield return new WaitForSeconds(1);

        textBubble1.SetActive(true);

        int step = 0;
        foreach (var item in script)
        {
            // Only the first [camera] switches views; later ones, with step at 1, are shown as
            // ordinary text.
            if (step == 0 && item == "[camera]")
            {
                textBubble1.SetActive(false);
                textBubble2.SetActive(true);

                camera1.gameObject.SetActive(false);
                camera2.gameObject.SetActive(true);

                step++;
            }
            else
            {
                // 播放对话配音
                MusicSoundController.playSound(controller.soundLibrary.talk, 1f);

                if (step == 0)
                {
                    textBubble1.GetComponentInChildren<Text>().text = item;
                    // Real time keeps the 4-second wait independent of Time.timeScale.
                    float t = Time.realtimeSinceStartup;
                    while (Time.realtimeSinceStartup - t < 4 && !Input.GetMouseButtonDown(0))
                    {
                        yield return null;
                    }
                    // The extra frame stops the same mouse press from also skipping the next line,
                    // since GetMouseButtonDown stays true for that whole frame.
                    yield return null;
                }
                else
                {
                    textBubble2.GetComponentInChildren<Text>().text = item;
                    float t = Time.realtimeSinceStartup;
                    while (Time.realtimeSinceStartup - t < 4 && !Input.GetMouseButtonDown(0))
                    {
                        yield return null;
                    }
                    yield return null;
                }
            }


        }

        controller.showResult();
    }
}
