/*
 * Runs a hold-to-fire minigun with one timer. The timer rises while any pointer is down on the
 * planet, or for 0.1 seconds after a tap, and falls otherwise. It is clamped to the range from 0
 * to warmUpTime plus coolDownTime. Above warmUpTime the gun fires frequency shots per second
 * through the on-screen crosshair with random spread. Because of the extra coolDownTime of
 * headroom, sustained fire keeps going for up to coolDownTime seconds after release. activite must
 * run before Update, since it creates the shared gun-fire effect and starts the crosshair tween.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Minigun : PlayerWeapon
{
	public float warmUpTime = 1;
	public float coolDownTime = 1;
	public float frequency = 6;
	public float shootError = 2;
	public float camShake = 1;
	public float uiShake = 5;
	public AudioSource startSound;
	public AudioSource fireSound;
	public DamageData damage;
	public CameraController cameraCtrl;

	public GameObject uiRoot;
	public RectTransform crosshair;
	Tween startingTween;
	/// <summary>
	/// The crosshair's rest position is captured once, so later activations never store a shaken or
	/// mid-tween position.
	/// </summary>
	bool isInit;
	Vector3 crosshairPosition;
	public Image crosshairFill;
	/// <summary>
	/// Each pointer currently held on the planet is stored here. Any entry in the list counts as
	/// holding the trigger.
	/// </summary>
	List<PointerEventData> touchList = new List<PointerEventData>();
	float timer;
	float gunTimer;
	float speakTime;
	public string usaSpeakKey;
	public string avatarSpeakKey;
	public SingletonGunFire gunFire;
	SingletonGunFire _gunFire;
	/// <summary>
	/// A short window that lets a tap charge the timer as if the pointer were held.
	/// </summary>
	float tapTime;

	private void OnEnable()
	{
		uiRoot.SetActive(false);
	}
	public override void activite()
	{
		base.activite();
		_gunFire = gunFire.GetOrCreate();
		GameController.instance.upperPanel.leftBall.doIdleAnimation();
		GameController.instance.upperPanel.rightBall.doRemotePickAnimation();
		if (!isInit)
		{
			crosshairPosition = crosshair.localPosition;
			isInit = true;
		}

		uiRoot.SetActive(true);
		// The crosshair starts 50 units low and bounces up into place in half a second. Shake is
		// held off until this tween ends.
		crosshair.localPosition = crosshairPosition + new Vector3(0, -50, 0);
		startingTween = crosshair.DOLocalMove(crosshairPosition, 0.5f).SetEase(Ease.OutBounce);
		startSound.volume = MusicSoundController.soundVolume;
		fireSound.volume = MusicSoundController.soundVolume;
		touchList.Clear();
	}
	public override void deactivite()
	{
		base.deactivite();
		uiRoot.SetActive(false);
		gunTimer = 0;
		timer = 0;
		speakTime = 0;
		startSound.Stop();
		fireSound.Stop();
	}
	public override void onEarthPointerStart(BaseEventData baseEvent)
	{
		base.onEarthPointerStart(baseEvent);

		var eventData = baseEvent as PointerEventData;
		touchList.Add(eventData);
	}
	public override void onEarthPointerEnd(BaseEventData baseEvent)
	{
		base.onEarthPointerEnd(baseEvent);

		var eventData = baseEvent as PointerEventData;
		touchList.Remove(eventData);
	}
	public override void onEarthTap(BaseEventData baseEvent)
	{
		base.onEarthTap(baseEvent);

		var eventData = baseEvent as PointerEventData;
		if (!eventData.dragging)
		{
			tapTime = 0.1f;
		}
	}
	// Update is called once per frame
	void Update ()
	{
		// Update does nothing until activite has set this weapon active.
		if (!_isActiviated) return;
		if (touchList.Count > 0)
		{
			timer += Time.deltaTime;
		}
		else
		{
			if(tapTime > 0)
			{
				timer += Time.deltaTime;
				tapTime -= Time.deltaTime;
			}
			else
			{
				timer -= Time.deltaTime;
			}
		}

		crosshairFill.fillAmount = timer / warmUpTime;
		// Example: with warmUpTime 1 and coolDownTime 1, firing starts after one second held. A
		// long hold caps the timer at 2, so firing lasts one more second after release.
		timer = Mathf.Clamp(timer, 0, warmUpTime + coolDownTime);
		if (!startingTween.IsPlaying())
		{
			if (timer > warmUpTime && Time.timeScale > 0)
			{
				// The crosshair shakes only while firing and not paused.
				crosshair.localPosition = crosshairPosition + Random.insideUnitSphere * uiShake;
			}
			else
			{
				crosshair.localPosition = crosshairPosition;
			}
		}




		if (timer > warmUpTime)
		{
			if(frequency > 0)
			{
				gunTimer += Time.deltaTime * frequency;
			}


			while (gunTimer > 1)
			{
				gunTimer--;
				RaycastHit hitInfo;
				// A null camera returns the crosshair's world position unchanged as its screen
				// point, as for an overlay canvas.
				var crosshair2d = RectTransformUtility.WorldToScreenPoint(null, crosshair.position);

				// Every shot is counted, whether it hits or misses.
				TempData.current.minigunRecord++;
				var ray = Camera.main.ScreenPointToRay(crosshair2d);
				// Each axis of the ray is turned by up to shootError degrees either way.
				ray.direction = Quaternion.Euler(
					Random.Range(-shootError, shootError),
					Random.Range(-shootError, shootError),
					Random.Range(-shootError, shootError)
					) * ray.direction;
				if (raycast(ray, out hitInfo))
				{

					GameController.instance.camera.shake = new Vector3(
						Random.Range(-camShake, camShake),
						Random.Range(-camShake, camShake),
						Random.Range(-camShake, camShake)
					);
					// Only colliders on the Objects layer take damage. Any hit still shakes the
					// camera and emits five effects at the hit point.
					if (hitInfo.collider.gameObject.layer == LayerMask.NameToLayer("Objects"))
					{
						var target = hitInfo.collider.gameObject.GetComponentInParent(typeof(IHittable)) as IHittable;
						if (target != null)
						{
							var damageCurrent = damage.clone();

							GameController.DoDamageModify(this, damageCurrent);
							target.damage(damageCurrent);
						}
					}
					for (int i = 0; i < 5; ++i)
					{
						_gunFire.Emit(hitInfo.point, hitInfo.normal, 60);
					}
				}
			}

			// While the bubble is showing, the clock keeps resetting. A new line is picked only
			// after two quiet seconds of firing, 60% from the US list, otherwise common plus
			// avatar-country lines.
			if (GameController.instance.commonLibrary.upperTextBubble.isShowingText())
			{
				speakTime = Time.time;
			}
			else if (Time.time - speakTime > 2)
			{
				if (GameController.instance.commonLibrary.upperTextBubble.isShowingText())
				{

				}
				else if (Random.value < 0.6f)
				{
					var groupList = TextManager.GetList(data.name, "united_state_america");
					GameController.instance.commonLibrary.upperTextBubble.showText(
						groupList[Random.Range(0, groupList.Count)],
						false
					);
				}
				else
				{
					var groupList = TextManager.GetList(data.name, "common");
					var localList = TextManager.GetList(data.name, MainData.avatarCountry.name);
					if (localList != null)
					{
						groupList.AddRange(localList);
					}
					GameController.instance.commonLibrary.upperTextBubble.showText(
						groupList[Random.Range(0, groupList.Count)],
						true
					);

				}
				speakTime = Time.time;
			}


			if (MusicSoundController.soundVolume > 0)
			{
				if (!fireSound.isPlaying)
				{
					fireSound.Play();
				}
				startSound.Stop();
			}
		}
		else
		{
			// Below warm-up, gunTimer is cleared so shots don't build up before firing starts.
			gunTimer = 0;
			if (MusicSoundController.soundVolume > 0)
			{
				if (timer > 0)
				{
					// Lerp clamps its factor, so pitch climbs from 0.5 to 1 as the timer goes from
					// 0 to 1. At 0.5 the pitch is 0.75.
					startSound.pitch = Mathf.Lerp(0.5f, 1, timer);
					if (!startSound.isPlaying)
					{
						startSound.Play();
					}
				}
				else
				{
					startSound.Stop();
				}
				fireSound.Stop();
			}
		}
	}
}
