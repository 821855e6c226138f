using UnityEngine;
using UnityEngine.UI;


[ExecuteInEditMode]
public class MainMenuButton : MonoBehaviour {
	
	public Camera targetCamera;
	public Camera referenceCamera;
	public float margin = 5;
	
	
	//return this GUI's corner position on gui-space
	public Rect getScreenRect() {
		RectTransform t = this.GetComponent<RectTransform>();
		
		Vector3[] worldCorners = new Vector3[4];
		
		//get world position of the four corners
		t.GetWorldCorners(worldCorners);
		for (int i = 0; i < worldCorners.Length; i++) {
			//transform world position to screen posotion through gui camera
			worldCorners[i] = referenceCamera.WorldToScreenPoint(worldCorners[i]);
		}
			
			
		//now get min and max value as the corner position on screen
		Rect r = Rect.MinMaxRect(
			Mathf.Min(worldCorners[0].x, worldCorners[1].x, worldCorners[2].x, worldCorners[3].x) + margin,
			Mathf.Min(worldCorners[0].y, worldCorners[1].y, worldCorners[2].y, worldCorners[3].y) + margin,
			Mathf.Max(worldCorners[0].x, worldCorners[1].x, worldCorners[2].x, worldCorners[3].x) - margin, 
			Mathf.Max(worldCorners[0].y, worldCorners[1].y, worldCorners[2].y, worldCorners[3].y) - margin);
		
		return r;
	}
	
	
	void LateUpdate() {
		// Needs both cameras; otherwise targetCamera is left as it was.
		if (this.targetCamera == null || this.referenceCamera == null) {
			return;
		}
		
		if (!this.enabled) {
			return;
		}
		
		RectTransform transform = this.GetComponent<RectTransform>();

		//now get the screen rect
		Rect r = this.getScreenRect();
		
		//viewport rect on screen.... raw full screen for now
		Rect viewport = new Rect(0, 0, Screen.width, Screen.height);
		
		//only need to move the camera when we do overlap with viewport
		if (viewport.Overlaps(r)) {
			// Starts as the full rect and is clipped to the screen on each side. The result is the
			// visible part.
			Rect intersection = r;
			if (r.yMin < viewport.yMin) {
				intersection.yMin = viewport.yMin;
			}
			
			if (r.yMax > viewport.yMax) {
				intersection.yMax = viewport.yMax;
			}

			if (r.xMin < viewport.xMin) {
				intersection.xMin = viewport.xMin;
			}
			
			if (r.xMax > viewport.xMax) {
				intersection.xMax = viewport.xMax;
			}
			
			this.targetCamera.enabled = true;
					
			this.targetCamera.pixelRect = r;
			// Scales by full height over visible height and shifts y to keep the picture framed as
			// if the whole rect were on screen. Example: r from y -100 to 100 gives a visible part
			// from 0 to 100, so the scale is 200/100 = 2 and the y offset is (-100 - 0 + 100 -
			// 100) / 100 = -1.
			this.targetCamera.projectionMatrix = Matrix4x4.TRS(
				new Vector3(0, (r.yMin - intersection.yMin + r.yMax - intersection.yMax) / intersection.height, 0),
				Quaternion.identity,
				new Vector3(r.height / intersection.height, r.height / intersection.height, 1)
				)
				* Matrix4x4.Perspective(
					targetCamera.fieldOfView,
					intersection.width / intersection.height,
					targetCamera.nearClipPlane,
					targetCamera.farClipPlane);
		}
		else {
			// Fully off screen, so the camera is turned off and renders nothing.
			this.targetCamera.enabled = false;
		}
	}
	
	
	void OnDrawGizmos() {
		if (this.referenceCamera == null) {
			return;
		}
		
		Vector3[] worldCorners = new Vector3[4];
		RectTransform transform = this.GetComponent<RectTransform>();
		
		transform.GetWorldCorners(worldCorners);
		
		for (int i = 0; i < worldCorners.Length; i++) {
			UnityEngine.Gizmos.DrawWireSphere(
				referenceCamera.WorldToScreenPoint(worldCorners[i]), 0.5f);
		}
	}
}
