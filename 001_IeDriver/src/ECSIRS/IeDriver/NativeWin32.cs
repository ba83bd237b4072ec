using System;
using System.Runtime.InteropServices;

namespace WebEcs
{
	/// <summary>
	/// Windows API calls used by the WebEcs drivers and viewers.
	/// </summary>
	public class NativeWin32
	{
		// SendMessageTimeout flags
		public const uint SMTO_ABORTIFHUNG = 0x0002;

		/// <summary>
		/// Register a window message name (e.g. WM_HTML_GETOBJECT) and get its message id.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern uint RegisterWindowMessage(string lpString);

		/// <summary>
		/// Send a message to a window, giving up after uTimeout milliseconds.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam, uint fuFlags, uint uTimeout, out UIntPtr lpdwResult);

		/// <summary>
		/// Get the accessible object (e.g. an IHTMLDocument2) from the result of WM_HTML_GETOBJECT.
		/// </summary>
		[DllImport("oleacc.dll", PreserveSig = false)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public static extern object ObjectFromLresult(UIntPtr lResult, [MarshalAs(UnmanagedType.LPStruct)] Guid refiid, IntPtr wParam);

		/// <summary>
		/// Get a device capability (e.g. LOGPIXELSX = 88, LOGPIXELSY = 90) of a device context.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
	}
}
