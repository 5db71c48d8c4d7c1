using System;
using System.Runtime.Serialization;

namespace LORVITRA.IO.Compression.Zip
{
	/// <summary>
	/// The exception thrown when a Zip operation problem happens.
	/// </summary>
	[Serializable()]
	public class ZipArchiveException : SystemException, ISerializable
	{
		#region Object Model

		/// <summary>
		/// Default constructor
		/// </summary>
		public ZipArchiveException()
		{
		}

		/// <summary>
		/// Constructor that accepts an error message.
		/// </summary>
		/// <param name="message">An error message related to the exception.</param>
		public ZipArchiveException(String message) : base(message)
		{
		}

		/// <summary>
		/// Constructor that accepts an error message and an inner exception.
		/// </summary>
		/// <param name="message">An error message related to the exception.</param>
		/// <param name="innerException">The exception that caused this action to be invoked.</param>
		public ZipArchiveException(String message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Constructor for serialization.
		/// </summary>
		/// <param name="info">Serialized object data about the exception being thrown.</param>
		/// <param name="context">Contextual information about the source or destination of the exception.</param>
		protected ZipArchiveException(SerializationInfo info, StreamingContext context) : base(info, context) 
		{
		}

		#endregion
	}
}
