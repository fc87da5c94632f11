using System;
using System.Security.Cryptography;

namespace EVNEVAN.Utils
{
	public static class CryptUtil
	{
		/// <summary>
		/// MD5 of data less its last 16 bytes, the room for the hash
		/// </summary>
		public static byte[] _calcMD5(byte[] data)
		{
			return MD5.HashData(new ReadOnlySpan<byte>(data, 0, Math.Max(0, data.Length - 16)));
		}
	}
}
