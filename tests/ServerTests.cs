/*
 * Checks server traffic for the leaderboard, login, register and score reporting. Sent messages
 * appear in the harness log as emit lines carrying a name and JSON. "recv EVENT json" plays a
 * server reply into the game, so each test emits, replies, then reads labels or panel fields.
 */
using Xunit;

public class ServerTests
{
	/// <summary>
	/// A success reply with three rows, c_cnt 3 and c_total 7. Tests Replace parts of it to change
	/// the count, the total or the top score.
	/// </summary>
	const string Scores = "{\"result\":\"success\",\"c_cnt\":\"3\",\"c_total\":\"7\",\"c_scores\":[{\"u_name\":\"ann\",\"score\":\"900\"},{\"u_name\":\"bob\",\"score\":\"800\"},{\"u_name\":\"cy\",\"score\":\"700\"}]}";

	[Fact]
	public void TheLeaderboardShowsPagesOfBothTabsAndTheWinners()
	{
		var game = Game.Started();
		game.Run("call MainGameManager onClickLeaderBoard");
		// Opening the board asks for total rows 0 to 3.
		Assert.Contains("socket.io emit USER_GET_TOTAL {\"c_from\":\"0\",\"c_to\":\"3\"}", game.log.ToString());
		game.Run("recv B_GET_TOTAL_RESULT " + Scores);
		// Row 0 shows place 1 with the first entry's name and score.
		Assert.Equal(new[] { "1", "ann", "900" }, new[] { game.Text("LeaderBoard/Total/Row0/No"), game.Text("LeaderBoard/Total/Row0/NameLB"), game.Text("LeaderBoard/Total/Row0/ScoreLB") });
		game.Run("recv B_GET_TOTAL_WINNERS " + Scores);
		game.Run("recv B_GET_WEEK_WINNERS " + Scores.Replace("\"7\"", "\"3\""));
		// The winners replies put the first entry in the first-place mark and the third entry in
		// Winner2.
		Assert.Equal("ann", game.Text("LeaderBoard/FirstPhoto/WinnerMark/NameLB"));
		Assert.Equal("cy", game.Text("LeaderBoard/Total/Winner2/name/nameLB"));

		game.Run("call LeaderBoardManager onClickNextBtn");
		Assert.Contains("USER_GET_TOTAL {\"c_from\":\"3\",\"c_to\":\"6\"}", game.log.ToString());
		// A reply with c_cnt 1 numbers its only row 4, since the page starts at 3, and leaves row
		// 1 blank.
		game.Run("recv B_GET_TOTAL_RESULT " + Scores.Replace("\"3\"", "\"1\""));
		Assert.Equal("4", game.Text("LeaderBoard/Total/Row0/No"));
		Assert.Equal("", game.Text("LeaderBoard/Total/Row1/NameLB"));
		game.Run("call LeaderBoardManager onClickPrevBtn");
		// Only log text after the last "c_from":"3" is searched, so the first page's request can't
		// match.
		Assert.Contains("USER_GET_TOTAL {\"c_from\":\"0\",\"c_to\":\"3\"}", game.log.ToString().Substring(game.log.ToString().LastIndexOf("c_from\":\"3")));

		// Clearing the total toggle and calling onChangeTab switches to the week tab, which sends
		// USER_GET_WEEK last.
		game.Run("set LeaderBoard/TotalTab UIToggle value false");
		game.Run("call LeaderBoardManager onChangeTab LeaderBoard/TotalTab");
		Assert.EndsWith("USER_GET_WEEK {\"c_from\":\"0\",\"c_to\":\"3\"}", game.log.ToString().TrimEnd());
		game.Run("recv B_GET_WEEK_RESULT " + Scores);
		Assert.Equal("bob", game.Text("LeaderBoard/Week/Row1/NameLB"));

		game.Run("call LeaderBoardManager onClickBackBtn");
		Assert.True(game.Shown("MainGame"));
		Assert.NotNull(game.Front);
	}

	[Fact]
	public void AFailedLoginShowsAMessageAndASuccessRewards()
	{
		var game = Game.Started();
		game.Run("call MainGameManager onClickLoginScreen");
		// With empty fields no USER_LOGIN is sent.
		game.Run("call LoginManager onClickLoginBtn");
		Assert.DoesNotContain("USER_LOGIN", game.log.ToString());
		game.Run("set Login/EmailInput UIInput value a@b.c");
		game.Run("set Login/PasswordInput UIInput value pw");
		game.Run("call LoginManager onClickLoginBtn");
		Assert.Contains("USER_LOGIN {\"u_email\":\"a@b.c\",\"u_password\":\"pw\"}", game.log.ToString());

		game.Run("recv B_LOGIN_RESULT {\"result\":\"failed\"}");
		Assert.Contains("MsgLB \"Login Failed\"", game.screen);
		game.Run("call MessageControl onClickButton 0");
		Assert.False(game.Shown("MessageControl/Window"));

		int gold = Game.Panel.nGold, silver = Game.Panel.nSilver;
		game.Run("recv B_LOGIN_RESULT {\"result\":\"success\"}");
		Assert.True(game.Shown("Login/LoginSuccessPopup"));
		// Success adds 20 gold and 20 silver, marks the login and keeps the email, while no
		// password is stored in PlayerPrefs.
		Assert.Equal((gold + 20, silver + 20, 1, "a@b.c"), (Game.Panel.nGold, Game.Panel.nSilver, Game.Panel.isUserLogin, Game.Panel.myEmail));
		Assert.Equal("", UnityEngine.PlayerPrefs.GetString("myPassword", ""));
		game.Run("call LoginManager onClickClose_LoginSuccessPopup");
		Assert.True(game.Shown("MainGame"));
	}

