namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// The R230 acoustic controller: its parameter commands (IAcoustic230Command) plus connection,
    /// treatment and water level control (Taldarix.AcousticManager.Acoustic230Controller).
    /// </summary>
    public interface IAcoustic230Controller : IAcoustic230Command
    {
        void Init();

        void ConnectToController();

        void Disconnect();

        void ConnectToController(bool commandChannelOnly, string ipAddress = null, bool singleAttempt = false);

        void Disconnect(bool commandChannelOnly);

        void SetIpAddress(string ipAddress);

        void StopParameterUpdates();

        void RestartParameterUpdates();

        string GetParameterValue(string parmGuix);

        void SetParameterValue(string parmGuix, string value, bool ignoreErrors = false);

        void DoTreatment(float peakIncidentPower, uint cyclesPerBurst, float dutyFactor, float treatmentDuration);

        void StopTreatment();

        bool CurrentTreatmentIsRunning();

        void StartWaterLevelControl();

        void AbortWaterLevelControl();

        bool WaterTaskIsRunning { get; }
    }
}
