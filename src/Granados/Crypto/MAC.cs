/*
 * A MAC computes a hash over a slice of a byte array and reports an integer Size.
 */
namespace Granados.Crypto {
	internal interface MAC {
		byte[] ComputeHash(byte[] data, int offset, int length);
		int Size { get; }
	}
}
