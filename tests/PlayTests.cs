/*
 * Checks card placement on the lines: a full line, a 2048 merge, coin cards and the level-win
 * window.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
	[Fact]
	public void FullLineTakesOnlyAnEqualCard()
	{
		var game = Game.Started();
		// Alternating 2 and 4 fills the third line with 8 cards. After that only a 4 fits, merging
		// with the last card into 8.
		for (int i = 0; i < 8; i++)
			game.Put(2, i % 2 == 0 ? 2 : 4);
		Assert.Equal(8, game.Line(2).Count);
		GameObject front = game.Front;
		game.Put(2, 2);
		Assert.Equal(8, game.Line(2).Count);
		Assert.Same(front, game.Front);
		game.Put(2, 4);
		Assert.Equal(new[] { 2, 4, 2, 4, 2, 4, 2, 8 }, game.Line(2));
	}

	[Fact]
	public void A2048ClearsItsLineAndPays()
	{
		var game = Game.Started();
		int gold = Game.Panel.nGold, balance = Game.Panel.nBalance;
		game.Put(3, 16);
		// 1024 + 1024 makes 2048, which clears the whole line, the 16 too. It adds 2 gold, 3
		// balance and one to n2048Cnt.
		game.Put(3, 1024);
		game.Put(3, 1024);
		Assert.Empty(game.Line(3));
		Assert.Equal(1, Game.Panel.n2048Cnt);
		Assert.Equal(gold + 2, Game.Panel.nGold);
		Assert.Equal(balance + 3, Game.Panel.nBalance);
		Assert.Equal("X 1", game.Text("MainGame/L2048LB"));
	}

	[Fact]
	public void TwoCoinCardsOfAKindPay()
	{
		var game = Game.Started();
		int gold = Game.Panel.nGold, silver = Game.Panel.nSilver;
		game.Put(0, 8, gold: 1);
		game.Put(0, 8, gold: 1);
		// Only the matching gold-1 pair pays, giving one gold. The gold-2 and gold-1 pair pays
		// nothing, silver included.
		game.Put(1, 8, gold: 2);
		game.Put(1, 8, gold: 1);
		Assert.Equal(gold + 1, Game.Panel.nGold);
		Assert.Equal(silver, Game.Panel.nSilver);
		Assert.Equal(new[] { 16 }, game.Line(0));
	}

	[Fact]
	public void LevelScoreOpensTheWinWindowAndContinueGoesOn()
	{
		var game = Game.Started();
		// From 364990 in level 9, the 32 + 32 merge opens the win window. Continuing gives level
		// 10, one silver and one gold.
		Game.Panel.nLevel = 9;
		Game.Panel.nScore = 364990;
		game.Put(0, 32);
		game.Put(0, 32);
		Assert.True(game.Shown("MainGame/NormalLevelWin"));
		Assert.Equal("9", game.Text("MainGame/NormalLevelWin/LevelLB"));
		int silver = Game.Panel.nSilver, gold = Game.Panel.nGold;
		game.Run("call MainGameManager onClickContinue_NorLvWinWindow");
		Assert.False(game.Shown("MainGame/NormalLevelWin"));
		Assert.Equal((10, silver + 1, gold + 1), (Game.Panel.nLevel, Game.Panel.nSilver, Game.Panel.nGold));
		Assert.Equal("Level   10", game.Text("MainGame/LevelBarLB"));
		Assert.NotNull(game.Front);
	}
}
