/*
 * Extends IAFAStep with a read-only floating-point treatment Duration.
 */
namespace Taldarix.Common.Interfaces
{
	public interface ITreatmentStep : IAFAStep
	{
		float Duration { get; }
	}
}
