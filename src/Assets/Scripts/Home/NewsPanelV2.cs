/*
 * Fetches a news feed, clones one template row per entry under the template's parent, and reveals
 * the panel's canvas. Awake hides the template and canvas and starts the request. Update polls the
 * request each frame until it is done, then builds the rows once. tryShow shows the canvas at once
 * if loading is finished; otherwise it sets toShow, and Update shows the canvas after loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XUPorterJSON;

public class NewsPanelV2 : MonoBehaviour {
	public NewsPanelV2Item itemSource;
	public string url;
	public string testURL = "http://203.0.113.10/polandballnsfw/";
	WWW www = null;
	public Canvas canvas;

	public bool isShowing { get; private set; }
	public bool toShow { get; private set; }

	void Awake() {
		itemSource.gameObject.SetActive(false);

		canvas.gameObject.SetActive(false);

		init();
	}
	public void init() {
		if(www != null) www.Dispose();
		www = new WWW(url+"news_v2.php");
		isLoaded = false;
	}
	void Update() {
		if(!isLoaded && www!=null && www.isDone) {
			// A failed request, or a body that is not a JSON object, gives null. That null falls
			// through to an empty list, so the panel still marks itself loaded.
			Hashtable parsed_json = (string.IsNullOrEmpty(www.error) ? MiniJSON.jsonDecode(www.text) : null) as Hashtable;
			www.Dispose();

			ArrayList list = (parsed_json != null ? parsed_json["data"] as ArrayList : null) ?? new ArrayList();
			foreach (object item in list) {
				Hashtable cell = item as Hashtable;
				NewsPanelV2Item newsItem = Instantiate(itemSource);

				newsItem.gameObject.SetActive(true);
				newsItem.title.text = cell["title"].ToString();
				newsItem.content.text = cell["content"].ToString();
				newsItem.date.text = cell["date"].ToString();

				newsItem.transform.parent = itemSource.transform.parent;
				newsItem.transform.localScale = Vector3.one;

				if(cell.ContainsKey("image")) {
					// Each image is fetched by its own coroutine, relative to the same base url.
					StartCoroutine(LoadImage(newsItem, cell["image"].ToString()));
				}
			}
			if(toShow) {
				show();
			}

			isLoaded = true;
		}
	}
	public bool isLoaded { get; private set; }
	public void tryShow() {
		if(isLoaded) {
			show();
		}
		else {
			toShow = true;
		}
	}
	void show() {
		canvas.gameObject.SetActive(true);
		isShowing = true;
	}
	public void onCloseTap() {
		isShowing = false;
		canvas.gameObject.SetActive(false);
		toShow = false;
	}

	IEnumerator LoadImage(NewsPanelV2Item item, string imgLink) {
		WWW request = new WWW(url + imgLink);
		yield return request;
		item.image.texture = request.texture;
		request.Dispose();
	}
}
