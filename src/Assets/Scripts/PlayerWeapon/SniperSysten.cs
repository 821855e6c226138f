/*
 * Sniper scope: Update eases transition toward 1 while active and 0 while inactive over 0.5 s,
 * driving the mask scale from 2 to 1, the crosshair alpha and a camera FOV narrowed by scale. A
 * tap fires a ray through the mask's screen position only when fully zoomed and reloaded, damaging
 * an IHittable on the Objects layer and starting a reload. Update also counts reload down, plays
 * the reload sound as it passes reloadSoundMoment, and shifts the mask along reloadOffset.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SniperSysten : PlayerWeapon {
	public Graphic black;
	public RectTransform mask;
	public Graphic crosshair;
	public AudioClip shootSound;
	public AudioClip reloadSound;
	public float reloadTime;
	private float transition;
	private float oriAlpha;
	private float oriFov;
	public float scale = 2f;
	private CameraSet cameraSet;
	private float reload;
	public AnimationCurve reloadOffset;
	public float reloadOffsetRange = 200;
	[Range(0, 1)]
	public float reloadSoundMoment;
	private Vector3 crosshairOriPos;

	public DamageData damage;

	private void Start() {
		// Start matches the transition = 0 state: wide mask and invisible crosshair.
		mask.localScale = Vector3.one * 2;
		oriAlpha = crosshair.color.a;
		crosshair.color = new Color(crosshair.color.r, crosshair.color.g, crosshair.color.b, 0);
		cameraSet = CameraSet.instance;
		oriFov = cameraSet.originalFOV;
		crosshairOriPos = mask.localPosition;
	}

	public override void activite () {
		base.activite();
	}

	public override void deactivite () {
		base.deactivite();
	}

	private void Update(){
		// True only on the frame reload crosses the threshold: reloadTime 2 and moment 0.5 give 1,
		// so the sound plays when reload is above 1 and drops below it this frame.
		if(reload > reloadTime * reloadSoundMoment && reload - Time.deltaTime < reloadTime * reloadSoundMoment){
			MusicSoundController.playSound(reloadSound);
		}

		if(reload > 0){
			reload -= Time.deltaTime;
		}

		// A step of deltaTime/0.5 covers 0 to 1 in half a second.
		transition = Mathf.MoveTowards(transition, isActiviated() ? 1 : 0, Time.deltaTime / 0.5f);
		mask.localScale = Vector3.one * Mathf.Lerp(2f, 1f, transition);
		crosshair.color = new Color(crosshair.color.r, crosshair.color.g, crosshair.color.b, transition * oriAlpha);
		// E.g. oriFov 60 and scale 2 zoom to 30 at full transition.
		cameraSet.setFOV(Mathf.Lerp(oriFov, oriFov / scale, transition));
		// getProgress runs from 0 just after a shot to 1 when reloaded, so the curve sets the
		// mask's vertical kick.
		mask.localPosition = crosshairOriPos + new Vector3(0, reloadOffsetRange * reloadOffset.Evaluate(getProgress()), 0);
	}

	public override void onEarthTap (BaseEventData baseEvent) {
		var eventData = baseEvent as PointerEventData;

		if(eventData.dragging) return;

		// Both full reload and full zoom are required.
		if(getProgress() < 1f || transition < 1f){
			MusicSoundController.playSound(GameController.instance.commonLibrary.globalSound.failTap);
			return;
		}
		
		MusicSoundController.playSound(shootSound);

		// A null camera converts as for a screen-space overlay canvas.
		var maskPos = RectTransformUtility.WorldToScreenPoint(null, mask.position);

		TempData.current.sniperRecord++;

		var ray = Camera.main.ScreenPointToRay(maskPos);
		ray.direction = ray.direction;

		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, 9999, 1 << LayerMask.NameToLayer("BG") | 1 << LayerMask.NameToLayer("Objects"))){
			if(hit.collider.gameObject.layer == LayerMask.NameToLayer("Objects")){
				var hittable = hit.collider.gameObject.GetComponentInParent(typeof(IHittable)) as IHittable;
				if(hittable != null){
					var finalDamage = damage.clone();
					GameController.DoDamageModify(this, finalDamage);
					hittable.damage(finalDamage);
				}
			}
			// Reload starts only when the ray hits BG or Objects; a shot into empty space costs
			// none.
			reload = reloadTime;
		}
	}

	public override float getProgress () {
		return 1 - reload / reloadTime;
	}
}
