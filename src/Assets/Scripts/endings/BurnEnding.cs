/*
 * Runs the burn ending. It dresses the player ball as the avatar, appends knotMaterial to its
 * renderer, then plays a scripted dialogue. Lines tagged [a] or [b] show in the first or second
 * speech bubble for up to 4 seconds or until a click. A [fade] line fades out and disables the
 * overlay image, and other lines do nothing. After the last line both bubbles hide and showResult
 * hands control back to the controller.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class BurnEnding : EndingBase
{
    public Camera camera;
    public Image fade;
    public GameObject textBubble1;
    public GameObject textBubble2;
    public CountryBallBackground player;
    public Material knotMaterial;

    void Awake()
    {
        // Applies country and decoration before the ending starts; doAnimation may set the country
        // again later.
        setAvatar(player);
    }

    public override void startAnimation(GameOverController controller)
    {
        base.startAnimation(controller);
        MusicSoundController.playMusic(controller.soundLibrary.music, true);
        this.StartCoroutine("doAnimation");
    }

    IEnumerator doAnimation()
    {
        textBubble1.SetActive(false);
        textBubble2.SetActive(false);
        yield return null;

        // An "_ios" variant of the key takes precedence over the plain key when the endings text
        // contains it.
        if (TextManager.endings.HasList(scriptKey + "_ios")) {
            this.script = TextManager.endings.GetList(scriptKey + "_ios").ToArray();
        }
        else {
            this.script = TextManager.endings.GetList(scriptKey).ToArray();
        }

        if (MainData.avatarCountry) {
            player.setCountry(MainData.avatarCountry);
        }

        yield return null;

        // With more materials than submeshes, Unity draws the last submesh again with the extra
        // material, layering knotMaterial over the ball.
        List<Material> materials = new List<Material>();
        materials.AddRange(player.renderer.sharedMaterials);
        materials.Add(knotMaterial);
        player.renderer.sharedMaterials = materials.ToArray();

        yield return new WaitForSeconds(1);

        for (int i = 0; i < script.Length; i++) {
            string text = script[i];
            if (text.StartsWith("[a]")) {
                MusicSoundController.playSound(controller.soundLibrary.talk);
                textBubble1.SetActive(true);
                textBubble2.SetActive(false);
                textBubble1.GetComponentInChildren<Text>().text = text.Replace("[a]", string.Empty);
                float start = Time.realtimeSinceStartup;
                // A click ends the wait early. The extra yield below lets that frame pass, so the
                // same click isn't seen by the next line's loop, which checks before yielding.
                while (Time.realtimeSinceStartup - start < 4 && !Input.GetMouseButtonDown(0)) {
                    yield return null;
                }
                yield return null;
            }
            else if (text.StartsWith("[b]")) {
                MusicSoundController.playSound(controller.soundLibrary.talk);
                textBubble1.SetActive(false);
                textBubble2.SetActive(true);
                textBubble2.GetComponentInChildren<Text>().text = text.Replace("[b]", string.Empty);
                float start = Time.realtimeSinceStartup;
                while (Time.realtimeSinceStartup - start < 4 && !Input.GetMouseButtonDown(0)) {
                    yield return null;
                }
                yield return null;
            }
            else if (text.StartsWith("[fade]")) {
                textBubble1.SetActive(false);
                textBubble2.SetActive(false);
                // ignoreTimeScale is true for the 2-second fade; the overlay is then deactivated.
                fade.CrossFadeAlpha(0, 2, true);
                yield return new WaitForSeconds(2);
                fade.gameObject.SetActive(false);
                yield return new WaitForSeconds(1);
            }
        }
        textBubble1.SetActive(false);
        textBubble2.SetActive(false);
        controller.showResult();
    }
}
