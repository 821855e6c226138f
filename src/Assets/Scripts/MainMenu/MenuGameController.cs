/*
 * Runs the main menu's game setup screen. It builds the list of episodes visible in the current
 * develop mode and shows one at a time, with its 3D and UI roots, title, background colour and
 * unlock block. It also builds one button per weapon so the player can fill the three-weapon
 * loadout kept in MainData. Episode and weapon unlocks spend MainData.coins unless the basic
 * unlock product is owned. While the tutorial is not skipped, startTutor sets a preset loadout and
 * the browse and remove actions only play a refusal speech. selectInit must run before selectMode
 * or updateDisplay, since both index availableEpisodes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class MenuGameController : MonoBehaviour {


	/// <summary>
	/// One selectable episode, set in the inspector. sceneName is the scene Play loads and also the
	/// key stored in unlockedGameModes and selectedGameMode. An unlockPrice of 0 means free.
	/// prefixWeapons lets Play enable without three chosen weapons.
	/// </summary>
	[System.Serializable]
	public class GameEpisode
	{
		public string title;
		public string sceneName;
		public string unlockSceneName;
		public GameObject root3D;
		public GameObject rootUI;
		public int unlockPrice;
		public bool iosCensor;
		public bool developOnly;
		public bool prefixWeapons;
		public Color backgroundColor =Color.gray;
	}
	public GameEpisode[] gameEpisodes;
	/// <summary>
	/// Filtered copy of gameEpisodes that selectInit rebuilds. selectedGameEpisode indexes this
	/// list, not gameEpisodes.
	/// </summary>
	List<GameEpisode> availableEpisodes;
	int selectedGameEpisode;

	public string purchasedMessage = "Purchased\nPress Unlock Button";

	void Awake()
	{
		// Registered in Awake and removed in OnDestroy, so the handler stays live while the object
		// is disabled.
		MainEventListener.AddEvent("CensorshipToggle", OnCensorshipToggle);
	}
	void OnDestroy()
	{
		MainEventListener.RemoveEvent("CensorshipToggle", OnCensorshipToggle);
	}
	void OnCensorshipToggle()
	{
		// Passing 0 selects the first available episode instead of restoring the saved one.
		selectInit(0);
	}
	void Start()
	{
		foreach(var entry in bigScreenCanvas.GetComponentsInChildren<Animation>())
		{
			// Starts each big-screen animation at a random point so they do not play in step.
			entry[entry.clip.name].normalizedTime = Random.Range(0f,1f);
		}
		buttonSource.gameObject.SetActive(false);
		infoPanel.root.SetActive(false);
		// Keeps the template with its {coins} placeholder before any weapon overwrites the text;
		// the unlock block text is cached the same way below.
		infoPanel.priceTextCache = infoPanel.priceText.text;


		if(tutorLibrary.root.activeSelf) tutorLibrary.root.SetActive(false);
		// Speeches slide the character in from 100 units left of this stored position and back out
		// to it.
		tutorLibrary.usaOriPos = tutorLibrary.usa.localPosition;
		unlockBlockTextCache = unlockBlockText.text;


		beforeSpeech = (TextManager.general.GetList("tutor_before_weapon")).ToArray();
		afterSpeech = (TextManager.general.GetList("tutor_after_weapon")).ToArray();
		avoidWeaponSpeech = (TextManager.general.GetList("tutor_ban_weapon")).ToArray();
		avoidModeSpeech = (TextManager.general.GetList("tutor_ban_mode")).ToArray();

		foreach(var entry in gameEpisodes)
		{
			// Hiding every root here means selectMode only has to switch on the chosen one.
			entry.root3D.SetActive(false);
			entry.rootUI.SetActive(false);
		}

		selectInit();
	}
	/// <summary>
	/// Rebuilds availableEpisodes, keeping developOnly entries only in develop mode, then picks
	/// one. With skipTutor on and mode -1 it restores the saved selectedGameMode by scene name;
	/// with skipTutor on and a given mode it selects that index; with skipTutor off it selects
	/// index 0. If no scene name matches, nothing is selected and selectedGameEpisode keeps its old
	/// value.
	/// </summary>
	void selectInit(int mode = -1)
	{
		availableEpisodes = new List<GameEpisode>();
		foreach(var entry in gameEpisodes)
		{
			if(!entry.developOnly || MainData.developMode)
			{
				availableEpisodes.Add(entry);
			}
		}
		if(MainData.settingData.skipTutor)
		{
			if(mode == -1)
			{
				for(int i =0; i<availableEpisodes.Count; i++)
				{
					if(availableEpisodes[i].sceneName == MainData.settingData.selectedGameMode)
					{
						selectMode(i);
						break;
					}
				}
			}else
			{
				selectMode(mode);
			}
		}else
		{
			selectMode(0);
		}

	}

	/// <summary>
	/// Entering the screen rebuilds the selection and weapon buttons, then either starts the
	/// tutorial or reapplies the current episode.
	/// </summary>
	public void onTapIn()
	{
		selectInit();
		updateDisplay();
		if(!MainData.settingData.skipTutor)
		{
			StartCoroutine("startTutor");
		}else
		{
			selectMode(selectedGameEpisode);
		}
	}
	public Image[] slots;
	public MenuGameControllerButton buttonSource;
	public PlayerWeaponData[] weaponList;
	public Button playButton;

	[System.Serializable]
	public class InfoPanel
	{
		public GameObject root;
		public Text title;
		public Text description;

		public GameObject normalSet;
		public GameObject sellSet;
		public Button buyButton;
		public Text priceText;
		public string priceTextCache;
		public Text moneyText;
	}
	public InfoPanel infoPanel;


	public Text episodeTitle;

	public AudioClip soundAdd;
	public AudioClip soundRemove;
	public AudioClip soundFail;
	public AudioClip soundUnlock;

	public Canvas bigScreenCanvas;

	public GameObject unlockBlock;
	public Text unlockBlockText;
	public Text unlockBlockCoin;
	string unlockBlockTextCache;
	public Button unlockBlockButton;

	public bool unlockAll;

	[System.Serializable]
	public class TutorLibrary
	{
		public GameObject root;
		public Image black;
		public RectTransform usa;
		[System.NonSerialized]
		public Vector3 usaOriPos;
		public Transform bubble;
		public Text bubbleText;

	}
	public TutorLibrary tutorLibrary;
	public Camera camera;
	/// <summary>
	/// First-run flow. Hide the slots and disable Play, fade the overlay to half alpha, slide the
	/// character in and show each beforeSpeech line. Then fade out, drop presetWeapons into the
	/// slots one every 0.33 s, store them as the loadout, enable Play and show the afterSpeech
	/// lines. Slots are indexed by presetWeapons, so presetWeapons must not be longer than slots.
	/// </summary>
	IEnumerator startTutor()
	{
		print("hey");
		for(int i =0; i< slots.Length; i++)
		{
			slots[i].gameObject.SetActive(false);
		}
		playButton.interactable = false;
		tutorLibrary.root.SetActive(true);
		tutorLibrary.usa.gameObject.SetActive(false);
		tutorLibrary.bubble.gameObject.SetActive(false);
		tutorLibrary.black.color = Color.clear;
		// i adds up elapsed seconds, so alpha goes from 0 to 0.5 in about one second; the fade-out
		// below divides by 0.5 to finish in about half a second.
		for(float i =0; i<1; i+= Time.deltaTime)
		{
			yield return null;
			tutorLibrary.black.color = new Color(0,0,0, Mathf.Lerp(0, 0.5f, i+ Time.deltaTime));
		}
		tutorLibrary.usa.gameObject.SetActive(true);
		tutorLibrary.usa.localPosition = tutorLibrary.usaOriPos + new Vector3(-100,0,0);
		tutorLibrary.usa.DOLocalMove(tutorLibrary.usaOriPos, 1f);
		yield return new WaitForSeconds(1f);
		tutorLibrary.bubble.localScale = Vector3.zero;
		tutorLibrary.bubble.gameObject.SetActive(true);
		tutorLibrary.bubble.DOScale(Vector3.one, 0.5f);
		for(int i=0; i< beforeSpeech.Length; i++)
		{
			tutorLibrary.bubbleText.text = beforeSpeech[i];
			// A line stays until speechDuration seconds pass or the mouse button is pressed. The
			// extra yield after the loop moves on a frame, so the same press is not read again by
			// the next line.
			for(float j = speechDuration; j>0 && !Input.GetMouseButtonDown(0); j-=Time.deltaTime)
			{
				yield return null;
			}
			yield return null;
		}
		tutorLibrary.bubble.gameObject.SetActive(false);
		for(float i =0; i<1; i+= Time.deltaTime/0.5f)
		{
			yield return null;
			tutorLibrary.black.color = new Color(0,0,0, Mathf.Lerp(0.5f, 0, i+ Time.deltaTime ));
		}

		for(int i =0; i< presetWeapons.Length; i++)
		{
			slots[i].gameObject.SetActive(true);
			slots[i].sprite = presetWeapons[i].icon;
			MusicSoundController.playSound(soundAdd, 1);
			yield return new WaitForSeconds(0.33f);
		}

		tutorLibrary.bubble.localScale = Vector3.zero;
		tutorLibrary.bubble.gameObject.SetActive(true);
		tutorLibrary.bubble.DOScale(Vector3.one, 0.5f);

		// The preset loadout replaces any earlier selection and is set here without calling
		// saveSelectedWeapons.
		MainData.weaponSelectedList = new List<PlayerWeaponData>();
		MainData.weaponSelectedList.AddRange(presetWeapons);

		playButton.interactable = true;
		for(int i=0; i< afterSpeech.Length; i++)
		{
			tutorLibrary.bubbleText.text = afterSpeech[i];
			for(float j = speechDuration; j>0 && !Input.GetMouseButtonDown(0); j-=Time.deltaTime)
			{
				yield return null;
			}
			yield return null;
		}


		tutorLibrary.root.SetActive(false);
	}


	/// <summary>
	/// index must be within availableEpisodes. Any active episode roots are hidden, the chosen
	/// roots, title and camera colour are applied, and sceneName is saved as the selection. The
	/// unlock block appears only for a priced episode not yet in unlockedGameModes. It shows
	/// purchasedMessage, or the cached template with {coins} replaced, so a price of 500 puts 500
	/// there.
	/// </summary>
	public void selectMode(int index)
	{
		var choosenEpisode = availableEpisodes[index];
		selectedGameEpisode = index;
		for(int i =0; i< gameEpisodes.Length; i++)
		{
			if(gameEpisodes[i].root3D.activeSelf)
			{
				gameEpisodes[i].root3D.SetActive(false);
				gameEpisodes[i].rootUI.SetActive(false);
			}
		}
		availableEpisodes[index].root3D.SetActive(true);
		availableEpisodes[index].rootUI.SetActive(true);
		episodeTitle.text = choosenEpisode.title;
		camera.backgroundColor = choosenEpisode.backgroundColor;
		MainData.settingData.selectedGameMode = choosenEpisode.sceneName;
		if(choosenEpisode.unlockPrice == 0 || MainData.unlockedGameModes.Contains(choosenEpisode.sceneName))
		{
			unlockBlock.SetActive(false);
		}else
		{
			if(Purchaser.checkIfPurchased(Purchaser.ProductUnlockBasic))
			{
				unlockBlock.SetActive(true);
				unlockBlockText.text = purchasedMessage;

			}else
			{
				unlockBlock.SetActive(true);
				unlockBlockText.text = unlockBlockTextCache.Replace("{coins}", choosenEpisode.unlockPrice.ToString());
			}
		}

		updateDisplay();
	}
	/// <summary>
	/// Unlocks the current episode for free if the basic product is owned; otherwise only if coins
	/// cover the price, which is subtracted (800 coins and price 500 leave 300). On success
	/// selectMode reapplies the episode so the block hides. A non-blank unlockSceneName loads that
	/// scene at once.
	/// </summary>
	public void onEpisodeUnlock()
	{

		var episode = availableEpisodes[selectedGameEpisode];
		bool unlocked = false;
		if(Purchaser.checkIfPurchased(Purchaser.ProductUnlockBasic))
		{
			unlocked = true;
		}else
		if(MainData.coins >= episode.unlockPrice)
		{
			MainData.coins-= episode.unlockPrice;
			unlocked = true;
		}
		if(unlocked)
		{
			MainData.unlockGameMode(episode.sceneName);
			selectMode(selectedGameEpisode);

			MusicSoundController.playSound(soundUnlock, 1);

			if(episode.unlockSceneName.Trim() != string.Empty)
			{
				SceneManager.LoadScene(episode.unlockSceneName);
			}
		}

	}
	public void onEpisodeNext()
	{
		if(MainData.settingData.skipTutor)
		{
			// Wraps around: with 4 episodes, index 3 goes to 0, and onEpisodeLast takes 0 back to
			// 3.
			selectMode((selectedGameEpisode +1) % availableEpisodes.Count);
		}else
		{
			StartCoroutine(startAvoidSpeech(avoidModeSpeech));
		}
	}

	public void onEpisodeLast()
	{
		if(MainData.settingData.skipTutor)
		{
			selectMode((selectedGameEpisode == 0)?(availableEpisodes.Count - 1):(selectedGameEpisode-1));
		}else
		{
			StartCoroutine(startAvoidSpeech(avoidModeSpeech));
		}
	}

	public void onPlayTap()
	{
		MusicSoundController.playMusic( null, true);
		SceneTransition.LoadSceneWithTransition(availableEpisodes[selectedGameEpisode].sceneName);
	}

	/// <summary>
	/// index is a slot position in weaponSelectedList, so removing it shifts later weapons one slot
	/// left when updateDisplay redraws.
	/// </summary>
	public void onSelectedWeaponRemove(int index)
	{
		if(MainData.settingData.skipTutor)
		{
			MainData.weaponSelectedList.RemoveAt(index);
			updateDisplay();
			MusicSoundController.playSound(soundRemove, 1);
		}else
		{
			StartCoroutine(startAvoidSpeech(avoidWeaponSpeech));
		}
	}
	/// <summary>
	/// Start fills these from TextManager, replacing any inspector values.
	/// </summary>
	public string[] beforeSpeech;
	public string[] afterSpeech;
	public string[] avoidWeaponSpeech;
	public string[] avoidModeSpeech;
	public PlayerWeaponData[] presetWeapons;

	/// <summary>
	/// Short refusal speech for actions blocked during the tutorial. The character slides in while
	/// the overlay darkens to half alpha, and each line follows the same timing and skip rule as
	/// startTutor. Afterwards the character slides out, the overlay fades, and half a second later
	/// the root is hidden.
	/// </summary>
	IEnumerator startAvoidSpeech(string[] speech)
	{
		tutorLibrary.root.SetActive(true);
		tutorLibrary.usa.gameObject.SetActive(false);
		tutorLibrary.bubble.gameObject.SetActive(false);
		tutorLibrary.black.color = Color.clear;
		tutorLibrary.usa.gameObject.SetActive(true);
		tutorLibrary.usa.localPosition = tutorLibrary.usaOriPos + new Vector3(-100,0,0);
		tutorLibrary.usa.DOLocalMove(tutorLibrary.usaOriPos, 1f);
		for(float i =0; i<1; i+= Time.deltaTime)
		{
			yield return null;
			tutorLibrary.black.color = new Color(0,0,0, Mathf.Lerp(0, 0.5f, i+ Time.deltaTime ));
		}

		tutorLibrary.bubble.localScale = Vector3.zero;
		tutorLibrary.bubble.gameObject.SetActive(true);
		tutorLibrary.bubble.DOScale(Vector3.one, 0.5f);
		for(int i=0; i< speech.Length; i++)
		{
			tutorLibrary.bubbleText.text = speech[i];
			for(float j = speechDuration; j>0 && !Input.GetMouseButtonDown(0); j-=Time.deltaTime)
			{
				yield return null;
			}
			yield return null;
		}
		tutorLibrary.bubble.gameObject.SetActive(false);
		tutorLibrary.usa.DOLocalMove(tutorLibrary.usaOriPos + new Vector3(-100,0,0), 1f);
		for(float i =0; i<1; i+= Time.deltaTime/0.5f)
		{
			yield return null;
			tutorLibrary.black.color = new Color(0,0,0, Mathf.Lerp( 0.5f, 0,i+ Time.deltaTime ));
		}
		yield return new WaitForSeconds(0.5f);

		tutorLibrary.root.SetActive(false);

	}

	/// <summary>
	/// Seconds a speech line stays before advancing on its own.
	/// </summary>
	public float speechDuration =5f;

	/// <summary>
	/// Adds the weapon only if fewer than three are chosen and it is not already in the list;
	/// otherwise it plays the fail sound. The list is saved only when it reaches exactly three.
	/// </summary>
	void onWeaponSelect(PlayerWeaponData weapon)
	{
		if(MainData.weaponSelectedList.Count >=3 || MainData.weaponSelectedList.Contains(weapon) )
		{
			MusicSoundController.playSound(soundFail, 1);
		}else 
		{
			MainData.weaponSelectedList.Add(weapon);
			updateDisplay();
			MusicSoundController.playSound(soundAdd, 1);
			if(MainData.weaponSelectedList.Count ==3)
			{
				MainData.saveSelectedWeapons();
			}
		}
	}

	/// <summary>
	/// Free, unlocked or fully purchased weapons show the normal set. Others show the sale set with
	/// the price and the coin balance.
	/// </summary>
	void onWeaponInfo(PlayerWeaponData weapon)
	{
		infoPanel.root.SetActive(true);
		infoPanel.title.text = weapon.title;
		infoPanel.description.text = weapon.description;
		if(weapon.price == 0 || MainData.weaponUnlockedList.Contains(weapon) || Purchaser.checkIfPurchased(Purchaser.ProductUnlockBasic))
		{
			infoPanel.normalSet.SetActive(true);
			infoPanel.sellSet.SetActive(false);
		}else
		{
			infoPanel.normalSet.SetActive(false);
			infoPanel.sellSet.SetActive(true);
			infoPanel.priceText.text = infoPanel.priceTextCache.Replace("{coins}", weapon.price.ToString());
			infoPanel.moneyText.text = MainData.coins.ToString();
			// Cleared before adding, so reopening the panel for another weapon does not stack old
			// buy handlers.
			infoPanel.buyButton.onClick.RemoveAllListeners();
			infoPanel.buyButton.onClick.AddListener(()=>
			{
				if(MainData.coins >= weapon.price)
				{
					MainData.coins-= weapon.price;
					MainData.unlockWeapon(weapon);
					MusicSoundController.playSound(soundUnlock, 1);
					infoPanel.root.SetActive(false);
					for(int i =0; i<weaponList.Length;i++)
					{
						// buttonList is built in weaponList order, so the weapon's index in
						// weaponList finds its button. That button is rewired from info to select
						// and unlocked without rebuilding the grid.
						var button = buttonList[System.Array.IndexOf(weaponList, weapon)];
						button.mainButton.onClick.RemoveAllListeners();
						button.mainButton.onClick.AddListener(()=>
						{
							onWeaponSelect(weapon);
						});
						button.locked.SetActive(false);
					}
				}
			});
		}
	}
	public List<MenuGameControllerButton> buttonList;
	/// <summary>
	/// Destroys and re-creates every weapon button from the buttonSource template, then refreshes
	/// the slots, Play and unlock controls from MainData. A weapon is selectable when it is free,
	/// unlocked, covered by the basic product, or when unlockAll is set in a debug build; otherwise
	/// its main button opens the info panel.
	/// </summary>
	void updateDisplay()
	{
		if(buttonList != null)
		{
			for(int i =0; i< buttonList.Count; i++)
			{
				Destroy(buttonList[i].gameObject);
			}
		}
		buttonList = new List<MenuGameControllerButton>();
		for(int i =0; i< weaponList.Length; i++)
		{
			var weapon = weaponList[i];
			var button = Instantiate(buttonSource);
			button.gameObject.SetActive(true);
			// Clones go under the template's parent with their local transform reset, so they sit
			// beside the hidden template.
			button.transform.SetParent(buttonSource.transform.parent);
			button.transform.localScale = Vector3.one;
			button.transform.localPosition = Vector3.zero;
			button.transform.localRotation = Quaternion.identity;
			button.icon.sprite = weapon.icon;
			button.infoButton.onClick.AddListener(()=>
			{
				onWeaponInfo(weapon);
			});
			if(weapon.price ==0 || (unlockAll && Debug.isDebugBuild) || (MainData.weaponUnlockedList.Contains(weapon) || Purchaser.checkIfPurchased(Purchaser.ProductUnlockBasic)))
			{
				button.mainButton.onClick.AddListener(()=>
				{
					onWeaponSelect(weapon);
				});
				button.locked.SetActive(false);
			}else
			{
				button.mainButton.onClick.AddListener(()=>
				{
					onWeaponInfo(weapon);
				});
			}


			buttonList.Add(button);
		}

		for(int i =0; i< slots.Length; i++)
		{
			// Slots past the chosen count, or holding null, are hidden.
			if(i < MainData.weaponSelectedList.Count && MainData.weaponSelectedList[i] != null)
			{
				slots[i].sprite = MainData.weaponSelectedList[i].icon;
				slots[i].gameObject.SetActive(true);
			}else
			{
				slots[i].gameObject.SetActive(false);
			}
		}

		var currentGameMode = availableEpisodes[selectedGameEpisode];

		// Play needs the episode free or unlocked, plus three chosen weapons or prefixWeapons; a
		// priced, locked episode keeps Play off even with three weapons.
		playButton.interactable = ((MainData.unlockedGameModes.Contains(currentGameMode.sceneName) || currentGameMode.unlockPrice ==0) ) && (MainData.weaponSelectedList.Count ==3 || currentGameMode.prefixWeapons);
		unlockBlockButton.interactable = MainData.coins >= currentGameMode.unlockPrice || Purchaser.checkIfPurchased(Purchaser.ProductUnlockBasic);
		unlockBlockCoin.text = MainData.coins.ToString();
	}
}
