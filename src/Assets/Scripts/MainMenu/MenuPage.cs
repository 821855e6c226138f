/*
 * Moves and rotates a menu page's scene objects as the menu scrolls, blending each between a
 * bottom pose and a top pose by scroll progress. onTapIn tweens the objects to their selected
 * poses and fades the page's UI canvas in. onTapOut tweens them back to the pose for the last
 * scroll progress and fades the canvas out. The shared isSelected flag makes scroll updates
 * ignored from tap-in until the fade-out completes. Every frame the canvas width is also matched
 * to the screen's aspect ratio.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Analytics;

public class MenuPage : MonoBehaviour {
    [System.Serializable]
    public class MoveObject {
        public Transform target;
        public Vector3 positionWhenTop;
        public Vector3 positionWhenBottom;
        public Vector3 positionWhenSelected;
        public bool move = true;
        public bool rotate;
        public Vector3 rotationWhenTop;
        public Vector3 rotationWhenBottom;
        public Vector3 rotationWhenSelected;
    }
    public MoveObject[] moveObject;

    private bool isSelected;

    public RectTransform uiCanvas;
    /// <summary>
    /// Last progress applied while unselected, so onTapOut can return objects to where scrolling
    /// left them.
    /// </summary>
    private float lastProgress;

    private void Start()
    {
        // The canvas is optional here and starts fully transparent.
        if(uiCanvas)
            uiCanvas.GetComponent<CanvasGroup>().alpha = 0;
    }

    /// <summary>
    /// Vector3.Lerp clamps progress to 0..1, so 0 gives the bottom pose, 1 the top and 0.5 halfway;
    /// while selected the call is skipped and lastProgress keeps its old value.
    /// </summary>
    public void updateScrollPosition(float progress)
    {
        if (isSelected)
            return;
        foreach (MoveObject mObj in moveObject){
            if (mObj.move)
                mObj.target.transform.localPosition = Vector3.Lerp(mObj.positionWhenBottom, mObj.positionWhenTop, progress);
            if (mObj.rotate)
                mObj.target.transform.localEulerAngles = Vector3.Lerp(mObj.rotationWhenBottom, mObj.rotationWhenTop, progress);
        }
        lastProgress = progress;
    }

    public virtual void onTapIn()
    {
        Analytics.CustomEvent("menu_in", new System.Collections.Generic.Dictionary<string, object>
        {
            { "name", gameObject.name }
        });
        isSelected = true;
        foreach (MoveObject mObj in moveObject)
        {
            if (mObj.move)
                mObj.target.transform.DOLocalMove(mObj.positionWhenSelected, 1);
            if (mObj.rotate)
                mObj.target.transform.DOLocalRotate(mObj.rotationWhenSelected, 1);
        }
        // Fades the CanvasGroup alpha from its current value to 1 over one second.
        DOTween.To(() =>
        {
            return uiCanvas.GetComponent<CanvasGroup>().alpha;
        }, (v) => {
            uiCanvas.GetComponent<CanvasGroup>().alpha = v;
        }, 1, 1);
    }

    public virtual void onTapOut()
    {
        foreach (MoveObject mObj in moveObject)
        {
            if (mObj.move)
                mObj.target.transform.DOLocalMove(Vector3.Lerp(mObj.positionWhenBottom, mObj.positionWhenTop, lastProgress), 1);
            if (mObj.rotate)
                mObj.target.transform.DOLocalRotate(Vector3.Lerp(mObj.rotationWhenBottom, mObj.rotationWhenTop, lastProgress), 1);
        }
        DOTween.To(() =>
        {
            return uiCanvas.GetComponent<CanvasGroup>().alpha;
        }, (v) => {
            uiCanvas.GetComponent<CanvasGroup>().alpha = v;
        }, 0, 1).OnComplete(() => {
            isSelected = false;
        });
    }

    private void Update()
    {
        if (uiCanvas)
            uiCanvas.sizeDelta = new Vector2(uiCanvas.sizeDelta.y / Screen.height * Screen.width, uiCanvas.sizeDelta.y);
    }
}
