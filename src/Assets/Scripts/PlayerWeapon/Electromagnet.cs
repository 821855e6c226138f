/*
 * Passive weapon that, whenever its cooldown is ready, grabs one coin visible near the middle of
 * the screen, then starts a 5-second cooldown by default. A grabbed coin is damaged in the world
 * while a UI coin image flies from the coin's screen point to its resting spot, flips, and plays
 * the collect sound. The magnet image jitters every frame.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Electromagnet : PlayerWeapon
{
    public float coolDownDuration = 5;
    public Transform magnet;
    float coolDown;
    public Image coin;
    Vector3 magnetOriPos, coinOriPos;
    public Sprite[] coinFrames;
    bool coinFlipping;
    public AudioClip collectSound;

    void Start()
    {
        coin.gameObject.SetActive(false);
        magnetOriPos = magnet.localPosition;
        coinOriPos = coin.transform.localPosition;
    }

    void Update()
    {
        if (coolDown > 0)
            coolDown -= Time.deltaTime;

        // Runs only when ready, and the break below limits it to one coin per cooldown.
        if (getProgress() >= 1)
            foreach (var coin in Coin.list) {
                var pos = Camera.main.WorldToViewportPoint(coin.transform.position);
                // Viewport window x 0.1–0.9, y 0.2–0.8; points off it, including the screen edges,
                // are ignored.
                if ((new Rect(0.1f, 0.2f, 0.8f, 0.6f)).Contains(pos)) {
                    // A negative dot means the coin sits on the side of the origin facing the
                    // camera, which rules out coins behind the planet that still project into the
                    // window.
                    if (Vector3.Dot(
                        Camera.main.transform.forward, coin.transform.position.normalized
                    ) < 0) {
            
                        coin.damage(new DamageData());
                        coolDown = coolDownDuration;
                        StartCoroutine( getCoin(Camera.main.WorldToScreenPoint(coin.transform.position)) );
                        break;
                    }
                }
            }

        // Random offset of up to one unit on x and y around the saved start position, recomputed
        // each frame.
        magnet.localPosition = magnetOriPos + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * 1;
    
        if (coinFlipping)
            coin.sprite = coinFrames[Mathf.FloorToInt((Time.time*12) % coinFrames.Length)];
    }

    /// <summary>
    /// The coin starts at 0.4 scale, moves and grows to full over 0.4 s, stops flipping, plays the
    /// sound, then hides after another 0.4 s.
    /// </summary>
    IEnumerator getCoin(Vector3 screenPoint)
    {
        coinFlipping = true;
        coin.gameObject.SetActive(true);
        coin.transform.position = new Vector3(screenPoint.x, screenPoint.y, 0);
        coin.transform.localScale = Vector3.one * 0.4f;
        coin.transform.DOLocalMove(coinOriPos, 0.4f);
        coin.transform.DOScale(1, 0.4f);
        yield return new WaitForSeconds(0.4f);
        coinFlipping = false;
        coin.sprite = coinFrames[0];
        MusicSoundController.playSound(collectSound);
        yield return new WaitForSeconds(0.4f);

        coin.gameObject.SetActive(false);
    }

    public override float getProgress()
    {
        return 1 - coolDown/coolDownDuration;
    }
        
    public override bool isPassive()
    {
        return true;
    }
}
