/*
 * Wraps a Player running Scene.Build() and sends it text commands such as "wait", "call", "drop",
 * "set" and "recv". Run checks every reply, while Put and Line give tests a card-level view. Panel
 * and Main are static singletons, so the assembly turns off parallel test runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A scene built by the player's own Scene, driven by the player's own commands.
public class Game
{
	/// <summary>
	/// The folder is named by process id, so separate test processes never share one.
	/// </summary>
	public static readonly string Data = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
	public readonly Player player;
	public readonly StringWriter log = new StringWriter();
	public string screen;

	/// <summary>
	/// With fresh set to false the folder is kept, so the new Game reloads what the previous one
	/// saved.
	/// </summary>
	public Game(bool fresh = true)
	{
		if (fresh && Directory.Exists(Data))
			Directory.Delete(Data, true);
		Player.SetDataPath(Data);
		// Standard error goes to log, where tests look for sent server messages.
		Console.SetError(log);
		player = new Player(Scene.Build());
		Run("wait 0");
	}

	public static Game Started(bool challenge = false, bool fresh = true)
	{
		var game = new Game(fresh);
		game.Run("wait 3");
		game.Run(challenge ? "call StartupPanelManager onClickChallengeGame" : "call StartupPanelManager onClickNormalGame");
		return game;
	}

	/// <summary>
	/// Fails the test on any Host.Errors entry or on a reply starting with "error".
	/// </summary>
	public string Run(string command)
	{
		screen = player.Run(command);
		Assert.Empty(Host.Errors);
		Assert.False(screen.StartsWith("error"), screen);
		return screen;
	}

	public static PanelManager Panel { get { return PanelManager.Instance; } }
	public static MainGameManager Main { get { return MainGameManager.ME; } }
	public GameObject Obj(string path) { return player.Find(path); }
	public string Text(string path) { return Obj(path).GetComponent<UILabel>().text; }
	public bool Shown(string path) { return Obj(path).activeInHierarchy; }

	// The front new card: the one that can be dragged.
	public GameObject Front
	{
		get
		{
			// Single throws unless exactly one active, collider-enabled CardItem child exists.
			Transform tools = Obj("MainGame/GameTools").transform;
			return Enumerable.Range(0, tools.childCount).Select(i => tools.GetChild(i).gameObject)
				.Single(go => go.activeSelf && go.GetComponent<CardItem>() != null && go.GetComponent<BoxCollider>().enabled);
		}
	}

	// Drops the front card, given that number, on a line (0..3).
	public void Put(int line, int number, int gold = 0, int frozen = 0)
	{
		CardItem card = Front.GetComponent<CardItem>();
		card.cardNumber = number;
		card.cardGold = gold;
		card.cardFrozen = frozen;
		// "#" plus the instance id names the card to add to that line's EmptyCard.
		Run("call MainGameManager addCardLine MainGame/Lines/CardLine" + (line + 1) + "/EmptyCard #" + card.gameObject.GetInstanceID());
		Run("wait 0.6");
	}

	/// <summary>
	/// Index 0 of each list is skipped, so only dropped cards are counted.
	/// </summary>
	public List<int> Line(int line) { return Main.CardLineList[line].Skip(1).Select(c => c.GetComponent<CardItem>().cardNumber).ToList(); }
}
