/*
 * Serves as a base for objects stored as bytes. Subclasses override Load(BinaryReader) and
 * Save(BinaryWriter), using the protected helpers to read and write 4-byte ints and ranges of int
 * arrays. GetBytes calls Save with no writer, so a fresh writer over a MemoryStream is made; it
 * flushes and copies that buffer out. Load(byte[]) wraps the bytes in a reader, and a subclass
 * must read fields in the same order it wrote them.
 */
using System.IO;

public class ByteSerialize
{
    //------------------------------------------------------------------------------------------
    public virtual BinaryReader Load(BinaryReader binReader)
    {
        // The base reads nothing and hands the reader back, so an override can keep reading from
        // the same position.
        return binReader;
    }
    //------------------------------------------------------------------------------------------
    // 주어진 writer를 돌려주고, 없으면 메모리 스트림 위에 새로 만든다
    public virtual BinaryWriter Save(BinaryWriter binWriter = null)
    {
        if (binWriter == null)
            binWriter = new BinaryWriter(new MemoryStream());
        return binWriter;
    }
    //------------------------------------------------------------------------------------------
    public void Load(byte[] data)
    {
        Load(new BinaryReader(new MemoryStream(data)));
    }
    //------------------------------------------------------------------------------------------
    public byte[] GetBytes()
    {
        // Called without an argument, Save builds its writer on a MemoryStream, and the cast in
        // the return line relies on that.
        BinaryWriter binWriter = Save();
        binWriter.Flush();
        return ((MemoryStream)binWriter.BaseStream).ToArray();
    }
    //------------------------------------------------------------------------------------------
    protected void Read(BinaryReader binReader, ref int value)
    {
        value = binReader.ReadInt32();
    }
    //------------------------------------------------------------------------------------------
    // count -1: 배열 끝까지
    protected void Read(BinaryReader binReader, ref int[] values, int start, int count)
    {
        // For example, with an array of length 10, start 4 and count -1, count becomes 6 and
        // indices 4 to 9 are filled.
        if (count < 0)
            count = values.Length - start;
        for (int i = 0; i < count; ++i)
            values[start + i] = binReader.ReadInt32();
    }
    //------------------------------------------------------------------------------------------
    protected void Write(BinaryWriter binWriter, int value)
    {
        // BinaryWriter writes each int as 4 little-endian bytes, which matches ReadInt32 in the
        // Read helpers.
        binWriter.Write(value);
    }
    //------------------------------------------------------------------------------------------
    protected void Write(BinaryWriter binWriter, int[] values, int start, int count)
    {
        if (count < 0)
            count = values.Length - start;
        for (int i = 0; i < count; ++i)
            binWriter.Write(values[start + i]);
    }

} // class ByteSerialize
