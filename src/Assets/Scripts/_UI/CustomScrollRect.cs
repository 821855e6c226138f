/*
 * Defers content repositioning: each position ScrollRect requests is cached and applied in Update
 * instead of immediately.
 */
using UnityEngine;
using UnityEngine.UI;

[SelectionBase]
[ExecuteInEditMode]
public class CustomScrollRect : ScrollRect {
	
	private Vector2 posCache;
	private bool posUpdate;
	protected override void SetContentAnchoredPosition (Vector2 position)
	{
		posUpdate = true;
		posCache = position;
	}

	void Update(){
		// Once any position has been requested, every later frame reapplies the most recent one.
		if(posUpdate){
			base.SetContentAnchoredPosition (posCache);	
		}
	}
}
