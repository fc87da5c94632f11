/*
 * Checks the normal-mode loss: Lost fills all four lines and leaves no balance, then each test
 * takes one way out of the lose window.
 */
using EVNEVAN.AutuSave;
using Xunit;

public class GameOverTests
{
	// Fills every line with 8 cards that the new cards (2..64) can't join, with no balance left.
	static Game Lost()
	{
		var game = Game.Started();
		for (int line = 0; line < 4; line++)
			for (int i = 0; i < 8; i++)
				game.Put(line, i % 2 == 0 ? 512 : 1024);
		Game.Panel.nBalance = 0;
		game.Run("call MainGameManager onClickSwip");
		return game;
	}

	[Fact]
	public void NoRoomAndNoBalanceLosesAndCloseDeletesTheSave()
	{
		var game = Lost();
		Assert.True(game.Shown("MainGame/NormalLevelLose"));
		// A first loss offers the video, not a restart. Closing goes to StartUp and deletes the
		// normal save slot.
		Assert.True(game.Shown("MainGame/NormalLevelLose/WatchVideoBtn"));
		Assert.False(game.Shown("MainGame/NormalLevelLose/RestartBtn"));
		game.Run("call MainGameManager onClickClose_NorLvLoseWin");
		Assert.True(game.Shown("StartUp"));
		Assert.False(Swtich_SaveData.GetSlot(Global.GAME_SLOT_NORMAL, true).isExists());
	}

	[Fact]
	public void WatchingTheVideoOnceRemovesHalfOfEachLine()
	{
		var game = Lost();
		game.Run("call MainGameManager onClickWatchVideo_NorLvLoseWin");
		game.Run("wait 2.1");
		Assert.False(game.Shown("MainGame/NormalLevelLose"));
		for (int line = 0; line < 4; line++)
			Assert.Equal(new[] { 512, 1024, 512, 1024 }, game.Line(line));
		game.Put(0, 512);
		Assert.Equal(5, game.Line(0).Count);
	}

	[Fact]
	public void RestartStartsANewGame()
	{
		var game = Lost();
		game.Run("call MainGameManager onClickWatchVideo_NorLvLoseWin");
		game.Run("wait 2.1");
		for (int line = 0; line < 4; line++)
			for (int i = 0; i < 4; i++)
				game.Put(line, i % 2 == 0 ? 512 : 1024);
		// Filling the lines again and losing a second time shows RestartBtn. Restarting empties
		// the lines and sets balance 3 and score 0.
		game.Run("call MainGameManager onClickSwip");
		Assert.True(game.Shown("MainGame/NormalLevelLose/RestartBtn"));
		game.Run("call MainGameManager onClickRestart_NorLvLoseWin");
		Assert.False(game.Shown("MainGame/NormalLevelLose"));
		Assert.Empty(game.Line(0));
		Assert.Equal(3, Game.Panel.nBalance);
		Assert.Equal(0, Game.Panel.nScore);
	}
}
