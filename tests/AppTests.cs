/*
 * Drives the game through Game with text commands such as "call MainGameManager onClickDollar" and
 * "wait 1", then checks what shows on screen, what is logged and the state the stubs record:
 * Sharing.lastShown for shares, BannerView.shownCount for banners and PlayerPrefs for saved info.
 * One test builds its objects by hand and runs frames through Host itself.
 */
using GoogleMobileAds.Api;
using Tool.TransformUtil;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

public class AppTests
{
	[Fact]
	public void ScoresAreSharedFromTheWinLoseAndBestScoreWindows()
	{
		var game = Game.Started();
		foreach (string share in new[] { "onClickShare_NorLvWinWindow", "onClickShare_NorLvLoseWin", "onClickShare_ChallengeLoseWin", "onClickShare_BestScoreWindow" })
		{
			game.Run("call MainGameManager " + share);
			ShareSheet sheet = Sharing.lastShown;
			// Cleared after each read, so a button that opens no sheet leaves null and fails
			// instead of passing on the previous one.
			Sharing.lastShown = null;
			// The screen-capture texture is named Screenshot, so this shows the sheet carries a
			// capture.
			Assert.Equal("Screenshot", sheet.Image.name);
			Assert.Contains("share: " + sheet.Text + " " + sheet.URL, game.log.ToString());
			Assert.StartsWith("https://", sheet.URL);
		}
	}

	[Fact]
	public void TheShopOpensFromTheDollarButtonAndBackResumesTheGame()
	{
		var game = Game.Started();
		game.Put(0, 64);
		game.Run("call MainGameManager onClickDollar");
		Assert.True(game.Shown("Shop"));
		Assert.False(game.Shown("MainGame"));
		game.Run("call ShopPanelManager onClickBackBtn");
		Assert.True(game.Shown("MainGame"));
		Assert.Equal(new[] { 64 }, game.Line(0));
	}

	[Fact]
	public void APopupMessageShowsThenFades()
	{
		var game = Game.Started();
		Assert.Contains("MsgLB \"" + MainGameManager.IDM_ASK_LOGIN, game.screen);
		game.Run("wait 3.2");
		Assert.InRange(game.Obj("PopupMsg").GetComponent<UIPanel>().alpha, 0.1f, 0.95f);
		game.Run("wait 1");
		Assert.DoesNotContain("PopupMsg", game.screen);
	}

	[Fact]
	public void PlayerInfoIsSavedAndLoadedAndTheBannerShowsUnlessRemoved()
	{
		var game = Game.Started();
		Assert.Equal(1, BannerView.shownCount);
		Game.Panel.nGold = 5;
		Game.Panel.nLevel = 3;
		game.Run("call MainGameManager onClickSndBtn");
		game.Run("call PanelManager removeAds");
		Assert.Equal(0, BannerView.shownCount);

		// With fresh: false, gold 5 and level 3 must load back from PlayerPrefs; the banner shows
		// again, and nRemoveAds set to 1 before the next game hides it.
		game = new Game(fresh: false);
		Assert.Equal((5, 3, 0, 0), (Game.Panel.nGold, Game.Panel.nLevel, Game.Panel.nSndVolum, Game.Panel.isFirstPlay));
		Assert.Equal(1, BannerView.shownCount);
		PlayerPrefs.SetInt("nRemoveAds", 1);
		new Game(fresh: false);
		Assert.Equal(0, BannerView.shownCount);
	}

	[Fact]
	public void TheViewportFitsItsCameraToTwoCorners()
	{
		new Game();
		var go = new GameObject("Viewport");
		go.AddComponent<Camera>();
		UIViewport viewport = go.AddComponent<UIViewport>();
		viewport.sourceCamera = go.GetComponent<Camera>();
		viewport.topLeft = new GameObject("TopLeft").transform;
		viewport.topLeft.localPosition = new Vector3(72f, 640f, 0f);
		viewport.bottomRight = new GameObject("BottomRight").transform;
		viewport.bottomRight.localPosition = new Vector3(360f, 128f, 0f);
		viewport.fullSize = 2f;
		Host.RunFrame();
		Camera cam = go.GetComponent<Camera>();
		// Over the 720 by 1280 screen the corners span x 72 to 360 and y 128 to 640: 72/720 = 0.1,
		// 128/1280 = 0.1, 288/720 = 0.4 and 512/1280 = 0.4; the size 0.8 is fullSize 2 times 0.4.
		Assert.True(cam.rect == new Rect(0.1f, 0.1f, 0.4f, 0.4f));
		Assert.Equal(0.8f, cam.orthographicSize, 4);
		viewport.topLeft.gameObject.SetActive(false);
		Host.RunFrame();
		Assert.False(cam.enabled);
	}

	[Fact]
	public void TransformUtilsFindAndCacheChildrenAndNameFullPaths()
	{
		var game = new Game();
		Transform window = game.Obj("MainGame/NormalLevelLose").transform;
		UILabel label = TransformUtils.GetChild<UILabel>(window, "ScoreLB");
		Assert.Same(window.Find("ScoreLB").GetComponent<UILabel>(), label);
		Assert.Same(label, window.GetChild<UILabel>("ScoreLB"));
		Assert.Null(window.GetChild<UISlider>("ScoreLB"));
		Assert.Null(window.GetChild<UILabel>("Missing"));
		Assert.Same(label, label.GetChild<UILabel>());
		Assert.Null(label.GetChild<UISprite>());
		// A full path joins names from the root down with slashes, so the root's own path is just
		// its name.
		Assert.Equal("UIRoot/MainGame/NormalLevelLose/ScoreLB", label.transform.GetFullPath());
		Assert.Equal("UIRoot", game.Obj("MainGame").transform.parent.GetFullPath());
	}
}
