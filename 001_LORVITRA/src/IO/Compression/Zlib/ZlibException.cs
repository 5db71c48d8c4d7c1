using System;
using System.Runtime.Serialization;

namespace LORVITRA.IO.Compression.Zlib {
	/// <summary>
	/// Base of the exceptions raised for zlib error codes.
	/// </summary>
	[Serializable()]
	public class ZlibException : Exception, ISerializable {
		protected	ZlibException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		public		ZlibException(string message, Exception innerException) : base(message, innerException) { }
		public		ZlibException(string message) : base(message) { }
		public		ZlibException() : base() { }
	}
}
