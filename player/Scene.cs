// The scene the engine would load, built in code: a UI root with the UIManager, each panel and its
// manager, and every object the scripts' public fields point at, with the child names they look up.
// Missing art and sound are blank placeholders; prefabs are inactive templates.
using SocketIO;
using UnityEngine;
using UnityEngine.Video;

public static class Scene
{
	public static GameObject Build()
	{
		// A fresh scene is started before any object is created.
		Host.NewScene();
		var root = new GameObject("UIRoot");
		// The root stays inactive while children are added and fields are wired, so no component
		// wakes up with unset references. Everything wakes together when the root is activated
		// near the end of Build.
		root.SetActive(false);
		GameObject uiManager = Obj("UIManager", root);
		PanelManager panels = uiManager.AddComponent<PanelManager>();
		// This one socket component is shared by the main game, the leaderboard, login and
		// register.
		SocketIOComponent socket = Obj("SocketIO", root).AddComponent<SocketIOComponent>();
		// Objects under Prefabs are templates: Card and Window leave them inactive.
		GameObject prefabs = Obj("Prefabs", root);

		GameObject loading = Obj("Loading", root);
		LoadingPanelManager loadingManager = loading.AddComponent<LoadingPanelManager>();
		loadingManager.UIManager = uiManager;
		loadingManager.LoadingBar = Obj("LoadingBar", loading);
		loadingManager.LoadingBar.AddComponent<UISlider>();

		GameObject startup = Obj("StartUp", root);
		startup.AddComponent<StartupPanelManager>().UIManager = uiManager;
		Label("Title", startup, "Start");
		Button("NormalBtn", startup, "Normal game");
		Button("ChallengeBtn", startup, "Challenge");

		GameObject mainGame = Obj("MainGame", root);
		BuildMainGame(mainGame.AddComponent<MainGameManager>(), uiManager, socket, prefabs);

		GameObject shop = Obj("Shop", root);
		shop.AddComponent<ShopPanelManager>().UIManager = uiManager;
		Label("Title", shop, "Shop");

		GameObject leaderboard = Obj("LeaderBoard", root);
		BuildLeaderBoard(leaderboard.AddComponent<LeaderBoardManager>(), leaderboard, uiManager, socket);

		GameObject login = Obj("Login", root);
		LoginManager loginManager = login.AddComponent<LoginManager>();
		loginManager.UIManager = uiManager;
		loginManager.socketIO = socket;
		loginManager.emailInput = InputField("EmailInput", login);
		loginManager.passwordInput = InputField("PasswordInput", login);
		// The login success popup starts hidden.
		loginManager.loginSuccessPopup = Obj("LoginSuccessPopup", login, false);
		Label("MsgLB", loginManager.loginSuccessPopup, "+20 gold  +20 silver");

		GameObject register = Obj("Register", root);
		RegisterManager registerManager = register.AddComponent<RegisterManager>();
		registerManager.UIManager = uiManager;
		registerManager.socketIO = socket;
		registerManager.nameInput = InputField("NameInput", register);
		registerManager.emailInput = InputField("EmailInput", register);
		registerManager.passwordInput = InputField("PasswordInput", register);
		registerManager.phoneInput = InputField("PhoneInput", register);

		// The panel manager receives every panel object, so it can switch between them.
		panels.loadingPanel = loading;
		panels.startupPanel = startup;
		panels.mainGamePanel = mainGame;
		panels.shopPanel = shop;
		panels.leaderboardPanel = leaderboard;
		panels.loginPanel = login;
		panels.registerPanel = register;

		GameObject message = Obj("MessageControl", root);
		MessageControl messageControl = message.AddComponent<MessageControl>();
		// The message window starts inactive; MessageControl.OnShowWindow turns it on.
		messageControl.msgWindow = Obj("Window", message, false);
		messageControl.msgText = Label("MsgLB", messageControl.msgWindow);
		GameObject ok = Obj("OkButtons", messageControl.msgWindow);
		Button("OkBtn", ok, "OK");
		GameObject mrc = Obj("MenuButtons", messageControl.msgWindow);
		Button("MainMenuBtn", mrc, "Main menu");
		Button("RestartBtn", mrc, "Restart");
		Button("ContinueBtn", mrc, "Continue");
		// The order must match MESSAGE_TYPE. OnShowWindow activates the group whose index equals
		// the type: 0 is the OK group and 1 the menu group.
		messageControl.typeButtons = new[] { ok, mrc };

		GameObject popup = Obj("PopupMsg", root);
		PopupMsgManager popupManager = popup.AddComponent<PopupMsgManager>();
		// With panel alpha 0, the screen dump leaves out the popup and everything under it until
		// the alpha is raised.
		popup.AddComponent<UIPanel>().alpha = 0f;
		popupManager.msgText = Label("MsgLB", popup);

		GameObject sound = Obj("SoundManager", root);
		// SoundManager plays through the AudioSource on its own object, so both components are
		// added here.
		sound.AddComponent<AudioSource>();
		SoundManager soundManager = sound.AddComponent<SoundManager>();
		soundManager.btnClip = new AudioClip { name = "btn" };
		soundManager.cancelClip = new AudioClip { name = "cancel" };
		soundManager.cardputClip = new AudioClip { name = "cardput" };
		soundManager.cardBreakClip = new AudioClip { name = "cardbreak" };
		soundManager.alarmClip = new AudioClip { name = "alarm" };

		// This activation wakes every component built above.
		root.SetActive(true);
		return root;
	}

