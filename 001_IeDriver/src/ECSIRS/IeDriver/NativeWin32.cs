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

		// Window messages and mouse events
		public const uint WM_SETTEXT = 0x000C;
		public const uint BM_CLICK = 0x00F5;
		public const uint MOUSEEVENTF_LEFTDOWN = 0x0002;
		public const uint MOUSEEVENTF_LEFTUP = 0x0004;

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
		/// Find a top-level window by its class and title.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

		/// <summary>
		/// Find a child window by its class and title.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

		/// <summary>
		/// Send a message with a text parameter (e.g. WM_SETTEXT, BM_CLICK) to a window.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, string lParam);

		/// <summary>
		/// Move the mouse cursor to a screen point.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true)]
		public static extern bool SetCursorPos(int X, int Y);

		/// <summary>
		/// Synthesize a mouse button press or release.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true)]
		public static extern void mouse_event(uint dwFlags, int dx, int dy, uint dwData, int dwExtraInfo);

		/// <summary>
		/// Get a device capability (e.g. LOGPIXELSX = 88, LOGPIXELSY = 90) of a device context.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
	}
}
