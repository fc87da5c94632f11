using System;
using System.Runtime.InteropServices;

namespace EVNEVAN.Utils.ByteExtends
{
	public static class ByteExtends
	{
		/// <summary>
		/// writes src over the end of data, in place
		/// </summary>
		public static void _copyEnd(this byte[] data, byte[] src)
		{
			Array.Copy(src, 0, data, data.Length - src.Length, src.Length);
		}

		/// <summary>
		/// the marshalled bytes of a struct
		/// </summary>
		public static byte[] _toBytes<T>(this T str) where T : struct
		{
			var data = new byte[Marshal.SizeOf<T>()];
			GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			try
			{
				Marshal.StructureToPtr(str, handle.AddrOfPinnedObject(), false);
			}
			finally
			{
				handle.Free();
			}
			return data;
		}

		/// <summary>
		/// a struct from the start of data
		/// </summary>
		public static T _toStruct<T>(this byte[] data) where T : struct
		{
			GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			try
			{
				return Marshal.PtrToStructure<T>(handle.AddrOfPinnedObject());
			}
			finally
			{
				handle.Free();
			}
		}
	}
}
