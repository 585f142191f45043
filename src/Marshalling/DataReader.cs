/*
 * Reads successive values from a block of native memory and moves a pointer past each one.
 * ReadValue advances by the marshalled size of the type, and ReadString by one pointer width.
 */
using System;
using System.Runtime.InteropServices;

namespace melleVan.Marshalling
{
	internal class DataReader
	{
		public int MemorySizeBytes { get; private set; }

		private IntPtr Iterator { get; set; }

		public DataReader(IntPtr data, int memorySizeBytes)
		{
			Iterator = data;
			MemorySizeBytes = memorySizeBytes;
		}

		public T ReadValue<T>()
		{
			T res = (T)Marshal.PtrToStructure(Iterator, typeof(T));
			SetNextIteratorPosition<T>();
			return res;
		}

		public string ReadString()
		{
			// The slot holds a pointer to an ANSI string, and a zero pointer yields null.
			IntPtr pStr = Marshal.ReadIntPtr(Iterator);
			string res = Marshal.PtrToStringAnsi(pStr);
			SetNextIteratorPosition(IntPtr.Size);
			return res;
		}

		private void SetNextIteratorPosition<T>()
		{
			SetNextIteratorPosition(Marshal.SizeOf(typeof(T)));
		}

		private void SetNextIteratorPosition(int size)
		{
			Iterator += size;
		}

	}
}
