namespace Taldarix.Common.Interfaces
{
    public interface IAFAStep : IStep
    {
        /// <summary>PIP min..max setpoint, (Peak Incident Power).</summary>
        float PIP { get; }

        /// <summary>DF min..max setpoint, (Duty Factor), in percent.</summary>
        uint DF { get; }

        /// <summary>CPB min..max setpoint, (Cycles Per Burst).</summary>
        uint CPB { get; }
    }
}
