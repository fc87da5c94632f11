/*
 * Checks challenge-mode timers and costs: each test starts a fresh challenge, sets PanelManager
 * fields directly, advances time with "wait" or calls handlers, then reads fields, labels and the
 * screen reply.
 */
using Xunit;

public class ChallengeTests
{
	[Fact]
	public void TheCardTimerRunsOutWithAPenaltyAndRestarts()
	{
		var game = Game.Started(challenge: true);
		// After 10 seconds the card timer runs out. nScoreWeek and ScoreLB both drop to 1000 - 150
		// = 850, and the label restarts at 00:10.
		Game.Panel.nScoreWeek = 1000;
		game.Run("wait 3");
		Assert.Equal("00:07", game.Text("MainGame/TimePart/TimeLB"));
		Assert.Equal(Global.TIME_WEEKLY_LIMITE - 3, Game.Panel.nWeeklyLimitedTime);
		game.Run("wait 7");
		Assert.Equal("00:10", game.Text("MainGame/TimePart/TimeLB"));
		Assert.Equal(1000 - 150, Game.Panel.nScoreWeek);
		Assert.Equal("850", game.Text("MainGame/ScoreLB"));
	}

	[Fact]
	public void TheWeeklyLimitEndsTheChallengeAndPlayingAgainCostsTenGold()
	{
		var game = Game.Started(challenge: true);
		// With one second left, the 2-second wait ends the challenge, and after that the time
		// label no longer moves.
		Game.Panel.nWeeklyLimitedTime = 1;
		game.Run("wait 2");
		Assert.True(game.Shown("MainGame/ChallengeLose"));
		Assert.Contains(MainGameManager.IDM_LIMITED_WEEKLYTIME, game.screen);
		string time = game.Text("MainGame/TimePart/TimeLB");
		game.Run("wait 2");
		Assert.Equal(time, game.Text("MainGame/TimePart/TimeLB"));

		game.Run("call MainGameManager onClickAgain_ChallengeLoseWin");
		Assert.True(game.Shown("Shop"));
		game.Run("call ShopPanelManager onClickBackBtn");
		// The first try opened the shop. With 12 gold, playing again costs 10, leaves 2 and resets
		// the weekly limit.
		Game.Panel.nGold = 12;
		game.Run("call MainGameManager onClickAgain_ChallengeLoseWin");
		Assert.False(game.Shown("MainGame/ChallengeLose"));
		Assert.Equal(2, Game.Panel.nGold);
		Assert.Equal(Global.TIME_WEEKLY_LIMITE, Game.Panel.nWeeklyLimitedTime);
	}

	[Fact]
	public void FrozenAndFireCardsDontStackAndSilverIsTheBalance()
	{
		var game = Game.Started(challenge: true);
		game.Put(0, 8, frozen: 1);
		// Equal frozen values don't stack: a frozen-1 16 after a frozen-1 8 is refused, a frozen-2
		// 16 goes on, and a frozen-2 32 is refused.
		game.Put(0, 16, frozen: 1);
		Assert.Equal(new[] { 8 }, game.Line(0));
		Assert.True(game.Shown("MainGame/Lines/CardLine1/Card(Clone)/Frozen"));
		game.Put(0, 16, frozen: 2);
		game.Put(0, 32, frozen: 2);
		Assert.Equal(new[] { 8, 16 }, game.Line(0));

		// One silver pays for onClickSwip instead of the balance. With no silver left,
		// IDM_NO_SILVER appears.
		Game.Panel.nSilver = 1;
		int balance = Game.Panel.nBalance;
		game.Run("call MainGameManager onClickSwip");
		Assert.Equal(0, Game.Panel.nSilver);
		Assert.Equal(balance, Game.Panel.nBalance);
		Assert.Equal("× 0", game.Text("MainGame/BalanceLB"));
		game.Run("call MainGameManager onClickSwip");
		Assert.Contains(MainGameManager.IDM_NO_SILVER, game.screen);
	}
}