	static void BuildMainGame(MainGameManager game, GameObject uiManager, SocketIOComponent socket, GameObject prefabs)
	{
		GameObject panel = game.gameObject;
		game.UIManager = uiManager;
		game.socketIO = socket;
		game.MainBg_chal = Obj("MainBg_chal", panel);
		game.MainBg_nor = Obj("MainBg_nor", panel);
		// Sixteen background children, Bg0 to Bg15, are added under the normal-mode background.
		for (int i = 0; i < 16; i++)
			Obj("Bg" + i, game.MainBg_nor);
		game.ToolBg_chal = Obj("ToolBg_chal", panel);
		game.ToolBg_nor = Obj("ToolBg_nor", panel);
		game.ToolBg_nor.AddComponent<UITexture>();
		game.toolbar_bgs = new Texture[4];
		for (int i = 0; i < 4; i++)
			game.toolbar_bgs[i] = new Texture { name = "toolbar" + i };

		// Tweened adds a disabled TweenScale, so these labels can be scale-animated later.
		game.ScoreLB = Tweened(Label("ScoreLB", panel));
		game.BalanceLB = Tweened(Label("BalanceLB", panel));
		game.GoldLB = Tweened(Label("GoldLB", panel));
		game.SilverLB = Tweened(Label("SilverLB", panel));
		game.RankLB = Label("RankLB", panel);
		game.LevelBarLB = Label("LevelBarLB", panel);
		game.L2048LB = Label("L2048LB", panel);
		game.Levelbar = Obj("Levelbar", panel);
		game.Levelbar.AddComponent<UISlider>();

		game.MenuBtn = Sprite("MenuBtn", panel, "close");
		game.MenuPart = Obj("MenuPart", panel);
		game.SndBtn = Sprite("SndBtn", game.MenuPart, "sound");
		game.DollarBtn = Tweened(Sprite("DollarBtn", panel, "dollar"));

		game.TimePart = Obj("TimePart", panel);
		game.TimeLB = Label("TimeLB", game.TimePart, "00:10");
		game.TimeLB_Entire = Label("TimeLB_Entire", game.TimePart, "05:00");

		game.gameTools = Obj("GameTools", panel);
		// Two new-card positions are created, at local y 60 and 60 + (-200) = -140.
		game.newCardsPos = Positions("NewCardPos", game.gameTools, 2, 60f, -200f);
		// Both card templates are built inactive under Prefabs.
		game.newCardPrefab = Card("NewCard", prefabs);
		game.generalCardPrefab = Card("Card", prefabs);

		GameObject lines = Obj("Lines", panel);
		var linePos = new Transform[4][];
		game.LineEmptyCards = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject line = Obj("CardLine" + (i + 1), lines);
			// The four card lines sit at local x -270, -90, 90 and 270.
			line.transform.localPosition = new Vector3(-270f + 180f * i, 0f, 0f);
			// Each line gets nine slots at y 0, -60, and so on down to -480.
			linePos[i] = Positions("Pos", line, 9, 0f, -60f);
			game.LineEmptyCards[i] = Sprite("EmptyCard", line, "empty");
			// The empty card carries a CardItem with its line index and a collider.
			// RewardDragDropCard only applies a reward when the drop surface has a CardItem.
			game.LineEmptyCards[i].AddComponent<CardItem>().cardLine = i;
			game.LineEmptyCards[i].AddComponent<BoxCollider>();
		}
		game.CardLinePos1 = linePos[0];
		game.CardLinePos2 = linePos[1];
		game.CardLinePos3 = linePos[2];
		game.CardLinePos4 = linePos[3];

