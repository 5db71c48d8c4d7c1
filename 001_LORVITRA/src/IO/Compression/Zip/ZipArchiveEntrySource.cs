using System;
using System.IO;

namespace LORVITRA.IO.Compression.Zip
{
	/// <summary>
	/// An abstract class that represents the source of a Zip archive entry.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Different implementations of <b>ZipArchiveEntrySource</b> can provide data from
	/// the compressed archive, a file on the system or directly from an array in memory.
	/// </para>
	/// </remarks>
	public abstract class ZipArchiveEntrySource : IDisposable
	{
		#region Public Interface

		/// <summary>
		/// Extracts the entry's data to a <see cref="Stream"/>.
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="stream"/> is <see langword="null"/>.</exception>
		/// <exception cref="ZipArchiveException">There was an error extracting the entry's data.</exception>
		/// <param name="stream">The <b>Stream</b> the data is to be extracted to.</param>
		public abstract void ExtractToStream(Stream stream);
		
		/// <summary>
		/// Opens the entry's data for reading.
		/// </summary>
		/// <exception cref="ZipArchiveException">There was an error opening the entry's data.</exception>
		/// <returns>An input <see cref="Stream"/> containing the data.</returns>
		public abstract Stream OpenForReading();
		
		/// <summary>
		/// Gets a value indicating if the entry's data is compressed.
		/// </summary>
		/// <value><see langword="true"/>, if the entry's source is compressed, <see langword="false"/> otherwise.</value>
		public abstract bool IsCompressed { get; }

		/// <summary>
		/// Gets the size of the entry's compressed data.
		/// </summary>
		/// <value>The compressed size of the entry.</value>
		public abstract uint CompressedSize { get; }

		/// <summary>
		/// Gets the size of the entry's uncompressed data.
		/// </summary>
		/// <value>The uncompressed size of the entry.</value>
		public abstract uint UncompressedSize { get; }

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Disposes the <see cref="ZipArchiveEntrySource"/>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Derived classes can override this method to clean up resources and free memory.
		/// </para>
		/// </remarks>
		public virtual void Dispose()
		{
		}

		#endregion
	}
}
