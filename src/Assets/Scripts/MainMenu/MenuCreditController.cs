/*
 * Drives the main menu's credits screen. On one fixed month and day it gives the shown country
 * ball a different country. Once the beer product is bought it gives the ball the beer object, and
 * this is checked at start and on each purchase event. The link buttons open the URLs set in the
 * inspector. More than twenty secret taps in a row toggle develop mode and show a message that
 * fades out.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class MenuCreditController : MonoBehaviour
{
	public CountryBallBase hongkong;
	public CountryData britishHongKong;
	public ObjectData beer;


	public string websiteURL;
	public string twitterURL;
	public string facebookURL;

	public Animation computer;
	/// <summary>
	/// Counts secret taps since the last onTapIn or toggle. Because the check is "greater than 20",
	/// the 21st tap in a row flips develop mode.
	/// </summary>
	int tapCount =0;

	public CanvasGroup messageCanvas;
	public string messageUnlock;
	public string messageRelock;

	void OnEnable()
	{
		// Paired with the removal in OnDisable, so a disabled credits screen gets no purchase
		// callbacks.
		MainEventListener.AddEvent("purchase", onPurchased);

	}
	void OnDisable()
	{
		MainEventListener.RemoveEvent("purchase", onPurchased);
	}
	void onPurchased()
	{
		if(Purchaser.checkIfPurchased(Purchaser.ProductBeer))
		{
			hongkong.setObject(beer);
		}
	}

	// Use this for initialization
	public void Start ()
	{
		var date = System.DateTime.Now;
		if(date.Month==7 && date.Day ==1)
		{
			hongkong.setCountry(britishHongKong);
		}
		if(Purchaser.checkIfPurchased(Purchaser.ProductBeer))
		{
			hongkong.setObject(beer);
		}
		// Hidden at start; onSecretTap shows it again, resets alpha to 1, fades it to 0 over 2
		// seconds after a 2 second delay, and then hides it.
		messageCanvas.gameObject.SetActive(false);
	}
	

	public void onTapIn()
	{
		tapCount = 0;
	}

	public void onWebsiteTap()
	{
		Application.OpenURL(websiteURL);
	}
	public void onTwitterTap()
	{
		Application.OpenURL(twitterURL);
	}
	public void onFacebookTap()
	{
		Application.OpenURL(facebookURL);
	}
	public void onSecretTap()
	{
		computer[computer.clip.name].speed =1.5f;
		computer[computer.clip.name].time =0;
		computer.Play();

		tapCount ++;
		if(tapCount > 20)
		{
			if(MainData.developMode)
			{
				MainData.developMode=false;
				messageCanvas.GetComponentInChildren<Text>(true).text = messageRelock;
				
			}else
			{
				MainData.developMode=true;
				messageCanvas.GetComponentInChildren<Text>(true).text = messageUnlock;
			}
			tapCount =0;
			messageCanvas.gameObject.SetActive(true);
			messageCanvas.alpha =1;
			DOTween.To(()=> messageCanvas.alpha, pNewValue => messageCanvas.alpha = pNewValue, 0, 2).SetDelay(2).OnComplete(()=>
				{
					messageCanvas.gameObject.SetActive(false);
				});
		}
	}
}
