/*
 * Reads a native block as a run of equal-sized elements, where ElementCount = MemorySizeBytes /
 * SetSizeBytes. Each Read call copies ElementCount items of one type and then moves the pointer
 * past them, so successive calls read consecutive runs.
 */
using System;
using System.Runtime.InteropServices;

namespace melleVan.Marshalling
{
	internal class DataSetReader
	{
		public int MemorySizeBytes { get; private set; }
		public int SetSizeBytes { get; private set; }
		/// <summary>
		/// Integer division drops any remainder. For example, 20 bytes with SetSizeBytes 8 gives 2
		/// elements, and a SetSizeBytes of 0 throws DivideByZeroException.
		/// </summary>
		public int ElementCount { get { return MemorySizeBytes / SetSizeBytes; } }

		private IntPtr Iterator { get; set; }

		public DataSetReader(IntPtr data, int setSize, int memorySizeBytes)
		{
			Iterator = data;
			SetSizeBytes = setSize;
			MemorySizeBytes = memorySizeBytes;
		}

		public int[] ReadInt()
		{
			int[] res = new int[ElementCount];
			Marshal.Copy(Iterator, res, 0, res.Length);
			// Advances ElementCount * sizeof(int) bytes, so 3 elements move the pointer 12 bytes.
			SetNextIteratorPosition<int>();

			return res;
		}

		public IntPtr[] ReadIntPtr()
		{
			IntPtr[] res = new IntPtr[ElementCount];
			Marshal.Copy(Iterator, res, 0, res.Length);
			SetNextIteratorPosition<IntPtr>();

			return res;
		}

		public long[] ReadLong()
		{
			long[] res = new long[ElementCount];
			Marshal.Copy(Iterator, res, 0, res.Length);
			SetNextIteratorPosition<long>();

			return res;
		}

		public double[] ReadDouble()
		{
			double[] res = new double[ElementCount];
			Marshal.Copy(Iterator, res, 0, res.Length);
			SetNextIteratorPosition<double>();

			return res;
		}

		public string[] ReadString()
		{
			string[] res = new string[ElementCount];
			// Each element is a pointer to an ANSI string. ReadSingleString advances by one
			// pointer width per element, so no separate advance follows the loop.
			for(int n=0; n<ElementCount; ++n)
				res[n] = ReadSingleString();

			return res;
		}

		private string ReadSingleString()
		{
			IntPtr pStr = Marshal.ReadIntPtr(Iterator);
			var str = Marshal.PtrToStringAnsi(pStr);

			Iterator += IntPtr.Size;

			return str;
		}

		private void SetNextIteratorPosition<T>()
		{
			SetNextIteratorPosition(Marshal.SizeOf(typeof(T)));
		}

		private void SetNextIteratorPosition(int size)
		{
			Iterator += ElementCount * size;
		}
	}
}
