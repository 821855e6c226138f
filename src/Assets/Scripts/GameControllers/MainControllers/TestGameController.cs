/*
 * Runs a test session on top of GameController. Start builds one UI button per crisis asset found
 * under Resources "crisis", spawns the countries, instantiates the player's weapons and resets
 * score and happiness. Update drains happiness by the strongest active RepulsiveObject and drives
 * the happiness bar. setCrisis spawns a crisis by its type, either a free object, a character on
 * the planet surface, or a component on a country. Each spawned crisis carries a RepulsiveObject,
 * and it is that list Update reads on the next frame.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System;

public class TestGameController : GameController
{
    public UILibrary uiLibrary;
    public GameObject[] extraCrisis;

    private CrisisData[] crisisArray;

    public MainGameSetting gameSetting;
    public bool happinessPerSecond = true;
    public bool forceUseWeapons;
    public PlayerWeaponData[] forceUseWeaponList;

    protected override void Start()
    {
        base.Start();
        
        crisisArray = Resources.LoadAll<CrisisData>("crisis");

        // The inspector button is a hidden template. Each clone is placed under the template's
        // parent and starts the matching crisis when clicked.
        uiLibrary.crisisButton.gameObject.SetActive(false);

        foreach (CrisisData crisis in crisisArray)
        {
            Button newButton = Instantiate(uiLibrary.crisisButton);
            newButton.gameObject.SetActive(true);
            newButton.transform.parent = uiLibrary.crisisButton.transform.parent;
            newButton.transform.localScale = Vector3.one;
            newButton.GetComponentInChildren<Text>().text = crisis.name;
            newButton.onClick.AddListener(() =>
            {
                setCrisis(crisis);
            });
        }

		// Decoration and tool test spawns are only switched on in debug builds.
		createCountrys (commonLibrary.countrySource, gameSetting.targetCountryNumber, Debug.isDebugBuild && testDecorationSpawn, Debug.isDebugBuild && testToolSpawn);

        // The inspector list replaces the player's selection only inside the editor. Builds always
        // use MainData.weaponSelectedList.
        if (forceUseWeapons && Application.isEditor)
        {
            availableWeapons = new PlayerWeapon[forceUseWeaponList.Length];
            for (int w = 0; w < forceUseWeaponList.Length; w++)
            {
                availableWeapons[w] = Instantiate(forceUseWeaponList[w].entity);
            }
        }
        else {
            availableWeapons = new PlayerWeapon[MainData.weaponSelectedList.Count];
            for (int w = 0; w < MainData.weaponSelectedList.Count; w++)
            {
                availableWeapons[w] = Instantiate(MainData.weaponSelectedList[w].entity);
            }
        }

        commonLibrary.bottomWeaponPanel.setWeapons(availableWeapons);


        score = 0;
        happiness = 1.0f;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Toggles between paused and normal speed: 1 becomes 0 and 0 becomes 1. A value such
            // as 0.3 would become 0.7.
            Time.timeScale = 1.0f - Time.timeScale;
        }

        bool hasCrisis = false;
        bool hasBoss = false;

        float reduce = 0;
        // Only the largest reducePerSecond counts, not the sum. Objects draining 0.02 and 0.05
        // give a drain of 0.05.
        foreach (RepulsiveObject ro in RepulsiveObject.list)
        {
            if (ro.data.bigBoss)
                hasBoss = true;
            reduce = Mathf.Max(reduce, ro.data.reducePerSecond);
            hasCrisis |= ro.data.preventSpawning;
        }

        // 감소
        happiness -= reduce * Time.deltaTime * Mathf.Lerp(0.5f, 1.0f, getLearningOffset());

        // In this mode happiness is reset to 1 every frame, so the bar shows the drain rate
        // instead of a running level. With a drain of 0.05 and a deltaTime of 0.02, happiness
        // falls to 0.999 and the bar reads 1 - 0.001 / 0.02 = 0.95. A zero deltaTime while paused
        // skips the division.
        if (happinessPerSecond)
        {
            if (Time.deltaTime > 0) upperPanel.happinessBar.value = 1.0f - (1.0f - happiness) / Time.deltaTime;
            happiness = 1.0f;
        }
        else
        {
            upperPanel.happinessBar.reducing = reduce > 0;

            // Happiness recovers, and world peace time accumulates, only while no RepulsiveObject
            // exists.
            if (RepulsiveObject.list.Count == 0)
            {
                happiness += gameSetting.HappinessRecover * Time.deltaTime;
                worldPeaceTimer += Time.deltaTime;
            }

            happiness = Mathf.Clamp01(happiness);

            // The game-over condition only prints a log line here and changes no state.
            if (happiness <= 0
                || CountryBall.getInnocentList().Count < gameSetting.instantEndCountryNumber)
            {
                print("gameover");
            }

            upperPanel.happinessBar.value = happiness;
        }
    }

    /// <summary>
    /// Fixed at 1, so the Lerp in Update always scales the drain by the full 1.0.
    /// </summary>
    public override float getLearningOffset()
    {
        return 1f;
    }

    /// <summary>
    /// A null crisis does nothing. A random line from the crisis's text list is shown first, and
    /// then the spawn depends on crisisType.
    /// </summary>
    protected void setCrisis(CrisisData currentCrisis = null, CountryBall ball = null)
    {
        if (currentCrisis != null)
        {
            // 티비 뉴스 이벤트
            List<string> mentList = TextManager.GetList(currentCrisis.name, "player", "common");
            commonLibrary.upperTextBubble.showText(mentList[UnityEngine.Random.Range(0, mentList.Count)]);

            if (currentCrisis.crisisType == CrisisData.CrisisType.Event)
            {
                // Event crises are instantiated at the prefab's own transform.
                GameObject source = currentCrisis.source as GameObject;

                // 목표 설정
                GameObject crisis = Instantiate(source);
                crisis.name = currentCrisis.name;

                RepulsiveObject ro = crisis.AddComponent<RepulsiveObject>();
                ro.data = currentCrisis;
                ro.relative = currentCrisis.source;
            }
            else if (currentCrisis.crisisType == CrisisData.CrisisType.Character)
            {
                GameObject source = currentCrisis.source as GameObject;

                    // 목표 설정
                GameObject crisis = Instantiate(source);
                crisis.name = currentCrisis.name;

                // Places the character at a random spot up to 90° in pitch and yaw away from the
                // point opposite the camera, measured from the world origin. It is set at the
                // planet radius, with its up axis pointing outward.
                var outerSphere = Quaternion.FromToRotation(Vector3.up, -Camera.main.transform.position) * Quaternion.Euler(UnityEngine.Random.Range(-90f, +90f), UnityEngine.Random.Range(-90f, +90f), 0);
                var position = outerSphere * Vector3.up * GameController.instance.planet.radius;
                crisis.transform.position = position;
                crisis.transform.up = position.normalized;

                RepulsiveObject ro = crisis.AddComponent<RepulsiveObject>();
                ro.data = currentCrisis;
                ro.relative = currentCrisis.source;
            }
            else if (currentCrisis.crisisType == CrisisData.CrisisType.CountryAction)
            {
                // With no ball passed, a random innocent country is chosen. If there are none,
                // nothing is spawned.
                if (ball == null)
                {
                    List<CountryBall> innocent = CountryBall.getInnocentList();
                    if (innocent.Count > 0)
                    {
                        ball = innocent[UnityEngine.Random.Range(0, innocent.Count)];
                    }
                }
                    
                if (ball != null)
                {
                    // 목표 설정
                    ObjectData source = currentCrisis.source as ObjectData;
                    ball.setObject(source);

                    RepulsiveObject ro = ball.gameObject.AddComponent<RepulsiveObject>();
                    ro.data = currentCrisis;
                    ro.relative = currentCrisis.source;
                }
            }
        }
    }

    /// <summary>
    /// Serializable so it can be filled in the inspector.
    /// </summary>
    [Serializable]
    public class UILibrary
    {
        public Button crisisButton;
    }
}
