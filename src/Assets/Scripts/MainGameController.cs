/*
 * Runs the main play mode. Start builds the countries and the selected weapons, then runs either
 * the startTutor or the spawnEnemies coroutine, depending on the saved skipTutor flag. The
 * tutorial walks the player through rotating the view, steering toward a crisis placed on a chosen
 * innocent ball and clearing it with a weapon, then marks itself done and starts spawning.
 * spawnEnemies spends a per-round power budget on crises made by setCrisis, waits until
 * RepulsiveObject.list is empty, then grows the budget and counts the round in solvedSpawns. Each
 * frame, Update drains or recovers happiness from the active crises, refills countries, drives the
 * low-happiness alert and ends the game when happiness reaches zero or too few innocent countries
 * remain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using DG.Tweening;

public class MainGameController : GameController {
    [System.Serializable]
    public class TestPanel {
        [InspectorButton("testReduceHappiness")]
        public bool reduceHappiness;
        [InspectorButton("testEndLearningCurve")]
        public bool endLearningCurve;
    }

    [System.Serializable]
    public class TutorLibrary {
        public LeadingPath leadingPath;
        public CrisisData tutorCrisis;
        public Graphic blackBlock1;
        public EarthObjectMarker arrow;
        public GameObject ring;
        public CrisisData tutorCrisisIOS;
    }

    [System.Serializable]
    public class GameValue {
        public string name;
        public float value;
        public string comment;
    }

    public TestPanel testPanel;
    public TutorLibrary tutorLibrary;

    public MainGameSetting gameSetting;

    /// <summary>
    /// Pool that spawnEnemies copies into its candidate list when it starts; onTestSpawnEnemy
    /// indexes it directly.
    /// </summary>
    public CrisisData[] crisises;

    /// <summary>
    /// Number of finished spawn rounds. Divided by gameSetting.curveWaves, it samples the spawn,
    /// power and rest curves. Compared with spawnDecoration and spawnGadget, it turns on the two
    /// extra flags passed to tryCreateCountryOutOfView in Update.
    /// </summary>
    public int solvedSpawns = 0;

    /// <summary>
    /// Power budget for one round: reset to startSpawnPower when spawning begins, then raised by
    /// powerGrowCurce after each cleared round.
    /// </summary>
    public float spawnPowerMax;

    /// <summary>
    /// Moves gameTimer to the end of the learning curve so that getLearningOffset samples the curve
    /// at 1.
    /// </summary>
    protected void testEndLearningCurve() {
        gameTimer = gameSetting.learningCurveDuration;
    }

    protected override void Start() {
        base.Start();

        // The decoration and tool spawn test flags only take effect in debug builds.
        createCountrys(commonLibrary.countrySource, gameSetting.targetCountryNumber, Debug.isDebugBuild && testDecorationSpawn, Debug.isDebugBuild && testToolSpawn);

        // Hidden at start, so the panel only appears when setCrisis shows a crisis's instructions
        // for the first time.
        if (commonLibrary.InfoComicPanel.gameObject.activeSelf) {
            commonLibrary.InfoComicPanel.gameObject.SetActive(false);
        }

        score = 0;
        happiness = 1f;

        // Each selected weapon entity is instantiated, so this game works on its own copies, and
        // one analytics event per weapon records the mode id and the weapon name.
        availableWeapons = new PlayerWeapon[MainData.weaponSelectedList.Count];
        for (int n = 0; n < MainData.weaponSelectedList.Count; n++) {
            availableWeapons[n] = Instantiate(MainData.weaponSelectedList[n].entity);
            Analytics.CustomEvent("use_weapon", new Dictionary<string, object>
            {
                {"mode",gameID},
                {"weapon",MainData.weaponSelectedList[n].name},
            });
        }

        commonLibrary.bottomWeaponPanel.setWeapons(availableWeapons);
        // Selects the first weapon. The tutorial later clears the selection again with
        // switchWeapon(-1).
        switchWeapon(0);

        // Tutorial visuals start hidden; startTutor turns them on only at its own steps.
        tutorLibrary.blackBlock1.gameObject.SetActive(false);
        tutorLibrary.leadingPath.gameObject.SetActive(false);
        tutorLibrary.ring.SetActive(false);

        // Both coroutines are started by string name so that StopCoroutine with the same string
        // can stop them, as onTestSpawnEnemy does for spawnEnemies.
        if (MainData.settingData.skipTutor) {
            StartCoroutine("spawnEnemies");
        } else {
            StartCoroutine("startTutor");
        }
    }

    /// <summary>
    /// Shows each line of the localized list for key in the upper bubble, waiting timePerLine
    /// seconds after each line except the last. The last line is passed -1 as its time, and the
    /// coroutine returns at once so the caller can move on. For example, three lines at 7 s appear
    /// at 0, 7 and 14 s, and the coroutine returns at 14 s. An empty list shows nothing.
    /// </summary>
    IEnumerator startTutorSpeak(string key, float timePerLine = 7f) {
        List<string> list = TextManager.general.GetList(key);
        for (int i = 0; i < list.Count; i++) {
            if (i < list.Count - 1) {
                commonLibrary.upperTextBubble.showText(list[i], false, timePerLine);
                yield return new WaitForSeconds(timePerLine);
            } else {
                commonLibrary.upperTextBubble.showText(list[i], false, -1);
            }
        }
    }

    IEnumerator startTutor() {
        // Deselects weapons and locks the weapon panel so the player cannot act before the weapon
        // step.
        switchWeapon(-1);
        commonLibrary.bottomWeaponPanel.setEnable(false);

        tutorLibrary.blackBlock1.gameObject.SetActive(true);

        // The first call snaps alpha to 0 with zero duration, and the second fades it to 0.7 over
        // one second, matching the wait that follows.
        tutorLibrary.blackBlock1.CrossFadeAlpha(0f, 0f, false);
        tutorLibrary.blackBlock1.CrossFadeAlpha(0.7f, 1f, false);
        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(startTutorSpeak("tutor_1"));
         
        tutorLibrary.blackBlock1.CrossFadeAlpha(0f, 0.5f, false);
        yield return new WaitForSeconds(0.5f);
        tutorLibrary.blackBlock1.gameObject.SetActive(false);

        // Adds up the angle the camera turns each frame. The step ends only once the total reaches
        // 90 degrees and no finger is touching the screen.
        var q = Camera.main.transform.rotation;
        float rotatedAngle = 0;
        while (rotatedAngle < 90 || Input.touchCount > 0) {
            rotatedAngle += Quaternion.Angle(q, Camera.main.transform.rotation);
            q = Camera.main.transform.rotation;
            yield return null;
        }

        yield return StartCoroutine(startTutorSpeak("tutor_2"));

        // A random innocent country becomes the tutorial target and receives tutorCrisis through
        // setCrisis.
        var tutorTarget = CountryBall.getInnocentList();
        CountryBall ball = tutorTarget[Random.Range(0, tutorTarget.Count)];
        GameObject gameObj = ball.gameObject;
        setCrisis(tutorLibrary.tutorCrisis, ball);
        yield return new WaitForSeconds(0.01f);

        tutorLibrary.leadingPath.gameObject.SetActive(true);
        tutorLibrary.arrow.gameObject.SetActive(true);
        tutorLibrary.arrow.target = gameObj.transform;

        while (true) {
            Quaternion rotation = Quaternion.identity;
            Ray hitInfo;
            // Casts a ray through viewport point (0.5, 0.4), just below the screen centre, at a
            // sphere around the origin. The hit's origin feeds the leading path, and the loop ends
            // once that point is within 10 degrees of the target ball as seen from the origin.
            if (SphereDetect.raycast(Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.4f)), Vector3.zero, 68, out hitInfo)) {
                tutorLibrary.leadingPath.updateMesh(hitInfo.origin, gameObj.transform.up);
                if (Vector3.Angle(hitInfo.origin, gameObj.transform.position) < 10) {
                    break;
                }
            }
            yield return null;
        }

        tutorLibrary.leadingPath.gameObject.SetActive(false);
        yield return StartCoroutine(startTutorSpeak("tutor_3"));

        tutorLibrary.ring.SetActive(true);
        // Places the ring at the centre of the first weapon button by averaging the button's four
        // world-space corners.
        Vector3[] corners = new Vector3[4];
        commonLibrary.bottomWeaponPanel.getButtonList()[0].GetComponent<RectTransform>().GetWorldCorners(corners);
        tutorLibrary.ring.transform.position = (corners[0] + corners[1] + corners[2] + corners[3]) / 4;
        commonLibrary.bottomWeaponPanel.setEnable(true);

        // Waits until the player selects any weapon.
        while (currentWeaponIndex == -1)
            yield return null;

        // The weapon index the hint was last shown for. It starts at -1 so the first pass always
        // shows a hint; after that the hint changes only when the selection changes.
        int currectIndex = -1;
        while (!ball.isInnocent()) {
            if (currectIndex != currentWeaponIndex) {
                currectIndex = currentWeaponIndex;
                // Weapon 0 hides the ring and shows tutor_4a. Any other weapon shows the ring
                // again over the first button and shows tutor_4b.
                if (currentWeaponIndex == 0) {
                    tutorLibrary.ring.SetActive(false);
                    commonLibrary.upperTextBubble.showText(TextManager.general.GetOne("tutor_4a"), false, -1f);
                } else {
                    tutorLibrary.ring.SetActive(true);
                    commonLibrary.upperTextBubble.showText(TextManager.general.GetOne("tutor_4b"), false, -1f);
                }
            }
            // Happiness is held at 0.6 or above during the tutorial, so Update's drain cannot
            // trigger the alert below 0.2 or a game over.
            if (happiness < 0.6f) {
                happiness = 0.6f;
            }
            yield return null;
        }

        tutorLibrary.arrow.gameObject.SetActive(false);
        tutorLibrary.leadingPath.gameObject.SetActive(false);
        tutorLibrary.ring.SetActive(false);
        // The closing text depends on which weapon was selected when ball.isInnocent() became
        // true.
        if (currentWeaponIndex == 0) {
            yield return StartCoroutine(startTutorSpeak("tutor_5a"));
        } else {
            yield return StartCoroutine(startTutorSpeak("tutor_5b"));
        }

        // Saving skipTutor makes later Start calls go straight to spawnEnemies. Happiness is
        // refilled before the first round.
        MainData.settingData.skipTutor = true;
        happiness = 1;

        StartCoroutine("spawnEnemies");
    }

    /// <summary>
    /// Samples the learning curve at gameTimer's share of learningCurveDuration; a timer of 30 with
    /// a duration of 60 samples 0.5. Past the duration the ratio goes above 1, and the result
    /// depends on the curve's wrap mode.
    /// </summary>
    public override float getLearningOffset() {
        return gameSetting.learningCurve.Evaluate(gameTimer / gameSetting.learningCurveDuration);
    }

    /// <summary>
    /// Creates one crisis and returns the GameObject that carries its RepulsiveObject. It returns
    /// null if currentCrisis is null or if a CountryAction finds no ball. The instruction comic is
    /// shown once per crisis name, and every call shows a random line from the crisis's text list.
    /// </summary>
    protected GameObject setCrisis(CrisisData currentCrisis, CountryBall ball = null) {
        if (currentCrisis != null) {
            if (!MainData.didShowTutor(currentCrisis.name)) {
                commonLibrary.InfoComicPanel.show(currentCrisis.instructionData);
                MainData.markShownTutor(currentCrisis.name);
            }

            List<string> saids = TextManager.GetList(currentCrisis.name, "player", "common");

            commonLibrary.upperTextBubble.showText(saids[Random.Range(0, saids.Count)], false);

            // An Event crisis is instantiated from its source prefab as-is, without any placement
            // here.
            if (currentCrisis.crisisType == CrisisData.CrisisType.Event) {
                GameObject gameObj = currentCrisis.source as GameObject;
                GameObject spawnObj = Instantiate(gameObj);
                spawnObj.name = currentCrisis.name;

                RepulsiveObject repulsiveObj = spawnObj.AddComponent<RepulsiveObject>();
                repulsiveObj.data = currentCrisis;
                repulsiveObj.relative = currentCrisis.source;

                return spawnObj;
            } else if (currentCrisis.crisisType == CrisisData.CrisisType.Character) {
                GameObject gameObj = currentCrisis.source as GameObject;
                GameObject spawnObj = Instantiate(gameObj);
                spawnObj.name = currentCrisis.name;

                // A Character crisis is centred on the planet point facing away from the camera,
                // tilted randomly by up to 90 degrees on x and y, then pushed out to the planet
                // radius and stood upright along its surface normal.
                Quaternion rotation = Quaternion.FromToRotation(Vector3.up, -Camera.main.transform.position) *
                    Quaternion.Euler(Random.Range(-90f, 90f), Random.Range(-90f, 90f), 0);
                Vector3 position = rotation * Vector3.up * instance.planet.radius;

                spawnObj.transform.position = position;
                spawnObj.transform.up = position.normalized;

                RepulsiveObject repulsiveObj = spawnObj.AddComponent<RepulsiveObject>();
                repulsiveObj.data = currentCrisis;
                repulsiveObj.relative = currentCrisis.source;

                return spawnObj;
            } else if (currentCrisis.crisisType == CrisisData.CrisisType.CountryAction) {
                // A CountryAction crisis uses the given ball, or else a random innocent one. The
                // ObjectData goes onto the ball, and the RepulsiveObject added to that ball
                // removes the object type again when it is destroyed.
                if (ball == null) {
                    List<CountryBall> targets = CountryBall.getInnocentList();
                    if (targets.Count > 0) {
                        ball = targets[Random.Range(0, targets.Count)];
                    }
                }

                if (ball != null) {
                    ObjectData objectData = currentCrisis.source as ObjectData;
                    ball.setObject(objectData);

                    RepulsiveObject repulsiveObj = ball.gameObject.AddComponent<RepulsiveObject>();
                    repulsiveObj.data = currentCrisis;
                    repulsiveObj.relative = currentCrisis.source;
                }

                return ball != null ? ball.gameObject : null;
            }
        }

        return null;
    }

    /// <summary>
    /// Spawns one chosen crisis and stops the automatic spawnEnemies loop, leaving spawning under
    /// manual control.
    /// </summary>
    public void onTestSpawnEnemy(int num) {
        setCrisis(crisises[num]);
        StopCoroutine("spawnEnemies");
    }

    protected override void Update() {
        // After game over, all per-frame logic is skipped, including base.Update.
        if (isGameOver) {
            return;
        }

        base.Update();

        {
            // Scans the active crises. Any bigBoss switches to the urgent music, the drain is the
            // largest single reducePerSecond rather than a sum, and any preventSpawning blocks
            // country refill.
            bool preventSpawning = false;
            bool bigBossAppear = false;
            float reducePerSecond = 0;
            foreach (var b in RepulsiveObject.list) {
                if (b.data.bigBoss) {
                    bigBossAppear = true;
                }
                reducePerSecond = Mathf.Max(reducePerSecond, b.data.reducePerSecond);
                preventSpawning |= b.data.preventSpawning;
            }

            // The drain is scaled from half to full strength by learning progress. For example,
            // reducePerSecond 0.1 drains 0.05 per second at offset 0 and 0.1 at offset 1.
            happiness -= reducePerSecond * Time.deltaTime
                * Mathf.Lerp(0.5f, 1f, getLearningOffset());

            upperPanel.happinessBar.reducing = reducePerSecond > 0;

            // Recovery and the world peace timer advance only while no crisis is active.
            if (RepulsiveObject.list.Count == 0) {
                happiness += gameSetting.HappinessRecover * Time.deltaTime;
                worldPeaceTimer += Time.deltaTime;
            }

            happiness = Mathf.Clamp01(happiness);

            MusicSoundController.playMusic(
                !bigBossAppear ? commonLibrary.globalSound.musicNormal : commonLibrary.globalSound.musicUrgent,
                true);

            // The timer only runs while countries are below target and nothing blocks spawning.
            // Only a successful creation subtracts the interval, so a failed attempt is retried
            // next frame. With an interval of 3, a success at 3.02 leaves 0.02.
            if (CountryBall.list.Count < gameSetting.targetCountryNumber && !preventSpawning) {
                regenerateTimer += Time.deltaTime;
                if (regenerateTimer > gameSetting.regenerateTimer) {
                    var ball = tryCreateCountryOutOfView(commonLibrary.countrySource,
                        (Debug.isDebugBuild && testDecorationSpawn) || solvedSpawns > gameSetting.spawnDecoration,
                        (Debug.isDebugBuild && testToolSpawn) || solvedSpawns > gameSetting.spawnGadget
                        );

                    if (ball) {
                        regenerateTimer -= gameSetting.regenerateTimer;
                    }
                }
            }
        }

        {
            float potentialPlayerDepress = 0;
            foreach (TempData.PlayerDepression depress in TempData.current.playerDepressRecord) {
                if (Time.time - depress.time < 30) {
                    potentialPlayerDepress += depress.happiness;
                }
            }

            // Below 0.2 happiness, the alert sound plays and the red overlay pulses.
            if (happiness < 0.2f) {
                if (!commonLibrary.losingAlert.isPlaying) {
                    commonLibrary.losingAlert.Play();
                }

                Color col = commonLibrary.losingAlertRed.color;

                if (!commonLibrary.losingAlertRed.enabled) {
                    commonLibrary.losingAlertRed.enabled = true;
                    col.a = 0;
                } 

                // Alpha follows playback: time / length / 0.5 runs from 0 to 2 over one clip, so
                // PingPong rises to 1 and falls back once per clip, scaled to a peak of 0.6.
                col.a = Mathf.PingPong(commonLibrary.losingAlert.time / commonLibrary.losingAlert.clip.length / 0.5f, 1) * 0.6f;
                commonLibrary.losingAlertRed.color = col;

            } else {
                if (commonLibrary.losingAlert.isPlaying) {
                    commonLibrary.losingAlert.Stop();
                }

                if (commonLibrary.losingAlertRed.enabled) {
                    Color col = commonLibrary.losingAlertRed.color;
                    // Fades out at 1.2 per second, so a full 0.6 clears in 0.5 s, then the overlay
                    // is disabled.
                    col.a = Mathf.MoveTowards(col.a, 0, Time.deltaTime * 0.6f / 0.5f);
                    commonLibrary.losingAlertRed.color = col;
                    if (col.a == 0) {
                        commonLibrary.losingAlertRed.enabled = false;
                    }
                }
            }

            // Picks the game-over cause. If player-caused happiness loss in the last 30 seconds
            // sums above 0.4, the cause is PlayerDamageTooMuch; otherwise it is
            // NotEnoughPopulation below lowEndingCountryNumber innocent countries, and
            // TooDepressive in any other case.
            if (happiness <= 0 ||
                CountryBall.getInnocentList().Count < gameSetting.instantEndCountryNumber) {

                float potentialDepp = 0;
                foreach (TempData.PlayerDepression depress in TempData.current.playerDepressRecord) {
                    if (Time.time - depress.time < 30) {
                        potentialDepp += depress.happiness;
                    }
                }
                if (potentialDepp > 0.4f) {
                    MainData.gameoverType = MainData.GameOverType.PlayerDamageTooMuch;
                } else if (CountryBall.getInnocentList().Count < gameSetting.lowEndingCountryNumber) {
                    MainData.gameoverType = MainData.GameOverType.NotEnoughPopulation;
                } else {
                    MainData.gameoverType = MainData.GameOverType.TooDepressive;
                }

                goGameOver(string.Empty);
            }

            // Shown as six zero-padded digits, so 42 shows as 000042.
            upperPanel.score.text = score.ToString("000000");
            upperPanel.happinessBar.value = happiness;
        }
    }

    /// <summary>
    /// Rounds a float input, such as from a UI slider, to the nearest whole round count.
    /// </summary>
    public void setSolvedSpawnsForTest(float value) {
        solvedSpawns = Mathf.RoundToInt(value);
    }

    IEnumerator spawnEnemies() {
        // A working copy of crisises that the rounds draw from.
        var candidate = new List<CrisisData>();

        for (var i = 0; i < crisises.Length; ++i) {
            candidate.Add(crisises[i]);
        }

        // A 5-second delay before the first round.
        yield return new WaitForSeconds(5f);

        spawnPowerMax = gameSetting.startSpawnPower;

        while (true) {
            float currentPower = spawnPowerMax;

            // Keeps spawning until the remaining power drops below 1.
            while (currentPower >= 1 && candidate.Count > 0) {

                // Each entry is {candidate index, mode}. Mode 0 costs level and spawns with no
                // pause; mode 1 costs level × instantSpawnPowerMultiply and then waits by
                // spawnTimeCurve. With power 5, levels 1 and 3 and a multiplier of 2, the entries
                // are (0,0), (0,1) and (1,0). Picking (1,0) leaves 2, and picking (0,1) next
                // leaves 0 after a wait.
                List<int[]> list = new List<int[]>();
                for (int i = 0; i < candidate.Count; i++) {
                    if (candidate[i].level <= currentPower) {
                        list.Add(new int[] { i, 0 });
                    }
                    if (candidate[i].level * gameSetting.instantSpawnPowerMultiply <= currentPower) {
                        list.Add(new int[] { i, 1 });
                    }
                }

                int[] pick = list[Random.Range(0, list.Count)];
                var currentCrisis = candidate[pick[0]];
                GameObject spawnObj = setCrisis(currentCrisis);
                if (pick[1] == 0) {
                    currentPower -= currentCrisis.level;
                } else {
                    currentPower -= currentCrisis.level * gameSetting.instantSpawnPowerMultiply;
                    yield return new WaitForSeconds(gameSetting.spawnTimeCurve.Evaluate((float)solvedSpawns / gameSetting.curveWaves));
                }
            }

            // The round ends only when every active crisis has been removed from
            // RepulsiveObject.list.
            while (RepulsiveObject.list.Count > 0)
                yield return null;

            yield return new WaitForSeconds(1f);
            // Growth is sampled at the progress before this round is counted, while the rest wait
            // below uses the updated solvedSpawns.
            spawnPowerMax += gameSetting.powerGrowCurce.Evaluate((float)solvedSpawns / gameSetting.curveWaves);

            TempData.current.crisisFixedRecord++;
            solvedSpawns++;
            print("round" + solvedSpawns + " finish ," + solvedSpawns);

            yield return new WaitForSeconds(gameSetting.restTimeCurve.Evaluate((float)solvedSpawns / gameSetting.curveWaves));
        }
    }
}
