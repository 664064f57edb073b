using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CyreZo
{
	/// <summary>
	/// Marshals a string as an ANSI BSTR, as UnmanagedType.AnsiBStr does, on runtimes that do not
	/// marshal that type (Mono). A BSTR that the driver hands back by ref is read and freed.
	/// </summary>
	class AnsiBStrMarshaler : ICustomMarshaler
	{
		private static readonly AnsiBStrMarshaler instance = new AnsiBStrMarshaler();

		public static ICustomMarshaler GetInstance(string cookie)
		{
			return instance;
		}

		public IntPtr MarshalManagedToNative(object managed)
		{
			if (managed == null)
				return IntPtr.Zero;
			byte[] text = Encoding.Default.GetBytes((string)managed);
			// A BSTR of this many characters holds the bytes and their terminator; its length
			// prefix is then set to the byte count, as an ANSI BSTR's is.
			IntPtr bstr = Marshal.StringToBSTR(new string('\0', text.Length / 2 + 1));
			Marshal.Copy(text, 0, bstr, text.Length);
			Marshal.WriteInt32(bstr, -4, text.Length);
			return bstr;
		}

		public object MarshalNativeToManaged(IntPtr native)
		{
			return native == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(native, Marshal.ReadInt32(native, -4));
		}

		public void CleanUpNativeData(IntPtr native)
		{
			if (native != IntPtr.Zero)
				Marshal.FreeBSTR(native);
		}

		public void CleanUpManagedData(object managed)
		{
		}

		public int GetNativeDataSize()
		{
			return -1;
		}
	}
}
