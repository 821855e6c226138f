/*
 * Options screen: loads toggles and sliders from MainData.settingData and MusicSoundController,
 * then writes each change straight back. The three control-type buttons act as a radio group, with
 * the current type's button disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuController : MonoBehaviour {
    public Button buttonAxisBased;
    public Button buttonPointBased;
    public Button buttonFixedAxis;
    public RectTransform toggleRoot;
    public Toggle tutorialToggle;
    public Toggle everyPlayToggle;
    public Toggle censorshipToggle;
    public Toggle downgradeToggle;

    public Slider musicSlider;
	public Slider soundSlider;

    private void Start() {
        // The EveryPlay toggle is inverted, on meaning disabled, matching onEveryPlayToggle.
        everyPlayToggle.isOn = !MainData.settingData.everyPlayEnabled;
        tutorialToggle.isOn = MainData.settingData.skipTutor;
        downgradeToggle.isOn = MainData.settingData.downgradeGraphic;
		// Initialised before the sliders read its volumes.
		MusicSoundController.init();
        updateButtons();
		// Values are set without firing callbacks and the listeners are added afterwards, so
		// loading does not write the volumes back.
		musicSlider.Set(MusicSoundController.musicVolume, false);
        soundSlider.Set(MusicSoundController.soundVolume, false);
        musicSlider.onValueChanged.AddListener(changeMusicVolume);
        soundSlider.onValueChanged.AddListener(changeSoundVolume);
    }

    public void onTapIn() {
            // Hiding the censorship toggle changes the toggle group's size, so its layout is
            // marked for rebuild.
            censorshipToggle.gameObject.SetActive(false);
            LayoutRebuilder.MarkLayoutForRebuild(toggleRoot);
    }

    private void updateButtons() {
        // Each button can be pressed only when its type is not the current one.
        buttonAxisBased.interactable = MainData.settingData.controlType != SettingData.ControlType.AxisBased;
        buttonPointBased.interactable = MainData.settingData.controlType != SettingData.ControlType.PointBased;
        buttonFixedAxis.interactable = MainData.settingData.controlType != SettingData.ControlType.FixedAxis;
    }

    public void onAxisBasedTap() {
        MainData.settingData.controlType = SettingData.ControlType.AxisBased;
        updateButtons();
    } 

    public void onPointBasedTap() {
        MainData.settingData.controlType = SettingData.ControlType.PointBased;
        updateButtons();
    } 

    public void onFixedAxisTap() {
        MainData.settingData.controlType = SettingData.ControlType.FixedAxis;
        updateButtons();
    } 

    public void onTutorialToggle() {
        MainData.settingData.skipTutor = tutorialToggle.isOn;
    }

    public void onCensorshipToggle() {
        MainData.settingData.disableCensorship = censorshipToggle.isOn;
        // Other listeners learn of the change through the CensorshipToggle event.
        MainEventListener.Trigger("CensorshipToggle");
    }

    public void onEveryPlayToggle() {
        MainData.settingData.everyPlayEnabled = !everyPlayToggle.isOn;
        print("set to: " + MainData.settingData.everyPlayEnabled);
    }

    public void onDowngradeToggle() {
        MainData.settingData.downgradeGraphic = downgradeToggle.isOn;
    }

    public void onEndingTest(int gameoverType) {
        // The int from the UI event is cast directly to the game-over type; the score is set to
        // 9999 before the gameover scene replaces the current one.
        MainData.gameoverType = (MainData.GameOverType) gameoverType;
        TempData.current.scoreRecord = 9999;
        SceneManager.LoadScene("gameover");
    }

    public void changeMusicVolume(float num) {
		MusicSoundController.musicVolume = num;
	}

    public void changeSoundVolume(float num) {
		MusicSoundController.soundVolume = num;
	}
}
