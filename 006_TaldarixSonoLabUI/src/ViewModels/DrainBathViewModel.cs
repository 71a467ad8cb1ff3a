using System;
using System.Linq;
using System.Threading.Tasks;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Prism.Commands;
using Prism.Events;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class DrainBathViewModel : DialogViewModelBase
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();
        // The UI does ShowDialog() and we use DialogResult as an ExitCode
        // it's a nullable bool so true and false are null-able too.
        // We need to have an EXIT_DIALOGRESULT and DONT_EXIT_DIALOGRESULT so that null isn't converted back to false.
        // https://docs.microsoft.com/en-us/dotnet/api/system.windows.window.showdialog?view=netframework-4.8#System_Windows_Window_ShowDialog
        private readonly bool? DONT_EXIT_DIALOGRESULT = false;
        private readonly bool? EXIT_DIALOGRESULT = true;

        private IInstrument _instrument;
        private IInstrumentStatus _instrumentStatus;
        private bool _cancelled;

        public DrainBathViewModel(IInstrument instrument, IInstrumentStatus instrumentStatus)
        {
            _instrument = instrument;
            _instrumentStatus = instrumentStatus;

            CancelCommand = new DelegateCommand(HandleCancel);
        }

        public string Title
        {
            get => "Draining Bath";
        }

        public string Message
        {
            get => "Draining bath in progress.\n\nSonoLab will exit when done.";
        }

        public Exception Exception { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        #region DialogViewModelBase

        public override void OnLoaded()
        {
            base.OnLoaded();

            // don't take over the UI thread
            System.Threading.Tasks.Task.Run(() => DrainBath());
        }

        #endregion

        private void DrainBath()
        {
            _cancelled = false;
            DialogResult = EXIT_DIALOGRESULT;
            Exception = null;

            try
            {
                _instrument.DrainBath();

                // await drain done
                // WaterFlowStatus is queried periodically from the heartbeat
                // and so these property values should update
                while (_instrumentStatus.WaterFlowStatus == WaterFlowState.Draining)
                {
                    if (
                        // if Cancel is pressed . . .
                        _cancelled ||
                        // or we have a waste reservoir configuration and it is full . . .
                        (
                            WaterControlSchemeExtensionMethods.AreSupplyAndWasteReservoirsSupported(InstrumentConfiguration.Instrument.GetWaterControlScheme()) &&
                            _instrumentStatus.WasteReservoirFull
                        )
                    )
                    {
                        // tell the instrument to start updating properties again
                        _instrument.TryCirculateWater();

                        break;
                    }

                    // delay, and then check again
                    System.Threading.Thread.Sleep(500);
                }
            }
            catch (Exception ex)
            {
                // In this case, we know an exception occurred.
                // so log it then finish.
                _logger.Error("Exception while draining", ex);
                Exception = ex;
            }

            RequestClose();
        }

        private void HandleCancel()
        {
            _cancelled = true;
            DialogResult = DONT_EXIT_DIALOGRESULT;
            RequestClose();
        }
    }
}
