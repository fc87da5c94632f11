/*
 * Checks Swtich_SaveData: the per-move history in the normal slot and its checksum, generic struct
 * slots with their result events, and room data packs.
 */
using System.IO;
using EVNEVAN.AutuSave;
using UnityEngine;
using Xunit;

public class SaveTests
{
	/// <summary>
	/// A small struct to round-trip through Write and Read.
	/// </summary>
	struct Record
	{
		public int level;
		public float time;
	}

	[Fact]
	public void EachMoveIsSavedWithItsChecksumAndAChangedFileIsRefused()
	{
		var game = Game.Started();
		game.Put(0, 32);
		game.Put(0, 16);
		Swtich_SaveData slot = Swtich_SaveData.GetSlot(Global.GAME_SLOT_NORMAL, true);
		var history = new HistoryListArray();
		history.Load(slot.ReadBytes(true));
		Assert.True(slot.readCheckFlag);
		// Two drops give three history entries. Entry 2 holds both cards at indexes 1 and 2, plus
		// the current score.
		Assert.Equal(3, history.HistoryList.Count);
		Assert.Equal(new[] { 32, 16 }, new[] { history.HistoryList[2].CardLineList[0][1].cardNumber, history.HistoryList[2].CardLineList[0][2].cardNumber });
		Assert.Equal(Game.Panel.nScore, history.HistoryList[2].scoreNormal);

		byte[] bytes = File.ReadAllBytes(slot.fileName);
		// One flipped bit fails the check. A checked read gives null and clears readCheckFlag, an
		// unchecked read returns the changed bytes, and the game no longer resumes from this save.
		bytes[10] ^= 1;
		File.WriteAllBytes(slot.fileName, bytes);
		Assert.Null(slot.ReadBytes(true));
		Assert.False(slot.readCheckFlag);
		Assert.Equal(bytes, slot.ReadBytes(false));

		game = Game.Started(fresh: false);
		Assert.False(Game.Panel.isStartfromHistory);
		Assert.Empty(game.Line(0));
	}

	[Fact]
	public void SlotsWriteReadAndDeleteStructsAndReportEachResult()
	{
		new Game();
		Swtich_SaveData slot = Swtich_SaveData.GetSlot(3, true);
		var results = new System.Collections.Generic.List<Swtich_SaveData.ResultType>();
		// The event is static and keeps its handlers, so the finally removes this one before other
		// tests run.
		Swtich_SaveData.event_Result listener = (n, r) => results.Add(r);
		Swtich_SaveData.event_result += listener;
		try
		{
			Assert.Equal(0, slot.Read<Record>().level);
			slot.Write(new Record { level = 7, time = 1.5f });
			Assert.True(slot.isExists());
			Assert.Equal(7, slot.Read<Record>().level);
			Assert.Equal(1.5f, slot.ReadIgnoreCheck<Record>().time);
			slot.Delete();
			Assert.False(slot.isExists());
		}
		finally
		{
			Swtich_SaveData.event_result -= listener;
		}
		// The five calls report these four results, with PathNotFound first for the read before
		// any write.
		Assert.Equal(new[] { Swtich_SaveData.ResultType.Error_PathNotFound, Swtich_SaveData.ResultType.Success, Swtich_SaveData.ResultType.Success, Swtich_SaveData.ResultType.Success }, results);
		// Slot 4 throws where slot 3 works.
		Assert.Throws<System.Exception>(() => Swtich_SaveData.GetSlot(4));
	}

	[Fact]
	public void DataPacksAreCheckedAndLoadedUnderTheSameName()
	{
		new Game();
		string room = Path.Combine(Application.streamingAssetsPath, "Contents/data/room");
		Directory.CreateDirectory(room);
		// "7" finds "007.dat" through CheckLoadRoomSlot but not through CheckLoadTumeSlot, and a
		// second GetLoadRoomSlot returns the same object.
		Swtich_SaveData.writeBytesWindow(Path.Combine(room, "007.dat"), new byte[] { 1, 2, 3 }, true);
		Assert.True(Swtich_SaveData.CheckLoadRoomSlot("7"));
		Assert.False(Swtich_SaveData.CheckLoadTumeSlot("7"));
		Swtich_SaveData pack = Swtich_SaveData.GetLoadRoomSlot("7", true);
		Assert.Equal(new byte[] { 1, 2, 3 }, pack.ReadBytes(true)[..3]);
		Assert.Same(pack, Swtich_SaveData.GetLoadRoomSlot("7"));
	}
}
