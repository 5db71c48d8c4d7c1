#pragma warning disable 1591

using System;
using System.Runtime.InteropServices;

namespace LORVITRA.Interop.Types
{
	/// <summary>
	/// Win32 POINT.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Point
	{
		public int x;
		public int y;
	}

	/// <summary>
	/// Win32 RECT, as its two corners.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Rect
	{
		public Point topLeft;
		public Point lowerRight;
	}

	/// <summary>
	/// Win32 WINDOWPLACEMENT.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct WindowPlacement
	{
		public int length;
		public int flags;
		public int showCmd;
		public Point ptMinPosition;
		public Point ptMaxPosition;
		public Rect rcNormalPosition;

		/// <summary>
		/// An empty placement whose length holds the struct's size, as GetWindowPlacement wants it.
		/// </summary>
		public static WindowPlacement Default
		{
			get
			{
				WindowPlacement placement = new WindowPlacement();
				placement.length = Marshal.SizeOf(typeof(WindowPlacement));
				return placement;
			}
		}
	}
}
