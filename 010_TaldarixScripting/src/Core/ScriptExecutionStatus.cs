/*
 * Enumerates the running and end states a script execution can report.
 */
namespace Taldarix.Scripting.Core
{
	public enum ScriptExecutionStatus
	{
		Unknown,
		Executing,
		Failed,
		Succeeded,
		Aborted,
		SystemExit
	}
}
