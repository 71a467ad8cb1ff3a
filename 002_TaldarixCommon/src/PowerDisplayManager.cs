/*
 * Decides how power is shown, either measured or adjusted by acoustic efficiency, and converts
 * measured readings to match. The stored choice starts from the settings repository. Setting a new
 * value publishes StatusPowerDisplayChanged. The conversion methods read CurrentPowerDisplay, so
 * they follow whichever mode is in effect.
 */
using Taldarix.Common.Interfaces;
using Prism.Events;

namespace Taldarix.Common
{
    public class PowerDisplayManager : IPowerDisplayManager
    {
        private readonly IInstrumentStatus _instrumentStatus;
        private readonly IEventAggregator _eventAggregator;
        private readonly ISonoLabSettingsRepository _sonoLabSettingsRepository;

        private PowerDisplay _currentPowerDisplay;

        public PowerDisplayManager(IInstrumentStatus instrumentStatus, IEventAggregator eventAggregator, ISonoLabSettingsRepository sonoLabSettingsRepository)
        {
            _instrumentStatus = instrumentStatus;
            _eventAggregator = eventAggregator;
            _sonoLabSettingsRepository = sonoLabSettingsRepository;

            // Read once at construction; this class never writes changes back to the repository.
            _currentPowerDisplay = _sonoLabSettingsRepository.PowerDisplay;
        }

        public PowerDisplay CurrentPowerDisplay
        {
            get
            {
                //if PowerDisplayOptionSupported = false then the user should not be able to change the power display so return the default
                return InstrumentConfiguration.UI_PowerDisplayOptionSupported == false ? PowerDisplay.MeasuredPower : _currentPowerDisplay;
            }
            set
            {
                // Compares against the stored field rather than the getter. A change made while
                // the option is unsupported is still stored and published.
                if (_currentPowerDisplay != value)
                {
                    _currentPowerDisplay = value;
                    _eventAggregator.GetEvent<Events.StatusPowerDisplayChanged>().Publish();
                }
            }            
        }

        public float CurrentPower
        {
            get
            {
                return ConvertMeasuredPowerToCurrentPowerDisplay(_instrumentStatus.CurrentPower);
            }
        }

        public float ConvertMeasuredPowerToCurrentPowerDisplay(float measuredPower)
        {
            return ConvertMeasuredPowerToCurrentPowerDisplay(measuredPower, _instrumentStatus.AcousticEfficiency);
        }

        public float ConvertMeasuredPowerToCurrentPowerDisplay(float measuredPower, float acousticEfficiency)
        {
            // With measured power 10 and efficiency 0.5, the adjusted display shows 20, while
            // MeasuredPower divides by 1 and shows 10. An efficiency of 0 gives float infinity or
            // NaN instead of an exception.
            var useEfficiency = CurrentPowerDisplay == PowerDisplay.MeasuredPower ? 1 : acousticEfficiency;

            return measuredPower / useEfficiency;
        }
    }
}
