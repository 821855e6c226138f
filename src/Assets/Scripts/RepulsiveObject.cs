/*
 * Marks an active crisis; every enabled instance sits in a static list that the game reads for
 * happiness drain and round completion. Start copies hp from its CrisisData and adds an icon under
 * the crisis icon panel. When hp drops to zero or below, damage awards score and happiness, spawns
 * smoke and destroys only this component. OnDestroy then removes the icon and any object it put on
 * a CountryBall.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RepulsiveObject : MonoBehaviour {
    public CrisisData data;
    public float hp = 1f;
    public Object relative;

    Image icon;

    void Start() {
        if (data) {
            hp = data.hp;

            icon = new GameObject(data.name).AddComponent<Image>();
            icon.gameObject.AddComponent<CrisisIcon>();
            icon.sprite = data.icon;
            icon.transform.SetParent(GameController.instance.commonLibrary.crisisIcons.transform);
            icon.transform.localScale = Vector3.one;
        }
    }

    public static List<RepulsiveObject> list = new List<RepulsiveObject>();

    /// <summary>
    /// List membership follows enable state, so a disabled crisis stops draining happiness and no
    /// longer holds up the round.
    /// </summary>
    private void OnEnable() {
        list.Add(this);
    }

    private void OnDisable() {
        list.Remove(this);
    }

    public void damage(float value) {
        // Once hp is at zero or below, further hits return early, so the reward is paid only once.
        if (hp <= 0) return;
        hp -= value;
        if (hp <= 0) {
            GameController.instance.score += data.score;
            GameController.instance.changeHappiness(data.happinessEarn);
            Instantiate(Resources.Load("Prefabs/Smoke"), transform.position + transform.up * 4f, Quaternion.identity);
            Destroy(this);
        }
    }

    private void OnDestroy() {
        if (icon) {
            Destroy(icon.gameObject);
        }
        if (relative && relative is ObjectData) {
            GetComponent<CountryBall>().removeObject((relative as ObjectData).objectType);
        }
    }

}
