/*
 * Wraps a failed method validation in an exception whose text comes from the
 * MethodValidationResult's description, while keeping the result itself so callers can branch on
 * the reason. The one-argument constructor chains to the two-argument one, so the property is
 * always set.
 */
using Taldarix.Common.Interfaces;
using System;

namespace Taldarix.Common.Exceptions
{
	/// <summary>
	/// Simple exception class used when method validation fails. The description of the
	/// reason for failure is shown when written as a string. The reason for failure is
	/// also provided for programmatic handling of the failure.
	/// </summary>
	public class SonoLabMethodValidationException : Exception
	{
		#region Access Properties
		/// <summary>
		/// The resaon for validation failure
		/// </summary>
		public MethodValidationResult MethodValidationResult { get; private set; }
		#endregion

		#region Constructors
		/// <summary>
		/// Create an SonoLabMethodValidationException class
		/// </summary>
		/// <param name="validationResult">The code for the reason of validation failure</param>
		public SonoLabMethodValidationException(MethodValidationResult validationResult)
			: this(validationResult, null)
		{
		}

		/// <summary>
		/// Create an SonoLabMethodValidationException class
		/// </summary>
		/// <param name="validationResult">The code for the reason of validation failure</param>
		/// <param name="innerException">Inner exception</param>
		public SonoLabMethodValidationException(MethodValidationResult validationResult, Exception innerException)
			: base(validationResult.ToDescription() ?? "", innerException)
		{
			// Set after the base constructor runs; the base Message already holds the description,
			// or an empty string if ToDescription returned null.
			this.MethodValidationResult = validationResult;
		}
		#endregion

		#region Base Overrides
		/// <summary>
		/// String conversion of this class
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Returns only the description, leaving out the type name, inner exception and stack
			// trace, and has no null fallback.
			return MethodValidationResult.ToDescription();
		}
		#endregion
	}
}
