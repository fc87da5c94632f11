/*
 * Checks the daily reward cards in DailyWindow. A watched video, or a bingo countdown that expired
 * while the game was closed, fills DailyRewardCards. Dropping one of those cards on a line card
 * applies it and spends the whole set.
 */
using System;
using UnityEngine;
using Xunit;

public class DailyTests
{
	/// <summary>
	/// A "_disable" suffix on the sprite name marks a slot with no card to use.
	/// </summary>
	static string Sprite(Game game, int i) { return game.Obj("MainGame/DailyWindow/DailyCard" + i).GetComponent<UISprite>().spriteName; }

	[Fact]
	public void AVideoRefillsTheCardsAndUsingOneSpendsThem()
	{
		var game = Game.Started();
		game.Run("call MainGameManager onClickShowDaily");
		Assert.Equal("Card_Joker_disable", Sprite(game, 0));
		game.Run("call MainGameManager onClickRewardWatchVideoBtn");
		game.Run("wait 2.1");
		Assert.Equal(new[] { "Card_Joker", "Card_Bomb", "Card_Magician" }, new[] { Sprite(game, 0), Sprite(game, 1), Sprite(game, 2) });
		Assert.Equal(2, Game.Panel.nDailyWatchVideo);

		game.Put(0, 8);
		game.Put(1, 16);
		game.Put(1, 4);
		// The bomb empties the second line, and every DailyRewardCards entry drops to 0, not just
		// the one used.
		game.Run("drop MainGame/DailyWindow/DailyCard1 MainGame/Lines/CardLine2/Card(Clone)");
		game.Run("wait 0.5");
		Assert.Empty(game.Line(1));
		Assert.Equal(new[] { 0, 0, 0 }, Game.Panel.DailyRewardCards);
		Assert.Equal("Card_Bomb_disable", Sprite(game, 1));

		int score = Game.Panel.nScore;
		Transform spent = game.Obj("MainGame/DailyWindow/DailyCard1").transform;
		// The moved, spent card changes nothing when dropped, and it snaps back to its slot in
		// dailyCardPosList.
		spent.localPosition = new Vector3(5, 5, 0);
		game.Run("drop MainGame/DailyWindow/DailyCard1 MainGame/Lines/CardLine1/Card(Clone)");
		game.Run("wait 0.5");
		Assert.Equal(new[] { 8 }, game.Line(0));
		Assert.Equal(score, Game.Panel.nScore);
		Assert.Equal(Game.Main.dailyCardPosList[1].localPosition, spent.localPosition);
	}

	[Fact]
	public void JokerAndMagicCardsChangeTheLines()
	{
		var game = Game.Started();
		game.Put(0, 8);
		game.Put(1, 16);
		game.Put(2, 32);
		game.Run("call MainGameManager onClickRewardWatchVideoBtn");
		game.Run("wait 2.1");
		// The joker dropped on the first line's card leaves the second line as {8}. The magician
		// then empties the first and third lines.
		game.Run("drop MainGame/DailyWindow/DailyCard0 MainGame/Lines/CardLine1/Card(Clone)");
		game.Run("wait 1");
		Assert.Equal(new[] { 8 }, game.Line(1));
		game.Run("call MainGameManager onClickRewardWatchVideoBtn");
		game.Run("wait 2.1");
		game.Run("drop MainGame/DailyWindow/DailyCard2 MainGame/Lines/CardLine1/Card(Clone)");
		game.Run("wait 1");
		Assert.Empty(game.Line(0));
		Assert.Empty(game.Line(2));
	}

	[Fact]
	public void ACountdownThatRanOutWhileClosedRefillsTheCards()
	{
		new Game();
		// A saved countdown of 100 with the last time 200 seconds ago has expired. Loading refills
		// all three cards, sets nDailyWatchVideo to 3 and restarts at BINGO_TIME_MAX, which then
		// ticks down one per second.
		PlayerPrefs.SetInt("BingoTime", 100);
		PlayerPrefs.SetInt("SystemTime", (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 200);
		PlayerPrefs.SetInt("nDailyWatchVideo", 0);
		var game = new Game(fresh: false);
		game.Run("wait 1.5");
		Assert.Equal(new[] { 1, 2, 3 }, Game.Panel.DailyRewardCards);
		Assert.Equal(3, Game.Panel.nDailyWatchVideo);
		Assert.Equal(Global.BINGO_TIME_MAX, Game.Panel.nBingoTime);
		game.Run("wait 1");
		Assert.Equal(Global.BINGO_TIME_MAX - 1, Game.Panel.nBingoTime);
	}
}
