/*
 * Checks video rewards: the balance or silver paid by the watch button, and video cards on the
 * lines.
 */
using UnityEngine;
using Xunit;

public class VideoTests
{
	[Fact]
	public void TheWatchButtonGivesThreeBalance()
	{
		var game = Game.Started();
		Assert.DoesNotContain("WatchBtn \"Watch video\" disabled", game.screen);
		Game.Panel.nBalance = 20;
		// At balance 20 the video is refused with IDM_LIMITED_WATCHVIDEO_1. At balance 5 it pays 3
		// and counts one watch.
		game.Run("call MainGameManager onClickWatchVideo");
		Assert.Contains(MainGameManager.IDM_LIMITED_WATCHVIDEO_1, game.screen);
		int balance = Game.Panel.nBalance = 5;
		game.Run("call MainGameManager onClickWatchVideo");
		game.Run("wait 2.1");
		Assert.Equal(balance + 3, Game.Panel.nBalance);
		Assert.Equal("× " + (balance + 3), game.Text("MainGame/BalanceLB"));
		Assert.Equal(1, Game.Panel.nWatchVideoCnt);

		game = Game.Started(challenge: true);
		Game.Panel.nSilver = 2;
		Game.Panel.nBalance = 5;
		game.Run("call MainGameManager onClickWatchVideo");
		game.Run("wait 2.1");
		// In challenge the video pays 3 silver, taking 2 to 5, leaves the balance at 5, and
		// BalanceLB shows the silver.
		Assert.Equal((5, 5), (Game.Panel.nSilver, Game.Panel.nBalance));
		Assert.Equal("× 5", game.Text("MainGame/BalanceLB"));
	}

	[Fact]
	public void AVideoCardTakesItsLeftNeighboursNumber()
	{
		var game = Game.Started();
		game.Put(0, 16);
		Game.Panel.nLevel = 2;
		Game.Panel.nScore = 5000;
		game.Put(0, 8);
		game.Put(1, 2);
		CardItem video = game.Front.GetComponent<CardItem>();
		// With level 2 and score 5000 set, the front card is a video card two drops later.
		Assert.Equal(Global.CARD_SPECIAL_VIDEO, video.cardSpecial);
		Assert.Equal("Video_Card", video.GetComponent<UISprite>().spriteName);
		game.Put(0, 4);
		GameObject card = Game.Main.CardLineList[0][3];
		Assert.Equal("Video_Card", card.GetComponent<UISprite>().spriteName);
		game.Run("call MainGameManager onClickGeneralLineCard #" + card.GetInstanceID());
		game.Run("wait 2.5");
		// Clicking the video card gives it its left neighbour's 8. That merges 8 + 8 = 16, then 16
		// + 16 = 32.
		Assert.Equal(new[] { 32 }, game.Line(0));
	}
}
