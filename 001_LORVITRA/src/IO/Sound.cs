using System;
using LORVITRA.Interop;

namespace LORVITRA.IO
{
	/// <summary>
	/// Plays wave files.
	/// </summary>
	public sealed class Sound
	{
		private Sound()
		{
		}

		/// <summary>
		/// Plays a wave file without waiting for it to end.
		/// </summary>
		public static void Play(string fileName)
		{
			WinMM.PlaySound(fileName, IntPtr.Zero, WinMM.SND_ASYNC | WinMM.SND_FILENAME | WinMM.SND_NODEFAULT);
		}
	}
}
