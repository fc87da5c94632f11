using System;

namespace EVNEVAN.Utils
{
	public static class ByteUtil
	{
		/// <summary>
		/// data ends with tail; false when data is shorter than tail
		/// </summary>
		public static bool _equalsEnd(byte[] data, byte[] tail)
		{
			if (data.Length < tail.Length)
			{
				return false;
			}
			for (int i = 0; i < tail.Length; i++)
			{
				if (data[data.Length - tail.Length + i] != tail[i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// a copy of data, size bytes longer
		/// </summary>
		public static byte[] _setSize(byte[] data, int size)
		{
			var result = new byte[data.Length + size];
			Array.Copy(data, result, data.Length);
			return result;
		}
	}
}
