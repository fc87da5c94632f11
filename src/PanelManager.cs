/*
 * Keeps the player's saved progress, switches which of seven UI panels is visible, runs a
 * daily-reward countdown and shows a bottom banner ad. Start loads the saved values from
 * PlayerPrefs before it decides whether to request the banner, because that choice depends on the
 * loaded nRemoveAds flag. Update ticks nBingoTime down about once a second, and each tick stores
 * both the counter and the current Unix time. LoadPlayerInfo then subtracts the time the app was
 * closed, so the countdown keeps running between sessions.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;


public class PanelManager : Singleton<PanelManager>
{

	public int nGold = 10;
	public int nSilver = 10;
	public int nBalance = 3;
	public int nLevel = 1;
	public int nRemoveAds = 0;
	public string myEmail = string.Empty;
	public string myPassword = string.Empty;
	public int isUserLogin = 0;
	public int nSndVolum = 1;
	/// <summary>
	/// Seconds left until the daily reward cards and video watches refill; Update stops ticking
	/// once this is zero or below.
	/// </summary>
	public int nBingoTime = Global.BINGO_TIME_MAX;
	/// <summary>
	/// Three reward card slots, filled from PlayerPrefs on load and refilled with joker, bomb and
	/// magic when the countdown expires.
	/// </summary>
	public int[] DailyRewardCards = new int[3];
	public int nDailyWatchVideo = 3;
	public int isFirstPlay = 1;
	public int nScore = 0;
	public int nScoreWeek = 0;
	public int gameType = Global.GAME_TYPE_NORMAL;
	public bool isStartfromHistory = false;
	public int nTargetChallenge = 10000;
	public int nWeeklyLimitedTime = Global.TIME_WEEKLY_LIMITE;

	public int n2048Cnt = 0;
	public int nWatchVideoCnt = 0;
	public int nChalRycleSilverCnt = 0;

	public GameObject startupPanel;
	public GameObject mainGamePanel;
	public GameObject shopPanel;
	public GameObject leaderboardPanel;
	public GameObject loginPanel;
	public GameObject registerPanel;
	public GameObject loadingPanel;

	/// <summary>
	/// Time.time of the last countdown tick, used to step the countdown about once per second.
	/// </summary>
	private float lastBingoTime = 0.0f;

	private BannerView bannerView;


	/// <summary>
	/// Every panel reference must be assigned in the scene, or this throws before any panel is
	/// shown.
	/// </summary>
	private void disableAll() {
		startupPanel.SetActive (false);
		mainGamePanel.SetActive (false);
		shopPanel.SetActive (false);
		leaderboardPanel.SetActive (false);
		loginPanel.SetActive (false);
		registerPanel.SetActive (false);
		loadingPanel.SetActive (false);
	}

	/// <summary>
	/// Hides every panel, then lets the target panel's manager show itself, passing along the
	/// window it came from. An id with no case leaves the current panels as they are, because
	/// disableAll is only called inside a matching case.
	/// </summary>
	public void SwitchWindow(WND_LIST nPrevWndID, WND_LIST nNextWndId, bool isBackReq = false) {
		switch (nNextWndId) {
		case WND_LIST.WND_StartUp:
			disableAll ();
			// The startup panel always gets false for the back flag, and the main game panel is
			// not given the flag at all.
			startupPanel.GetComponent<StartupPanelManager> ().showWindow(nPrevWndID, false);
			break;
		case WND_LIST.WND_MainGame:
			disableAll ();
			mainGamePanel.GetComponent<MainGameManager> ().showWindow(nPrevWndID);
			break;
		case WND_LIST.WND_SHOP:
			disableAll ();
			shopPanel.GetComponent<ShopPanelManager> ().showWindow(nPrevWndID,isBackReq);
			break;
		case WND_LIST.WND_LeaderBoard:
			disableAll ();
			leaderboardPanel.GetComponent<LeaderBoardManager> ().showWindow(nPrevWndID, isBackReq);
			break;
		case WND_LIST.WND_Login:
			disableAll ();
			loginPanel.GetComponent<LoginManager> ().showWindow(nPrevWndID, isBackReq);
			break;
		case WND_LIST.WND_Register:
			disableAll ();
			registerPanel.GetComponent<RegisterManager> ().showWindow(nPrevWndID, isBackReq);
			break;
		case WND_LIST.WND_Loading:
			disableAll ();
			loadingPanel.GetComponent<LoadingPanelManager> ().showWindow(nPrevWndID, isBackReq);
			break;
		}

	}




	private void initValues() {
		nGold         = 0;
		nSilver       = 0;
		nScore        = 0;
		nBalance      = 10;
		nLevel        = 1;
		gameType      = Global.GAME_TYPE_NORMAL;
		myEmail       = string.Empty;
		myPassword    = string.Empty;
		isUserLogin   = 0;
		nSndVolum     = 1;
		nBingoTime    = Global.BINGO_TIME_MAX;
		DailyRewardCards [0] = Global.REWARD_CARD_JOKER;
		DailyRewardCards [1] = Global.REWARD_CARD_BOMB;
		DailyRewardCards [2] = Global.REWARD_CARD_MAGIC;
		nDailyWatchVideo  = 3;
		isFirstPlay      = 1;

		n2048Cnt = 0;
	}

	// Use this for initialization
	void Start () {
		// A fresh array is created before LoadPlayerInfo writes all three slots into it.
		DailyRewardCards = new int[3];
		LoadPlayerInfo ();
		disableAll ();
		loadingPanel.SetActive (true);
		// nRemoveAds is only known after LoadPlayerInfo, so the banner check must come after the
		// load.
		if (nRemoveAds == 0) {
			initBanner ();
		}
	}

	private void initBanner() {
		string appId = "ca-app-pub-0000000000000000~0000000000";
		// The ads SDK is initialized before the first banner request.
		MobileAds.Initialize (appId);

		RequestBanner ();

	}
		
	private void RequestBanner()
	{
		string adUnitId = "ca-app-pub-0000000000000000/0000000000";

		// The view is kept in a field so removeAds can destroy it later.
		bannerView = new BannerView (adUnitId, AdSize.SmartBanner, AdPosition.Bottom);
			
		AdRequest request = new AdRequest.Builder ().Build ();
		// Load the banner with the request.
		bannerView.LoadAd (request);
	}

	public void removeAds() {
		// bannerView stays null when ads were off at startup. This call does not change or save
		// nRemoveAds.
		if (bannerView != null) {
			bannerView.Destroy ();
		}
	}

	public void LoadPlayerInfo() {
		gameType        = Global.GAME_TYPE_NORMAL;
		nGold           = PlayerPrefs.GetInt("nGold",0);
		nSilver         = PlayerPrefs.GetInt("nSilver",0);
		nBalance        = PlayerPrefs.GetInt("nBalance",20);
		nLevel          = PlayerPrefs.GetInt("nLevel",1);
		nRemoveAds      = PlayerPrefs.GetInt("nRemoveAds",0);
		myEmail         = PlayerPrefs.GetString("myEmail",string.Empty);
		myPassword      = PlayerPrefs.GetString("myPassword",string.Empty);
		isUserLogin     = PlayerPrefs.GetInt("isUserLogin",0);
		nSndVolum       = PlayerPrefs.GetInt("nSndVolum",1);
		nBingoTime      = PlayerPrefs.GetInt("BingoTime",Global.BINGO_TIME_MAX);


		// Current Unix time in seconds. With no saved SystemTime, the default is now, so the
		// offline gap is zero.
		DateTime epochStart = new System.DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );
		TimeSpan timeSpan = DateTime.UtcNow - epochStart;
		int elapsedTime = (int)timeSpan.TotalSeconds;
		int nLastSessionTime = PlayerPrefs.GetInt("SystemTime",elapsedTime);
		// Offline time counts against the countdown. For example, 600 saved and 200 seconds closed
		// leaves 400, while 700 seconds closed gives 1.
		if ((elapsedTime - nLastSessionTime) >= nBingoTime) {
			nBingoTime = 1;		// ran out while closed: the next tick refills the daily cards
		} else {
			nBingoTime = nBingoTime - (elapsedTime - nLastSessionTime);
		}

		DailyRewardCards[0] = PlayerPrefs.GetInt("DailyRewardCard0",0);
		DailyRewardCards[1] = PlayerPrefs.GetInt("DailyRewardCard1",0);
		DailyRewardCards[2] = PlayerPrefs.GetInt("DailyRewardCard2",0);
		nDailyWatchVideo    = PlayerPrefs.GetInt("nDailyWatchVideo",3);

		isFirstPlay         = PlayerPrefs.GetInt("isFirstPlay",1);
		// A returning player with an empty balance gets 3 back; a first-time player does not.
		if (isFirstPlay == 0 && nBalance == 0) {
			nBalance = 3;
		}
	}

	public void SavePlayerInfo() {
		PlayerPrefs.SetInt("nGold", nGold);
		PlayerPrefs.SetInt("nSilver",nSilver);
		PlayerPrefs.SetInt("nBalance",nBalance);
		PlayerPrefs.SetInt("nLevel",nLevel);
		PlayerPrefs.SetInt("nRemoveAds",nRemoveAds);
		PlayerPrefs.SetString("myEmail",myEmail);
		PlayerPrefs.SetString("myPassword",string.Empty);	// the password is not kept on the device
		PlayerPrefs.SetInt("isUserLogin",isUserLogin);
		PlayerPrefs.SetInt("nSndVolum",nSndVolum);


		PlayerPrefs.SetInt("BingoTime",nBingoTime);
		DateTime epochStart = new System.DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );
		TimeSpan timeSpan = DateTime.UtcNow - epochStart;
		int elapsedTime = (int)timeSpan.TotalSeconds;
		// Stores the save time so the next LoadPlayerInfo can measure how long the app was closed.
		PlayerPrefs.SetInt("SystemTime",elapsedTime);

		PlayerPrefs.SetInt("DailyRewardCard0",DailyRewardCards[0]);
		PlayerPrefs.SetInt("DailyRewardCard1",DailyRewardCards[1]);
		PlayerPrefs.SetInt("DailyRewardCard2",DailyRewardCards[2]);
		PlayerPrefs.SetInt("nDailyWatchVideo", nDailyWatchVideo);
		PlayerPrefs.SetInt("isFirstPlay", isFirstPlay);
	}

	// Update is called once per frame
	void Update () {
		if (nBingoTime <= 0) {
			return;
		}

		// The check is a strict greater-than, so each tick comes slightly more than one second
		// after the last.
		if (Time.time - lastBingoTime > 1.0f) {
			lastBingoTime = Time.time;
			updateBingoTime ();
		}
	}

	private void updateBingoTime() {
		nBingoTime = nBingoTime - 1;
		// The counter and the timestamp are both written on every tick, so the offline subtraction
		// works even if SavePlayerInfo is never called.
		PlayerPrefs.SetInt("BingoTime",nBingoTime);
		DateTime epochStart = new System.DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );
		TimeSpan timeSpan = DateTime.UtcNow - epochStart;
		int elapsedTime = (int)timeSpan.TotalSeconds;
		PlayerPrefs.SetInt("SystemTime",elapsedTime);

		// On expiry the countdown restarts at its maximum, so it stays positive and Update keeps
		// ticking.
		if (nBingoTime <= 0) {
			nBingoTime = Global.BINGO_TIME_MAX;
			nDailyWatchVideo = 3;
			DailyRewardCards[0] = Global.REWARD_CARD_JOKER;
			DailyRewardCards[1] = Global.REWARD_CARD_BOMB ;
			DailyRewardCards[2] = Global.REWARD_CARD_MAGIC;
		}
	}

	public bool IsExistKifuData(int slot) {
		// Reads the slot's bytes first; readCheckFlag then reports whether the read found data.
		EVNEVAN.AutuSave.Swtich_SaveData.GetSlot (slot, true).ReadBytes (true);
		if (EVNEVAN.AutuSave.Swtich_SaveData.GetSlot(slot, true).readCheckFlag == true) {
			return true;
		}
		return false;
	}

	public void onClickDeleteBtn() {

	}

	private Boolean SaveKifuData(int slot) {

		return true;
	}
}
