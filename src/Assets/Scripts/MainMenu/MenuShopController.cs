/*
 * Runs the main-menu shop: a backdrop of random country balls, two real-money products, a rewarded
 * ad that pays coins, and coin-priced random draws of a locked country or hat. A draw checks coins
 * and availability, unlocks the item and charges before any animation, then plays the gashapon or
 * box animation with a looping draw sound. spawnCountry and spawnHat stop that sound and build the
 * prize, and a showResult coroutine fills in and opens the result panel after a further delay.
 * selectedCountry and selectedHat carry the drawn item from the tap to showResult, which clears
 * them. All alerts share one panel that fadeAlert fades out.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class MenuShopController : MonoBehaviour {

    /// <summary>
    /// Buttons and labels for the two products; each label holds a "$$$" placeholder that onTapIn
    /// replaces with the store price.
    /// </summary>
    [System.Serializable]
    public class RealMoneyLibrary
    {
        public Button unlockButton;
        public Text unlockText;
        public Button beerButton;
        public Text beerText;
    }

    public MainMenuController main;
    public Text coinText;
    public MenuAvatarControllerProfile countryBall;
    public Vector3 decoSpawnArea;
    public Animation gashapon;
    public Animation tf2box;
    public Transform[] countrySpawnPoints;
    public CountryBallBackground countrySource;
    public GameObject resultPanel;
    public MenuAvatarControllerProfile resultCountrProfile;
    public Text resultCountryText;
    /// <summary>
    /// Set by onCountryTap, read by spawnCountry and showResult, and nulled once the result is
    /// shown.
    /// </summary>
    private CountryData selectedCountry;
    private ObjectData selectedHat;
    public AudioClip drawSound;
    /// <summary>
    /// Created on the first draw and reused after that.
    /// </summary>
    private AudioSource drawSoundSource;
    public CanvasGroup alertPanel;
    public Text alertText;
    public Purchaser purchaser;
    public RealMoneyLibrary realMoneyLibrary;
    public Transform decorationRoot;
    public CountryBallBase dummySource;
    public CountryData blankCountry;
    /// <summary>
    /// adEarn is paid for a finished ad; adErrorEarn is a smaller payout when no ad is ready.
    /// </summary>
    public int adEarn = 60;
    public int adErrorEarn = 5;
    public int drawFlagCost = 100;
    public int drawHatCost = 100;

    public ObjectData testObject;

    private IEnumerator Start()
    {
        alertPanel.gameObject.SetActive(false);
        coinText.text = MainData.coins.ToString();
        gashapon.gameObject.SetActive(false);
        countrySource.gameObject.SetActive(false);
        resultPanel.SetActive(false);
        yield return null;
        List<CountryData> countryAll = new List<CountryData>();
        countryAll.AddRange(MainData.countryList);
        countryAll.AddRange(MainData.countryExtraList);
        List<MenuAvatarControllerProfile> spawned = new List<MenuAvatarControllerProfile>();
        // Spawns 42 copies at random positions within ±decoSpawnArea on each axis, each with a
        // random country from the main and extra lists.
        for (int i = 0; i < 42; i++){
            MenuAvatarControllerProfile spw = Instantiate(countryBall);
            RectTransform rtform = spw.GetComponent<RectTransform>();
            rtform.SetParent(countryBall.transform.parent);
            rtform.localRotation = Quaternion.identity;
            rtform.localScale = countryBall.transform.localScale;
            rtform.localPosition = new Vector3(
                Random.Range(-decoSpawnArea.x,decoSpawnArea.x),
                Random.Range(-decoSpawnArea.y, decoSpawnArea.y),
                Random.Range(-decoSpawnArea.z, decoSpawnArea.z));
            CountryData ctData = countryAll[Random.Range(0, countryAll.Count)];
            spw.setCountry(ctData);
            // A new copy is the last sibling, so it draws on top; moving it to the index of any
            // earlier ball with a smaller z puts it behind that ball. E.g. a new ball at z=5
            // facing one at index 3 with z=2 is moved to index 3.
            foreach (MenuAvatarControllerProfile compare in spawned){
                if(rtform.GetSiblingIndex()> compare.transform.GetSiblingIndex())
                {
                   if(rtform.localPosition.z> compare.transform.localPosition.z)
                    {
                        rtform.SetSiblingIndex(compare.transform.GetSiblingIndex());
                    }
                }
            }
            spawned.Add(spw);
        }
        // Run once at start so products already owned are greyed before any purchase event
        // arrives.
        onPurchased();
    }

    public void onTapIn()
    {
        // Replace changes only text that still contains "$$$", so after the first tap later taps
        // leave the labels as they are.
        realMoneyLibrary.unlockText.text = realMoneyLibrary.unlockText.text.Replace("$$$" , purchaser.getPrice(Purchaser.ProductUnlockBasic));
        realMoneyLibrary.beerText.text = realMoneyLibrary.beerText.text.Replace("$$$", purchaser.getPrice(Purchaser.ProductBeer));
    }

    private void OnEnable()
    {
        // Subscribed only while enabled, so purchase events update the buttons only while this
        // shop is active.
        MainEventListener.AddEvent("purchase", onPurchased);
    }

    private void OnDisable()
    {
        MainEventListener.RemoveEvent("purchase", onPurchased);
    }

    private void onPurchased()
    {
        if (Purchaser.checkIfPurchased(Purchaser.ProductUnlockBasic))
        {
            // An owned product is shown by a grey tint only.
            realMoneyLibrary.unlockButton.GetComponent<Graphic>().color = Color.gray;
        }
        if (Purchaser.checkIfPurchased(Purchaser.ProductBeer))
        {
            realMoneyLibrary.beerButton.GetComponent<Graphic>().color = Color.gray;
        }
    }

    public void onUnlockTap()
    {
        purchaser.BuyProductID(Purchaser.ProductUnlockBasic);
    }

    public void onBeerTap()
    {
        purchaser.BuyProductID(Purchaser.ProductBeer);
    }

    public void onRefreshTap()
    {
        purchaser.RestorePurchases();
    }

    public void onAdTap()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback += onHandleShowResult;
        // If this check fails, the player is told to wait until tomorrow and no ad is shown.
        if (MainData.RegisteradMovieTimes())
        {
            if (Advertisement.IsReady("rewardedVideo"))
            {
                // Coins are paid later in onHandleShowResult, and only if the ad finished.
                Advertisement.Show("rewardedVideo", options);
            }
            else
            {
                //show error
                MainData.earnCoin(adErrorEarn);
                coinText.text = MainData.coins.ToString();
                alertPanel.gameObject.SetActive(true);
                alertText.text = "Some error happens. " + adErrorEarn + " coins for you.";
                alertPanel.alpha = 1;
                // Stopping by name before restarting makes a new alert restart the 3-second hold,
                // instead of an older fade hiding the new message.
                StopCoroutine("fadeAlert");
                StartCoroutine("fadeAlert");
            }
        }
        else
        {
            alertPanel.gameObject.SetActive(true);
            alertText.text = "Please wait for tomorrow";
            alertPanel.alpha = 1;
            StopCoroutine("fadeAlert");
            StartCoroutine("fadeAlert");
        }
    }

    public void onCountryTap()
    {
        if ((int)MainData.coins < drawFlagCost)
        {
            alertPanel.gameObject.SetActive(true);
            alertText.text = "Not enough money";
            alertPanel.alpha = 1;
            StopCoroutine("fadeAlert");
            StartCoroutine("fadeAlert");
            return;
        }
        // Null means nothing is left to unlock; this is checked before charging, so no coins are
        // taken.
        selectedCountry = MainData.getRandomLockedCountry();
        if(selectedCountry == null)
        {
            alertPanel.gameObject.SetActive(true);
            alertText.text = "You already collected all countrys";
            alertPanel.alpha = 1;
            StopCoroutine("fadeAlert");
            StartCoroutine("fadeAlert");
            return;
        }
        // The unlock and charge happen before the animation, so the prize is kept even if the
        // animation never completes.
        MainData.unlockCountry(selectedCountry);
        MainData.earnCoin(-drawFlagCost);
        coinText.text = MainData.coins.ToString();
        StartCoroutine("playDraw");

        MusicSoundController.playMusic(null, true);
        // The draw sound loops at music volume until spawnCountry or spawnHat stops it.
        if (!drawSoundSource) drawSoundSource = gameObject.AddComponent<AudioSource>();
        drawSoundSource.volume = MusicSoundController.musicVolume;
        drawSoundSource.clip = drawSound;
        drawSoundSource.loop = true;
        drawSoundSource.Play();
    }

    public void onHatTap()
    {
        if ((int)MainData.coins < drawHatCost)
        {
            alertPanel.gameObject.SetActive(true);
            alertText.text = "Not enough money";
            alertPanel.alpha = 1;
            StopCoroutine("fadeAlert");
            StartCoroutine("fadeAlert");
            return;
        }
        // In the editor a set testObject forces that hat; outside the editor the hat is always
        // random.
        if (testObject && Application.isEditor)
        {
            selectedHat = testObject;
        }
        else
        {
            selectedHat = MainData.getRandomLockedHat();
        }
        if (selectedHat == null)
        {
            alertPanel.gameObject.SetActive(true);
            alertText.text = "You already collected all decorations";
            alertPanel.alpha = 1;
            StopCoroutine("fadeAlert");
            StartCoroutine("fadeAlert");
            return;
        }
        MainData.unlockDecoration(selectedHat);
        MainData.earnCoin(-drawHatCost);
        coinText.text = MainData.coins.ToString();
        StartCoroutine("playUnlock");

        MusicSoundController.playMusic(null, true);
        if (!drawSoundSource) drawSoundSource = gameObject.AddComponent<AudioSource>();
        drawSoundSource.volume = MusicSoundController.musicVolume;
        drawSoundSource.clip = drawSound;
        drawSoundSource.loop = true;
        drawSoundSource.Play();
    }

    IEnumerator fadeAlert()
    {
        // Holds full opacity for 3 seconds, then lowers alpha by frame time for about one second
        // (about 60 frames at 60 fps) and hides the panel.
        yield return new WaitForSeconds(3);
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime;
            alertPanel.alpha = 1 - t;
            yield return null;
        }
        alertPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only waits for the gashapon animation; the country result comes from the tween chain in
    /// spawnCountry.
    /// </summary>
    IEnumerator playDraw()
    {
        gashapon.gameObject.SetActive(true);
        gashapon.Play();
        while (gashapon.isPlaying)
        {
            yield return null;
        }
    }

    IEnumerator playUnlock()
    {
        tf2box.gameObject.SetActive(true);
        tf2box.Play();
        while (tf2box.isPlaying)
        {
            yield return null;
        }
        // For hats the result starts right after the box animation; showResult then waits 3 more
        // seconds.
        StartCoroutine( showResult(selectedHat));
    }

    public void spawnCountry()
    {
        drawSoundSource.Stop();
        CountryBallBackground country = Instantiate(countrySource);
        country.gameObject.SetActive(true);
        // The ball flies from spawn point 0 to spawn point 1 in 0.5 s, then to the source's
        // position while turning to rot, and only then is the result coroutine started.
        country.transform.position = countrySpawnPoints[0].position;
        country.transform.localScale = Vector3.one * 0.15f;
        Quaternion rot = Quaternion.Euler(Random.Range(-20f, 20f), 180, Random.Range(-60f, 60f));
        // The start pose adds a 90° X tilt in front of rot, and the second tween removes it,
        // ending at rot alone.
        country.transform.localRotation = Quaternion.Euler(90, 0, 0) * rot;
        country.transform.DOMove(countrySpawnPoints[1].position, 0.5f).SetEase(Ease.InSine).OnComplete(() =>
        {
            country.transform.DOMove(countrySource.transform.position, 0.5f).SetEase(Ease.InSine);
            country.transform.DOLocalRotateQuaternion(rot, 0.5f).SetEase(Ease.InSine).OnComplete(() =>
            {
                StartCoroutine(showResult(country));
            });
        });
        country.setCountry(selectedCountry);
        // Combined with the earlier 0.15, the final scale is 0.15 × 0.135 = 0.02025 per axis.
        country.transform.localScale *= 0.135f;
    }

    public void spawnHat()
    {
        drawSoundSource.Stop();
        // A hat with a Top addition is shown by its own model; any other object is shown worn by a
        // dummy ball with blankCountry.
        ObjectData.Addition topAd = selectedHat.GetAddition(CountryBallBase.Joint.Top);
        if(topAd!= null)
        {
            GameObject go = Instantiate(topAd.model);
            go.transform.SetParent(decorationRoot);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
        }else
        {
            CountryBallBase cb = Instantiate(dummySource);
            cb.GetComponent<Animation>().enabled = false;
            cb.transform.SetParent(decorationRoot);
            cb.transform.localPosition = Vector3.zero;
            cb.transform.localRotation = Quaternion.identity;
            cb.transform.localScale = Vector3.one * 1f;
            cb.setCountry(blankCountry);
            cb.setObject(selectedHat);
        }
    }

    /// <summary>
    /// After 3 seconds it fills and opens the result panel, hides the gashapon, clears
    /// selectedCountry, switches to the menu music and destroys the flying ball.
    /// </summary>
    IEnumerator showResult(CountryBallBackground country)
    {
        yield return new WaitForSeconds(3);
        resultCountrProfile.setCountry(selectedCountry);
        resultCountryText.text = selectedCountry.getTitle();
        gashapon.gameObject.SetActive(false);
        resultPanel.SetActive(true);
        selectedCountry = null;
        MusicSoundController.playMusic(main.music, true);
        print(country);
        Destroy(country.gameObject);
    }

    IEnumerator showResult(ObjectData decoration)
    {
        yield return new WaitForSeconds(3);
        resultCountrProfile.setTexture(decoration.icon);
        resultCountryText.text = decoration.getTitle();
        tf2box.gameObject.SetActive(false);
        resultPanel.SetActive(true);
        selectedHat = null;
        MusicSoundController.playMusic(main.music, true);
        // Removes whatever spawnHat placed under decorationRoot.
        foreach(Transform tf in decorationRoot){
            Destroy(tf.gameObject);
        }
    }

    void onHandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            MainData.earnCoin(adEarn);
        }
        // The label is refreshed even when the ad was skipped or failed and nothing was earned.
        coinText.text = MainData.coins.ToString();
    }

    public void onResultOkayTap()
    {
        resultPanel.SetActive(false);
    }
}
