/*
 * Describes one system failure: its error code, failure type, internal and display descriptions,
 * and exception text.
 */
namespace Taldarix.Common.Interfaces
{
	public interface ISystemFailureInfo 
	{
		SystemFailureErrorCodes ID { get; set; }
		SystemFailureType FailureType { get; set; }
		string Description { get; set; }
		string DisplayDescription { get; set; }
		string ExceptionMessage { get; set; }
	}
}
