namespace Taldarix.Common.Interfaces
{
    // We get the measured power from the instrument object which comes through MeanCheetah via the translator.  Then we
    // apply the acoustic efficiency if the toggle is enabled.

    public interface IPowerDisplayManager
    {
        PowerDisplay CurrentPowerDisplay { get; set; }
        
        float CurrentPower { get; }

        float ConvertMeasuredPowerToCurrentPowerDisplay(float measuredPower);
        float ConvertMeasuredPowerToCurrentPowerDisplay(float measuredPower, float acousticEfficiency);
    }
}
