#pragma warning disable 1591

using System;
using System.Runtime.InteropServices;

namespace LORVITRA.Interop
{
	/// <summary>
	/// The user32 calls that LORVITRA makes on window handles.
	/// </summary>
	public sealed class User32
	{
		private User32()
		{
		}

		/// <summary>
		/// Fills placement with the window's normal bounds and show state; returns 0 on failure.
		/// </summary>
		[DllImport("user32", SetLastError=true)] public static extern int GetWindowPlacement(IntPtr hWnd, ref Types.WindowPlacement placement);
		[DllImport("user32", SetLastError=true)] public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
	}
}
