using System;
using System.Runtime.InteropServices;

namespace LORVITRA.Interop
{
	/// <summary>
	/// Structs for 'zlibdll.cs'
	/// </summary>
	public sealed class ZlibStructs
	{
		/// <summary>
		/// 'z_stream' copy for 'zlibdll.cs'.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)] public struct z_stream
		{
			/// <summary> Size constant </summary>
			public const int Size = 56;
			/// <summary> next_in </summary>
			public IntPtr next_in;   /* next input byte */
			/// <summary> avail_in </summary>
			public uint avail_in;    /* number of bytes available at next_in */
			/// <summary> total_in </summary>
			public uint total_in;    /* total nb of input bytes read so far */

			/// <summary> next_out </summary>
			public IntPtr next_out;  /* next output byte should be put there */
			/// <summary> avail_out </summary>
			public uint avail_out;   /* remaining free space at next_out */
			/// <summary> total_out </summary>
			public uint total_out;   /* total nb of bytes output so far */

			/// <summary> msg </summary>
			public IntPtr msg;       /* last error message, NULL if no error */
			/// <summary> state </summary>
			public IntPtr state;     /* not visible by applications */

			/// <summary> zalloc </summary>
			public IntPtr zalloc;    /* used to allocate the internal state */
			/// <summary> zfree </summary>
			public IntPtr zfree;     /* used to free the internal state */
			/// <summary> opaque </summary>
			public IntPtr opaque;    /* private data object passed to zalloc and zfree */

			/// <summary> data_type </summary>
			public int data_type;  /* best guess about the data type: ascii or binary */
			/// <summary> adler </summary>
			public uint adler; /* adler32 value of the uncompressed data */
			/// <summary> reserved </summary>
			public uint reserved;   /* reserved for future use */
		}
	}
}
