/*
 * Unlocks every weapon, decoration and country, every game mode named by the menu's episodes, and
 * every comic animation. This happens once per run: a static flag lets only the first Start do it,
 * three seconds after that scene starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DevMode : MonoBehaviour
{
    /// <summary>
    /// Static, so it keeps its value across scene loads. After the first Start sets it false, every
    /// later DevMode deactivates itself without unlocking anything.
    /// </summary>
    public static bool first = true;
    public MenuGameController gameContrl;
    public MenuComicController comicContrl;

    IEnumerator Start()
    {
        if (first) {
            first = false;
            yield return new WaitForSeconds(3);
        }
        else {
            gameObject.SetActive(false);
            yield break;
        }
        MainData.unlockAllWeapons();
        MainData.unlockAllDecorations();
        MainData.unlockAllCountrys();
        MenuGameController.GameEpisode[] gameEpisodes = gameContrl.gameEpisodes;
        for (int i = 0; i < gameEpisodes.Length; i++) {
            MainData.unlockGameMode(gameEpisodes[i].sceneName);
        }
        MenuComicController.AnimationData[] animations = comicContrl.animations;
        for (int j = 0; j < animations.Length; j++) {
            MenuComicController.AnimationData animationData = animations[j];
            string animation;
            // An animation with gameover 0 is recorded under its id; otherwise it is recorded
            // under the gameover number as text, so 3 becomes "3".
            if (animationData.gameover == 0) {
                animation = animationData.id;
            }
            else {
                animation = animationData.gameover.ToString();
            }
            // The Contains check keeps contentUnlockedList free of duplicates when a key repeats
            // or was already unlocked.
            if (!MainData.contentUnlockedList.Contains(animation)) {
                MainData.contentUnlockedList.Add(animation);
            }
        }
        gameObject.SetActive(false);
    }
}
