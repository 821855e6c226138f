using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WallOpeningController : MonoBehaviour
{
    public GameObject logo;
    public GameObject unlockText;
    public Camera cameraUS, cameraMexico;
    public Transform car;
    public CountryBallBackground avatar, usa, mexico;
    public Canvas talkUS, talkMexico;
    public AudioClip talkSound;
    public GameObject endPage;
    public string speakKey = "wall_opening";
    public string mainScene;
    public AudioClip driveSound;

    IEnumerator Start()
    {
        while (GameController.instance == null)
            yield return null;
        while (!GameController.instance.isReady())
            yield return null;

        List<string> list = new List<string>();

#if UNITY_EDITOR
        PlayerWeaponData[] weaponDatas = Resources.LoadAll<PlayerWeaponData>("playerWeapon");
        foreach (var data in weaponDatas)
            if (!data.initialUnlocked)
                list.Add(data.initialUnlockKey);
        list.Add("cross_wall");
#else
        foreach (var weapon in MainData.weaponList) {
            if (weapon != MainData.avatarCountry)
                list.Add(weapon.initialUnlockKey + ".exists");
            else
                foreach (var a in MainData.avatarCountry.unlockKeys)
                    list.Add(a + ".exists");
        }
        list.Add("cross_wall");
#endif

        List<Vector3> carPositions = new List<Vector3>();
        for (int i = 0; i <= 10; i ++)
            carPositions.Add(new Vector3(Mathf.Lerp(-47f, -24f, i/10f), 1, 0));
        for (int i = 0; i <= 10; i ++)
            carPositions.Add(new Vector3(0, Mathf.Lerp(1, -6, i/10f), 0));
        for (int i = 0; i <= 16; i ++)
            carPositions.Add(new Vector3(0, -6, Mathf.Lerp(0, 16.5f, i/16f)));

        var clip = GameController.instance.commonLibrary.backgroundMusic[2];
        MusicSoundController.playMusic(clip);
        float beatTime = 60f/clip.beat;

        yield return StartCoroutine( avatar.lookAndPick() );
        talkUS.enabled = true;
        var textUS = talkUS.GetComponentInChildren<UI_LenovaFormat_RenderDoubleLanguage>();
        textUS.textKey = speakKey;
        var textMexico = talkMexico.GetComponentInChildren<UI_LenovaFormat_RenderDoubleLanguage>();
        textMexico.textKey = speakKey;
        MusicSoundController.playSound(talkSound);
        yield return new WaitForSeconds(talkSound.length * 0.8f);
        yield return StartCoroutine( avatar.lookAndPick() );
        foreach (var weapon in MainData.weaponList)
            if (weapon != MainData.avatarCountry) {
                var ball = EarthBackground.getBallByName(weapon.name);
                if (ball != null)
                    yield return StartCoroutine( ball.showOut() );
            }

        yield return StartCoroutine( avatar.lookAndPick() );
        yield return new WaitForSeconds(beatTime*7.5f);
        yield return StartCoroutine( avatar.lookAndPick() );
        yield return new WaitForSeconds(beatTime*7.5f);
        yield return StartCoroutine( avatar.lookAndPick() );

        MusicSoundController.playSound(driveSound);
        for (int i = 1; i < carPositions.Count; i ++) {
            car.position = carPositions[i];
            if (i < 11) {
                car.forward = Vector3.right;
            } else if (i < 22) {
                car.forward = Vector3.down;
            } else {
                car.forward = Vector3.forward;
            }
            yield return new WaitForSeconds(0.12f);
        }
        if (!MainData.avatarCountry.initialUnlocked) {
            usa.unlocked = false;
            usa.unlockKey = MainData.avatarCountry.unlockKeys[0];
        }

        yield return StartCoroutine( avatar.lookAndPick() );
        yield return StartCoroutine( mexico.cross() );
        yield return StartCoroutine( mexico.lookAndPick() );
        yield return new WaitForSeconds(beatTime*8);
        yield return StartCoroutine( mexico.lookAndPick() );
        yield return StartCoroutine( avatar.cross() );
        yield return StartCoroutine( avatar.lookAndPick() );

        MainData.addToList(MainData.bonusScores, BonusScoreType.wallOpening);
        endPage.SetActive(true);
        yield return new WaitForSeconds(1.8f);
        GameController.instance.doIntermission(delegate {
            LayerTransitioner.switchLayer(Layer.menuGame);
            GameController.instance.retryPage.setRetry(GameController.instance.retryPage.mainPage);
            GameController.instance.retryPage.retryButton.GetComponent<BasicButton>().onClick -= GameController.instance.retryPage.onRetry;
            GameController.instance.retryPage.retryButton.GetComponent<BasicButton>().onClick += delegate {
                InputHandler.HITBOX.enabled = false;
                LayerTransitioner.transTo("MainScene", 0, 0.6f);
            };
            GameController.instance.retryPage.homeButton.GetComponent<BasicButton>().onClick -= GameController.instance.retryPage.onHome;
            GameController.instance.retryPage.homeButton.GetComponent<BasicButton>().onClick += delegate {
                InputHandler.HITBOX.enabled = false;
                MainData.wallOpened = true;
                LayerTransitioner.transTo(mainScene, 0, 0.6f);
            };
        });
    }

    void Update()
    {
    }
}
