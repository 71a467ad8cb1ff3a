/*
 * Holds system failure records and gives access to the most recent one, which callers can read or
 * remove. Failures are added directly, by error code, or through RFID, motion, 220 and 230
 * helpers. Add230Error takes raw water level control flags instead of an error code.
 */
namespace Taldarix.Common.Interfaces
{
	public interface ISystemFailuresInfo
	{
		bool HasFailures { get; }

		int FailuresCount { get; }

		ISystemFailureInfo GetLastFailure();
		void RemoveLastFailure();
		void ClearSystemFailures();
		void AddFailure(ISystemFailureInfo systemFailureInfo);
		void AddSystemFailure(SystemFailureErrorCodes systemFailureErrorCode, string exceptionMessage = "");
		void AddRFIDError(SystemFailureErrorCodes errorCode, string exceptionMessage = "");
		void AddMotionError(SystemFailureErrorCodes errorCode, string exceptionMessage = "");
		void Add230Error(ulong waterLevelControlFlags, SystemFailureType type, string exceptionMessage = "");
		void Add220Error(SystemFailureType type, string exceptionMessage);

	}
}
