using System;

namespace LORVITRA.IO.Compression.Zlib {
	/// <summary>
	/// Whether a <see cref="ZlibCompressionStream" /> is read from or written to.
	/// </summary>
	public enum ZlibStreamMode {
		/// <summary>Reading returns the inner stream's bytes compressed.</summary>
		Read,
		/// <summary>What is written reaches the inner stream compressed.</summary>
		Write
	}
}
