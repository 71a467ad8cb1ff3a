/*
 * Fits the shared R230 plate editing to the ML230 family. Only the first dither axis is shown,
 * RFID is always a chip, frequency hopping uses the 230 mode, and the RFID scan level is always
 * editable. When saving, it tags the plate as ML230 and forces a single column, whatever
 * the view model holds.
 */
using Taldarix.Common;
using MethodEditorGUI.ViewModels;
using Taldarix.Common.Interfaces;
using Prism.Events;

namespace MethodEditorGUI.InstrumentAdapters
{
    public class ML230PlateAdapter : R230PlateAdapter
    {
        public ML230PlateAdapter(IEventAggregator eventAggregator, PlateViewModel plateViewModel, IMethodAndPlateInfoCache methodAndPlateInfoCache, IHolderRepository holderRepository) : base(eventAggregator, plateViewModel, methodAndPlateInfoCache, holderRepository)
        {
            
        }

        public override void Initialize()
        {
            base.Initialize();
            _plateViewModel.RFIDTypeIsChip = true;
            _plateViewModel.IsMaxADitherVisible = true;
            _plateViewModel.IsMaxBDitherVisible = false;
            _plateViewModel.IsMaxCDitherVisible = false;
            _plateViewModel.AxisXName = "Max " + InstrumentConfiguration.Motion_FirstAxisName + " Dither(mm)";
            _plateViewModel.AxisYName = "Max " + InstrumentConfiguration.Motion_SecondAxisName + " Dither(mm)";
            _plateViewModel.AxisZName = "Max " + InstrumentConfiguration.Motion_ThirdAxisName + " Dither(mm)";
            _plateViewModel.IsRFIDOffsetXVisible = false;
            _plateViewModel.IsFreqHopping230 = true;
            _plateViewModel.IsColumnBarcodeScanLevelVisible = false;
            _plateViewModel.IsRFIDScanLevelVisible = true;
            _plateViewModel.IsRFIDScanLevelEnabled = true;
            _plateViewModel.IsMaxUsagesPerPositionVisible = false;
        }

        public override bool LoadPlate(string plateName)
        {
            var loaded = base.LoadPlate(plateName);

            if (loaded)
            {
                // The per-position usage note is cleared because the per-position field is hidden
                // for this family.
                _plateViewModel.MaxUsagesPerPositionNote = "";
            }

            return loaded;
        }

        protected override void SetPlateProperties(Plate plate)
        {
            // The base properties go first, so the fixed family, column count and RFID type here
            // always win over the view model.
            base.SetPlateProperties(plate);
            plate.InstrumentPlateFamily = InstrumentPlateFamily.ML230;
            plate.NumberOfColumns = 1;
            plate.RFIDType = RFIDType.Chip;
            // The MaxUsages text is converted with ToInt32(2), and the same number is stored as
            // both the overall limit and the per-position limit, so the two are always equal.
            plate.MaxUsages = plate.MaxUsagesPerPosition = _plateViewModel.MaxUsages.ToInt32(2);
        }
    }
}
