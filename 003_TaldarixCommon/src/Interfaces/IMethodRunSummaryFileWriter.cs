namespace Taldarix.Common.Interfaces
{
    public interface IMethodRunSummaryFileWriter
    {
        /// <summary>
        /// The history folder of the method now running; empty when none runs.
        /// </summary>
        string PathToSummaryForRunningMethod { get; }

        void Enable();
        void Disable();
    }
}
