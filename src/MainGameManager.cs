/*
 * Runs the main play screen of a card-stacking number game, in a level-based normal mode and a
 * timed challenge mode, on top of the player counters in PanelManager.Instance. A drop goes
 * through addCardLine and createLineCard into the delayed checkLineStatus coroutine. That
 * coroutine merges equal neighbours, scores, and clears lines that reach 2048, then shows the
 * level-win window or deals through updateNewCards, which records undo history and checks for a
 * loss. Discard, swap and undo spend balance or silver, while rewarded videos, daily reward cards
 * and socket leaderboard replies feed back into the same counters. Each snapshot is written to a
 * per-mode save slot that initGame can reload.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine.Video;
using UnityEngine.UI;
using SocketIO;
using VoxelBusters.NativePlugins;
using Tool.TransformUtil;

/// <summary>
/// Implements MessageControlEvent so the end-game dialog opened by onClickBackBtn reports its
/// button choice back through OnClick_MessageControl. Most game state lives in
/// PanelManager.Instance; the fields here hold per-screen state such as the countdown, the card
/// objects and the undo history.
/// </summary>
public class MainGameManager : MonoBehaviour, MessageControlEvent
{
	/// <summary>
	/// Set in Awake to the instance being woken, so other scripts can reach this screen without a
	/// lookup; if several instances wake, the last one wins.
	/// </summary>
	public static MainGameManager ME;

	/// <summary>
	/// Texts for popups shown through PopupMsgManager; IDM_END_GAME is passed as the text of the
	/// end-game dialog.
	/// </summary>
	public static string IDM_LEVEL_SUCCESS  = "Good! Play Next Level";
	public static string IDM_LEVEL_FAILED   = "Please try again";
	public static string IDM_END_GAME       = "";
	public static string IDM_ASK_LOGIN		= "Login to get starter pack 20 gold & 20 silver coins for free";
	public static string IDM_LIMITED_WATCHVIDEO = "You already used 20 times.";
	public static string IDM_LIMITED_WATCHVIDEO_1 = "Your balance is over 20. Please use your balance first";
	public static string IDM_ASK_WATCHVIDEO = "No enough balance, Please watch video.";
	public static string IDM_NO_SILVER		= "You don't have enough silver.";
	public static string IDM_LIMITED_WEEKLYTIME = "You reached Weekly Game Time Limited!";
	public static string IDM_LIMITED_CHAL_DISCARD = "You already used 50 times.";
	public static string IDM_NORMAL_LOSE_FIRST_MISS = "You already used first lose chance.";
	public static string IDM_LIMITED_REWARD_WATCHVIDEO = "You reached 3 max daily reward!";

	/// <summary>
	/// Callback id handed to MessageControl.OnShowWindow and matched in OnClick_MessageControl to
	/// recognise the end-game dialog.
	/// </summary>
	private const int MESSAGE_MRC_END_GAME = 1001;

	[Header("UI Objects")]
	public GameObject UIManager;

	[Header("Bg Objects")]
	public GameObject MainBg_chal;
	public GameObject MainBg_nor;
	public GameObject ToolBg_chal;
	public GameObject ToolBg_nor;
	/// <summary>
	/// updateBackground picks an index from 0 to 3 here, so at least four textures must be
	/// assigned.
	/// </summary>
	public Texture[] toolbar_bgs;

	[Header("Menu Objects")]
	public GameObject MenuBtn;
	public GameObject MenuPart;
	/// <summary>
	/// True while MenuPart is hidden; onClickMenu flips it together with the button sprite.
	/// </summary>
	bool 		  isMenu;
	public GameObject SndBtn;
    public GameObject DollarBtn;

	[Header("LB Objects")]
	public GameObject ScoreLB;
	public GameObject BalanceLB;
    public GameObject GoldLB;
    public GameObject SilverLB;
	public GameObject RankLB;
	public GameObject LevelBarLB;
	public GameObject L2048LB;

	[Header("LevelBar Objects")]
	public GameObject Levelbar;

	[Header("Time Objects")]
	public GameObject TimePart;
	public GameObject TimeLB;
	public GameObject TimeLB_Entire;
	/// <summary>
	/// Penalty step of the challenge timer: grows by one each time nTimeSpare fills, capped at
	/// Global.TIME_SPARE_MAX, and raises the points lost when the per-move countdown runs out.
	/// </summary>
	private int nTimeValue = 0;  
	/// <summary>
	/// Seconds counted since nTimeValue last grew; reset to 0 at each step.
	/// </summary>
	private int nTimeSpare = 0; 
	/// <summary>
	/// Seconds left on the per-move countdown, reset to Global.TIME_MAX by updateTimer and stored
	/// in challenge history snapshots.
	/// </summary>
	private int nCurrentTime = 0;
	/// <summary>
	/// Handle of the running GameTimerProc; each restart stops this handle first so only one
	/// countdown ticks.
	/// </summary>
	private Coroutine Coroutine_GameTimerProc;

	[Header("NewCards Objects")]
	public GameObject gameTools;
	/// <summary>
	/// Slot 0 holds the queued next card, slot 1 the front card the player drags.
	/// </summary>
	public Transform[] newCardsPos;
	public GameObject newCardPrefab;

	[Header("LineCards Objects")]
	public GameObject generalCardPrefab;
	/// <summary>
	/// Slot positions of one line; index 0 belongs to the empty placeholder, so the first real card
	/// uses index 1 and each array needs Global.LINE_MAX_CARD + 1 entries.
	/// </summary>
	public Transform[] CardLinePos1;
	public Transform[] CardLinePos2;
	public Transform[] CardLinePos3;
	public Transform[] CardLinePos4;
	/// <summary>
	/// Placeholder card kept at index 0 of each line list; none of the removal loops in this class
	/// destroys it.
	/// </summary>
	public GameObject[] LineEmptyCards;

	[Header("HowToPlay Objects")]
	public GameObject howToPlayObj;

	[Header("advertiesment Objects")]
    public GameObject WatchBtn;


	// Ads Config   
    private BannerView bannerView;
    private InterstitialAd interstitial;
    private RewardBasedVideoAd rewardBasedVideo;
    /// <summary>
    /// Line card whose video reward is pending; processAfterVideoCard reads it once the ad has paid
    /// out.
    /// </summary>
    private GameObject videoCardObj;
    /// <summary>
    /// Number of 5000-point score steps that have already produced a video card; reset when a game
    /// is set up and restored by undo.
    /// </summary>
    private int nVideoCardRate = 0;

	/// <summary>
	/// Socket connection for score, winner and rank events; handlers are registered in Start and
	/// removed in OnDestroy.
	/// </summary>
	public SocketIOComponent socketIO;

	[Header("Effects Objects")]
	public GameObject cardBreakEff;
	public GameObject multiEff;
	public GameObject fireEff;
	public GameObject ringEff;

	[Header("Popup Windows")]
	public GameObject normalLevelWinWindow;
	public GameObject normalLevelLoseWindow;
	public GameObject challengeLoseWindow;
	public GameObject bestScoreWindow;

	/// <summary>
	/// Top score of the total leaderboard as last reported, or 0 when there is none; updateScore
	/// zeroes it after showing the best-score window, so the window appears once per winner
	/// request.
	/// </summary>
	private int nNormalWinner1 = 0;
	/// <summary>
	/// Same as nNormalWinner1, for the weekly challenge board.
	/// </summary>
	private int nChallengeWinner1 = 0;
	/// <summary>
	/// 0 until the normal-mode second chance from the lose window has been used; stored in history
	/// so undo and reload restore it.
	/// </summary>
	private int isFirstNormalLose = 0;

	[Header("daily Popup Windows")]
	public GameObject dailyWindow;
	public GameObject dailyWindowBtn;
	public GameObject dailyWatchVideoBtn;
	public GameObject[] dailyCards;
	/// <summary>
	/// Home positions of the daily reward cards; onDailyCardDragEnd snaps a card back to the entry
	/// at its rewardCardIndex.
	/// </summary>
	public Transform[] dailyCardPosList;


	//video player
	VideoPlayer   videoPlayer;
	VideoSource   videoSource;
	AudioSource   audioSource;
	/// <summary>
	/// Clip played on the how-to-play panel by playVideo.
	/// </summary>
	public VideoClip videoClip;


	// System
	GameObject[] newCards = new GameObject[2];
	/// <summary>
	/// One slot-position array per line, appended in line order by initLineCards and emptied by
	/// removeCardsForStart.
	/// </summary>
	public List<Transform[]> CardLinePos = new List<Transform[]>();
	/// <summary>
	/// Card objects per line, bottom to top; index 0 is the placeholder and the last entry is the
	/// top card that incoming cards are compared against.
	/// </summary>
	public List<List<GameObject>> CardLineList = new List<List<GameObject>>();

    /// <summary>
    /// Selects which reward processRewarded grants; each button sets it just before calling Show,
    /// so the most recent request decides.
    /// </summary>
    private int ads_type = Global.ADS_TYPE_WATCH_VIDEO_BTN;

	/// <summary>
	/// HistoryData below is the undo stack: its last entry mirrors the current board and undo
	/// restores the one before it.
	/// </summary>
	[Header("History Objects")]
	private HistoryListArray HistoryData = new HistoryListArray ();

	private void Awake ()
	{
		// Assigned in Awake so the reference exists before any Start runs.
		ME = this;
	}


	public void showWindow (WND_LIST prevWndID)
	{
		// Returning from the shop, leaderboard or login screen only resumes play; any other
		// previous window sets up a game, new or restored from the save slot depending on
		// PanelManager.Instance.isStartfromHistory.
		gameObject.SetActive (true);

		// init game
		if (prevWndID != WND_LIST.WND_SHOP && prevWndID != WND_LIST.WND_LeaderBoard && prevWndID != WND_LIST.WND_Login) {
			if (!PanelManager.Instance.isStartfromHistory) {
				initGame (Global.GAME_INIT_TYPE_NEW);
			} else {
				initGame (Global.GAME_INIT_TYPE_HISTORY);
			}
		} else if (prevWndID == WND_LIST.WND_SHOP || prevWndID == WND_LIST.WND_LeaderBoard || prevWndID == WND_LIST.WND_Login) {

			// init timer if is in challenge mode
			if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
				if (Coroutine_GameTimerProc != null) {
					StopCoroutine (Coroutine_GameTimerProc);
				}

				// The restarted countdown continues from the current nCurrentTime instead of the
				// full time.
				Coroutine_GameTimerProc = StartCoroutine (GameTimerProc ());
			} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
				// In normal mode this stops every coroutine on this component, including a merge
				// check or tween coroutine still running.
				StopAllCoroutines ();
			}
		}
	}


	// DestroyWnd 
	void destoryWndAction (WND_LIST nextWnd, bool isBackReq = false)
	{
		// PanelManager performs the switch; this screen hides itself afterwards.
		UIManager.GetComponent<PanelManager> ().SwitchWindow (WND_LIST.WND_MainGame, nextWnd, isBackReq);
		gameObject.SetActive (false);
	}


	/// <summary>
	/// Sets up play for one of three init types: NEW clears the round counters, HISTORY restores
	/// from the save slot, CONTINUE keeps board and score after a level win and only deals. Each
	/// type then refreshes labels, buttons, background and sound icon, and saves player info.
	/// </summary>
	void initGame (int initType = 0)
	{
		// Only a new game resets scores, the 2048 count, video and discard counters and the
		// second-chance flag, and refills the weekly time to Global.TIME_WEEKLY_LIMITE.
		if (initType == Global.GAME_INIT_TYPE_NEW) {
			PanelManager.Instance.nScore = 0;
			PanelManager.Instance.nScoreWeek = 0;

			PanelManager.Instance.n2048Cnt = 0;
			PanelManager.Instance.nWatchVideoCnt = 0;
			PanelManager.Instance.nWeeklyLimitedTime = Global.TIME_WEEKLY_LIMITE;
			PanelManager.Instance.nChalRycleSilverCnt = 0;
			isFirstNormalLose = 0;
		}

		if (initType == Global.GAME_INIT_TYPE_NEW || initType == Global.GAME_INIT_TYPE_HISTORY) {
			// initLineCards appends four new lines, so it relies on removeCardsForStart having
			// emptied the lists on the quit, fail and restart paths.
			initLineCards ();
			// Refreshes nNormalWinner1 and nChallengeWinner1, which updateScore uses for the
			// best-score window.
			onSendWinnerRequest ();

			nVideoCardRate = 0;
		}

		if (initType == Global.GAME_INIT_TYPE_NEW || initType == Global.GAME_INIT_TYPE_CONTINUE) {
			// Deals only into empty slots; after a level win the front slot is empty because the
			// placed card was destroyed and checkLineStatus skipped dealing.
			updateNewCards (true);
		} else if (initType == Global.GAME_INIT_TYPE_HISTORY) {
			if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
				if (PanelManager.Instance.IsExistKifuData (Global.GAME_SLOT_NORMAL)) {
					HistoryData = new HistoryListArray ();
					// Loads the saved stack, then appends a blank entry so undoHistoryOneStep
					// restores the last saved snapshot, which is now second-last, and removes the
					// blank one.
					HistoryData.Load (EVNEVAN.AutuSave.Swtich_SaveData.GetSlot (Global.GAME_SLOT_NORMAL, true).ReadBytes (true));
					HistoryData.HistoryList.Add (new HistoryClass ());
					undoHistoryOneStep ();
				}
			} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
				if (PanelManager.Instance.IsExistKifuData (Global.GAME_SLOT_CHALLENGE)) {
					HistoryData = new HistoryListArray ();
					HistoryData.Load (EVNEVAN.AutuSave.Swtich_SaveData.GetSlot (Global.GAME_SLOT_CHALLENGE, true).ReadBytes (true));
					HistoryData.HistoryList.Add (new HistoryClass ());
					undoHistoryOneStep ();

					// Starts the countdown again at full time after the snapshot set nCurrentTime.
					updateTimer ();
				}
			}
		}

		updateScore ();
		// Stays empty until the next USER_GET_RANK reply fills it.
		RankLB.GetComponent<UILabel> ().text = string.Empty;

		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			LevelBarLB.GetComponent<UILabel> ().text = "Level   " + PanelManager.Instance.nLevel;
		} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			LevelBarLB.GetComponent<UILabel> ().text = "Challenge";
		}

		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			// The balance label shows the normal balance or, in challenge, silver; discard, swap
			// and undo spend whichever is shown.
			BalanceLB.GetComponent<UILabel> ().text = "× " + PanelManager.Instance.nBalance;
		} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			BalanceLB.GetComponent<UILabel> ().text = "× " + PanelManager.Instance.nSilver;
		}

		SilverLB.GetComponent<UILabel>().text = string.Empty + PanelManager.Instance.nSilver;
		GoldLB.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nGold;
		L2048LB.GetComponent<UILabel>().text = "X " + PanelManager.Instance.n2048Cnt;

		dailyWindow.SetActive (false);

		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			TimePart.SetActive (false);

			WatchBtn.SetActive (true);
			dailyWindowBtn.SetActive (true);
		} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			TimePart.SetActive (true);

			WatchBtn.SetActive (false);
			dailyWindowBtn.SetActive (false);
		}

		if (PanelManager.Instance.nSndVolum == 0) {
			SndBtn.GetComponent<UISprite> ().spriteName = "sound_mute";
		} else if (PanelManager.Instance.nSndVolum == 1) {
			SndBtn.GetComponent<UISprite> ().spriteName = "sound";
		}

		// Stops pulse tweens and resets scales so labels do not stay enlarged from an earlier
		// game.
		BalanceLB.GetComponent<TweenScale>().enabled = false;
		BalanceLB.transform.localScale = new Vector2 (1.0f, 1.0f);
		ScoreLB.GetComponent<TweenScale> ().enabled = false;
		ScoreLB.transform.localScale = new Vector2 (1.0f, 1.0f);
        GoldLB.GetComponent<TweenScale> ().enabled = false;
		GoldLB.transform.localScale = new Vector2 (1.0f, 1.0f);
        SilverLB.GetComponent<TweenScale>().enabled = false;
		SilverLB.transform.localScale = new Vector2 (1.0f, 1.0f);
        DollarBtn.GetComponent<TweenScale>().enabled = false;
        DollarBtn.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		updateBackground ();

		PanelManager.Instance.SavePlayerInfo ();


		// The shop button is shown only to a logged-out player in normal mode.
		if (PanelManager.Instance.isUserLogin == 0 && PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			DollarBtn.SetActive (true);
		} else if (PanelManager.Instance.isUserLogin == 1 || PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			DollarBtn.SetActive (false);
		}

		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			// On the first normal game a logged-out player gets the login offer and a pulsing shop
			// button; the flag is then cleared and saved so this happens once.
			if (PanelManager.Instance.isFirstPlay == 1) {
				if (PanelManager.Instance.isUserLogin == 0) {
					PopupMsgManager.OnShowPopupWindow (IDM_ASK_LOGIN, 3.0f, 0, 0);

					StartCoroutine (animateDollarBtn ());
				}

				PanelManager.Instance.isFirstPlay = 0;
				PanelManager.Instance.SavePlayerInfo ();
			}
		}
	}


	void Start ()
	{
		// The menu panel starts open with the close icon; onClickMenu toggles from this state.
		isMenu = false;
		MenuBtn.GetComponent<UISprite>().spriteName = "close";
		MenuPart.SetActive (true);
	
		// Stays disabled until HandleRewardBasedVideoLoaded reports a loaded ad.
		WatchBtn.GetComponent<UIButton> ().isEnabled = false;

		// Subscribes to the rewarded-video events of the shared ad instance and starts the first
		// load; the close and failure handlers load again.
		rewardBasedVideo = RewardBasedVideoAd.Instance;
		rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
		rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
		rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
		rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
		rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
		rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;

		RequestRewardedVideo ();


		// server
		socketIO.On("B_UPDATE_SCORE_RESULT", OnUpdateScoreResult);
		// Socket replies for score updates, both winner lists and rank; OnDestroy removes these
		// same handlers.
		socketIO.On ("B_GET_TOTAL_WINNERS", OnTotalWinnersResult);
		socketIO.On ("B_GET_WEEK_WINNERS", OnWeekWinnersResult);
		socketIO.On ("B_USER_GET_RANK", OnGetRankResult);
	}


	void OnDestroy()
	{
		socketIO.Off("B_UPDATE_SCORE_RESULT", OnUpdateScoreResult);
		socketIO.Off("B_GET_TOTAL_WINNERS", OnTotalWinnersResult);
		socketIO.Off ("B_GET_WEEK_WINNERS", OnWeekWinnersResult);
		socketIO.Off ("B_USER_GET_RANK", OnGetRankResult);
	}


	void initLineCards ()
	{
		// Pairs each line's slot positions and card list by index 0 to 3, then seeds each line
		// with its placeholder card.
		CardLinePos.Add (CardLinePos1);
		CardLinePos.Add (CardLinePos2);
		CardLinePos.Add (CardLinePos3);
		CardLinePos.Add (CardLinePos4);

		CardLineList.Add (new List<GameObject> ());
		CardLineList.Add (new List<GameObject> ());
		CardLineList.Add (new List<GameObject> ());
		CardLineList.Add (new List<GameObject> ());

		CardLineList [0].Add (LineEmptyCards [0]);
		CardLineList [1].Add (LineEmptyCards [1]);
		CardLineList [2].Add (LineEmptyCards [2]);
		CardLineList [3].Add (LineEmptyCards [3]);
	}


	public void updateTopCoinUI ()
	{
		// Refreshes the coin labels and saves; in challenge the balance label tracks silver as
		// well.
		SilverLB.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nSilver;
        GoldLB.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nGold;

		if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			BalanceLB.GetComponent<UILabel> ().text = "× " + PanelManager.Instance.nSilver;
		}

        PanelManager.Instance.SavePlayerInfo();
	}


	void updateBackground ()
	{
		// Normal mode switches off all 16 children of MainBg_nor and shows one picked by
		// Random.Range(0, 16), so MainBg_nor needs at least 16 children; the toolbar gets a random
		// texture.
		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			MainBg_chal.SetActive(false);
			MainBg_nor.SetActive (true);

			ToolBg_chal.SetActive (false);
			ToolBg_nor.SetActive (true);

			for (int i = 0; i < 16; i++) {
				MainBg_nor.transform.GetChild (i).gameObject.SetActive (false);
			}

			int i_rand = UnityEngine.Random.Range (0, 16);
			MainBg_nor.transform.GetChild (i_rand).gameObject.SetActive (true);

			ToolBg_nor.GetComponent<UITexture> ().mainTexture = toolbar_bgs [UnityEngine.Random.Range(0, 4)];
		} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			MainBg_chal.SetActive (true);
			MainBg_nor.SetActive (false);

			ToolBg_chal.SetActive (true);
			ToolBg_nor.SetActive (false);
		}
	}


	/// <summary>
	/// Shows the score of the current mode, updates the level bar, checks for a new best score,
	/// saves, and sends score and rank requests. Callers change the score first and call this
	/// afterwards.
	/// </summary>
	void updateScore ()
	{
		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			ScoreLB.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nScore;

			// Progress inside the level: at level 1 the whole score; above it the score minus
			// GAME_LEVEL_SCORE_FIRST plus GAME_LEVEL_SPAN times (0 + 1 + … + (level − 2)). At
			// level 3 that subtracts FIRST + SPAN, at level 4 FIRST + 3 × SPAN.
			int nLevelScore = PanelManager.Instance.nScore;
			if (PanelManager.Instance.nLevel == 1) {
				nLevelScore = PanelManager.Instance.nScore;
			} else {
				nLevelScore = PanelManager.Instance.nScore;
				int nLevelSpan = Global.GAME_LEVEL_SCORE_FIRST;
				for (int i = 0; i < PanelManager.Instance.nLevel - 1; i++) {
					nLevelSpan += Global.GAME_LEVEL_SPAN * i;
				}
				nLevelScore -= nLevelSpan;
			}

			// Divisor for the bar: GAME_LEVEL_SCORE_FIRST at level 1, otherwise GAME_LEVEL_SPAN ×
			// (level − 1); the slider value is progress divided by this.
			int nLevelMax = Global.GAME_LEVEL_SCORE_FIRST;
			if (PanelManager.Instance.nLevel == 1) {
				nLevelMax = Global.GAME_LEVEL_SCORE_FIRST;
			} else {
				nLevelMax = Global.GAME_LEVEL_SPAN * (PanelManager.Instance.nLevel - 1);
			}

			Levelbar.GetComponent<UISlider> ().value = (float)nLevelScore / nLevelMax;

			// Opens the best-score window for a logged-in player when the score first passes the
			// leaderboard top; zeroing the stored top stops repeats until onSendWinnerRequest
			// refreshes it, and a stored 0 never triggers it.
			if (PanelManager.Instance.nScore > nNormalWinner1) {
				if (nNormalWinner1 != 0) {
					if (PanelManager.Instance.isUserLogin == 1) {
						showBestScoreWindow ();
					}

					nNormalWinner1 = 0;
				}
			}
		} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			ScoreLB.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nScoreWeek;

			// The challenge bar fills toward nTargetChallenge and stays at 1 once reached; 600 of
			// 1200 gives 0.5.
			if (PanelManager.Instance.nScoreWeek >= PanelManager.Instance.nTargetChallenge) {
				Levelbar.GetComponent<UISlider> ().value = 1;
			} else {
				Levelbar.GetComponent<UISlider> ().value = (float)PanelManager.Instance.nScoreWeek / PanelManager.Instance.nTargetChallenge;
			}

			if (PanelManager.Instance.nScoreWeek > nChallengeWinner1) {
				if(nChallengeWinner1 != 0) {
					if (PanelManager.Instance.isUserLogin == 1) {
						showBestScoreWindow ();
					}

					nChallengeWinner1 = 0;
				}
			}

			// Challenge mode rewrites the save slot on every score update, the timeout penalty
			// included.
			saveHistorySlot ();
		}

		// Restarts the score pulse tween from its beginning.
		ScoreLB.GetComponent<TweenScale> ().ResetToBeginning ();
		ScoreLB.GetComponent<TweenScale> ().PlayForward ();

		PanelManager.Instance.SavePlayerInfo ();
		// The score upload needs a login; the rank request is sent either way.
		OnSendScoreToBackend ();
		onSendAskChalRank ();
	}


	/// <summary>
	/// Places a card on line lineIndex and returns false when refused. A line holding more than
	/// Global.LINE_MAX_CARD objects, placeholder included, accepts only a card equal to its top
	/// card. Otherwise challenge mode refuses a frozen card on a frozen top card and a fire card on
	/// a fire top card. The card gets depth GENERAL_CARD_DEPTH plus its index, overlays one above.
	/// </summary>
	bool  createLineCard (int lineIndex, int number, int goldmark = 0, int frozenMark = 0, int cardSpecial = 0, bool animate = true, int createType = 0)
	{
		List<GameObject> lineObjList = CardLineList [lineIndex];
		Transform [] linePosList = CardLinePos [lineIndex];


		// Full line: the new card is drawn at the top card's slot, so the equal pair stacks there
		// until checkLineStatus merges it.
		if (lineObjList.Count > Global.LINE_MAX_CARD) {
			// With a full line topped by 16, only a 16 is accepted; any other number returns false
			// and the caller snaps the card back.
			if (lineObjList [lineObjList.Count - 1].GetComponent<CardItem> ().cardNumber == number) {
				GameObject obj = NGUITools.AddChild (lineObjList [0].transform.parent.gameObject, generalCardPrefab);
				obj.transform.localPosition = linePosList [lineObjList.Count - 1].localPosition;
				obj.GetComponent<UISprite> ().depth = Global.GENERAL_CARD_DEPTH + lineObjList.Count;
				obj.GetComponent<UISprite> ().spriteName = string.Empty + number;
				obj.GetComponent<CardItem> ().cardType = Global.CARD_TYPE_GENERAL;
				obj.GetComponent<CardItem> ().posIndex = lineObjList.Count;
				obj.GetComponent<CardItem> ().cardLine = lineIndex;
				obj.GetComponent<CardItem> ().cardNumber = number;
				obj.GetComponent<CardItem> ().cardGold = goldmark;
				obj.GetComponent<CardItem> ().cardFrozen = frozenMark;
				obj.GetComponent<CardItem> ().cardSpecial = cardSpecial;
				obj.SetActive (true);
				obj.GetComponent<Animator> ().enabled = true;
				if (animate) {
					obj.GetComponent<Animator> ().Play ("Putting");
				}

				if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
					// A video card shows the video sprite with its number in the numberLB child
					// instead of a number sprite.
					if (obj.GetComponent<CardItem> ().cardSpecial == Global.CARD_SPECIAL_VIDEO) {
						obj.GetComponent<UISprite> ().spriteName = "Video_Card";
						obj.GetComponent<CardItem> ().cardSpecial = Global.CARD_SPECIAL_VIDEO;
						TransformUtils.GetChild<Transform> (obj.transform, "numberLB").gameObject.SetActive (true);
						TransformUtils.GetChild<Transform> (obj.transform, "numberLB").gameObject.GetComponent<UILabel> ().text = string.Empty + number;
						TransformUtils.GetChild<Transform> (obj.transform, "numberLB").gameObject.GetComponent<UILabel> ().depth = obj.GetComponent<UISprite> ().depth + 1;
					}

					// Coin mark 1 shows gold and 2 silver; coin marks are drawn only in normal
					// mode.
					if (goldmark == 1) {
						TransformUtils.GetChild<Transform> (obj.transform, "Coin").gameObject.SetActive (true);
						TransformUtils.GetChild<Transform> (obj.transform, "Coin").gameObject.GetComponent<UISprite> ().depth = obj.GetComponent<UISprite> ().depth + 1;
						TransformUtils.GetChild<Transform> (obj.transform, "Coin").gameObject.GetComponent<UISprite> ().spriteName = "gold";
					} else if (goldmark == 2) {
						TransformUtils.GetChild<Transform> (obj.transform, "Coin").gameObject.SetActive (true);
						TransformUtils.GetChild<Transform> (obj.transform, "Coin").gameObject.GetComponent<UISprite> ().depth = obj.GetComponent<UISprite> ().depth + 1;
						TransformUtils.GetChild<Transform> (obj.transform, "Coin").gameObject.GetComponent<UISprite> ().spriteName = "silver";
					}
				}

				if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
					// Challenge mark 1 shows the Frozen child, 2 the Fire child.
					if (frozenMark == 1) {
						TransformUtils.GetChild<Transform> (obj.transform, "Frozen").gameObject.SetActive (true);
						TransformUtils.GetChild<Transform> (obj.transform, "Frozen").gameObject.GetComponent<UISprite> ().depth = obj.GetComponent<UISprite> ().depth + 1;
					} else if (frozenMark == 2) {
						TransformUtils.GetChild<Transform> (obj.transform, "Fire").gameObject.SetActive (true);
						TransformUtils.GetChild<Transform> (obj.transform, "Fire").gameObject.GetComponent<UISprite> ().depth = obj.GetComponent<UISprite> ().depth + 1;
					}
				}
					
				CardLineList[lineIndex].Add(obj);

				return true;
			} else
				return false;
		}


        // A marked card cannot land on a top card carrying the same mark; a frozen card may still
        // go on a fire card and the other way round, and unmarked cards are not checked.
        if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE)
        { 
			// 冻结卡片判断
            if (frozenMark == 1)
            {
                if (lineObjList[lineObjList.Count - 1].GetComponent<CardItem>().cardFrozen == 1)
                {
                    return false;
                }
            }else if (frozenMark == 2)
            {
                if (lineObjList[lineObjList.Count - 1].GetComponent<CardItem>().cardFrozen == 2)
                {
                    return false;
                }
            }
        }

		GameObject obj1 = NGUITools.AddChild (lineObjList [0].transform.parent.gameObject, generalCardPrefab);
		// The slot index is the count before adding, so with only the placeholder present the card
		// goes to slot 1.
		obj1.transform.localPosition = linePosList [lineObjList.Count].localPosition;
		obj1.GetComponent<UISprite> ().depth = Global.GENERAL_CARD_DEPTH + lineObjList.Count;
		obj1.GetComponent<UISprite> ().spriteName = string.Empty + number;
		obj1.GetComponent<CardItem> ().cardType = Global.CARD_TYPE_GENERAL;
		obj1.GetComponent<CardItem> ().posIndex = lineObjList.Count;
		obj1.GetComponent<CardItem> ().cardLine = lineIndex;
		obj1.GetComponent<CardItem> ().cardNumber = number;
		obj1.GetComponent<CardItem> ().cardGold = goldmark;
		obj1.GetComponent<CardItem> ().cardFrozen = frozenMark;
		obj1.GetComponent<CardItem> ().cardSpecial = cardSpecial;
		obj1.SetActive (true);
		obj1.GetComponent<Animator> ().enabled = true;
		if (animate) {
			obj1.GetComponent<Animator> ().Play ("Putting");
		}

		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			if (obj1.GetComponent<CardItem> ().cardSpecial == Global.CARD_SPECIAL_VIDEO) {
				obj1.GetComponent<UISprite> ().spriteName = "Video_Card";
				obj1.GetComponent<CardItem> ().cardSpecial = Global.CARD_SPECIAL_VIDEO;
				TransformUtils.GetChild<Transform> (obj1.transform, "numberLB").gameObject.SetActive (true);
				TransformUtils.GetChild<Transform> (obj1.transform, "numberLB").gameObject.GetComponent<UILabel> ().text = string.Empty + number;
				TransformUtils.GetChild<Transform> (obj1.transform, "numberLB").gameObject.GetComponent<UILabel> ().depth = obj1.GetComponent<UISprite> ().depth + 1;
			}

			if (goldmark == 1) {
				TransformUtils.GetChild<Transform> (obj1.transform, "Coin").gameObject.SetActive (true);
				TransformUtils.GetChild<Transform> (obj1.transform, "Coin").gameObject.GetComponent<UISprite> ().depth = obj1.GetComponent<UISprite> ().depth + 1;
				TransformUtils.GetChild<Transform> (obj1.transform, "Coin").gameObject.GetComponent<UISprite> ().spriteName = "gold";
			} else if (goldmark == 2) {
				TransformUtils.GetChild<Transform> (obj1.transform, "Coin").gameObject.SetActive (true);
				TransformUtils.GetChild<Transform> (obj1.transform, "Coin").gameObject.GetComponent<UISprite> ().depth = obj1.GetComponent<UISprite> ().depth + 1;
				TransformUtils.GetChild<Transform> (obj1.transform, "Coin").gameObject.GetComponent<UISprite> ().spriteName = "silver";
			}
		}

		if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			if (frozenMark == 1) {
				TransformUtils.GetChild<Transform> (obj1.transform, "Frozen").gameObject.SetActive (true);
				TransformUtils.GetChild<Transform> (obj1.transform, "Frozen").gameObject.GetComponent<UISprite> ().depth = obj1.GetComponent<UISprite> ().depth + 1;
			} else if (frozenMark == 2) {
				TransformUtils.GetChild<Transform> (obj1.transform, "Fire").gameObject.SetActive (true);
				TransformUtils.GetChild<Transform> (obj1.transform, "Fire").gameObject.GetComponent<UISprite> ().depth = obj1.GetComponent<UISprite> ().depth + 1;
			}
		}
	
		// Added last, so position, depth and posIndex above all used the count before insertion.
		CardLineList [lineIndex].Add (obj1);

		return true;
	}


	/// <summary>
	/// Builds an incoming card at slot posIndex. With createType 0 it rolls extras: in normal mode
	/// a video card per 5000 points reached and a coin on about 10% of cards, in challenge a frozen
	/// or fire mark whose chance falls as weekly time grows. With createType 1, used by undo, it
	/// reproduces the given marks without rolling.
	/// </summary>
	GameObject createNewCard (int number, int posIndex, int depth, int goldMark = 0, int cardFrozen = 0, int cardSpecial = 0, int createType = 0)
	{
		GameObject newCard = NGUITools.AddChild (gameTools, newCardPrefab);
		newCard.transform.localPosition = newCardsPos [posIndex].localPosition;
		newCard.GetComponent<UISprite> ().depth = depth;
		newCard.GetComponent<UISprite> ().spriteName = string.Empty + number;
		newCard.GetComponent<CardItem> ().cardType = Global.CARD_TYPE_NEW;
		newCard.GetComponent<CardItem> ().posIndex = posIndex;
		newCard.GetComponent<CardItem> ().cardNumber = number;
		newCard.GetComponent<CardItem> ().cardGold = goldMark;
		newCard.GetComponent<CardItem> ().cardFrozen = cardFrozen;
		newCard.GetComponent<CardItem> ().cardSpecial = cardSpecial;

		if (createType == 0) {
			if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
				// Integer division: at 12000 points the limit is 2, so with nVideoCardRate 1 this
				// card becomes a video card and the rate moves to 2; the next one needs 15000.
				if (nVideoCardRate < PanelManager.Instance.nScore / 5000) {
					newCard.GetComponent<UISprite> ().spriteName = "Video_Card";
					newCard.GetComponent<CardItem> ().cardSpecial = Global.CARD_SPECIAL_VIDEO;
					TransformUtils.GetChild<Transform> (newCard.transform, "numberLB").gameObject.SetActive (true);
					TransformUtils.GetChild<Transform> (newCard.transform, "numberLB").gameObject.GetComponent<UILabel> ().text = string.Empty + number;
					TransformUtils.GetChild<Transform> (newCard.transform, "numberLB").gameObject.GetComponent<UILabel> ().depth = newCard.GetComponent<UISprite> ().depth + 1;

					nVideoCardRate = PanelManager.Instance.nScore / 5000;
				}

				// Range(0, 100) gives 0 to 99, ten of which are multiples of 10, so about 10% of
				// cards carry a coin; 34 of the type-roll values are multiples of 3, giving gold
				// about 34% and silver 66%.
				int nGoldRoll = UnityEngine.Random.Range (0, 100);
				if(nGoldRoll % 10 == 0) {
					TransformUtils.GetChild<Transform> (newCard.transform, "Coin").gameObject.SetActive (true);
					TransformUtils.GetChild<Transform> (newCard.transform, "Coin").gameObject.GetComponent<UISprite> ().depth = newCard.GetComponent<UISprite> ().depth + 1;
					int nGoldType = UnityEngine.Random.Range (0, 100);
					if (nGoldType % 3 == 0) {
						TransformUtils.GetChild<Transform> (newCard.transform, "Coin").gameObject.GetComponent<UISprite> ().spriteName = "gold";
						newCard.GetComponent<CardItem> ().cardGold = 1;
					} else {
                        TransformUtils.GetChild<Transform> (newCard.transform, "Coin").gameObject.GetComponent<UISprite> ().spriteName = "silver";
						newCard.GetComponent<CardItem> ().cardGold = 2;
					}
				}
			} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
				// Threshold is weekly minutes left minus 3, not below 5; a mark appears when the
				// roll's last digit exceeds it. At 5 that means digits 6 to 9, 40%; with 600
				// seconds left the threshold is 7, digits 8 and 9, 20%; from 9 upward no mark
				// appears.
				int nMark = (PanelManager.Instance.nWeeklyLimitedTime / 60) - 3;
				if (nMark < 5)
					nMark = 5;
				int nMarkRoll = UnityEngine.Random.Range (0, 100);
				if (nMarkRoll % 10 > nMark) {
					// Even and odd rolls split 50/50 between frozen (1) and fire (2).
					int nFrozenType = UnityEngine.Random.Range (0, 100);
					if (nFrozenType % 2 == 0) {
						TransformUtils.GetChild<Transform> (newCard.transform, "Frozen").gameObject.SetActive (true);
						TransformUtils.GetChild<Transform> (newCard.transform, "Frozen").gameObject.GetComponent<UISprite> ().depth = newCard.GetComponent<UISprite> ().depth + 1;
						newCard.GetComponent<CardItem> ().cardFrozen = 1;
					} else {
						TransformUtils.GetChild<Transform> (newCard.transform, "Fire").gameObject.SetActive (true);
                        TransformUtils.GetChild<Transform> (newCard.transform, "Fire").gameObject.GetComponent<UISprite> ().depth = newCard.GetComponent<UISprite> ().depth + 1;
						newCard.GetComponent<CardItem> ().cardFrozen = 2;
					}
				}
			}
		} else if (createType == 1) {
			// Restores a snapshot card exactly from the passed values, including a video card.
			if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
				if (newCard.GetComponent<CardItem> ().cardSpecial == Global.CARD_SPECIAL_VIDEO) {
					newCard.GetComponent<UISprite> ().spriteName = "Video_Card";
					TransformUtils.GetChild<Transform> (newCard.transform, "numberLB").gameObject.SetActive (true);
					TransformUtils.GetChild<Transform> (newCard.transform, "numberLB").gameObject.GetComponent<UILabel> ().text = string.Empty + number;
					TransformUtils.GetChild<Transform> (newCard.transform, "numberLB").gameObject.GetComponent<UILabel> ().depth = newCard.GetComponent<UISprite> ().depth + 1;
				}

				if (goldMark == 1) {
					TransformUtils.GetChild<Transform> (newCard.transform, "Coin").gameObject.SetActive (true);
					TransformUtils.GetChild<Transform> (newCard.transform, "Coin").gameObject.GetComponent<UISprite> ().depth = newCard.GetComponent<UISprite> ().depth + 1;
					TransformUtils.GetChild<Transform> (newCard.transform, "Coin").gameObject.GetComponent<UISprite> ().spriteName = "gold";
					newCard.GetComponent<CardItem> ().cardGold = 1;
				} else if (goldMark == 2) {
					TransformUtils.GetChild<Transform> (newCard.transform, "Coin").gameObject.SetActive (true);
					TransformUtils.GetChild<Transform> (newCard.transform, "Coin").gameObject.GetComponent<UISprite> ().depth = newCard.GetComponent<UISprite> ().depth + 1;
					TransformUtils.GetChild<Transform> (newCard.transform, "Coin").gameObject.GetComponent<UISprite> ().spriteName = "silver";
					newCard.GetComponent<CardItem> ().cardGold = 2;
				}
			} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
				if (cardFrozen == 1) {
					TransformUtils.GetChild<Transform> (newCard.transform, "Frozen").gameObject.SetActive (true);
					TransformUtils.GetChild<Transform> (newCard.transform, "Frozen").gameObject.GetComponent<UISprite> ().depth = newCard.GetComponent<UISprite> ().depth + 1;
					newCard.GetComponent<CardItem> ().cardFrozen = 1;
				} else if (cardFrozen == 2) {
					TransformUtils.GetChild<Transform> (newCard.transform, "Fire").gameObject.SetActive (true);
					TransformUtils.GetChild<Transform> (newCard.transform, "Fire").gameObject.GetComponent<UISprite> ().depth = newCard.GetComponent<UISprite> ().depth + 1;
					newCard.GetComponent<CardItem> ().cardFrozen = 2;
				}
			}
		}

		newCard.SetActive (true);

		return newCard;
	}


	/// <summary>
	/// Keeps the two incoming slots filled: newCards[1] is the front card with its collider on,
	/// newCards[0] the queued one with collider off and lower depth. A placed or discarded front
	/// card is destroyed, so Unity's null test sees the slot as empty and refills it. Then it
	/// restarts the challenge countdown, records a snapshot, and shows the lose window when
	/// checkGameFailed finds no move.
	/// </summary>
	void updateNewCards (bool enableHistory = true)
	{
		if (newCards [1] == null) {
			if (newCards [0] == null) {
				// Both slots empty at game start: two random numbers from the first six entries of
				// Global.Number_Array.
				int nIndex = UnityEngine.Random.Range (0, 6);
                newCards[0] = createNewCard(Global.Number_Array[nIndex], 0, Global.NEW_CARD_DEPTH);
				newCards [0].GetComponent<BoxCollider> ().enabled = false;
				nIndex = UnityEngine.Random.Range (0, 6);
                newCards[1] = createNewCard(Global.Number_Array[nIndex], 1, Global.NEW_CARD_DEPTH + 5);
				newCards [1].GetComponent<BoxCollider> ().enabled = true;
			} else if (newCards[0] != null) {
				// Front slot empty: the queued card moves forward with position, depth, index,
				// collider and overlay depths, and a new queued card is made.
				newCards [1] = newCards [0];
				newCards [1].transform.localPosition = newCardsPos [1].localPosition;
				newCards [1].GetComponent<UISprite> ().depth = Global.NEW_CARD_DEPTH + 5;
				newCards [1].GetComponent<CardItem> ().posIndex = 1;
				newCards [1].GetComponent<BoxCollider> ().enabled = true;
				TransformUtils.GetChild<Transform> (newCards [1].transform, "Coin").gameObject.GetComponent<UISprite> ().depth = newCards [1].GetComponent<UISprite> ().depth + 1;
				TransformUtils.GetChild<Transform> (newCards [1].transform, "Frozen").gameObject.GetComponent<UISprite> ().depth = newCards [1].GetComponent<UISprite> ().depth + 1;
				TransformUtils.GetChild<Transform> (newCards [1].transform, "Fire").gameObject.GetComponent<UISprite> ().depth = newCards [1].GetComponent<UISprite> ().depth + 1;
				TransformUtils.GetChild<Transform> (newCards [1].transform, "numberLB").gameObject.GetComponent<UILabel> ().depth = newCards [1].GetComponent<UISprite> ().depth + 1;

				int nIndex = UnityEngine.Random.Range (0, 6);
                newCards[0] = createNewCard(Global.Number_Array[nIndex], 0, Global.NEW_CARD_DEPTH);
				newCards [0].GetComponent<BoxCollider> ().enabled = false;
			}
		}

		// Each new front card gives the challenge player a full countdown.
		if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			updateTimer ();
		}

		// The snapshot is taken after the refill because updateHistory reads both incoming slots.
		if (enableHistory) {
			updateHistory ();
		}

		// checkGameFailed reads newCards[1], so the refill must come first.
		if (checkGameFailed ()) {
			if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
				showNorLvLosWindow ();
			} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
				showChallengeLosWindow ();
			}
		}
	}


	void stopTimer ()
	{
		if (Coroutine_GameTimerProc != null) {
			StopCoroutine (Coroutine_GameTimerProc);
		}
	}


	/// <summary>
	/// Resets the countdown to Global.TIME_MAX and starts a fresh GameTimerProc; the format
	/// {0,2:00} writes two digits, so 9 shows as 00:09.
	/// </summary>
	void updateTimer ()
	{
		TimeLB.GetComponent<UILabel> ().text = "00:" + string.Format ("{0,2:00}", Global.TIME_MAX);
		nCurrentTime = Global.TIME_MAX;

		if(Coroutine_GameTimerProc != null) {
			StopCoroutine (Coroutine_GameTimerProc);		
		}
		Coroutine_GameTimerProc = StartCoroutine (GameTimerProc ());
	}


	/// <summary>
	/// Challenge countdown. Each second it lowers nCurrentTime, refreshes both time labels,
	/// advances the penalty step and spends one second of the weekly limit. When nCurrentTime
	/// reaches 0 with a front card waiting, it takes points off the weekly score and starts over
	/// through updateTimer.
	/// </summary>
	IEnumerator GameTimerProc()
	{
		while (nCurrentTime > 0) {
			yield return new WaitForSeconds (1);

			nCurrentTime--; 
			TimeLB.GetComponent<UILabel> ().text = "00:" + string.Format ("{0,2:00}", nCurrentTime);
			TimeLB_Entire.GetComponent<UILabel> ().text = string.Format ("{0,2:00}", PanelManager.Instance.nWeeklyLimitedTime/60) + ":" + string.Format ("{0,2:00}", PanelManager.Instance.nWeeklyLimitedTime % 60);

			// Steps need growing spans because nTimeSpare resets: the first step comes after 60
			// seconds, the second after 120 more, the third after 180 more.
			nTimeSpare++;
			if (nTimeSpare >= (60 * (nTimeValue + 1))) {
				nTimeValue++;
				if (nTimeValue > Global.TIME_SPARE_MAX) {
					nTimeValue = Global.TIME_SPARE_MAX;
				}

				nTimeSpare = 0;
			}

			// With the weekly limit used up the lose window opens, which also stops this timer;
			// otherwise one weekly second is spent and an alarm sounds during the last 29 seconds.
			if (PanelManager.Instance.nWeeklyLimitedTime <= 0) {
                PopupMsgManager.OnShowPopupWindow (IDM_LIMITED_WEEKLYTIME, 1f, 0, 0);

				showChallengeLosWindow ();
			} else {
				PanelManager.Instance.nWeeklyLimitedTime--;

				if (PanelManager.Instance.nWeeklyLimitedTime > 0 && PanelManager.Instance.nWeeklyLimitedTime < 30) {
					SoundManager.ME.SND_PlayAlarm ();
				}
			}
		}

		// Timeout penalty (10 + 5 × nTimeValue) × 15: 150 points at step 0, 225 at step 1, 300 at
		// step 2, with the weekly score floored at 0.
		if (newCards [1] != null) {
			PanelManager.Instance.nScoreWeek = PanelManager.Instance.nScoreWeek - (10 + 5 * nTimeValue) * 15;

			if (PanelManager.Instance.nScoreWeek < 0)
				PanelManager.Instance.nScoreWeek = 0;

			// updateScore saves and reports the lowered score; updateTimer then replaces this
			// coroutine with a full countdown.
			updateScore ();
			updateTimer ();
		}
	}


	//Event callback
	public void onClickGeneralLineCard (GameObject obj)
	{
		// Tapping a video card in normal mode plays the rewarded ad when one is loaded; card and
		// ads type are stored first so processRewarded can find them afterwards.
		SoundManager.ME.SND_PlayBtn ();

        if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL && obj.GetComponent<CardItem>().cardSpecial == Global.CARD_SPECIAL_VIDEO) {
            if (rewardBasedVideo.IsLoaded ()) {
				videoCardObj = obj;
                ads_type = Global.ADS_TYPE_VIDEO_CARD;
				rewardBasedVideo.Show ();
			}
		}
	}


	void processAfterVideoCard ()
	{
		// After a video reward the card takes the number of the card below it, making an equal
		// pair that checkLineStatus merges. Nothing happens if the card is gone, is no longer a
		// video card, or sits at index 0 or 1, where no real card lies below.
		if (videoCardObj == null) {
			return;
		}

		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL && videoCardObj.GetComponent<CardItem> ().cardSpecial == Global.CARD_SPECIAL_VIDEO) {
			List<GameObject> lineObjList = CardLineList [videoCardObj.GetComponent<CardItem> ().cardLine];
			int listCnt = lineObjList.Count;
			for (int i = 0; i < listCnt; i++) {
				GameObject cardObj = lineObjList [i];
				if (cardObj == videoCardObj) {
					if (i == 1 || i == 0)
						return;
					// A video card showing 4 above a 32 becomes 32, and the check then merges the
					// two into 64.
					updateNumberOfLineCard (videoCardObj, lineObjList [i - 1].GetComponent<CardItem> ().cardNumber);
					StartCoroutine(checkLineStatus (videoCardObj.GetComponent<CardItem> ().cardLine));
					break;
				}
			}
		}
	}


	void  updateNumberOfLineCard (GameObject target, int number)
	{
		// Changes a line card's number and redraws it: the number sprite, or for a video card the
		// video sprite with its number label, and in challenge the Frozen and Fire overlays
		// matching cardFrozen.
		target.GetComponent<UISprite> ().spriteName = string.Empty + number;
		target.GetComponent<CardItem> ().cardNumber = number;

		if  (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL && target.GetComponent<CardItem> ().cardSpecial == Global.CARD_SPECIAL_VIDEO) {
			target.GetComponent<UISprite> ().spriteName = "Video_Card";
			target.GetComponent<CardItem> ().cardSpecial = Global.CARD_SPECIAL_VIDEO;
			TransformUtils.GetChild<Transform> (target.transform, "numberLB").gameObject.SetActive (true);
			TransformUtils.GetChild<Transform> (target.transform, "numberLB").gameObject.GetComponent<UILabel> ().text = string.Empty + target.GetComponent<CardItem> ().cardNumber;
			TransformUtils.GetChild<Transform> (target.transform, "numberLB").gameObject.GetComponent<UILabel> ().depth = target.GetComponent<UISprite> ().depth + 1;
		}

		if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			if (target.GetComponent<CardItem> ().cardFrozen == 0) {
				TransformUtils.GetChild<Transform> (target.transform, "Frozen").gameObject.SetActive (false);
				TransformUtils.GetChild<Transform> (target.transform, "Fire").gameObject.SetActive (false);
			} else if (target.GetComponent<CardItem> ().cardFrozen == 1) {
				TransformUtils.GetChild<Transform> (target.transform, "Frozen").gameObject.SetActive (true);
				TransformUtils.GetChild<Transform> (target.transform, "Frozen").gameObject.GetComponent<UISprite> ().depth = target.GetComponent<UISprite> ().depth + 1;
				TransformUtils.GetChild<Transform> (target.transform, "Fire").gameObject.SetActive (false);
			} else if (target.GetComponent<CardItem> ().cardFrozen == 2) {
				TransformUtils.GetChild<Transform> (target.transform, "Fire").gameObject.SetActive (true);
				TransformUtils.GetChild<Transform> (target.transform, "Fire").gameObject.GetComponent<UISprite> ().depth = target.GetComponent<UISprite> ().depth + 1;
				TransformUtils.GetChild<Transform> (target.transform, "Frozen").gameObject.SetActive (false);
			}
		}
	}


	void  removeHalfNormalGame ()
	{
		// Second-chance clean-up: removes up to four top cards from each line, never the
		// placeholder. A line of placeholder plus six cards keeps two cards; one with three cards
		// is emptied down to the placeholder.
		for (int i = 0; i < 4; i++) {
			List<GameObject> lineObjList = CardLineList [i];

			int lastIndex = lineObjList.Count - 1;
			int nCnt = 0;
			while (lastIndex > 0) {
				GameObject cardObj = lineObjList [lastIndex];
				DestroyImmediate(cardObj);
				lineObjList.RemoveAt (lastIndex);
				lastIndex = lineObjList.Count - 1;

				nCnt++;
				if (nCnt >= 4)
					break;
			}
		}
	}


	public void onNewCardDragEnd (GameObject card)
	{
		// Drag released away from a valid target: the card snaps back to its slot with its
		// collider on.
		SoundManager.ME.SND_PlayCancel ();

		int posIndex = card.GetComponent<CardItem> ().posIndex;
		card.transform.localPosition = newCardsPos [posIndex].localPosition;
        card.GetComponent<BoxCollider>().enabled = true;
	}


	public void  addCardLine (GameObject lineCard, GameObject newCard)
	{
		// Drop of an incoming card on a line: its number and marks go to createLineCard. On
		// success the dragged card is destroyed, which empties the front slot for updateNewCards,
		// and the merge check starts; on refusal the card goes back.
		SoundManager.ME.SND_PlayCardput ();

		int lineIndex = lineCard.GetComponent<CardItem> ().cardLine;
		int number = newCard.GetComponent<CardItem> ().cardNumber;
		int goldMark = newCard.GetComponent<CardItem> ().cardGold;
		int frozenMark = newCard.GetComponent<CardItem> ().cardFrozen;
		int cardSpecial = newCard.GetComponent<CardItem> ().cardSpecial;
		bool result = createLineCard (lineIndex, number, goldMark, frozenMark, cardSpecial);
		if (result) {
			DestroyImmediate (newCard);
            StartCoroutine(checkLineStatus (lineIndex));
		} else {
			onNewCardDragEnd (newCard);
		}
	}


	IEnumerator checkLineStatus (int lineIndex)
	{
		// Resolves the board after a change. It lays out all lines, then for each line repeats
		// until no equal neighbours remain: find the highest equal pair, merge down the chain
		// doubling the lower card, score it, and clear the line when 2048 appears. It then saves,
		// checks the level target in normal mode, and deals unless the level is won. All four
		// lines are scanned whatever lineIndex is passed.
		yield return new WaitForSeconds (0.15f);

		// Lays every card at its slot with depth and posIndex matching its list index before any
		// merge.
		for (int i = 0; i < 4; i++) {
			List<GameObject> lineObjList = CardLineList [i];
			Transform [] linePosList = CardLinePos [i];

			int listCnt = lineObjList.Count;
			for (int j = 1; j < listCnt; j++) {
				// Cards past LINE_MAX_CARD share the last slot position, where a matching card
				// lands on a full line.
				if (j > Global.LINE_MAX_CARD) {
					lineObjList [j].transform.localPosition = linePosList[Global.LINE_MAX_CARD].localPosition;
				} else {
					lineObjList [j].transform.localPosition = linePosList[j].localPosition;
				}

				lineObjList [j].GetComponent<UISprite> ().depth = Global.GENERAL_CARD_DEPTH + j;
				lineObjList [j].GetComponent<CardItem> ().posIndex = j;
				TransformUtils.GetChild<Transform> (lineObjList [j].transform, "numberLB").gameObject.GetComponent<UILabel> ().depth = lineObjList [j].GetComponent<UISprite> ().depth + 1;
				TransformUtils.GetChild<Transform> (lineObjList [j].transform, "Coin").gameObject.GetComponent<UISprite> ().depth = lineObjList [j].GetComponent<UISprite> ().depth + 1;
				TransformUtils.GetChild<Transform> (lineObjList [j].transform, "Frozen").gameObject.GetComponent<UISprite> ().depth = lineObjList [j].GetComponent<UISprite> ().depth + 1;
				TransformUtils.GetChild<Transform> (lineObjList [j].transform, "Fire").gameObject.GetComponent<UISprite> ().depth = lineObjList [j].GetComponent<UISprite> ().depth + 1;
			}
		}

		bool isChangeScore = false;
        for (int i = 0; i < 4; i++)
        {
			bool isSameCard = false;
				
			// Repeats on the same line while a merge happened, because a doubled card can now
			// equal its new neighbour.
			do {
				isSameCard = false;

				List<GameObject> lineObjList = CardLineList [i];
				Transform [] linePosList = CardLinePos [i];

				int nListCnt = lineObjList.Count;
				for (int j = 1; j < nListCnt; j++) {
					if (j > Global.LINE_MAX_CARD) {
						lineObjList [j].transform.localPosition = linePosList[Global.LINE_MAX_CARD].localPosition;
					} else {
						lineObjList [j].transform.localPosition = linePosList[j].localPosition;
					}

					lineObjList [j].GetComponent<UISprite> ().depth = Global.GENERAL_CARD_DEPTH + j;
					lineObjList [j].GetComponent<CardItem> ().posIndex = j;
					TransformUtils.GetChild<Transform> (lineObjList [j].transform, "numberLB").gameObject.GetComponent<UILabel> ().depth = lineObjList [j].GetComponent<UISprite> ().depth + 1;
					TransformUtils.GetChild<Transform> (lineObjList [j].transform, "Coin").gameObject.GetComponent<UISprite> ().depth = lineObjList [j].GetComponent<UISprite> ().depth + 1;
					TransformUtils.GetChild<Transform> (lineObjList [j].transform, "Frozen").gameObject.GetComponent<UISprite> ().depth = lineObjList [j].GetComponent<UISprite> ().depth + 1;
					TransformUtils.GetChild<Transform> (lineObjList [j].transform, "Fire").gameObject.GetComponent<UISprite> ().depth = lineObjList [j].GetComponent<UISprite> ().depth + 1;
				}

				int lastIndex = 0;
				// Searches from the top down to index 2, so the pair found is the highest one;
				// index 1 is compared as the lower card but the placeholder never is.
				for (int j = nListCnt - 1; j > 1; j--) {
					if (lineObjList [j].GetComponent<CardItem> ().cardNumber == lineObjList [j - 1].GetComponent<CardItem> ().cardNumber) {
						isSameCard = true;

						lastIndex = j;
						break;
					}
				}

				if (isSameCard) {
					int mergeNumber = 0;
					// cardCnt counts the cards joined in this chain, starting at 1 for the card
					// they all merge into.
					int cardCnt = 1;
					while (lastIndex > 1) {
						if (lineObjList [lastIndex].GetComponent<CardItem> ().cardNumber == lineObjList [lastIndex - 1].GetComponent<CardItem> ().cardNumber) {
							mergeNumber = lineObjList [lastIndex].GetComponent<CardItem> ().cardNumber;
							cardCnt++;
							GameObject obj = lineObjList [lastIndex];
							obj.GetComponent<Animator> ().enabled = true;
							obj.GetComponent<Animator> ().Play ("Summing");

							SoundManager.ME.SND_PlayCardBreak ();

							GameObject multieffObj = NGUITools.AddChild (obj.transform.parent.gameObject, multiEff);
							multieffObj.transform.localPosition = obj.transform.localPosition + new Vector3 (100.0f, 100.0f, 0.0f);
							multieffObj.GetComponent<UILabel> ().depth = obj.GetComponent<UISprite> ().depth + 5;
							// Shows the running multiplier, one less than cardCnt: x 1 for the
							// first pair.
							multieffObj.GetComponent<UILabel> ().text = "x " + (cardCnt - 1);
							multieffObj.SetActive (true);
							multieffObj.GetComponent<TweenAlpha> ().ResetToBeginning ();
							multieffObj.GetComponent<TweenAlpha> ().PlayForward ();

							// Lets the merge animation and effect play before the upper card is
							// destroyed.
							yield return new WaitForSeconds (0.15f);

							// Two coins of the same colour pay one coin of that colour and the
							// lower card loses its mark; with different colours or a single mark
							// nothing is paid here and the upper card's mark is destroyed with it.
							if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL && TransformUtils.GetChild<Transform> (obj.transform, "Coin").gameObject.activeSelf && TransformUtils.GetChild<Transform> (lineObjList [lastIndex - 1].transform, "Coin").gameObject.activeSelf) {
								if (TransformUtils.GetChild<Transform> (obj.transform, "Coin").gameObject.GetComponent<UISprite> ().spriteName.Equals ("gold") && TransformUtils.GetChild<Transform> (lineObjList [lastIndex - 1].transform, "Coin").gameObject.GetComponent<UISprite> ().spriteName.Equals ("gold")) {
									PanelManager.Instance.nGold++;
									GoldLB.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nGold;
									TransformUtils.GetChild<Transform> (lineObjList [lastIndex - 1].transform, "Coin").gameObject.SetActive (false);
									lineObjList [lastIndex - 1].GetComponent<CardItem> ().cardGold = 0;
									GoldLB.GetComponent<TweenScale> ().ResetToBeginning ();
									GoldLB.GetComponent<TweenScale> ().PlayForward ();
								} else if (TransformUtils.GetChild<Transform> (obj.transform, "Coin").gameObject.GetComponent<UISprite> ().spriteName.Equals ("silver") && TransformUtils.GetChild<Transform> (lineObjList [lastIndex - 1].transform, "Coin").gameObject.GetComponent<UISprite> ().spriteName.Equals ("silver")) {
									PanelManager.Instance.nSilver++;
									SilverLB.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nSilver;
									TransformUtils.GetChild<Transform> (lineObjList [lastIndex - 1].transform, "Coin").gameObject.SetActive (false);
									lineObjList [lastIndex - 1].GetComponent<CardItem> ().cardGold = 0;
									SilverLB.GetComponent<TweenScale> ().ResetToBeginning ();
									SilverLB.GetComponent<TweenScale> ().PlayForward ();
								}
							}

							// The upper card is removed before lastIndex − 1 is read; after
							// RemoveAt that index still holds the lower card, which becomes the
							// new top.
							DestroyImmediate (obj);
							lineObjList.RemoveAt (lastIndex);

							int number = lineObjList [lastIndex - 1].GetComponent<CardItem> ().cardNumber;
							// A merge clears a frozen or fire mark on the surviving card;
							// updateNumberOfLineCard then hides its overlays.
							lineObjList [lastIndex - 1].GetComponent<CardItem> ().cardFrozen = 0;
							updateNumberOfLineCard (lineObjList [lastIndex - 1], number * 2);
						
							lastIndex--;
						} else if (lineObjList [lastIndex].GetComponent<CardItem> ().cardNumber == 2048) {
							
							PanelManager.Instance.n2048Cnt++;
							L2048LB.GetComponent<UILabel>().text = "X " + PanelManager.Instance.n2048Cnt;

							PanelManager.Instance.nGold += 2;
							GoldLB.GetComponent<UILabel> ().text = "× " + PanelManager.Instance.nGold;

							if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
								PanelManager.Instance.nBalance += 3;
								BalanceLB.GetComponent<UILabel> ().text = "× " + PanelManager.Instance.nBalance;
							} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
								PanelManager.Instance.nSilver += 3;
								BalanceLB.GetComponent<UILabel> ().text = "× " + PanelManager.Instance.nSilver;
								SilverLB.GetComponent<UILabel>().text = string.Empty + PanelManager.Instance.nSilver;
							}

							StartCoroutine (animateBalanceLabel ());

							int removeIndex = lineObjList.Count - 1;
							int nFirst = 0;
							while (removeIndex > 0) {
								GameObject secondObj = lineObjList [removeIndex];

								secondObj.GetComponent<Animator> ().enabled = true;
								secondObj.GetComponent<Animator> ().Play ("Summing");
								if (nFirst == 0) {
									GameObject cardBreakEffObj = NGUITools.AddChild (secondObj.transform.parent.gameObject, cardBreakEff);
									cardBreakEffObj.transform.localPosition = secondObj.transform.localPosition;
									cardBreakEffObj.SetActive (true);

									SoundManager.ME.SND_PlayCardBreak ();
									nFirst = 1;
								}

								if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL && TransformUtils.GetChild<Transform> (secondObj.transform, "Coin").gameObject.activeSelf) {
									if (TransformUtils.GetChild<Transform> (secondObj.transform, "Coin").gameObject.GetComponent<UISprite> ().spriteName.Equals ("gold")) {
										PanelManager.Instance.nGold++;
										GoldLB.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nGold;
										GoldLB.GetComponent<TweenScale> ().ResetToBeginning ();
										GoldLB.GetComponent<TweenScale> ().PlayForward ();
									} else if (TransformUtils.GetChild<Transform> (secondObj.transform, "Coin").gameObject.GetComponent<UISprite> ().spriteName.Equals ("silver")) {
										PanelManager.Instance.nSilver++;
										SilverLB.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nSilver;
										SilverLB.GetComponent<TweenScale> ().ResetToBeginning ();
										SilverLB.GetComponent<TweenScale> ().PlayForward ();
									}
								}

								DestroyImmediate (secondObj);
								lineObjList.RemoveAt (removeIndex);

								removeIndex = lineObjList.Count - 1;
							}

							// The line is now empty; a merge score from earlier in this chain is
							// added by the block after the loop.
							break;
						} else {
							// The chain ended on an unequal pair: it is scored here and
							// mergeNumber reset, so the block after the loop does not add it
							// again.
							if (mergeNumber != 0) {
								// Chain score: 2m + 2m × cardCnt / LINE_MAX_CARD + 2m × (1 + level
								// / 100), times 1 + 0.01 × (2048 count + 1), truncated. For m = 8,
								// cardCnt 2, level 1 and no 2048s: 16 + 32 / LINE_MAX_CARD +
								// 16.16, then × 1.01.
								float nMergeScore = (mergeNumber + mergeNumber) + (mergeNumber + mergeNumber) * ((float)cardCnt / Global.LINE_MAX_CARD) +  (mergeNumber + mergeNumber) * (1.0f + PanelManager.Instance.nLevel / 100.0f);
								nMergeScore *= (1.0f + 0.01f * (PanelManager.Instance.n2048Cnt + 1));

								if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
									PanelManager.Instance.nScore = PanelManager.Instance.nScore + (int)nMergeScore;
								} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
									PanelManager.Instance.nScoreWeek = PanelManager.Instance.nScoreWeek + (int)nMergeScore;
								}
								isChangeScore = true;
								mergeNumber = 0;
							}

							break;
						}
					}

					// Reached when the chain ran down to index 1 or stopped at a 2048, where the
					// loop exits without the scoring branch.
					if (mergeNumber != 0) {
						float nMergeScore = (mergeNumber + mergeNumber) + (mergeNumber + mergeNumber) * ((float)cardCnt / Global.LINE_MAX_CARD) +  (mergeNumber + mergeNumber) * (1.0f + PanelManager.Instance.nLevel / 100.0f);
						nMergeScore *= (1.0f + 0.01f * (PanelManager.Instance.n2048Cnt + 1));
						if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
							PanelManager.Instance.nScore = PanelManager.Instance.nScore + (int)nMergeScore;
						} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
							PanelManager.Instance.nScoreWeek = PanelManager.Instance.nScoreWeek + (int)nMergeScore;
						}

						isChangeScore = true;
					}

					// The merge loop never treats index 1 as the upper card, so a chain that
					// produces 2048 on the bottom card is cleared here with the same rewards, its
					// own coin included.
					if (lineObjList.Count >= 2 && lineObjList [1].GetComponent<CardItem> ().cardNumber == 2048) {
						GameObject obj = lineObjList [1];
						obj.GetComponent<Animator> ().enabled = true;
						obj.GetComponent<Animator> ().Play ("Summing");
						GameObject effectObj = NGUITools.AddChild (obj.transform.parent.gameObject, cardBreakEff);
						effectObj.transform.localPosition = obj.transform.localPosition;
						effectObj.SetActive (true);

						SoundManager.ME.SND_PlayCardBreak ();

						yield return new WaitForSeconds (0.15f);

						if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL && TransformUtils.GetChild<Transform> (obj.transform, "Coin").gameObject.activeSelf) {
							if (TransformUtils.GetChild<Transform> (obj.transform, "Coin").gameObject.GetComponent<UISprite> ().spriteName.Equals ("gold")) {
								PanelManager.Instance.nGold += 1;
								GoldLB.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nGold;
								GoldLB.GetComponent<TweenScale> ().ResetToBeginning ();
								GoldLB.GetComponent<TweenScale> ().PlayForward ();
							} else if (TransformUtils.GetChild<Transform> (obj.transform, "Coin").gameObject.GetComponent<UISprite> ().spriteName.Equals ("silver")) {
								PanelManager.Instance.nSilver += 1;
								SilverLB.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nSilver;
								SilverLB.GetComponent<TweenScale> ().ResetToBeginning ();
								SilverLB.GetComponent<TweenScale> ().PlayForward ();
							}
						}

						DestroyImmediate (obj);
						lineObjList.RemoveAt (1);

						PanelManager.Instance.n2048Cnt++;
						L2048LB.GetComponent<UILabel>().text = "X " + PanelManager.Instance.n2048Cnt;

						PanelManager.Instance.nGold += 2;
						GoldLB.GetComponent<UILabel> ().text = "× " + PanelManager.Instance.nGold;

						if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
							PanelManager.Instance.nBalance += 3;
							BalanceLB.GetComponent<UILabel> ().text = "× " + PanelManager.Instance.nBalance;
						} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
							PanelManager.Instance.nSilver += 3;
							BalanceLB.GetComponent<UILabel> ().text = "× " + PanelManager.Instance.nSilver;
							SilverLB.GetComponent<UILabel>().text = string.Empty + PanelManager.Instance.nSilver;
						}

						StartCoroutine (animateBalanceLabel ());

						int lastIndex1 = lineObjList.Count - 1;
						while (lastIndex1 > 0) {
							obj = lineObjList [lastIndex1];
							obj.GetComponent<Animator> ().enabled = true;
							obj.GetComponent<Animator> ().Play ("Summing");

							if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL && TransformUtils.GetChild<Transform> (obj.transform, "Coin").gameObject.activeSelf) {
								if (TransformUtils.GetChild<Transform> (obj.transform, "Coin").gameObject.GetComponent<UISprite> ().spriteName.Equals ("gold")) {
									PanelManager.Instance.nGold += 1;
									GoldLB.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nGold;
									GoldLB.GetComponent<TweenScale> ().ResetToBeginning ();
									GoldLB.GetComponent<TweenScale> ().PlayForward ();
								} else if (TransformUtils.GetChild<Transform> (obj.transform, "Coin").gameObject.GetComponent<UISprite> ().spriteName.Equals ("silver")) {
									PanelManager.Instance.nSilver += 1;
									SilverLB.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nSilver;
									SilverLB.GetComponent<TweenScale> ().ResetToBeginning ();
									SilverLB.GetComponent<TweenScale> ().PlayForward ();
								}
							}

							DestroyImmediate (obj);
							lineObjList.RemoveAt (lastIndex1);

							lastIndex1 = lineObjList.Count - 1;
						}
					}
				}
			} while(isSameCard);
        }

		// updateScore runs only when a merge scored, so plain placements send no score requests.
		if (isChangeScore) {
			updateScore ();
		}

		PanelManager.Instance.SavePlayerInfo ();

		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			// Level target: FIRST + SPAN × (0 + 1 + … + (level − 1)); level 1 needs FIRST, level 2
			// FIRST + SPAN, level 3 FIRST + 3 × SPAN. Reaching it shows the win window instead of
			// dealing; the deal follows when the level ends.
			int nLevelMax = Global.GAME_LEVEL_SCORE_FIRST;
			for (int i = 0; i < PanelManager.Instance.nLevel; i++) {
				nLevelMax += Global.GAME_LEVEL_SPAN * i;
			}

			if (PanelManager.Instance.nScore >= nLevelMax) {
				fireEff.SetActive (true);
				fireEff.GetComponent<ParticleSystem> ().Play ();

				showNorLvWinWindow ();
			} else {
				updateNewCards(true);
			}
		} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			updateNewCards (true);
		}
	}


	void removeCardsForStart ()
	{
		// Destroys every card above the placeholders and both incoming cards, then empties the
		// position and card lists so initLineCards can rebuild them; the placeholders themselves
		// stay.
		CardLinePos.Clear ();
		for (int i = 0; i < 4; i++) {
			List<GameObject> lineObjList = CardLineList [i];
			while (lineObjList.Count > 1) {
				DestroyImmediate (lineObjList [lineObjList.Count - 1]);
				lineObjList.RemoveAt (lineObjList.Count - 1);
			}
		}
		CardLineList.Clear ();

		if (newCards [0] != null) {
			DestroyImmediate (newCards [0]);
		}

		if (newCards [1] != null) {
			DestroyImmediate (newCards [1]);
		}
	}


	void processGameFailed ()
	{
		// Ends the game after a loss: clears board and history, deletes the mode's save slot so
		// the game cannot be resumed, and returns to the start window.
		removeCardsForStart ();
		HistoryData.HistoryList.Clear();
		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			if (PanelManager.Instance.IsExistKifuData (Global.GAME_SLOT_NORMAL)) {
				EVNEVAN.AutuSave.Swtich_SaveData.GetSlot (Global.GAME_SLOT_NORMAL, true).Delete ();
			}
		} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			if (PanelManager.Instance.IsExistKifuData (Global.GAME_SLOT_CHALLENGE)) {
				EVNEVAN.AutuSave.Swtich_SaveData.GetSlot (Global.GAME_SLOT_CHALLENGE, true).Delete ();
			}
		}

		destoryWndAction (WND_LIST.WND_StartUp);
	}


	bool  checkGameFailed ()
	{
		// True only when every line holds more than LINE_MAX_CARD objects, no top card equals the
		// front card, and the mode's currency is 0. With currency left it pulses the balance label
		// and returns false, since a paid discard or swap is still possible.
		for (int i = 0; i < 4; i++) {
			List<GameObject> lineObjList = CardLineList [i];
			if (lineObjList.Count <= Global.LINE_MAX_CARD)
				return false;

			int lastIndex = lineObjList.Count - 1;
			if (lineObjList[lastIndex].GetComponent<CardItem>().cardNumber == newCards [1].GetComponent<CardItem>().cardNumber) {
				return false;
			}
		}

		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			if (PanelManager.Instance.nBalance > 0) {
				StartCoroutine (animateBalanceLabel ());
				return false;
			}
		} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			if (PanelManager.Instance.nSilver > 0) {
				StartCoroutine (animateBalanceLabel ());
				return false;
			}
		}

		return true;
	}


	void processLevelEnd (bool bContinue = true)
	{
		// Advances a level: clears history, pays 1 silver plus 1 gold on levels divisible by 10,
		// saves, reports the score, and in normal mode continues with the same board and score.
		HistoryData.HistoryList.Clear();
		PanelManager.Instance.nLevel++;
		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			LevelBarLB.GetComponent<UILabel> ().text = "Level   " + PanelManager.Instance.nLevel;
		} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			LevelBarLB.GetComponent<UILabel> ().text = "Challenge";
		}

		PanelManager.Instance.nSilver++;
		SilverLB.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nSilver;

		// Reaching level 10 or 20 pays the gold coin; level 11 does not.
		if (PanelManager.Instance.nLevel % 10 == 0) {
			PanelManager.Instance.nGold++;
			GoldLB.GetComponent<TweenScale> ().ResetToBeginning ();
			GoldLB.GetComponent<TweenScale> ().PlayForward ();
		}
		GoldLB.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nGold;

		PanelManager.Instance.SavePlayerInfo ();

		OnSendScoreToBackend ();

		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			initGame (Global.GAME_INIT_TYPE_CONTINUE);
		}
	}


	void processChallengeAgain ()
	{
		// Restarts the challenge from scratch; the 10 gold fee is taken by
		// onClickAgain_ChallengeLoseWin before this runs.
		removeCardsForStart ();
		HistoryData.HistoryList.Clear();
		initGame (Global.GAME_INIT_TYPE_NEW);
	}


	void restartNormalGame ()
	{
		// Normal restart after a loss; an empty balance is refilled to 3 so the new game starts
		// with paid actions available.
		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			removeCardsForStart ();
			HistoryData.HistoryList.Clear();
			if (PanelManager.Instance.nBalance == 0)
				PanelManager.Instance.nBalance = 3;
			initGame (Global.GAME_INIT_TYPE_NEW);
		}
	}


	IEnumerator animateDollarBtn()
	{
		// Pulses the shop button between scale 1 and 3 every half second for three seconds, then
		// stops the tween and restores scale 1.
		DollarBtn.GetComponent<TweenScale>().from = new Vector3 (1.0f, 1.0f, 1.0f);
		DollarBtn.GetComponent<TweenScale>().to = new Vector3 (3.0f, 3.0f, 3.0f);
		DollarBtn.GetComponent<TweenScale>().duration = 0.5f;
		DollarBtn.GetComponent<TweenScale>().style = UITweener.Style.PingPong;
		DollarBtn.GetComponent<TweenScale> ().ResetToBeginning ();
		DollarBtn.GetComponent<TweenScale> ().PlayForward ();

		yield return new WaitForSeconds (3f);

		DollarBtn.GetComponent<TweenScale>().enabled = false;
		DollarBtn.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
	}


	IEnumerator animateBalanceLabel()
	{
		// Replays the balance pulse for three seconds, then stops it and restores scale 1.
		BalanceLB.GetComponent<TweenScale> ().ResetToBeginning ();
		BalanceLB.GetComponent<TweenScale> ().PlayForward ();

		yield return new WaitForSeconds (3f);

		BalanceLB.GetComponent<TweenScale>().enabled = false;
		BalanceLB.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
	}


	IEnumerator loadUserPhoto()
	{
		// Downloads an image with WWW and, once the request completes, shows its texture on the
		// how-to-play object.
		string url = "http://www.puzzle-site.example/lang/en.jpg";
		url = "https://www.gstatic.com/webp/gallery/1.jpg";
		WWW www = new WWW(url);

		yield return www;

		howToPlayObj.GetComponent<UITexture> ().mainTexture = www.texture;
	}


	// Btn
	void gotoShop()
	{
		// Opens the shop with the back flag set.
		destoryWndAction (WND_LIST.WND_SHOP, true);
	}


	void checkFailedGameByBtn ()
	{
		// Run after a refused or paid action, since an empty balance may leave no move.
		if (checkGameFailed ()) {
			if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
				showNorLvLosWindow ();
			} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
				showChallengeLosWindow ();
			}
		}
	}


	public void  onClickDiscard (GameObject card)
	{
		// Discard of the front card for one balance (normal) or one silver (challenge). Refusals
		// snap the card back and may open the lose window. Discard, swap and undo share
		// nChalRycleSilverCnt, which blocks them in challenge after 50 uses.
		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			if (PanelManager.Instance.nBalance < 1) {
				onNewCardDragEnd (card);

                PopupMsgManager.OnShowPopupWindow (IDM_ASK_WATCHVIDEO, 1f, 0, 0);

				checkFailedGameByBtn ();

				return;
			}
		} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			if (PanelManager.Instance.nSilver < 1) {
				onNewCardDragEnd (card);

                PopupMsgManager.OnShowPopupWindow (IDM_NO_SILVER, 1f, 0, 0);

				checkFailedGameByBtn ();

				return;
			}

			if (PanelManager.Instance.nChalRycleSilverCnt >= 50) {
				onNewCardDragEnd (card);

				PopupMsgManager.OnShowPopupWindow (IDM_LIMITED_CHAL_DISCARD, 1f, 0, 0);

				checkFailedGameByBtn ();

				return;
			}

			PanelManager.Instance.nChalRycleSilverCnt++;
		}

		// The queued card moves to the front as in updateNewCards, and a new queued card is made.
		DestroyImmediate (card);

		newCards [1] = newCards [0];
		newCards [1].transform.localPosition = newCardsPos [1].localPosition;
		newCards [1].GetComponent<UISprite> ().depth = Global.NEW_CARD_DEPTH + 5;
		newCards [1].GetComponent<CardItem> ().posIndex = 1;
		newCards [1].GetComponent<BoxCollider> ().enabled = true;
		TransformUtils.GetChild<Transform> (newCards [1].transform, "Coin").gameObject.GetComponent<UISprite> ().depth = newCards [1].GetComponent<UISprite> ().depth + 1;
		TransformUtils.GetChild<Transform> (newCards [1].transform, "Frozen").gameObject.GetComponent<UISprite> ().depth = newCards [1].GetComponent<UISprite> ().depth + 1;
		TransformUtils.GetChild<Transform> (newCards [1].transform, "Fire").gameObject.GetComponent<UISprite> ().depth = newCards [1].GetComponent<UISprite> ().depth + 1;
		TransformUtils.GetChild<Transform> (newCards [1].transform, "numberLB").gameObject.GetComponent<UILabel> ().depth = newCards [1].GetComponent<UISprite> ().depth + 1;

		int nIndex = UnityEngine.Random.Range (0, 6);
        newCards[0] = createNewCard(Global.Number_Array[nIndex], 0, Global.NEW_CARD_DEPTH);
		newCards [0].GetComponent<BoxCollider> ().enabled = false;

		// The snapshot holds the board after the discard; HistoryClass stores no balance or
		// silver, so undo does not refund the charge below.
		updateHistory ();

		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			PanelManager.Instance.nBalance--;
			if (PanelManager.Instance.nBalance < 0)
				PanelManager.Instance.nBalance = 0;
			BalanceLB.GetComponent<UILabel> ().text = "× " + PanelManager.Instance.nBalance;
		} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			PanelManager.Instance.nSilver--;
			if (PanelManager.Instance.nSilver < 0)
				PanelManager.Instance.nSilver = 0;
			BalanceLB.GetComponent<UILabel> ().text = "× " + PanelManager.Instance.nSilver;
			updateTopCoinUI ();
		}

		PanelManager.Instance.SavePlayerInfo ();

		checkFailedGameByBtn ();
	}


	public void  onClickSwip ()
	{
		// Swaps the two incoming cards for one balance or silver: positions, depths, indexes and
		// colliders are exchanged, then the array entries, so newCards[1] is again the front card.
		SoundManager.ME.SND_PlayBtn ();

		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			if (PanelManager.Instance.nBalance < 1) {
                PopupMsgManager.OnShowPopupWindow (IDM_ASK_WATCHVIDEO, 1f, 0, 0);

				checkFailedGameByBtn ();

				return;
			}
		} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			if (PanelManager.Instance.nSilver < 1) {
                PopupMsgManager.OnShowPopupWindow (IDM_NO_SILVER, 1f, 0, 0);

				checkFailedGameByBtn ();

				return;
			}

			if (PanelManager.Instance.nChalRycleSilverCnt >= 50) {

				PopupMsgManager.OnShowPopupWindow (IDM_LIMITED_CHAL_DISCARD, 1f, 0, 0);

				checkFailedGameByBtn ();

				return;
			}

			PanelManager.Instance.nChalRycleSilverCnt++;
		}

		// Keeps the queued position before the front position is copied over it.
		Vector3 swip_temp = newCards [0].transform.localPosition;

		newCards [0].transform.localPosition = newCards [1].transform.localPosition;
		newCards [0].GetComponent<UISprite> ().depth = Global.NEW_CARD_DEPTH + 5;
		newCards [0].GetComponent<CardItem> ().posIndex = 1;
		newCards [0].GetComponent<BoxCollider> ().enabled = true;
		TransformUtils.GetChild<Transform> (newCards [0].transform, "Coin").gameObject.GetComponent<UISprite> ().depth = newCards [0].GetComponent<UISprite> ().depth + 1;
		TransformUtils.GetChild<Transform> (newCards [0].transform, "Frozen").gameObject.GetComponent<UISprite> ().depth = newCards [1].GetComponent<UISprite> ().depth + 1;
		TransformUtils.GetChild<Transform> (newCards [0].transform, "Fire").gameObject.GetComponent<UISprite> ().depth = newCards [1].GetComponent<UISprite> ().depth + 1;
		TransformUtils.GetChild<Transform> (newCards [0].transform, "numberLB").gameObject.GetComponent<UILabel> ().depth = newCards [1].GetComponent<UISprite> ().depth + 1;

		newCards [1].transform.localPosition = swip_temp;
		newCards [1].GetComponent<UISprite> ().depth = Global.NEW_CARD_DEPTH;
		newCards [1].GetComponent<CardItem> ().posIndex = 0;
		newCards [1].GetComponent<BoxCollider> ().enabled = false;
		TransformUtils.GetChild<Transform> (newCards [1].transform, "Coin").gameObject.GetComponent<UISprite> ().depth = newCards [1].GetComponent<UISprite> ().depth + 1;
		TransformUtils.GetChild<Transform> (newCards [1].transform, "Frozen").gameObject.GetComponent<UISprite> ().depth = newCards [1].GetComponent<UISprite> ().depth + 1;
		TransformUtils.GetChild<Transform> (newCards [1].transform, "Fire").gameObject.GetComponent<UISprite> ().depth = newCards [1].GetComponent<UISprite> ().depth + 1;
		TransformUtils.GetChild<Transform> (newCards [1].transform, "numberLB").gameObject.GetComponent<UILabel> ().depth = newCards [1].GetComponent<UISprite> ().depth + 1;

		// The array swap after moving restores the meaning of slot 0 as queued and slot 1 as
		// front.
		GameObject temp = newCards [1];
		newCards [1] = newCards [0];
		newCards [0] = temp;

		updateHistory ();

		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			PanelManager.Instance.nBalance--;
			if (PanelManager.Instance.nBalance < 0)
				PanelManager.Instance.nBalance = 0;
			BalanceLB.GetComponent<UILabel> ().text = "× " + PanelManager.Instance.nBalance;
		} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			PanelManager.Instance.nSilver--;
			if (PanelManager.Instance.nSilver < 0)
				PanelManager.Instance.nSilver = 0;
			BalanceLB.GetComponent<UILabel> ().text = "× " + PanelManager.Instance.nSilver;

			updateTopCoinUI ();
		}

		PanelManager.Instance.SavePlayerInfo ();

		checkFailedGameByBtn ();
	}


	public void  onClickReturn ()
	{
		// Undo for one balance or silver; needs at least two history entries, the current snapshot
		// and the one to restore.
		SoundManager.ME.SND_PlayBtn ();

		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			if (PanelManager.Instance.nBalance < 1) {
                PopupMsgManager.OnShowPopupWindow (IDM_ASK_WATCHVIDEO, 1f, 0, 0);

				checkFailedGameByBtn ();

				return;
			}
		} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			if (PanelManager.Instance.nSilver < 1) {
                PopupMsgManager.OnShowPopupWindow (IDM_NO_SILVER, 1f, 0, 0);

				checkFailedGameByBtn ();

				return;
			}

			if (PanelManager.Instance.nChalRycleSilverCnt >= 50) {
				PopupMsgManager.OnShowPopupWindow (IDM_LIMITED_CHAL_DISCARD, 1f, 0, 0);

				checkFailedGameByBtn ();

				return;
			}
		}

		// Checked after the currency tests and before any charge; with a single entry the tap does
		// nothing.
		if (HistoryData.HistoryList.Count <= 1)
			return;

		undoHistoryOneStep ();

		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			PanelManager.Instance.nBalance--;
			if (PanelManager.Instance.nBalance < 0)
				PanelManager.Instance.nBalance = 0;
			BalanceLB.GetComponent<UILabel> ().text = "× " + PanelManager.Instance.nBalance;
		} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			PanelManager.Instance.nSilver--;
			if (PanelManager.Instance.nSilver < 0)
				PanelManager.Instance.nSilver = 0;
			// Undo counts toward the challenge limit after acting, while discard and swap count
			// before.
			PanelManager.Instance.nChalRycleSilverCnt++;
			BalanceLB.GetComponent<UILabel> ().text = "× " + PanelManager.Instance.nSilver;
			updateTopCoinUI ();
		}
		PanelManager.Instance.SavePlayerInfo ();

		checkFailedGameByBtn ();
	}


	public void  onClickDollar ()
	{
		SoundManager.ME.SND_PlayBtn ();
		destoryWndAction (WND_LIST.WND_SHOP, true);
	}


	public void onClickLoginScreen ()
	{
		SoundManager.ME.SND_PlayBtn ();
		destoryWndAction (WND_LIST.WND_Login, true);
	}


	public void onClickLeaderBoard ()
	{
		SoundManager.ME.SND_PlayBtn ();
		destoryWndAction (WND_LIST.WND_LeaderBoard, true);
	}


	public void  onClickMenu ()
	{
		SoundManager.ME.SND_PlayBtn ();

		if (isMenu) {
			MenuBtn.GetComponent<UISprite> ().spriteName = "close";
			MenuPart.SetActive (true);
			isMenu = false;
		} else if (!isMenu) {
			MenuBtn.GetComponent<UISprite> ().spriteName = "Menu";
			MenuPart.SetActive (false);
			isMenu = true;
		}
	}


	public void  onClickHowtoPlay ()
	{
		// Pauses the challenge countdown while the how-to-play video is shown.
		SoundManager.ME.SND_PlayBtn ();

		if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			if (Coroutine_GameTimerProc != null) {
				StopCoroutine (Coroutine_GameTimerProc);
			}
		}

		howToPlayObj.SetActive (true);

		StartCoroutine (playVideo ());
	}


	public void  onClickCloseHowtoPlay ()
	{
		// Starts a new GameTimerProc without resetting nCurrentTime, so the countdown continues
		// where it paused.
		SoundManager.ME.SND_PlayBtn ();

		if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			if (Coroutine_GameTimerProc != null) {
				StopCoroutine (Coroutine_GameTimerProc);
			}

			Coroutine_GameTimerProc = StartCoroutine (GameTimerProc ());
		}

		howToPlayObj.SetActive (false);

		if(videoPlayer != null)
			videoPlayer.Stop ();
	}


	public void onClickBackBtn ()
	{
		SoundManager.ME.SND_PlayBtn ();

		// Asks for confirmation; the answer comes back to OnClick_MessageControl with
		// MESSAGE_MRC_END_GAME.
		MessageControl.OnShowWindow (IDM_END_GAME, MESSAGE_TYPE.MSG_TYPE_MRC, MESSAGE_MRC_END_GAME, this);
	}


	public void onClickWatchVideo ()
	{
		SoundManager.ME.SND_PlayBtn ();

        // Limits: the per-game video count against 10000, and no video while the balance is 20 or
        // more; without a loaded ad the tap does nothing.
        if (PanelManager.Instance.nWatchVideoCnt >= 10000) {
            PopupMsgManager.OnShowPopupWindow(IDM_LIMITED_WATCHVIDEO, 1f, 0, 0);
            return;
        }

		if (PanelManager.Instance.nBalance >= 20) {
			PopupMsgManager.OnShowPopupWindow (IDM_LIMITED_WATCHVIDEO_1, 1f, 0, 0);
			return;
		}

        if (rewardBasedVideo.IsLoaded ())
        {
            ads_type = Global.ADS_TYPE_WATCH_VIDEO_BTN;
            rewardBasedVideo.Show ();
        }
	}


	public void onClickSndBtn ()
	{
		SoundManager.ME.SND_PlayBtn ();

		// Toggles nSndVolum between 1 and 0 with the matching icon, then applies and saves it.
		if (PanelManager.Instance.nSndVolum == 1) {
			PanelManager.Instance.nSndVolum = 0;
			SndBtn.GetComponent<UISprite> ().spriteName = "sound_mute";
		} else if (PanelManager.Instance.nSndVolum == 0) {
			PanelManager.Instance.nSndVolum = 1;
			SndBtn.GetComponent<UISprite> ().spriteName = "sound";
		}

		SoundManager.ME.updateVolum ();
		PanelManager.Instance.SavePlayerInfo ();
	}


	void updateHistory ()
	{
		// Appends a snapshot of the game to HistoryData and writes the whole stack to the mode's
		// save slot. It records each line card, both incoming cards, scores and counters, and in
		// challenge the timer state; both newCards slots must exist.
		HistoryClass historyObj = new HistoryClass ();
		for (int i = 0; i < 4; i++) {
			List<GameObject> lineObjList = CardLineList [i];
			List<HistoryCardItem> historyCardList = historyObj.CardLineList [i];
			for (int j = 0; j < lineObjList.Count; j++) {
				HistoryCardItem card = new HistoryCardItem ();
				card.cardNumber = lineObjList [j].GetComponent<CardItem> ().cardNumber;
				card.cardType = lineObjList [j].GetComponent<CardItem> ().cardType;
				card.posIndex = lineObjList [j].GetComponent<CardItem> ().posIndex;
				card.cardLine = lineObjList [j].GetComponent<CardItem> ().cardLine;
				card.cardGold = lineObjList [j].GetComponent<CardItem> ().cardGold;
				card.cardFrozen = lineObjList [j].GetComponent<CardItem> ().cardFrozen;
				card.cardSpecial = lineObjList [j].GetComponent<CardItem> ().cardSpecial;

				historyCardList.Add (card);
			}
		}

		historyObj.scoreNormal = PanelManager.Instance.nScore;
		historyObj.scoreWeek = PanelManager.Instance.nScoreWeek;
		historyObj.nVideoCardRate = nVideoCardRate;

		historyObj.n2048Cnt = PanelManager.Instance.n2048Cnt;
		historyObj.nWatchVideoCnt = PanelManager.Instance.nWatchVideoCnt;
		historyObj.nWeeklyLimitedTime = PanelManager.Instance.nWeeklyLimitedTime;
		historyObj.isFirstNormalLose = isFirstNormalLose;
		historyObj.nChalRycleSilverCnt = PanelManager.Instance.nChalRycleSilverCnt;

		// Timer fields are stored only in challenge mode.
		if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			historyObj.nTimeValue = nTimeValue;
			historyObj.nTimeSpare = nTimeSpare;
			historyObj.nCurrentTime = nCurrentTime;
		}

		historyObj.newCards [0].cardNumber = newCards [0].GetComponent<CardItem> ().cardNumber;
		historyObj.newCards [0].cardType = newCards [0].GetComponent<CardItem> ().cardType;
		historyObj.newCards [0].posIndex = newCards [0].GetComponent<CardItem> ().posIndex;
		historyObj.newCards [0].cardLine = newCards [0].GetComponent<CardItem> ().cardLine;
		historyObj.newCards [0].cardGold = newCards [0].GetComponent<CardItem> ().cardGold;
		historyObj.newCards [0].cardFrozen = newCards [0].GetComponent<CardItem> ().cardFrozen;
		historyObj.newCards [0].cardSpecial = newCards [0].GetComponent<CardItem> ().cardSpecial;

		historyObj.newCards [1].cardNumber = newCards [1].GetComponent<CardItem> ().cardNumber;
		historyObj.newCards [1].cardType = newCards [1].GetComponent<CardItem> ().cardType;
		historyObj.newCards [1].posIndex = newCards [1].GetComponent<CardItem> ().posIndex;
		historyObj.newCards [1].cardLine = newCards [1].GetComponent<CardItem> ().cardLine;
		historyObj.newCards [1].cardGold = newCards [1].GetComponent<CardItem> ().cardGold;
		historyObj.newCards [1].cardFrozen = newCards [1].GetComponent<CardItem> ().cardFrozen;
		historyObj.newCards [1].cardSpecial = newCards [1].GetComponent<CardItem> ().cardSpecial;

		HistoryData.HistoryList.Add (historyObj);

		saveHistorySlot ();
	}


	void saveHistorySlot ()
	{
		// Rewrites the current mode's save slot with the whole stack, deleting the existing slot
		// first.
		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			if (PanelManager.Instance.IsExistKifuData (Global.GAME_SLOT_NORMAL)) {
				EVNEVAN.AutuSave.Swtich_SaveData.GetSlot (Global.GAME_SLOT_NORMAL, true).Delete ();
			}
			EVNEVAN.AutuSave.Swtich_SaveData.GetSlot (Global.GAME_SLOT_NORMAL, true).Write (HistoryData.GetBytes ());
		} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			if (PanelManager.Instance.IsExistKifuData (Global.GAME_SLOT_CHALLENGE)) {
				EVNEVAN.AutuSave.Swtich_SaveData.GetSlot (Global.GAME_SLOT_CHALLENGE, true).Delete ();
			}
			EVNEVAN.AutuSave.Swtich_SaveData.GetSlot (Global.GAME_SLOT_CHALLENGE, true).Write (HistoryData.GetBytes ());
		}
	}


	void undoHistoryOneStep ()
	{
		// Rolls back one step: rebuilds lines, counters and incoming cards from the second-last
		// snapshot, then drops the last one, so the restored snapshot becomes current and another
		// undo goes one step further. Fewer than two entries do nothing.
		if (HistoryData.HistoryList.Count <= 1) {
			return;
		}

		HistoryClass historyObj = HistoryData.HistoryList [HistoryData.HistoryList.Count - 2];

		for (int i = 0; i < 4; i++) {
			List<GameObject> lineObjList = CardLineList [i];
			while (lineObjList.Count > 1) {
				DestroyImmediate (lineObjList [lineObjList.Count - 1]);
				lineObjList.RemoveAt (lineObjList.Count - 1);
			}
		
			List<HistoryCardItem> historyCardList = historyObj.CardLineList [i];

			for (int j = 1; j < historyCardList.Count; j++) {
				// Starts at 1 to skip the stored placeholder and replays each card without
				// animation onto the cleared line.
				createLineCard(i, historyCardList [j].cardNumber, historyCardList [j].cardGold, historyCardList [j].cardFrozen, historyCardList[j].cardSpecial, false, 1);
			}
		}

		PanelManager.Instance.nScore = historyObj.scoreNormal;
		PanelManager.Instance.nScoreWeek = historyObj.scoreWeek;
		nVideoCardRate = historyObj.nVideoCardRate;
		// Scores are restored first so the labels and bar show the earlier values.
		updateScore ();

		PanelManager.Instance.n2048Cnt = historyObj.n2048Cnt;
		L2048LB.GetComponent<UILabel>().text = "X " + PanelManager.Instance.n2048Cnt;

		PanelManager.Instance.nWatchVideoCnt = historyObj.nWatchVideoCnt;
		PanelManager.Instance.nWeeklyLimitedTime = historyObj.nWeeklyLimitedTime;
		isFirstNormalLose = historyObj.isFirstNormalLose;
		PanelManager.Instance.nChalRycleSilverCnt = historyObj.nChalRycleSilverCnt;

		if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			nTimeValue = historyObj.nTimeValue;
			nTimeSpare = historyObj.nTimeSpare;
			nCurrentTime = historyObj.nCurrentTime;

			TimeLB.GetComponent<UILabel>().text = "00:" + string.Format("{0,2:00}", nCurrentTime);
			TimeLB_Entire.GetComponent<UILabel> ().text = string.Format ("{0,2:00}", PanelManager.Instance.nWeeklyLimitedTime/60) + ":" + string.Format ("{0,2:00}", PanelManager.Instance.nWeeklyLimitedTime % 60);
		}

		// Incoming cards are rebuilt with createType 1, so no video card, coin or mark is rolled
		// again.
		DestroyImmediate (newCards [0]);
		DestroyImmediate (newCards [1]);

		newCards [0] = createNewCard (historyObj.newCards [0].cardNumber, 0, Global.NEW_CARD_DEPTH, historyObj.newCards [0].cardGold, historyObj.newCards [0].cardFrozen, historyObj.newCards[0].cardSpecial, 1);
		newCards [0].GetComponent<BoxCollider> ().enabled = false;

		newCards [1] = createNewCard (historyObj.newCards [1].cardNumber, 1, Global.NEW_CARD_DEPTH + 5, historyObj.newCards [1].cardGold, historyObj.newCards [1].cardFrozen, historyObj.newCards[1].cardSpecial, 1);
		newCards [1].GetComponent<BoxCollider> ().enabled = true;

		// Dropping the last entry leaves the restored snapshot on top of the stack.
		HistoryData.HistoryList.RemoveAt (HistoryData.HistoryList.Count - 1);
	}


	void RequestRewardedVideo ()
	{
		// Loads the next rewarded ad; called at start and after each close or failed load.
		string adUnitId = "YOUR_REWARDED_AD_UNIT_ID";

        AdRequest request = new AdRequest.Builder().Build();

        // Load the rewarded video ad with the request.
        rewardBasedVideo.LoadAd (request, adUnitId);
    }


    public void HandleRewardBasedVideoLoaded (object sender, EventArgs args)
    {
		// A loaded ad enables the watch button.
		WatchBtn.GetComponent<UIButton> ().isEnabled = true;
    }


    public void HandleRewardBasedVideoFailedToLoad (object sender, AdFailedToLoadEventArgs args)
    {
		// A failed load disables the button and requests again straight away.
		WatchBtn.GetComponent<UIButton> ().isEnabled = false;
		RequestRewardedVideo ();
    }


	public void HandleRewardBasedVideoOpened (object sender, EventArgs args)
    {
		
    }


	public void HandleRewardBasedVideoStarted (object sender, EventArgs args)
    {
        
    }


	public void HandleRewardBasedVideoClosed (object sender, EventArgs args)
    {
		// Closing an ad disables the button until the next load succeeds.
		WatchBtn.GetComponent<UIButton> ().isEnabled = false;
		RequestRewardedVideo ();
    }


	public void HandleRewardBasedVideoRewarded (object sender, Reward args)
    {
		// The reward is granted in a coroutine instead of inside the ad callback.
		WatchBtn.GetComponent<UIButton> ().isEnabled = false;
		StartCoroutine (processRewarded());
    }


	IEnumerator processRewarded()
	{
		// Waits two seconds before granting.
		yield return new WaitForSeconds (2.0f);

        // Watch button: +3 balance or silver and one more counted video; both lose windows close
        // because a paid move is possible again.
        if (ads_type == Global.ADS_TYPE_WATCH_VIDEO_BTN) {
			PanelManager.Instance.nWatchVideoCnt++;

			if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
				PanelManager.Instance.nBalance = PanelManager.Instance.nBalance + 3;
				BalanceLB.GetComponent<UILabel> ().text = "× " + PanelManager.Instance.nBalance;
			} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
				PanelManager.Instance.nSilver = PanelManager.Instance.nSilver + 3;
				BalanceLB.GetComponent<UILabel> ().text = "× " + PanelManager.Instance.nSilver;
				updateTopCoinUI ();
			}

			normalLevelLoseWindow.SetActive (false);
			challengeLoseWindow.SetActive (false);
		} else if (ads_type == Global.ADS_TYPE_VIDEO_CARD) {
			// Video card: the stored card takes its lower neighbour's number.
			processAfterVideoCard ();
        } else if (ads_type == Global.ADS_TYPE_REWARD_WATCH_VIDEO_BTN) {
			processAfterRewardWatchVideo ();
		} else if (ads_type == Global.ADS_TYPE_NORMAL_WATCH_BTN) {
			isFirstNormalLose = 1;
			normalLevelLoseWindow.SetActive (false);

			removeHalfNormalGame ();

			HistoryData.HistoryList [HistoryData.HistoryList.Count - 1].isFirstNormalLose = isFirstNormalLose;
			saveHistorySlot ();
		}
	}


	public void HandleRewardBasedVideoLeftApplication (object sender, EventArgs args)
    {
    }


	public void OnClick_MessageControl(int callbackID, int btnIndex)
	{
		// End-game dialog: button 0 returns to the start window, clearing history in memory but
		// leaving the save slot; button 1 restarts, free in normal mode and for 10 gold in
		// challenge.
		switch (callbackID) {
		case MESSAGE_MRC_END_GAME:
			switch (btnIndex) {
			case 0:
				removeCardsForStart ();
				HistoryData.HistoryList.Clear ();

				destoryWndAction (WND_LIST.WND_StartUp);

				break;
			case 1: 
				if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
					restartNormalGame ();
				} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
					onClickAgain_ChallengeLoseWin ();
				}

				break;
			default:
				break;
			}
			break;
		default:
			break;
		}
	}


	// Normal level Lose win
	void showNorLvLosWindow ()
	{
		// Normal lose window: the watch-video button while the second chance is unused, the
		// restart button afterwards; a logged-out player gets an empty rank label.
		normalLevelLoseWindow.SetActive (true);

		TransformUtils.GetChild<Transform> (normalLevelLoseWindow.transform, "LevelLB").gameObject.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nLevel;
		TransformUtils.GetChild<Transform> (normalLevelLoseWindow.transform, "ScoreLB").gameObject.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nScore;

		if (isFirstNormalLose == 0) {
			TransformUtils.GetChild<Transform> (normalLevelLoseWindow.transform, "WatchVideoBtn").gameObject.SetActive (true);
			TransformUtils.GetChild<Transform> (normalLevelLoseWindow.transform, "RestartBtn").gameObject.SetActive (false);
		} else {
			TransformUtils.GetChild<Transform> (normalLevelLoseWindow.transform, "WatchVideoBtn").gameObject.SetActive (false);
			TransformUtils.GetChild<Transform> (normalLevelLoseWindow.transform, "RestartBtn").gameObject.SetActive (true);
		}

		if (PanelManager.Instance.isUserLogin == 0) {
			TransformUtils.GetChild<Transform> (normalLevelLoseWindow.transform, "RankLB").gameObject.GetComponent<UILabel> ().text = string.Empty;
		}
	}


	public void onClickClose_NorLvLoseWin ()
	{
		SoundManager.ME.SND_PlayBtn ();

		// Closing the lose window ends the game and deletes its save.
		normalLevelLoseWindow.SetActive (false);

		processGameFailed ();
	}


	public void onClickShare_NorLvLoseWin ()
	{
		SoundManager.ME.SND_PlayBtn ();

		StartCoroutine (CaptureScreenShotForScore ());
	}


	public void onClickWatchVideo_NorLvLoseWin ()
	{
		SoundManager.ME.SND_PlayBtn ();

		// The second chance plays only with a loaded ad; once used, a message says so.
		if (isFirstNormalLose == 0) {
			if (rewardBasedVideo.IsLoaded ()) {
				ads_type = Global.ADS_TYPE_NORMAL_WATCH_BTN;
				rewardBasedVideo.Show ();
			}
		} else {
			PopupMsgManager.OnShowPopupWindow (IDM_NORMAL_LOSE_FIRST_MISS, 1f, 0, 0);
		}
	}


	public void onClickRestart_NorLvLoseWin ()
	{
		SoundManager.ME.SND_PlayBtn ();

		normalLevelLoseWindow.SetActive (false);

		restartNormalGame ();
	}


	void showNorLvWinWindow ()
	{
		normalLevelWinWindow.SetActive (true);
		TransformUtils.GetChild<Transform> (normalLevelWinWindow.transform, "LevelLB").gameObject.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nLevel;
		TransformUtils.GetChild<Transform> (normalLevelWinWindow.transform, "ScoreLB").gameObject.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nScore;
	}


	public void onClickClose_NorLvWinWindow ()
	{
		SoundManager.ME.SND_PlayBtn ();

		// Close and continue both end the level the same way.
		processLevelEnd ();
		fireEff.SetActive (false);

		normalLevelWinWindow.SetActive (false);
	}


	public void onClickContinue_NorLvWinWindow ()
	{
		SoundManager.ME.SND_PlayBtn ();

		processLevelEnd ();
		fireEff.SetActive (false);

		normalLevelWinWindow.SetActive (false);
	}


	public void onClickShare_NorLvWinWindow ()
	{
		SoundManager.ME.SND_PlayBtn ();

		StartCoroutine (CaptureScreenShotForScore ());
	}


	// Challenge level Lose win
	void showChallengeLosWindow ()
	{
		// Stops the countdown, shows gold and weekly score, and asks for a rank, whose reply
		// appends it to the score label.
		stopTimer ();

		challengeLoseWindow.SetActive (true);
		TransformUtils.GetChild<Transform> (challengeLoseWindow.transform, "YourCoinBtn/goldLB").gameObject.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nGold;
		TransformUtils.GetChild<Transform> (challengeLoseWindow.transform, "ScoreLB").gameObject.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nScoreWeek;
		
		onSendAskChalRank ();
	}


	public void onClickAgain_ChallengeLoseWin ()
	{
		SoundManager.ME.SND_PlayBtn ();

		// Another challenge costs 10 gold; without enough gold the shop opens instead.
		if (PanelManager.Instance.nGold >= 10) {
			PanelManager.Instance.nGold -= 10;

			PanelManager.Instance.gameType = Global.GAME_TYPE_CHALLENGE;
			PanelManager.Instance.SavePlayerInfo ();

			challengeLoseWindow.SetActive (false);

			updateTopCoinUI ();

			processChallengeAgain ();
		} else {
			destoryWndAction (WND_LIST.WND_SHOP);
		}
	}


	public void onClickClose_ChallengeLoseWin ()
	{
		SoundManager.ME.SND_PlayBtn ();

		challengeLoseWindow.SetActive (false);

		processGameFailed ();
	}


	public void onClickShare_ChallengeLoseWin ()
	{
		SoundManager.ME.SND_PlayBtn ();

		StartCoroutine (CaptureScreenShotForScore ());
	}


	public void onClickWatchVideo_ChallengeLoseWin ()
	{
		
	}


	public void onClickShop_ChallengeLoseWin ()
	{
		SoundManager.ME.SND_PlayBtn ();

		destoryWndAction (WND_LIST.WND_SHOP, true);
	}


	// leaderboard
	void showBestScoreWindow ()
	{
		// Best-score celebration: plays the fire effect and shows the current mode's score.
		fireEff.SetActive (true);
		fireEff.GetComponent<ParticleSystem> ().Play ();

		bestScoreWindow.SetActive (true);
		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			TransformUtils.GetChild<Transform> (bestScoreWindow.transform, "ScoreLB").gameObject.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nScore;
		} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			TransformUtils.GetChild<Transform> (bestScoreWindow.transform, "ScoreLB").gameObject.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nScoreWeek;
		}
	}


	public void onClickClose_BestScoreWindow ()
	{
		SoundManager.ME.SND_PlayBtn ();

		bestScoreWindow.SetActive (false);

		fireEff.SetActive (false);
	}


	public void onClickShare_BestScoreWindow ()
	{
		SoundManager.ME.SND_PlayBtn ();

		StartCoroutine (CaptureScreenShotForScore ());
	}


	void OnSendScoreToBackend ()
	{
		// Only logged-in players report scores; u_type 0 is normal, 1 challenge.
		if (PanelManager.Instance.isUserLogin == 0)
			return;
		
		Dictionary<string, string> data = new Dictionary<string, string>();
		data["u_email"] = PanelManager.Instance.myEmail;
		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			data ["u_type"] = "0";
			data["u_score"] = "" + PanelManager.Instance.nScore;
		} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			data ["u_type"] = "1";
			data["u_score"] = "" + PanelManager.Instance.nScoreWeek;
		}

		socketIO.Emit ("USER_UPDATE_SCORE", new JSONObject(data));
	}


	void OnUpdateScoreResult(SocketIOEvent evt)
	{
		Debug.Log("OnUpdateScoreResult result received: " + evt.name + " " + evt.data);

		// Only the result field is read from the reply.
		string result = Global.JsonToString (evt.data.GetField ("result").ToString (), "\"");
	}


	void onSendWinnerRequest()
	{
		// Requests both leaderboards: c_type 0 with USER_GET_TOTAL_WINNERS, then c_type 1 with
		// USER_GET_WEEK_WINNERS.
		Dictionary<string, string> data = new Dictionary<string, string>();
		data ["c_type"] = "0";
		socketIO.Emit ("USER_GET_TOTAL_WINNERS", new JSONObject(data));

		data ["c_type"] = "1";
		socketIO.Emit ("USER_GET_WEEK_WINNERS", new JSONObject(data));
	}


	void OnTotalWinnersResult(SocketIOEvent evt)
	{
		Debug.Log("OnTotalWinnersResult result received: " + evt.name + " " + evt.data);

		// Fields arrive as JSON text and JsonToString strips the quote characters before parsing.
		// On success the first c_scores entry is the top score; an empty board stores 0, which
		// keeps the best-score popup off.
		string strRes = Global.JsonToString(evt.data.GetField("result").ToString(), "\"");
		if (strRes.Equals (Global.SERVER_RESULT_FAILED)) {
		} else if (strRes.Equals (Global.SERVER_RESULT_SUCCESS)) {
			int nCnt = int.Parse(Global.JsonToString(evt.data.GetField("c_cnt").ToString(), "\""));
			int total = int.Parse(Global.JsonToString(evt.data.GetField("c_total").ToString(), "\""));
			if (nCnt == 0 || total == 0) {
				nNormalWinner1 = 0;
			}
			else
			{
				JSONObject jscores = evt.data.GetField ("c_scores");
				nNormalWinner1 = int.Parse (Global.JsonToString (jscores [0].GetField ("score").ToString (), "\""));
			}
		}
	}


	void OnWeekWinnersResult(SocketIOEvent evt)
	{
		Debug.Log("leaderboard OnWeekWinnersResult result received: " + evt.name + " " + evt.data);

		// Same handling as the total list, filling nChallengeWinner1 from the weekly board.
		string strRes = Global.JsonToString(evt.data.GetField("result").ToString(), "\"");
		if (strRes.Equals (Global.SERVER_RESULT_FAILED)) {
		} else if (strRes.Equals (Global.SERVER_RESULT_SUCCESS)) {
			int nCnt = int.Parse(Global.JsonToString(evt.data.GetField("c_cnt").ToString(), "\""));
			int total = int.Parse(Global.JsonToString(evt.data.GetField("c_total").ToString(), "\""));
			if (nCnt == 0 || total == 0) {
				nChallengeWinner1 = 0;
			}
			else
			{
				JSONObject jscores = evt.data.GetField ("c_scores");
				nChallengeWinner1 = int.Parse (Global.JsonToString (jscores [0].GetField ("score").ToString (), "\""));
			}
		}
	}

	// RANK
	void onSendAskChalRank ()
	{
		// Asks for the player's rank at the current mode's score with the same fields as the score
		// upload, whether or not the player is logged in.
		Dictionary<string, string> data = new Dictionary<string, string>();
		data["u_email"] = PanelManager.Instance.myEmail;
		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			data ["u_type"] = "0";
			data["u_score"] = "" + PanelManager.Instance.nScore;
		} else if (PanelManager.Instance.gameType == Global.GAME_TYPE_CHALLENGE) {
			data ["u_type"] = "1";
			data["u_score"] = "" + PanelManager.Instance.nScoreWeek;
		}

		socketIO.Emit ("USER_GET_RANK", new JSONObject(data));
	}


	void OnGetRankResult (SocketIOEvent evt)
	{
		Debug.Log("leaderboard OnGetRankResult result received: " + evt.name + " " + evt.data);

		string strRes = Global.JsonToString(evt.data.GetField("result").ToString(), "\"");
		if (strRes.Equals (Global.SERVER_RESULT_FAILED)) {
		} else if (strRes.Equals (Global.SERVER_RESULT_SUCCESS)) {
			// c_type picks the window: 0 fills the normal lose window's rank label, 1 appends the
			// rank to the challenge lose window's score; the top rank label is set in both cases.
			int nType = int.Parse (Global.JsonToString (evt.data.GetField ("c_type").ToString (), "\""));
			int nRank = int.Parse (Global.JsonToString (evt.data.GetField ("c_rank").ToString (), "\""));

			if (nType == 0) {
				TransformUtils.GetChild<Transform> (normalLevelLoseWindow.transform, "RankLB").gameObject.GetComponent<UILabel> ().text = "Your Rank is " + nRank + ".";
			} else if (nType == 1) {
				TransformUtils.GetChild<Transform> (challengeLoseWindow.transform, "ScoreLB").gameObject.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nScoreWeek + " (Rank: " + nRank + ")";
			}

			RankLB.GetComponent<UILabel> ().text = string.Empty + nRank;
		}
	}


	//Daily popup
	public void onClickShowDaily ()
	{
		// Opens the daily reward window and redraws its cards.
		dailyWindow.SetActive (true);

		initDailyCards ();
	}


	void initDailyCards ()
	{
		// Draws each daily slot: an empty one uses entry i + 1 of REWARD_CARD_SPRITE_STRLIST with
		// "_disable", a filled one the sprite of its type. Each card learns its slot and type and
		// returns to its home position.
		for (int i = 0; i < PanelManager.Instance.DailyRewardCards.Length; i++) {
			if (PanelManager.Instance.DailyRewardCards [i] == Global.REWARD_CARD_NONE) {
				dailyCards [i].GetComponent<UISprite> ().spriteName = Global.REWARD_CARD_SPRITE_STRLIST [i + 1] + "_disable";
			} else {
				dailyCards [i].GetComponent<UISprite> ().spriteName = Global.REWARD_CARD_SPRITE_STRLIST [PanelManager.Instance.DailyRewardCards [i]];
			}
			dailyCards [i].GetComponent<RewardDragDropCard> ().rewardCardIndex = i;
			dailyCards [i].GetComponent<RewardDragDropCard> ().rewardCardType = PanelManager.Instance.DailyRewardCards [i];
			dailyCards [i].transform.localPosition = dailyCardPosList [i].localPosition;
		}
	}


	public void	onDailyCardDragEnd (GameObject cardItem) {
		// A dropped or released reward card snaps back to the position of its slot.
		int posIndex = cardItem.GetComponent<RewardDragDropCard> ().rewardCardIndex;
		cardItem.transform.localPosition = dailyCardPosList [posIndex].localPosition;
	}


	public void onClickCloseDaily ()
	{
		dailyWindow.SetActive (false);
	}


	public void onClickRewardWatchVideoBtn ()
	{
		SoundManager.ME.SND_PlayBtn ();

		// Blocked when no daily views remain; the ad plays only in normal mode with a loaded ad.
		if (PanelManager.Instance.nDailyWatchVideo <= 0) {
			PopupMsgManager.OnShowPopupWindow (IDM_LIMITED_REWARD_WATCHVIDEO, 1f, 0, 0);

			return;
		}

		if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL) {
			if (rewardBasedVideo.IsLoaded ()) {
				ads_type = Global.ADS_TYPE_REWARD_WATCH_VIDEO_BTN;
				rewardBasedVideo.Show ();
			}
		}
	}


	void processAfterRewardWatchVideo ()
	{
		// Reward: fills the three slots with joker, bomb and magic, spends one daily view without
		// going below 0, and saves.
		PanelManager.Instance.DailyRewardCards [0] = Global.REWARD_CARD_JOKER;
		PanelManager.Instance.DailyRewardCards [1] = Global.REWARD_CARD_BOMB;
		PanelManager.Instance.DailyRewardCards [2] = Global.REWARD_CARD_MAGIC;

		initDailyCards ();

		PanelManager.Instance.nDailyWatchVideo--;
		if (PanelManager.Instance.nDailyWatchVideo <= 0)
			PanelManager.Instance.nDailyWatchVideo = 0;

		PanelManager.Instance.SavePlayerInfo ();
	}


	public void addJokerCardLine (GameObject lineCard, GameObject newCard)
	{
		// Joker dropped on a line: each non-empty line's top card takes the number of the card it
		// was dropped on, then all lines are merged. Dropped on an empty line, the joker returns
		// to its slot.
		SoundManager.ME.SND_PlayCardput ();

		int lineIndex = lineCard.GetComponent<CardItem> ().cardLine;
		int lastIndex = CardLineList [lineIndex].Count - 1;
		if (lastIndex == 0) {
			onDailyCardDragEnd(newCard);
			return;
		}

		int rewardCardIndex = newCard.GetComponent<RewardDragDropCard> ().rewardCardIndex;
		// resetRewardCard empties all three slots whatever index it gets, so using any reward card
		// removes the whole set.
		resetRewardCard (rewardCardIndex);

		// Dropped on a 64, top cards 8, 16 and 64 all become 64; the following check merges any
		// equal neighbours this creates.
		int num = lineCard.GetComponent<CardItem> ().cardNumber;
		for (int i = 0; i < 4; i++) {
			List<GameObject> cardList = CardLineList [i];
			int listCnt = cardList.Count;
			if (listCnt == 1)
				continue;
			GameObject cardObj = cardList [listCnt - 1];
			updateNumberOfLineCard (cardObj, num);

			GameObject cardBreakEffObj = NGUITools.AddChild (cardObj.transform.parent.gameObject, cardBreakEff);
			cardBreakEffObj.transform.localPosition = cardObj.transform.localPosition;
			cardBreakEffObj.SetActive (true);

			SoundManager.ME.SND_PlayCardBreak ();
		}
		StartCoroutine (checkLineStatus (0));
	}


	void resetRewardCard (int index)
	{
		// Sets all three daily slots to REWARD_CARD_NONE and redraws them.
		PanelManager.Instance.DailyRewardCards [0] = Global.REWARD_CARD_NONE;
		PanelManager.Instance.DailyRewardCards [1] = Global.REWARD_CARD_NONE;
		PanelManager.Instance.DailyRewardCards [2] = Global.REWARD_CARD_NONE;

		initDailyCards ();
	}


	public void addBombCardLine (GameObject lineCard, GameObject newCard)
	{
		SoundManager.ME.SND_PlayCardput ();

		// Bomb card: a coroutine clears the target line.
		StartCoroutine (destroyBombLine (lineCard, newCard));
	}


	IEnumerator destroyBombLine (GameObject lineCard, GameObject newCard)
	{
		// Clears each card above the placeholder in the target line, collecting coin marks and
		// adding the sum of the card numbers to the normal score. It does not run checkLineStatus
		// or deal cards.
		int nFirst = 0;
		int lineIndex = lineCard.GetComponent<CardItem> ().cardLine;
		List<GameObject> lineObjList = CardLineList [lineIndex];
		int lastIndex = lineObjList.Count - 1;
		if (lastIndex == 0) {
			onDailyCardDragEnd(newCard);
			yield break;
		}

		int rewardCardIndex = newCard.GetComponent<RewardDragDropCard> ().rewardCardIndex;
		resetRewardCard (rewardCardIndex);

		int score = 0;
		while (lastIndex > 0) {
			GameObject obj = lineObjList [lastIndex];
			obj.GetComponent<Animator> ().enabled = true;
			obj.GetComponent<Animator> ().Play ("Summing");

			if (nFirst == 0) {
				GameObject cardBreakEffObj = NGUITools.AddChild (obj.transform.parent.gameObject, cardBreakEff);
				cardBreakEffObj.transform.localPosition = obj.transform.localPosition;
				cardBreakEffObj.SetActive (true);

				SoundManager.ME.SND_PlayCardBreak ();
				nFirst = 1;
			}

			if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL && TransformUtils.GetChild<Transform> (obj.transform, "Coin").gameObject.activeSelf) {
				if (TransformUtils.GetChild<Transform> (obj.transform, "Coin").gameObject.GetComponent<UISprite> ().spriteName.Equals ("gold")) {
					PanelManager.Instance.nGold++;
					GoldLB.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nGold;
					GoldLB.GetComponent<TweenScale> ().ResetToBeginning ();
					GoldLB.GetComponent<TweenScale> ().PlayForward ();
				} else if (TransformUtils.GetChild<Transform> (obj.transform, "Coin").gameObject.GetComponent<UISprite> ().spriteName.Equals ("silver")) {
					PanelManager.Instance.nSilver++;
					SilverLB.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nSilver;
					SilverLB.GetComponent<TweenScale> ().ResetToBeginning ();
					SilverLB.GetComponent<TweenScale> ().PlayForward ();
				}
			}

			// Clearing 32, 8 and 2 adds 42 points after a short pause.
			score += obj.GetComponent<CardItem> ().cardNumber;
			DestroyImmediate (obj);
			lineObjList.RemoveAt (lastIndex);

			lastIndex = lineObjList.Count - 1;
		}

		if (score != 0) {
			yield return new WaitForSeconds (0.15f);

			PanelManager.Instance.nScore += score;
			updateScore ();
		}

		PanelManager.Instance.SavePlayerInfo ();
	}


	public void addMagicCardLine (GameObject lineCard, GameObject newCard)
	{
		SoundManager.ME.SND_PlayCardput ();

		StartCoroutine (destroyMagicCardLine (lineCard, newCard));
	}


	IEnumerator destroyMagicCardLine (GameObject lineCard, GameObject newCard)
	{
		// Magic card: removes each card on all four lines whose number equals the card it was
		// dropped on, collecting coin marks and adding their numbers to the score, then rechecks
		// the board.
		int lineIndex = lineCard.GetComponent<CardItem> ().cardLine;
		int lastIndex = CardLineList [lineIndex].Count - 1;
		if (lastIndex == 0) {
			onDailyCardDragEnd(newCard);
			yield break;
		}

		int rewardCardIndex = newCard.GetComponent<RewardDragDropCard> ().rewardCardIndex;
		resetRewardCard (rewardCardIndex);

		int selectNumber = lineCard.GetComponent<CardItem> ().cardNumber;
		int score = 0;
		for (int i = 0; i < 4; i++) {
			List<GameObject> objList = CardLineList [i];
			int listCnt = objList.Count;
			for (int j = 1; j < listCnt; j++) {
				if (objList [j].GetComponent<CardItem> ().cardNumber == selectNumber) {
					GameObject obj = objList [j];
					obj.GetComponent<Animator> ().enabled = true;
					obj.GetComponent<Animator> ().Play ("Summing");

					GameObject cardBreakEffObj = NGUITools.AddChild (obj.transform.parent.gameObject, cardBreakEff);
					cardBreakEffObj.transform.localPosition = obj.transform.localPosition;
					cardBreakEffObj.SetActive (true);

					SoundManager.ME.SND_PlayCardBreak ();

					if (PanelManager.Instance.gameType == Global.GAME_TYPE_NORMAL && TransformUtils.GetChild<Transform> (obj.transform, "Coin").gameObject.activeSelf) {
						if (TransformUtils.GetChild<Transform> (obj.transform, "Coin").gameObject.GetComponent<UISprite> ().spriteName.Equals ("gold")) {
							PanelManager.Instance.nGold++;
							GoldLB.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nGold;
							GoldLB.GetComponent<TweenScale> ().ResetToBeginning ();
							GoldLB.GetComponent<TweenScale> ().PlayForward ();
						} else if (TransformUtils.GetChild<Transform> (obj.transform, "Coin").gameObject.GetComponent<UISprite> ().spriteName.Equals ("silver")) {
							PanelManager.Instance.nSilver++;
							SilverLB.GetComponent<UILabel> ().text = string.Empty + PanelManager.Instance.nSilver;
							SilverLB.GetComponent<TweenScale> ().ResetToBeginning ();
							SilverLB.GetComponent<TweenScale> ().PlayForward ();
						}
					}

					score += obj.GetComponent<CardItem> ().cardNumber;
					DestroyImmediate (obj);
					objList.RemoveAt (j);
					listCnt = objList.Count;
					// After RemoveAt the next card sits at index j, so j steps back and the count
					// is refreshed.
					j--;
				}
			}
		}

		if (score != 0) {
			yield return new WaitForSeconds (0.15f);

			PanelManager.Instance.nScore += score;

			updateScore ();
		}

		PanelManager.Instance.SavePlayerInfo ();

		// The gaps can bring equal cards together; checkLineStatus also puts cards back into their
		// slots and deals.
		StartCoroutine(checkLineStatus (0));
	}


	// social share
	IEnumerator CaptureScreenShotForScore()
	{
		// Capture waits for the end of the frame so the finished frame is read, then the texture
		// goes to the share sheet.
		yield return new WaitForEndOfFrame();

		Texture2D texture = ScreenCapture.CaptureScreenshotAsTexture ();
		ShareScore (texture);
	}


	public void ShareScore(Texture2D texture)
	{
		// Shares a fixed text, the screenshot and a store link through the native share sheet; the
		// completion callback does nothing.
		ShareSheet shareSheet		= new ShareSheet();
		shareSheet.Text				= "2048cards";
		shareSheet.AttachImage(texture);
		shareSheet.URL				= "https://play.google.com/store/apps/details?id=dravimex.cards2048.games";

		NPBinding.Sharing.ShowView (shareSheet, finishSharingScore);
	}


	void finishSharingScore(eShareResult _result)
	{
	}


	void  Update ()
	{
		// The Android back key opens the same end-game dialog as the back button.
		if (Input.GetKeyUp (KeyCode.Escape) && Application.platform == RuntimePlatform.Android) {
			onClickBackBtn ();
		}
	}


	// for Video Play
	IEnumerator playVideo ()
	{
		// Adds the video player and audio source on first use; later runs reuse them.
		if (videoPlayer == null) {
			videoPlayer = gameObject.AddComponent<VideoPlayer> ();
			audioSource = gameObject.AddComponent<AudioSource> ();
		}

		//Disable Play on Awake for both Video and Audio
		videoPlayer.isLooping = true;
		videoPlayer.playOnAwake = false;
		audioSource.loop = true;
		audioSource.playOnAwake = false;
		audioSource.Pause ();

		videoPlayer.source = VideoSource.VideoClip;
		videoPlayer.clip = videoClip;

		// Audio
		videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;

		//Assign the Audio from Video to AudioSource to be played
		videoPlayer.EnableAudioTrack (0, true);
		// Routes the clip's first audio track to the added AudioSource.
		videoPlayer.SetTargetAudioSource (0, audioSource);

		//Set video To Play
		videoPlayer.Prepare ();
		WaitForSeconds waitTime = new WaitForSeconds (1);
		// Waits one second once and then continues, whatever isPrepared reports.
		while (!videoPlayer.isPrepared) {
			Debug.Log ("Preparing Video");
			//Prepare Video to prevent Buffering
			yield return waitTime;

			break;
		}
		Debug.Log ("Done Preparing Video");

		//Play Video
		howToPlayObj.GetComponent<UITexture> ().mainTexture = videoPlayer.texture;
		// The player's texture goes onto the how-to-play object before playback starts.
		videoPlayer.Play ();

		//Play Sound
		audioSource.Play ();

		Debug.Log ("Playing Video");

		// Logs play time each frame while playing; with looping on, this lasts until
		// onClickCloseHowtoPlay stops the player.
		while (videoPlayer.isPlaying) {
			Debug.LogWarning ("Video Time: " + Mathf.FloorToInt ((float)videoPlayer.time));
			yield return null;
		}
		Debug.Log ("Done Playing Video");
	}
}
