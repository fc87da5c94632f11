/*
 * Holds one snapshot of a game: the cards in four lines, the two new cards, scores, time values
 * and several counters. Save writes them to a binary stream through the inherited Read and Write
 * helpers, and Load reads them back. The two must keep exactly the same field order, since nothing
 * in the stream names the fields. The card counts of all four lines are written before any card,
 * so Load knows how many HistoryCardItem records belong to each line.
 */
using System.Collections.Generic;
using System.IO;

public class HistoryClass : ByteSerialize
{
    public int HistoryType = Global.HISTORY_SWIP; //1: 스와이프 히스토리, 2: 저장히스토리
    /// <summary>
    /// Always four lists, created by the constructor; Load and Save index 0 to 3 directly, so fewer
    /// lists would make them throw.
    /// </summary>
    public List<List<HistoryCardItem>> CardLineList = new List<List<HistoryCardItem>>();

    public int scoreNormal = 0;
    public int scoreWeek = 0;
    public int nTimeValue = 0;      // 현재 누적된 시간
    public int nTimeSpare = 0;      // 여유 시간
    public int nCurrentTime = 0;    

    public int nVideoCardRate = 0;  // 비디오 카드 확률
    /// <summary>
    /// Both slots are filled by the constructor, so Load and Save can call into them without null
    /// checks.
    /// </summary>
    public HistoryCardItem[] newCards = new HistoryCardItem[2]; //New card

    public int n2048Cnt = 0;                    // 2048 카운트
    public int nWatchVideoCnt = 0;              // 광고 시청 횟수
    public int nWeeklyLimitedTime = 0;          // 주간 시간 제한
    public int nChalRycleSilverCnt = 0;         // 도전병덩 회수 제한
    public int isFirstNormalLose = 0;           // 퍼스트 보상 받았는지 유무

    //------------------------------------------------------------------------------------------
    public HistoryClass()
    {
        CardLineList.Add(new List<HistoryCardItem>());
        CardLineList.Add(new List<HistoryCardItem>());
        CardLineList.Add(new List<HistoryCardItem>());
        CardLineList.Add(new List<HistoryCardItem>());
        newCards[0] = new HistoryCardItem();
        newCards[1] = new HistoryCardItem();
    } // constructor
    //------------------------------------------------------------------------------------------
    public override BinaryReader Load(BinaryReader binReader)
    {
        Read(binReader, ref HistoryType);
        int[] cnt = new int[4];
        Read(binReader, ref cnt[0]);
        Read(binReader, ref cnt[1]);
        Read(binReader, ref cnt[2]);
        Read(binReader, ref cnt[3]);
        for (int j = 0; j < 4; ++j)
        {
            for (int i = 0; i < cnt[j]; ++i)
            {
                HistoryCardItem history = new HistoryCardItem();
                history.Load(binReader);
                // Items are appended to the lists made by the constructor.
                CardLineList[j].Add(history);
            } // for i	
        } // for j

        Read(binReader, ref scoreNormal);
        Read(binReader, ref scoreWeek);
        Read(binReader, ref nTimeValue);
        Read(binReader, ref nTimeSpare);
        Read(binReader, ref nCurrentTime);
        Read(binReader, ref nVideoCardRate);
        // The new cards sit between the time values and the counters, mirroring the order Save
        // uses.
        newCards[0].Load(binReader);
        newCards[1].Load(binReader);
        Read(binReader, ref n2048Cnt);
        Read(binReader, ref nWatchVideoCnt);
        Read(binReader, ref nWeeklyLimitedTime);
        Read(binReader, ref nChalRycleSilverCnt);
        Read(binReader, ref isFirstNormalLose);

        return base.Load(binReader);
    }
    //------------------------------------------------------------------------------------------
    public override BinaryWriter Save(BinaryWriter binWriter = null)
    {
        binWriter = base.Save(binWriter);
        // Every saved snapshot is stamped HISTORY_PUT, whatever type it had in memory, so a
        // reloaded one reads back as that type.
        HistoryType = Global.HISTORY_PUT;
        Write(binWriter, HistoryType);
        Write(binWriter, CardLineList[0].Count);
        Write(binWriter, CardLineList[1].Count);
        Write(binWriter, CardLineList[2].Count);
        Write(binWriter, CardLineList[3].Count);
        for (int j = 0; j < 4; ++j)
        {
            List<HistoryCardItem> cardLine = CardLineList[j];
            for (int i = 0; i < cardLine.Count; ++i)
            {
                cardLine[i].Save(binWriter);
            } // for i	
        } // for j

        // 기타등등 저장
        Write(binWriter, scoreNormal);
        Write(binWriter, scoreWeek);
        Write(binWriter, nTimeValue);
        Write(binWriter, nTimeSpare);
        Write(binWriter, nCurrentTime);
        Write(binWriter, nVideoCardRate);
        newCards[0].Save(binWriter);
        newCards[1].Save(binWriter);

        Write(binWriter, n2048Cnt);
        Write(binWriter, nWatchVideoCnt);
        Write(binWriter, nWeeklyLimitedTime);
        Write(binWriter, nChalRycleSilverCnt);
        Write(binWriter, isFirstNormalLose);

        return base.Save(binWriter);
    }

} // class HistoryClass