		game.howToPlayObj = Obj("HowToPlay", panel, false);
		game.howToPlayObj.AddComponent<UITexture>();
		Label("Title", game.howToPlayObj, "How to play");
		game.videoClip = new VideoClip { name = "howtoplay" };
		game.WatchBtn = Button("WatchBtn", panel, "Watch video");

		game.cardBreakEff = Obj("CardBreakEff", prefabs, false);
		game.multiEff = Label("MultiEff", prefabs);
		// The multiplier effect fades to alpha 0. The tween is disabled and the object hidden
		// until they are used.
		TweenAlpha fade = game.multiEff.AddComponent<TweenAlpha>();
		fade.to = 0f;
		fade.enabled = false;
		game.multiEff.SetActive(false);
		game.fireEff = Obj("FireEff", panel, false);
		game.fireEff.AddComponent<ParticleSystem>();
		game.ringEff = Obj("RingEff", panel, false);

		// Each window is created inactive, with a title label and an empty label for each given
		// name.
		game.normalLevelWinWindow = Window("NormalLevelWin", panel, "Level clear", "LevelLB", "ScoreLB");
		game.normalLevelLoseWindow = Window("NormalLevelLose", panel, "Game over", "LevelLB", "ScoreLB", "RankLB");
		Button("WatchVideoBtn", game.normalLevelLoseWindow, "Watch video");
		Button("RestartBtn", game.normalLevelLoseWindow, "Restart");
		game.challengeLoseWindow = Window("ChallengeLose", panel, "Challenge over", "ScoreLB");
		// The challenge-lose window holds a YourCoinBtn object with a goldLB label.
		Label("goldLB", Obj("YourCoinBtn", game.challengeLoseWindow));
		game.bestScoreWindow = Window("BestScore", panel, "Best score", "ScoreLB");

