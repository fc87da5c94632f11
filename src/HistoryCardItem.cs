using System.IO;
using UnityEngine;

/// <summary>
/// Serializable copy of a card's seven fields.
/// </summary>
public class HistoryCardItem : ByteSerialize
{
    //------------------------------------------------------------------------------------------------
    //공통적인 변수
    public int cardType;        // New card = 0, General card = 1
    public int posIndex;        // Item position index
    public int cardLine;        // 오른쪽 끝에서 1부터 시작, 0은 오른쪽 범위를 벗어나거나 비어있는 카드
    public int cardNumber;
    public int cardGold;
    public int cardFrozen;      // 카드가 얼었는지 안얼어잇는지 유무 0:얼지않음 1:얼음
    public int cardSpecial; // 특수 카드인지 아닌지 유무 0:일반 1:특수카드(흰색 테두리)

    //------------------------------------------------------------------------------------------
    public override BinaryReader Load(BinaryReader binReader)
    {
        // Fields are read in the same order Save writes them; change both together or saved data
        // is misread.
        Read(binReader, ref cardType);
        Read(binReader, ref posIndex);
        Read(binReader, ref cardLine);
        Read(binReader, ref cardNumber);
        Read(binReader, ref cardGold);
        Read(binReader, ref cardFrozen);
        Read(binReader, ref cardSpecial);

        return base.Load(binReader);
    }
    //------------------------------------------------------------------------------------------
    public override BinaryWriter Save(BinaryWriter binWriter = null)
    {
        // binWriter is replaced by what base.Save returns before any field is written.
        binWriter = base.Save(binWriter);
        Write(binWriter, cardType);
        Write(binWriter, posIndex);
        Write(binWriter, cardLine);
        Write(binWriter, cardNumber);
        Write(binWriter, cardGold);
        Write(binWriter, cardFrozen);
        Write(binWriter, cardSpecial);

        return base.Save(binWriter);
    }

} // class HistoryCardItem
