/*
 * Declares four exception types that all derive from ZlibException and add no members of their
 * own, so they differ only by type and let callers catch each case separately. Each one is marked
 * serializable and passes the usual four constructors unchanged to the base class.
 */
using System;
using System.Runtime.Serialization;

namespace LORVITRA.IO.Compression.Zlib {
	/// <summary>
	/// The attribute alone does not rebuild a derived exception; for an ISerializable type the
	/// formatter calls the protected constructor below.
	/// </summary>
	[Serializable()]
	public class ZlibDataException : ZlibException, ISerializable {
		/// <summary>
		/// Called during deserialization with the saved state; handing both arguments to the base
		/// lets it restore whatever it stored.
		/// </summary>
		protected	ZlibDataException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		public		ZlibDataException(string message, Exception innerException) : base(message, innerException) { }
		public		ZlibDataException(string message) : base(message) { }
		public		ZlibDataException() : base() { }
	}

	[Serializable()]
	public class ZlibMemoryException : ZlibException, ISerializable {
		protected	ZlibMemoryException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		public		ZlibMemoryException(string message, Exception innerException) : base(message, innerException) { }
		public		ZlibMemoryException(string message) : base(message) { }
		public		ZlibMemoryException() : base() { }
	}

	[Serializable()]
	public class ZlibStreamException : ZlibException, ISerializable {
		protected	ZlibStreamException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		public		ZlibStreamException(string message, Exception innerException) : base(message, innerException) { }
		public		ZlibStreamException(string message) : base(message) { }
		public		ZlibStreamException() : base() { }
	}

	[Serializable()]
	public class ZlibVersionException : ZlibException, ISerializable {
		protected	ZlibVersionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		public		ZlibVersionException(string message, Exception innerException) : base(message, innerException) { }
		public		ZlibVersionException(string message) : base(message) { }
		public		ZlibVersionException() : base() { }
	}
}
