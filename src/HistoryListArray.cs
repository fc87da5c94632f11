/*
 * Serializes a list of HistoryClass snapshots: a count, then each snapshot in order, then the
 * checkSum array.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class HistoryListArray : ByteSerialize
{
    public List<HistoryClass> HistoryList = new List<HistoryClass>();
    public int[] checkSum = new int[50];

    //------------------------------------------------------------------------------------------
    public override BinaryReader Load(BinaryReader binReader)
    {
        int cnt = 0;
        // The count written by Save tells how many snapshots follow; each is read into a fresh
        // HistoryClass so its four card lines start empty.
        Read(binReader, ref cnt);
        for (int i = 0; i < cnt; ++i)
        {
            HistoryClass history = new HistoryClass();
            history.Load(binReader);

            HistoryList.Add(history);
        } // for i
        Read(binReader, ref checkSum, 0, -1);

        return base.Load(binReader);
    }
    //------------------------------------------------------------------------------------------
    public override BinaryWriter Save(BinaryWriter binWriter = null)
    {
        binWriter = base.Save(binWriter);
        Write(binWriter, HistoryList.Count);
        for (int i = 0; i < HistoryList.Count; ++i)
        {
            HistoryList[i].Save(binWriter);
        } // for i
        // Written after all snapshots, so Load reads it back only after it has consumed every
        // snapshot.
        Write(binWriter, checkSum, 0, -1);

        return base.Save(binWriter);
    }

} // class HistoryListArray