	[Fact]
	public void TheFacebookCallbackRegistersAndRewards()
	{
		var game = Game.Started();
		game.Run("call MainGameManager onClickLoginScreen");
		// The callback registers with its id as both name and email, no password and u_type 1.
		// From fresh data that gives exactly 20 gold and 20 silver, and a second login adds
		// nothing.
		game.Run("call LoginManager onFaceBookLoginCallback fbuser");
		Assert.Contains("USER_REGISTER {\"u_name\":\"fbuser\",\"u_email\":\"fbuser\",\"u_password\":\"\",\"u_phonenumber\":\"\",\"u_type\":\"1\"}", game.log.ToString());
		Assert.Equal((20, 20, 1), (Game.Panel.nGold, Game.Panel.nSilver, Game.Panel.isUserLogin));
		Assert.True(game.Shown("MainGame"));
		game.Run("call MainGameManager onClickLoginScreen");
		game.Run("call LoginManager onFaceBookLoginCallback fbuser");
		Assert.Equal((20, 20), (Game.Panel.nGold, Game.Panel.nSilver));
	}

	[Fact]
	public void TheRegisterFormSendsItsFieldsAndASuccessFillsTheLogin()
	{
		var game = Game.Started();
		game.Run("call MainGameManager onClickLoginScreen");
		game.Run("call LoginManager onClickRegister");
		game.Run("set Register/NameInput UIInput value ann");
		game.Run("set Register/PasswordInput UIInput value pw");
		// Without email and phone nothing is sent. With all four fields the request carries u_type
		// 0.
		game.Run("call RegisterManager onClickRegisterBtn");
		Assert.DoesNotContain("USER_REGISTER", game.log.ToString());
		game.Run("set Register/EmailInput UIInput value a@b.c");
		game.Run("set Register/PhoneInput UIInput value 555");
		game.Run("call RegisterManager onClickRegisterBtn");
		Assert.Contains("USER_REGISTER {\"u_name\":\"ann\",\"u_email\":\"a@b.c\",\"u_password\":\"pw\",\"u_phonenumber\":\"555\",\"u_type\":\"0\"}", game.log.ToString());

		game.Run("recv B_REGISTER_RESULT {\"result\":\"failed\"}");
		Assert.Contains("MsgLB \"Register Failed\"", game.screen);
		game.Run("call MessageControl onClickButton 0");
		game.Run("recv B_REGISTER_RESULT {\"result\":\"success\"}");
		// A successful register returns to Login with its email and password filled in, and cancel
		// goes back to MainGame.
		Assert.True(game.Shown("Login"));
		Assert.Contains("EmailInput input \"a@b.c\"", game.screen);
		Assert.Contains("PasswordInput input \"pw\"", game.screen);
		game.Run("call LoginManager onClickCancel");
		Assert.True(game.Shown("MainGame"));
	}

	[Fact]
	public void ScoresAndRanksGoToTheServerAndBeatingTheFirstOpensTheBestScore()
	{
		var game = Game.Started();
		Game.Panel.isUserLogin = 1;
		Game.Panel.myEmail = "a@b.c";
		// With the first winner's score lowered to 20, the 16 + 16 merge beats it. The score
		// update and a rank request go out, and BestScore opens.
		game.Run("recv B_GET_TOTAL_WINNERS " + Scores.Replace("900", "20"));
		game.Put(0, 16);
		game.Put(0, 16);
		Assert.Contains("USER_UPDATE_SCORE {\"u_email\":\"a@b.c\",\"u_type\":\"0\",\"u_score\":\"" + Game.Panel.nScore + "\"}", game.log.ToString());
		Assert.Contains("USER_GET_RANK {\"u_email\":\"a@b.c\",\"u_type\":\"0\"", game.log.ToString());
		Assert.True(game.Shown("MainGame/BestScore"));
		Assert.Equal("" + Game.Panel.nScore, game.Text("MainGame/BestScore/ScoreLB"));
		game.Run("call MainGameManager onClickClose_BestScoreWindow");
		Assert.False(game.Shown("MainGame/BestScore"));

		// A rank reply of 5 shows in RankLB and in the lose window's text.
		game.Run("recv B_USER_GET_RANK {\"result\":\"success\",\"c_type\":\"0\",\"c_rank\":\"5\"}");
		Assert.Equal("5", game.Text("MainGame/RankLB"));
		Assert.Equal("Your Rank is 5.", game.Text("MainGame/NormalLevelLose/RankLB"));
	}
}