		game.dailyWindowBtn = Button("DailyWindowBtn", panel, "Daily cards");
		game.dailyWindow = Obj("DailyWindow", panel, false);
		// Three daily positions are created, at y 0, 150 and 300.
		game.dailyCardPosList = Positions("DailyPos", game.dailyWindow, 3, 0f, 150f);
		game.dailyCards = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			// Daily cards start with an empty sprite name. Until one is set, the screen dump shows
			// them only as " collider".
			game.dailyCards[i] = Sprite("DailyCard" + i, game.dailyWindow, string.Empty);
			game.dailyCards[i].AddComponent<RewardDragDropCard>();
			game.dailyCards[i].AddComponent<BoxCollider>();
		}
		game.dailyWatchVideoBtn = Button("DailyWatchVideoBtn", game.dailyWindow, "Watch video");
	}

	static void BuildLeaderBoard(LeaderBoardManager board, GameObject panel, GameObject uiManager, SocketIOComponent socket)
	{
		board.UIManager = uiManager;
		board.socketIO = socket;
		// The Total tab starts switched on and the Week tab off.
		Obj("TotalTab", panel).AddComponent<UIToggle>().value = true;
		Obj("WeekTab", panel).AddComponent<UIToggle>();
		board.FirstPhotoObj = Obj("FirstPhoto", panel);
		Label("NameLB", Obj("WinnerMark", board.FirstPhotoObj));
		// Total and Week each get three winners and three rows with identical child names, so
		// their paths differ only in the parent.
		GameObject total = Obj("Total", panel), week = Obj("Week", panel);
		board.TotalWiners = new GameObject[3];
		board.WeekWiners = new GameObject[3];
		board.TotalItems = new GameObject[3];
		board.WeekItems = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			board.TotalWiners[i] = Winner("Winner" + i, total);
			board.WeekWiners[i] = Winner("Winner" + i, week);
			board.TotalItems[i] = Row("Row" + i, total);
			board.WeekItems[i] = Row("Row" + i, week);
		}
	}

	/// <summary>
	/// Each winner has a "name" child that holds the nameLB and scoreLB labels.
	/// </summary>
	static GameObject Winner(string name, GameObject parent)
	{
		GameObject winner = Obj(name, parent);
		GameObject label = Obj("name", winner);
		Label("nameLB", label);
		Label("scoreLB", label);
		return winner;
	}

	static GameObject Row(string name, GameObject parent)
	{
		GameObject row = Obj(name, parent);
		Label("No", row);
		Label("NameLB", row);
		Label("ScoreLB", row);
		return row;
	}

	/// <summary>
	/// A card carries a CardItem, a collider and an Animator, plus hidden number, coin, frozen and
	/// fire children. The whole card is inactive, so it serves as a template.
	/// </summary>
	static GameObject Card(string name, GameObject parent)
	{
		GameObject card = Sprite(name, parent, string.Empty);
		card.AddComponent<CardItem>();
		card.AddComponent<BoxCollider>();
		card.AddComponent<Animator>();
		Label("numberLB", card).SetActive(false);
		Sprite("Coin", card, string.Empty).SetActive(false);
		Sprite("Frozen", card, "frozen").SetActive(false);
		Sprite("Fire", card, "fire").SetActive(false);
		card.SetActive(false);
		return card;
	}

	static GameObject Window(string name, GameObject parent, string title, params string[] labels)
	{
		GameObject window = Obj(name, parent, false);
		Label("Title", window, title);
		foreach (string label in labels)
			Label(label, window);
		return window;
	}

	/// <summary>
	/// Positions are laid out along local y as start + step * i, with x fixed at 0.
	/// </summary>
	static Transform[] Positions(string name, GameObject parent, int count, float start, float step)
	{
		var positions = new Transform[count];
		for (int i = 0; i < count; i++)
		{
			positions[i] = Obj(name + i, parent).transform;
			positions[i].localPosition = new Vector3(0f, start + step * i, 0f);
		}
		return positions;
	}

	/// <summary>
	/// The object is parented before activeSelf is set. An active child of an inactive parent stays
	/// hidden until the parent is activated.
	/// </summary>
	static GameObject Obj(string name, GameObject parent, bool active = true)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// The text defaults to empty, so the screen dump leaves the label out until text is set.
	/// </summary>
	static GameObject Label(string name, GameObject parent, string text = "")
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<UILabel>().text = text;
		return go;
	}

	static GameObject Sprite(string name, GameObject parent, string spriteName)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<UISprite>().spriteName = spriteName;
		return go;
	}

	/// <summary>
	/// A button is a label with its caption plus a UIButton.
	/// </summary>
	static GameObject Button(string name, GameObject parent, string caption)
	{
		GameObject go = Label(name, parent, caption);
		go.AddComponent<UIButton>();
		return go;
	}

	static GameObject InputField(string name, GameObject parent)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<UIInput>();
		return go;
	}

	/// <summary>
	/// The TweenScale is added disabled.
	/// </summary>
	static GameObject Tweened(GameObject go)
	{
		go.AddComponent<TweenScale>().enabled = false;
		return go;
	}
}
