using System;
using System.Runtime.Serialization;

namespace LORVITRA.Collections
{
	/// <summary>
	/// Thrown when a node exists in a <see cref="BinaryTree" />.
	/// </summary>
	[Serializable]
	public class BinaryNodeExistsException : ArgumentException
	{
		#region Constructors
		
		/// <summary>
		/// Initializes the exception.
		/// </summary>
		public BinaryNodeExistsException() {}

		/// <summary>
		/// Initializes the exception with an error message.
		/// </summary>
		/// <param name="message">The error message.</param>
		public BinaryNodeExistsException(string message) : base(message) {}

		/// <summary>
		/// Deserializes an object of this exception.
		/// </summary>
		protected BinaryNodeExistsException(SerializationInfo info, StreamingContext context) : base(info, context) {}

		/// <summary>
		/// Initializes the exception with the inner exception.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception being wrapped.</param>
		public BinaryNodeExistsException(string message, Exception innerException) : base(message, innerException) {}

		/// <summary>
		/// Initializes the exception with an error message and the name of the parameter.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="paramName">The name of the parameter that caused the exception.</param>
		public BinaryNodeExistsException(string message, string paramName) : base(message, paramName) {}

		/// <summary>
		/// Initializes the exception with the inner exception.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="paramName">The name of the parameter that caused the exception.</param>
		/// <param name="innerException">The inner exception being wrapped.</param>
		public BinaryNodeExistsException(string message, string paramName, Exception innerException) : base(message, paramName, innerException) {}
		
		#endregion
	}
}
