/*
 * Builds the menu's extras list of comics, animations and music, unlocked by tutorial progress or
 * content unlocks, and shows a comic one image at a time. onTapIn destroys old buttons and
 * rebuilds them through AddButton, and locked items get buttons that cannot be pressed. Animations
 * load their scene additively and hide disableObjects, leaving a MainData callback that restores
 * the menu when the preview ends.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuComicController : MonoBehaviour {
    public RectTransform comicRoot;
    public RectTransform animationRoot;
    public ComicData[] comics;
    public AnimationData[] animations;
    public MusicData[] musics;
    public Button buttonSource;
    public RectTransform buttonRoot;
    public MenuComicControllerButton menubuttonSource;
    public GameObject comicPanel;

    [System.Serializable]
    public class ComicData {
        public string title;
        public CrisisData crisis;
    }

    [System.Serializable]
    public class AnimationData {
        public string title;
        public MainData.GameOverType gameover;
        public string id;
        public string scene;
    }

    [System.Serializable]
    public class MusicData {
        public string title;
        public AudioClip clip;
    }

    private CrisisData current;
    /// <summary>
    /// Index into current's images, kept within 0 to Length - 1 by the last and next taps.
    /// </summary>
    private int currentImage = 0;

    public Image image;

    public GameObject[] disableObjects;

    public MainMenuController menu;

    public bool unlockAllForTest = false;

    public void onTapIn() {
        // buttons is created on first entry; later entries destroy and clear the old buttons so
        // the list is rebuilt from the current unlock state.
        if (buttons != null) {
            foreach (var button in buttons) {
                Object.Destroy(button.gameObject);
            }
            buttons.Clear();
        } else {
            buttons = new List<MenuComicControllerButton>();
        }
		// The test flag takes effect only in debug builds.
		bool unlockAll = unlockAllForTest && Debug.isDebugBuild;
		foreach (var comic in comics) {
			var data = comic;
            // A comic unlocks once the tutorial for its crisis has been shown.
            if (unlockAll || MainData.didShowTutor(data.crisis.name)) {
                AddButton(comicIcon, data.crisis.instructionData.title, () => {
                    current = data.crisis;
                    currentImage = 0;
                    comicPanel.SetActive(true);
                    updateDisplay();
                    // While the comic panel is open, Back is routed to close it.
                    menu.onBackTapHandle = onBackTapComic;
                });
            } else {
                AddButton(comicIcon, data.crisis.instructionData.title);
            }
		}
		foreach (var animation in animations) {
			var data = animation;
			string gametype;
			// Normal animations are checked for unlock by their id, the others by the name of
			// their game-over type.
			if (data.gameover == MainData.GameOverType.Normal) {
				gametype = animation.id;
            } else {
                gametype = data.gameover.ToString();
            }
			if (unlockAll || MainData.contentUnlockedList.Contains(gametype)) {
				AddButton(movieIcon, data.title, () => {
					if(data.gameover == MainData.GameOverType.Normal) {
						// The fallback clears itself and re-enables the menu objects hidden by
						// loadScene; the non-normal variant also restarts the menu music and
						// unloads unused assets.
						MainData.gameoverPreviewFallback = () => {
							MainData.gameoverPreviewFallback = null;
							foreach (var go in disableObjects) {
								go.SetActive(true);
							}
						};
						MainData.settingData.openingPlayed = false;
						StartCoroutine(loadScene(animation.scene));
					} else {
						MainData.gameoverPreview = true;
						MainData.gameoverType = data.gameover;
						MainData.gameoverPreviewFallback = () => {
							MainData.gameoverPreviewFallback = null;
							foreach (var go in disableObjects) {
								go.SetActive(true);
							}
							MusicSoundController.playMusic(menu.music, true);
							Resources.UnloadUnusedAssets();
						};
						StartCoroutine(loadScene("gameover"));
					}
				});
			} else {
				AddButton(movieIcon, data.title);
			}
		}
		foreach (var music in musics) {
			var data = music;
			// Music tracks are never locked.
			AddButton(musicIcon, data.title, () => {
				MusicSoundController.playMusic(music.clip, true);
			});
		}
    }

    public Sprite movieIcon;
    public Sprite comicIcon;
    public Sprite musicIcon;

    private List<MenuComicControllerButton> buttons;

    /// <summary>
    /// Tappable buttons hide the lock icon; without onTap the button is made non-interactable and
    /// its lock icon is left as the prefab has it. Requires buttons to exist, which onTapIn
    /// ensures.
    /// </summary>
    private void AddButton(Sprite icon, string title, System.Action onTap = null) {
        var newButton = GameObject.Instantiate(menubuttonSource);
        newButton.transform.SetParent(buttonRoot);
        newButton.transform.localPosition = Vector3.zero;
        newButton.transform.localScale = Vector3.one;
        newButton.icon.sprite = icon;
        newButton.text.text = title;
        if (onTap != null) {
            newButton.button.onClick.AddListener(()=>onTap());
            newButton.lockIcon.SetActive(false);
        } else {
            newButton.button.interactable = false;
        }
        buttons.Add(newButton);
    }

    private void onBackTapComic() {
            onExitTap();
            Resources.UnloadUnusedAssets();
    }

    private System.Collections.IEnumerator loadScene(string scene) {
		// An additive load completes in the next frame, so the menu objects are hidden only after
		// waiting one frame.
		SceneManager.LoadScene(scene, LoadSceneMode.Additive);
		yield return null;
		foreach (var go in disableObjects) {
			go.SetActive(false);
		}
	}

    public void updateDisplay() {
		// A comic with no images shows no sprite instead of indexing an empty array.
		if(current.instructionData.images.Length == 0) {
			image.sprite = null;
		} else {
        	image.sprite = current.instructionData.images[currentImage];
		}
    }

    public void onLastTap() {
        if (currentImage > 0) {
            currentImage--;
        }
        updateDisplay();
    }

    public void onNextTap() {
        // Stops at the last image; with no images the bound is -1 and the index stays 0.
        if (currentImage < current.instructionData.images.Length - 1) {
            currentImage++;
        }
        updateDisplay();
    }

    public void onExitTap() {
        comicPanel.SetActive(false);
        // Drops the comic's Back override set when the panel opened.
        menu.onBackTapHandle = null;
    }
}
