/*
 * Checks the main-game menu: the menu and sound toggles, the how-to-play video and the three
 * choices of the back button.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void TheMenuTogglesAndTheSoundMutesAndStaysMuted()
	{
		var game = Game.Started();
		game.Run("call MainGameManager onClickMenu");
		// One onClickMenu hides MenuPart, and the second brings it back before the sound check.
		Assert.False(game.Shown("MainGame/MenuPart"));
		Assert.Contains("MenuBtn [Menu]", game.screen);
		game.Run("call MainGameManager onClickMenu");
		game.Run("call MainGameManager onClickSndBtn");
		Assert.Contains("SndBtn [sound_mute]", game.screen);
		Assert.Equal(0f, SoundManager.ME.GetComponent<AudioSource>().volume);

		// The mute survives a restart on the same data, and unmuting sets the volume back to 1.
		game = Game.Started(fresh: false);
		Assert.Equal(0f, SoundManager.ME.GetComponent<AudioSource>().volume);
		Assert.Contains("SndBtn [sound_mute]", game.screen);
		game.Run("call MainGameManager onClickSndBtn");
		Assert.Equal(1f, SoundManager.ME.GetComponent<AudioSource>().volume);
	}

	[Fact]
	public void HowToPlayPlaysItsVideoAndPausesTheChallengeTimer()
	{
		var game = Game.Started(challenge: true);
		game.Run("call MainGameManager onClickHowtoPlay");
		Assert.True(Game.Main.GetComponent<UnityEngine.Video.VideoPlayer>().isPlaying);
		Assert.Contains("Title \"How to play\"", game.screen);
		game.Run("wait 3");
		// The challenge timer pauses while the video plays. It still reads 00:10 after 3 seconds
		// and 00:09 one second after closing.
		Assert.Equal("00:10", game.Text("MainGame/TimePart/TimeLB"));
		game.Run("call MainGameManager onClickCloseHowtoPlay");
		Assert.False(Game.Main.GetComponent<UnityEngine.Video.VideoPlayer>().isPlaying);
		game.Run("wait 1");
		Assert.Equal("00:09", game.Text("MainGame/TimePart/TimeLB"));
	}

	[Fact]
	public void TheBackMenuGoesToTheStartScreenRestartsOrGoesOn()
	{
		var game = Game.Started();
		game.Put(0, 64);
		game.Run("call MainGameManager onClickBackBtn");
		Assert.Contains("RestartBtn \"Restart\"", game.screen);
		// Button 2 keeps the game. Button 1 restarts with empty lines and a new front card. Button
		// 0 goes to StartUp.
		game.Run("call MessageControl onClickButton 2");
		Assert.False(game.Shown("MessageControl/Window"));
		Assert.Equal(new[] { 64 }, game.Line(0));

		game.Run("call MainGameManager onClickBackBtn");
		game.Run("call MessageControl onClickButton 1");
		Assert.Empty(game.Line(0));
		Assert.NotNull(game.Front);

		game.Run("call MainGameManager onClickBackBtn");
		game.Run("call MessageControl onClickButton 0");
		Assert.True(game.Shown("StartUp"));
		Assert.False(game.Shown("MainGame"));
	}
}
