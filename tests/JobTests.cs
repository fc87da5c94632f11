/*
 * Checks start-up and the start screen, plus the swip, discard and undo tools in ToolTests. Saves
 * carry over when a test restarts with fresh set to false.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests
{
	[Fact]
	public void LoadingBarFillsThenStartScreenOpens()
	{
		var game = new Game();
		game.Run("wait 1");
		// One second in, the bar is partly filled. By three seconds Loading is hidden and the
		// start screen lists the normal button.
		Assert.InRange(game.Obj("Loading/LoadingBar").GetComponent<UISlider>().value, 0.3f, 0.9f);
		game.Run("wait 2");
		Assert.False(game.Shown("Loading"));
		Assert.Contains("NormalBtn \"Normal game\"", game.screen);
	}

	[Fact]
	public void StartScreenStartsEachModeAndContinuesTheSavedOne()
	{
		var game = Game.Started();
		Assert.Equal("Level   1", game.Text("MainGame/LevelBarLB"));
		Assert.False(game.Shown("MainGame/TimePart"));
		game.Put(1, 8);

		// The normal save resumes with isStartfromHistory set and the card kept.
		game = Game.Started(fresh: false);
		Assert.True(Game.Panel.isStartfromHistory);
		Assert.Equal(new[] { 8 }, game.Line(1));

		// Challenge uses its own save: it starts empty beside the normal save and later resumes
		// its own 16.
		game = Game.Started(challenge: true, fresh: false);
		Assert.False(Game.Panel.isStartfromHistory);
		Assert.Equal("Challenge", game.Text("MainGame/LevelBarLB"));
		Assert.Equal("00:10", game.Text("MainGame/TimePart/TimeLB"));
		Assert.Empty(game.Line(1));
		game.Put(1, 16);

		game = Game.Started(challenge: true, fresh: false);
		Assert.Equal(new[] { 16 }, game.Line(1));
	}

	[Fact]
	public void DroppedCardsMergeAndScore()
	{
		var game = Game.Started();
		game.Put(0, 4);
		Assert.Contains("collider", game.screen);
		game.Put(0, 4);
		// Two 4s merge into 8, and ScoreLB mirrors the positive nScore.
		Assert.Equal(new[] { 8 }, game.Line(0));
		Assert.True(Game.Panel.nScore > 0);
		Assert.Equal("" + Game.Panel.nScore, game.Text("MainGame/ScoreLB"));
	}
}

public class ToolTests
{
	[Fact]
	public void SwapDiscardAndUndoEachCostOneBalance()
	{
		var game = Game.Started();
		int balance = Game.Panel.nBalance;
		GameObject front = game.Front;
		game.Run("call MainGameManager onClickSwip");
		Assert.NotSame(front, game.Front);
		front = game.Front;
		game.Run("call MainGameManager onClickDiscard #" + front.GetInstanceID());
		// Unity's overloaded == makes a destroyed object equal null, so the discarded card counts
		// as gone.
		Assert.True(front == null);
		game.Put(1, 64);
		game.Run("call MainGameManager onClickReturn");
		Assert.Empty(game.Line(1));
		// Swip, discard and undo each take one, so the three uses cost 3.
		Assert.Equal(balance - 3, Game.Panel.nBalance);
		Assert.Equal("× " + (balance - 3), game.Text("MainGame/BalanceLB"));
	}

	[Fact]
	public void WithNoBalanceAPopupSaysSoAndNothingChanges()
	{
		var game = Game.Started();
		game.Put(1, 64);
		Game.Panel.nBalance = 0;
		GameObject front = game.Front;
		game.Run("call MainGameManager onClickSwip");
		game.Run("call MainGameManager onClickDiscard #" + front.GetInstanceID());
		game.Run("call MainGameManager onClickReturn");
		// With zero balance all three tools change nothing and ask for a video instead.
		Assert.Same(front, game.Front);
		Assert.Equal(new[] { 64 }, game.Line(1));
		Assert.Contains(MainGameManager.IDM_ASK_WATCHVIDEO, game.screen);
		Assert.Equal(0, Game.Panel.nBalance);
	}
}
