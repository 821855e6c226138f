/*
 * Runs the main-menu avatar picker: a paged grid of country or decoration buttons filtered by a
 * search string and a lock toggle, plus an animated preview of the chosen avatar. onSearchChange
 * builds dataList, resets to page 0 and calls updateTable, which lays the buttons out once and
 * then rebinds them on every refresh. A button click only writes the choice into MainData. Update
 * sees that it differs from currentCountry or currentDecoration and swings the preview in, and
 * doHaircut plays the effect and applies the new look. onTapOut copies the saved choice onto every
 * avatar in main.avatars and saves it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MenuAvatarController : MonoBehaviour {
	public enum Mode {
		Country,
		Decoration
	}
	public MainMenuController main;
	public CountryBallBackground unitedNations;
    public CountryBallBackground avatar;
    public Transform chair;
    /// <summary>
    /// Rotation captured in Start; the chair goes back to it on entry and while a change is
    /// pending.
    /// </summary>
    private Quaternion chairOriRotation;
    public Text countrLabel;

    public InputField searchField;
	public Toggle lockToggle;
    public MenuAvatarControllerProfile buttonSource;
	public RectTransform buttonsPanel;
	public float margin = 18;
	public float space = 10;
	/// <summary>
	/// Current filtered entries, either countries or decorations; in decoration mode slot 0 is null
	/// and stands for no decoration.
	/// </summary>
	private System.Collections.Generic.List<Object> dataList;
	/// <summary>
	/// Pooled grid buttons, created once by updateTable and reused for every page; slot j + i * row
	/// matches the cell position.
	/// </summary>
	public System.Collections.Generic.List<MenuAvatarControllerProfile> buttons = new System.Collections.Generic.List<MenuAvatarControllerProfile>();

    /// <summary>
    /// Start position and rotation of unitedNations in its parent's local space; Update blends from
    /// these to haircutPoint and haircutRotation by haircutTimer.
    /// </summary>
    private Vector3 haircutOriPoint;
    public Vector3 haircutPoint;
    private Vector3 haircutOriRotation;
    public Vector3 haircutRotation;
    public ParticleSystem haircutEffect;

    private int page;
    /// <summary>
    /// Selection the preview currently shows; a mismatch with MainData starts the haircut sequence.
    /// </summary>
    private CountryData currentCountry;
    private ObjectData currentDecoration;
    /// <summary>
    /// Blend factor from 0 (rest) to 1 (haircut pose); it climbs from 0 to 1 in half a second.
    /// </summary>
    public float haircutTimer = 0;
    public AnimationClip haircutAnimation;
    public AudioClip haircutSource;
    
    public Mesh defaultBallModel;
	public bool unlockedAll;

    public Sprite modeCountryIcon;
	public Sprite modeDecortionIcon;
	public Image modeButtonIcon;
	public Texture2D nullIcon;
	public Mode mode;

    void OnEnable() {
        // hasCountry depends on purchases, so the table is redrawn after one to update the lock
        // icons.
        MainEventListener.AddEvent("purchase", onPurchased);
    }

    void OnDisable() {
        MainEventListener.RemoveEvent("purchase", onPurchased);
    }

    private void onPurchased() {
        updateTable();
    }

    public void Start() {
        chairOriRotation = chair.rotation;
        onSearchChange(string.Empty);
        // Captured here so Update's blends start from the pose set in the scene.
        haircutOriPoint = unitedNations.transform.localPosition;
        haircutOriRotation = unitedNations.transform.localEulerAngles;
        // Matching the saved selection here keeps Update from starting a haircut on the first
        // frame.
        currentCountry = MainData.avatarCountry;
        currentDecoration = MainData.avatarDecoration;
    }

    /// <summary>
    /// Resets to country mode, page 0, an empty unfiltered search and the saved avatar each time
    /// the screen opens.
    /// </summary>
    public void onTapIn() {
        page = 0;

        mode = Mode.Country;
        currentCountry = MainData.avatarCountry;
        currentDecoration = MainData.avatarDecoration;
        avatar.setCountry(currentCountry);
        avatar.setObject(currentDecoration);
        countrLabel.text = MainData.avatarCountry.getTitle();

        searchField.text = string.Empty;
        lockToggle.isOn = false;
        onSearchChange(string.Empty);
        chair.rotation = chairOriRotation;
    }

	public void onLockToggleChange(bool value) {
		onSearchChange(searchField.text);
	}
    public void onSearchCancel() {
        searchField.text = string.Empty;
        onSearchChange(string.Empty);
    }

    public void onSearchChange(string text) {
		modeButtonIcon.sprite = mode == Mode.Country ? modeCountryIcon : modeDecortionIcon;
        // Matching is a lowercase substring test, so an empty text keeps every entry.
        text = text.ToLower();
		dataList = new System.Collections.Generic.List<Object>();
		if(mode == Mode.Country) {
			foreach (CountryData data in MainData.countryList) {
				if (data.name.ToLower().Contains(text) || data.title.ToLower().Contains(text)) {
					// With the lock toggle on, only countries that hasCountry accepts are listed;
					// with it off, locked ones are listed too and shown with a lock icon.
					if(hasCountry(data) || !lockToggle.isOn) {
						dataList.Add(data);
					}
				}
			}
			// Extra countries are appended after the main list, so they appear after it in the
			// grid.
			foreach (CountryData data in MainData.countryExtraList) {
				if (data.name.ToLower().Contains(text) || data.title.ToLower().Contains(text)) {
					if(hasCountry(data) || !lockToggle.isOn) {
						dataList.Add(data);
					}
				}
			}
		} else {
			// The null entry becomes the first button and clears the decoration when tapped.
			dataList.Add(null);
			foreach(ObjectData data in MainData.decorationAllList) {
				if (data.name.ToLower().Contains(text) || data.funnyTitle.ToLower().Contains(text) || data.formalTitle.ToLower().Contains(text)) {
					if(MainData.decorationUnlockedList.Contains(data) || !lockToggle.isOn) {
						// Decorations without an icon are left out whatever the filter.
						if (data.icon) {
							dataList.Add(data);
						}
					}
				}
			}
		}
		// A new filter can shrink the list, so paging restarts at the first page.
		page = 0;
        updateTable();
    }

	private bool hasCountry(CountryData data) {
		// A country is usable if it was unlocked, if unlockedAll is set, or if it is an existing
		// country and the basic unlock product was bought.
		return MainData.countryUnlockedList.Contains(data) || unlockedAll || (data.existing && Purchaser.checkIfPurchased(Purchaser.ProductUnlockBasic));
	}

	private void updateTable(){
		var corners = new Vector3[4];
        buttonsPanel.GetWorldCorners(corners);
        var sourceRect = buttonSource.GetComponent<RectTransform>();
		// row counts buttons across and col buttons down: one button plus as many more as fit with
		// spacing inside the margins. For a 500-wide panel, margin 18, 100-wide buttons and space
		// 10: (500 - 36 - 100) / 110 + 1 = 4.3, floored to 4.
		int row = Mathf.FloorToInt((buttonsPanel.rect.width - margin * 2 - sourceRect.rect.width) / (sourceRect.rect.width + space) + 1);
		int col = Mathf.FloorToInt((buttonsPanel.rect.height - margin * 2 - sourceRect.rect.height) / (sourceRect.rect.height + space) + 1);
		// Buttons are instantiated only on the first call; later calls reuse them, so the grid
		// size is fixed by the panel size at that time.
		if(buttons.Count == 0) {
			for(int i = 0; i < col; i++) {
				for(int j = 0; j < row; j++) {
					int index = j + i * row + page * row * col;
					MenuAvatarControllerProfile newbutton = GameObject.Instantiate(buttonSource);
					buttons.Add(newbutton);
					newbutton.GetComponent<RectTransform>().SetParent(buttonsPanel);
					// Cells split the panel evenly from its top-left corner (corners[1]) across
					// toward top-right and down toward bottom-left; with row 4 the first column's
					// centre sits at 0.125 of the width.
					var valueX = (j + 0.5f) / row;
					var valueY = (i + 0.5f) / col;
					newbutton.transform.position = Vector3.Lerp(corners[1], corners[2], valueX) + (corners[0] - corners[1]) * valueY;
					newbutton.transform.localScale = Vector3.one;
					newbutton.transform.localRotation = Quaternion.identity;
				}
			}
		}
		for (int i = 0; i < col; i++) {
			for (int j = 0; j < row; j++) {
				// Flat index into dataList for this cell; with 12 cells per page, the first cell
				// of page 2 shows entry 24.
				int index = j + i * row + page * row * col;
				var button = buttons[j + i * row];
				// Listeners from the previous binding are cleared first, so a locked entry ends up
				// with no click action at all.
				button.GetComponent<Button>().onClick.RemoveAllListeners();
				// Cells past the end of the list are hidden, which leaves the last page partly
				// filled.
				if (index >= dataList.Count) {
					button.gameObject.SetActive(false);
				} else {
					button.gameObject.SetActive(true);
					if (mode == Mode.Country) {
						CountryData data = dataList[index] as CountryData;
						button.setCountry(data);
						if (hasCountry(data)) {
							button.GetComponent<Button>().onClick.AddListener(
								()=>onButtonClick(data)
							);
							button.lockIcon.SetActive(false);
						} else {
							button.lockIcon.SetActive(true);
						}
					} else if (mode == Mode.Decoration) {
						ObjectData data = dataList[index] as ObjectData;
						if (data == null) {
							button.setTexture(nullIcon);
							button.lockIcon.SetActive(false);
							button.GetComponent<Button>().onClick.AddListener(
								()=>onButtonClick()
							);
						} else {
							button.setTexture(data.icon);
							// Decorations are usable only if unlocked or if unlockedAll is set; no
							// purchase check applies here.
							if (MainData.decorationUnlockedList.Contains(data) || unlockedAll) {
								button.GetComponent<Button>().onClick.AddListener(
									() => onButtonClick(data)
								);
								button.lockIcon.SetActive(false);
							} else {
								button.lockIcon.SetActive(true);
							}
						}
					}
				}
			}
		}
	}

    public void onTapOut() {
		// Applies the saved choice to every menu avatar, resetting each mesh to the default ball
		// before the country and decoration are set, then persists it.
		foreach(var ball in main.avatars) {
			ball.removeObject();
			ball.renderer.sharedMesh = defaultBallModel;
			ball.setCountry(MainData.avatarCountry);
			ball.setObject(MainData.avatarDecoration);
		}
        MainData.saveSelectedAvatar();
		Resources.UnloadUnusedAssets();
    }

	public void onLeftTap () {
		if(page > 0) {
			page--;
		}
		updateTable();
		Resources.UnloadUnusedAssets();
	}

	public void onRightTap () {
		var corners = new Vector3[4];
        buttonsPanel.GetWorldCorners(corners);
		var sourceRect = buttonSource.GetComponent<RectTransform>();
		// Same grid-size formula as updateTable; the two must stay in step or paging and display
		// disagree.
		int row = Mathf.FloorToInt((buttonsPanel.rect.width - margin * 2 - sourceRect.rect.width) / (sourceRect.rect.width + space) + 1);
		int col = Mathf.FloorToInt((buttonsPanel.rect.height - margin * 2 - sourceRect.rect.height) / (sourceRect.rect.height + space) + 1);
		// Advances only while the next page would start inside the list: with 12 per page and 30
		// entries, pages 0, 1 and 2 are reachable.
		if((page + 1) * row * col < dataList.Count) {
			page++;
		}
		updateTable();
		Resources.UnloadUnusedAssets();
	}

	public void onModeTap() {
		// Switching mode clears the search and rebuilds the list for the other kind of item.
		mode = mode == Mode.Country ? Mode.Decoration : Mode.Country;
        searchField.text = string.Empty;
		onSearchChange(string.Empty);
	}

    /// <summary>
    /// Clicks only store the choice; Update picks up the difference and animates the change.
    /// </summary>
    public void onButtonClick(CountryData country) {
        MainData.avatarCountry = country;
    }

    public void onButtonClick(ObjectData decoration) {
        MainData.avatarDecoration = decoration;
    }

    public void onButtonClick() {
        MainData.avatarDecoration = null;
    }

	void Update () { 
		var space = Vector3.Distance(haircutOriPoint, haircutPoint);
		var angleSpace = Quaternion.Angle(Quaternion.Euler(haircutRotation), Quaternion.Euler(haircutOriRotation));
		// While the shown selection differs from MainData, the chair turns back at 720 degrees per
		// second and the timer rises; reaching 1 starts doHaircut once, because the timer stops
		// rising at 1.
		if (currentCountry != MainData.avatarCountry || currentDecoration != MainData.avatarDecoration) {
            chair.rotation = Quaternion.RotateTowards(chair.rotation, chairOriRotation, 720*Time.deltaTime);
			if(haircutTimer < 1) {
				haircutTimer += Time.deltaTime / 0.5f;
				if (haircutTimer >= 1) {
					StartCoroutine("doHaircut");
				}
			}
		} else {
			// Once the selection matches, the preview eases back to rest over half a second.
			if(haircutTimer > 0) {
				haircutTimer -= Time.deltaTime / 0.5f;
			}
		}
		// Both Lerp calls clamp the factor to 0–1, so a timer slightly past 1 gives the full
		// haircut pose.
		unitedNations.transform.localPosition = Vector3.Lerp(haircutOriPoint, haircutPoint, haircutTimer);
		unitedNations.transform.localRotation = Quaternion.Lerp(Quaternion.Euler(haircutOriRotation), Quaternion.Euler(haircutRotation), haircutTimer);
    }

    /// <summary>
    /// Plays the animation and sound, runs the particle effect for half a second after a 0.1 s
    /// delay, then adopts MainData's selection and rebuilds the preview.
    /// </summary>
    private System.Collections.IEnumerator doHaircut() {
        var ball = unitedNations.GetComponent<CountryBallBackground>();
        ball.doAnimation(haircutAnimation);
        MusicSoundController.playSound(haircutSource, 1f);
        yield return new WaitForSeconds(0.1f);
        haircutEffect.Play();
        yield return new WaitForSeconds(0.5f);
        haircutEffect.Stop();
        currentCountry = MainData.avatarCountry;
        currentDecoration = MainData.avatarDecoration;
        // Kept below 1 so a further change of selection can push it to 1 again and start another
        // haircut; at exactly 1 the rising branch in Update would be skipped.
        haircutTimer = 0.999f;
		// The label shows the country title in country mode, and in decoration mode the decoration
		// title, or nothing for no decoration.
		if(mode == Mode.Country) {
			countrLabel.text = currentCountry.getTitle();
		} else {
			if(currentDecoration == null) {
				countrLabel.text = string.Empty;
			} else {
				countrLabel.text = currentDecoration.getTitle();
			}
		}
        avatar.removeObject();
        // Mesh is reset to the default ball before the new country and decoration are applied, as
        // in onTapOut.
        avatar.renderer.sharedMesh = defaultBallModel;
        avatar.setCountry(currentCountry);
        avatar.setObject(currentDecoration);
        yield break;
    }

    public void onAvatarDrag (BaseEventData eventData) {
        var pointerEventData = eventData as PointerEventData;
        var rectTransform = pointerEventData.pointerDrag.GetComponent<RectTransform>();
        var rectSize = Vector2.Scale(rectTransform.rect.size, rectTransform.lossyScale);
        // Horizontal drag spins the chair about the world Y axis; a drag as wide as the element's
        // scaled width turns it 10 degrees, and a rightward drag gives a negative angle.
        chair.rotation = Quaternion.Euler(0, -10 * pointerEventData.delta.x / rectSize.x, 0) * chair.rotation;
    }

    /// <summary>
    /// Editor aid: marks haircutPoint, taken in unitedNations' parent space, with a unit sphere and
    /// a 3-unit line along haircutRotation's forward axis.
    /// </summary>
    void OnDrawGizmos() {
        var point = unitedNations.transform.parent.TransformPoint(haircutPoint);
        Gizmos.DrawWireSphere(point, 1f);
        Gizmos.DrawLine(point, point + unitedNations.transform.parent.rotation * Quaternion.Euler(haircutRotation) * Vector3.forward * 3);
    }
}
