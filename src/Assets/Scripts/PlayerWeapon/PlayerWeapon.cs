/*
 * Base for player weapons: pointer events on the earth reach the virtual onEarth hooks, which do
 * nothing here, and activite/deactivite set the flag read by isActiviated. It also supplies
 * raycasts against the BG and Objects layers or BG alone, and a helper that places a tap effect on
 * a hit surface.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayerWeapon : MonoBehaviour {
	public PlayerWeaponData data;
	public Sprite icon;
	
	protected bool _isActiviated;

	public virtual void activite(){
		_isActiviated = true;
		GameController.instance.upperPanel.leftBall.doIdleAnimation();
		GameController.instance.upperPanel.rightBall.doIdleAnimation();
	}

	public virtual void onEarthPointerStart(BaseEventData baseEvent){
		
	}

	public virtual void onEarthPointerEnd(BaseEventData baseEvent){
		
	}

	public virtual void onEarthDragStart(BaseEventData baseEvent){
		
	}

	public virtual void onEarthDragEnd(BaseEventData baseEvent){
		
	}

	public virtual void onEarthDrag(BaseEventData baseEvent){
		
	}

	public virtual void onEarthTap(BaseEventData baseEvent){
		
	}

	public virtual void deactivite(){
		_isActiviated = false;
	}

	protected bool raycast(Vector3 screenPoint, out RaycastHit hit){
		int mask = 1 << LayerMask.NameToLayer("BG") | 1 << LayerMask.NameToLayer("Objects");
		// Forwards to the Ray overload, which builds the BG|Objects mask itself.
		return raycast(Camera.main.ScreenPointToRay(screenPoint), out hit);
	}
	/// <summary>
	/// layer is a layer bitmask, not a layer index; the ground helpers pass 1 &lt;&lt; index.
	/// </summary>
	protected bool raycast(Vector3 screenPoint, out RaycastHit hit, int layer){
		return raycast(Camera.main.ScreenPointToRay(screenPoint), out hit, layer);
	}
	protected bool raycast(Ray ray, out RaycastHit hit){
		int mask = 1 << LayerMask.NameToLayer("BG") | 1 << LayerMask.NameToLayer("Objects");
		// 9999 is the maximum ray distance.
		return Physics.Raycast(ray, out hit, 9999, mask);
	}
	protected bool raycast(Ray ray, out RaycastHit hit, int layer){
		return Physics.Raycast(ray, out hit, 9999, layer);
	}

	protected bool raycastGround(Vector3 screenPoint, out RaycastHit hit){
		int mask = 1 << LayerMask.NameToLayer("BG");
		return raycast(screenPoint, out hit, mask);
	}
	protected bool raycastGround(Ray ray, out RaycastHit hit){
		int mask = 1 << LayerMask.NameToLayer("BG");
		return raycast(ray, out hit, mask);
	}

	/// <summary>
	/// By default a weapon reports itself always ready.
	/// </summary>
	public virtual float getProgress(){
		return 1;
	}

	public bool isActiviated(){
		return _isActiviated;
	}

	public virtual bool isPassive(){
		return false;
	}

	public GameObject createTapEffect(GameObject source, RaycastHit hit){
		var effect = Instantiate(source);
		effect.transform.position = hit.point;
		// The effect stands on the surface normal and keeps the prefab's scale.
		effect.transform.up = hit.normal;
		effect.transform.localScale = source.transform.localScale;
		return effect;
	}
}
