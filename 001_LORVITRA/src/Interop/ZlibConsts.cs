using System;

namespace LORVITRA.Interop
{
	/// <summary>
	/// Consts for 'zlibdll.cs'
	/// </summary>
	public sealed class ZlibConsts
	{
		// flush values
		/// <summary> Z_NO_FLUSH const for zlib library </summary>
		public const int Z_NO_FLUSH = 0;
		/// <summary> Z_PARTIAL_FLUSH const for zlib library </summary>
		[ Obsolete("will be removed, use Z_SYNC_FLUSH instead")]
		public const int Z_PARTIAL_FLUSH = 1;
		/// <summary> Z_SYNC_FLUSH const for zlib library </summary>
		public const int Z_SYNC_FLUSH = 2;
		/// <summary> Z_FULL_FLUSH const for zlib library </summary>
		public const int Z_FULL_FLUSH = 3;
		/// <summary> Z_FINISH const for zlib library </summary>
		public const int Z_FINISH = 4;
		/// <summary> Z_BLOCK const for zlib library </summary>
		public const int Z_BLOCK = 5;

		/// <summary> Z_OK const for zlib library </summary>
		public const int Z_OK = 0;
		/// <summary> Z_STREAM_END const for zlib library </summary>
		public const int Z_STREAM_END = 1;
		/// <summary> Z_NEED_DICT const for zlib library </summary>
		public const int Z_NEED_DICT = 2;
		/// <summary> Z_ERRNO const for zlib library </summary>
		public const int Z_ERRNO = -1;
		/// <summary> Z_STREAM_ERROR const for zlib library </summary>
		public const int Z_STREAM_ERROR = -2;
		/// <summary> Z_DATA_ERROR const for zlib library </summary>
		public const int Z_DATA_ERROR = -3;
		/// <summary> Z_MEM_ERROR const for zlib library </summary>
		public const int Z_MEM_ERROR = -4;
		/// <summary> Z_BUF_ERROR const for zlib library </summary>
		public const int Z_BUF_ERROR = -5;
		/// <summary> Z_VERSION_ERROR const for zlib library </summary>
		public const int Z_VERSION_ERROR = -6;

		// compression levels
		/// <summary> Z_NO_COMPRESSION const for zlib library </summary>
		public const int Z_NO_COMPRESSION = 0;
		/// <summary> Z_BEST_SPEED const for zlib library </summary>
		public const int Z_BEST_SPEED = 1;
		/// <summary> Z_BEST_COMPRESSION const for zlib library </summary>
		public const int Z_BEST_COMPRESSION = 9;
		/// <summary> Z_DEFAULT_COMPRESSION const for zlib library </summary>
		public const int Z_DEFAULT_COMPRESSION = -1;

		/// <summary> Z_FILTERED const for zlib library </summary>
		public const int Z_FILTERED = 1;
		/// <summary> Z_HUFFMAN_ONLY const for zlib library </summary>
		public const int Z_HUFFMAN_ONLY = 2;
		/// <summary> Z_RLE const for zlib library </summary>
		public const int Z_RLE = 3;
		/// <summary> Z_DEFAULT_STRATEGY const for zlib library </summary>
		public const int Z_DEFAULT_STRATEGY = 0;

		/// <summary> Z_DEFLATED const for zlib library </summary>
		public const int Z_DEFLATED = 8;
	}
}
