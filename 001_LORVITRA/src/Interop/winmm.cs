/*
 * Exposes the Windows PlaySound function to managed code, with overloads taking the sound as a
 * pointer or a string, and the SND_ flag values that are OR-ed into dwFlags.
 */
#pragma warning disable 1591

using System;
using System.Runtime.InteropServices;

namespace LORVITRA.Interop
{
	public sealed class WinMM
	{
		[DllImport("winmm", SetLastError=true, CharSet=CharSet.Unicode)] public static extern bool PlaySound(IntPtr rsc, IntPtr hMod, int dwFlags);
		/// <summary>
		/// CharSet.Unicode passes the string as UTF-16; with SetLastError,
		/// Marshal.GetLastWin32Error can be read after a false return.
		/// </summary>
		[DllImport("winmm", SetLastError=true, CharSet=CharSet.Unicode)] public static extern bool PlaySound(string Sound, IntPtr hMod, int dwFlags);

		public const int SND_APPLICATION = 0x80;
		public const int SND_ALIAS = 0x00010000;
		public const int SND_ALIAS_ID = 0x00110000;
		public const int SND_ASYNC = 0x0001;
		public const int SND_FILENAME = 0x00020000;
		public const int SND_LOOP = 0x0008;
		public const int SND_MEMORY = 0x0004;
		public const int SND_NODEFAULT = 0x0002;
		public const int SND_NOSTOP = 0x0010;
		public const int SND_NOWAIT = 0x00002000;
		public const int SND_PURGE = 0x0040;
		public const int SND_RESOURCE = 0x00040004;
		/// <summary>
		/// Being zero, this flag changes nothing when OR-ed in; playback is synchronous whenever
		/// SND_ASYNC is absent.
		/// </summary>
		public const int SND_SYNC = 0x0000;
	}
}
