/*
 * Lists the MAC algorithms, with HMACSHA1 as the only member, numbered zero.
 */
namespace Granados {
	public enum MACAlgorithm {
		HMACSHA1 = 0,
	}
}
