using Taldarix.Common.Interfaces;
using System;

namespace Taldarix.Common.Exceptions
{
	/// <summary>
	/// The exception that is thrown when a method fails due to a running activity
	/// </summary>
	[Serializable]
	public class SonoLabRunningActivityException : SonoLabException
	{
		#region Constructor
		/// <summary>
		/// Initializes a new instance of the SonoLabRunningActivityException class.
		/// </summary>
		public SonoLabRunningActivityException() : base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the SonoLabRunningActivityException class with a specified error
		/// message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public SonoLabRunningActivityException(string message) : base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the SonoLabRunningActivityException class with a specified error 
		/// message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="inner">The exception that is the cause of the current exception. If the innerexception
		/// parameter is not null, the current exception is raised in a catch block that handles the inner
		/// exception.</param>
		public SonoLabRunningActivityException(string message, Exception inner) : base(message, inner)
		{
		}
		#endregion
	}
}
