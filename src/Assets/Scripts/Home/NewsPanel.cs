/*
 * Hides the news canvas on wake and shows news only once it has loaded, recording a show request
 * made before that in toShow.
 */
using UnityEngine;
using UnityEngine.Networking;
using DG.Tweening;
using UnityEngine.UI;

public class NewsPanel : MonoBehaviour{

    public string url;
    public string testURL = "http://203.0.113.10/polandballnsfw/news.php";
    public RectTransform rectRef;
    public bool isLoaded { get; private set; }
    public bool toShow { get; private set; }
    public bool isShowing { get; private set; }

    public Canvas canvas;

    void Awake()
    {
        canvas.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows at once when loaded; otherwise only the toShow flag is set.
    /// </summary>
    public void tryShow()
    {
        if (isLoaded)
        {
            show();
        }else
        {
            toShow = true;
        }
    }

    public void init()
    {
        
    }

    void show()
    {
    }

    public void onCloseTap()
    {
    }
}
