/*
 * Declares Cdecl delegate signatures for calls between managed and native code covering favourite
 * windows, favourite data, map loading, tunnels and activation, plus the ordered field list of a
 * tunnel record.
 */
namespace melleVan
{
	using System.Runtime.InteropServices;
	using System.Text;

	/// <summary>
	/// A StringBuilder is marshalled as a writable character buffer, so the other side can fill it
	/// in place.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int SaveFavDataCallback(nint hWnd, StringBuilder sb);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int LoadFavDataCallback(nint hWnd, string data);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate nint CreateFavWindowCallback(nint parentHWnd, int mapId);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void FavButtonCallback(nint wnd, int buttonId);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void ShowTunnelCallback(nint hostWnd, int show);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void UpdateFavCallback(nint hostWnd, string favData);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void CloseFavCallback(nint hostWnd);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void SetFavMasterNameCallback(nint hostWnd, string masterName);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void UpdateTunnelCallback(nint hostWnd, string tunnelData);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void FavMapLoadCompleteCallback(int result);

	/// <summary>
	/// With default marshalling, this bool is a 4-byte Win32 BOOL on the native side.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate bool CheckFavMapsCallback();

	/// <summary>
	/// Any delegate instance handed to native code must stay referenced for as long as native code
	/// may call it, or the garbage collector can reclaim it.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void StoreActivationInfo(string info, int mode);
}

namespace melleVan.Controls
{
	/// <summary>
	/// Ordinals run from 0 (Name) to 24 (hash) in declared order, so inserting or reordering
	/// members shifts every later value.
	/// </summary>
	public enum TunnelInfoFields
	{
		Name,
		TimeStamp,
		fromRange,
		fromCluster,
		fromServer,
		fromService,
		fromBoxPrim,
		fromBoxSec,
		fromPosPrim,
		fromPosSec,
		toRange,
		toCluster,
		toServer,
		toService,
		toBoxPrim,
		toBoxSec,
		toPosPrim,
		toPosSec,
		gtiGroup,
		gtiName,
		tunnelStatus,
		fromAddr,
		toAddr,
		cipher,
		hash
	}
}
