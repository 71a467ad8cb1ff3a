/*
 * Fits the shared R230 plate editing to the LE220P family, which loads plates from the holder
 * repository. After the base load and save steps it hides the load and run water levels and keeps
 * them at zero. Only the minimum water level is read and written, and saved plates are tagged with
 * the LE_E220P family.
 */
using Taldarix.Common;
using MethodEditorGUI.ViewModels;
using Taldarix.Common.Interfaces;
using Prism.Events;

namespace MethodEditorGUI.InstrumentAdapters
{
    public class LE220PPlateAdapter : R230PlateAdapter
    {
        public LE220PPlateAdapter(IEventAggregator eventAggregator, PlateViewModel plateViewModel, IMethodAndPlateInfoCache methodAndPlateInfoCache, IHolderRepository holderRepository) : base(eventAggregator, plateViewModel, methodAndPlateInfoCache, holderRepository)
        {
            
        }

        public override void Initialize()
        {
            base.Initialize();
            _plateViewModel.AxisXName = "Max " + InstrumentConfiguration.Motion_FirstAxisName + " Dither(mm)";
            _plateViewModel.AxisYName = "Max " + InstrumentConfiguration.Motion_SecondAxisName + " Dither(mm)";
            _plateViewModel.AxisZName = "Max " + InstrumentConfiguration.Motion_ThirdAxisName + " Dither(mm)";
            _plateViewModel.IsMaxADitherVisible = true;
            _plateViewModel.IsMaxBDitherVisible = true;
            _plateViewModel.IsMaxCDitherVisible = true;

            _plateViewModel.IsLoadWaterLevelVisible = false;
            _plateViewModel.IsRunWaterLevelVisible = false;
            _plateViewModel.IsMinimumWaterLevelVisible = true;
            _plateViewModel.IsFreqHoppingVisible = true;
            _plateViewModel.IsFreqHopping230 = false;
            _plateViewModel.IsRFIDScanLevelVisible = true;
            // The RFID scan level is editable only if the plate required IP validation when
            // Initialize ran. This method does not recompute it when that flag changes later.
            _plateViewModel.IsRFIDScanLevelEnabled = _plateViewModel.RequiresIPValidation;
        }

        public override bool LoadPlate(string plateName)
        {
            var loaded = base.LoadPlate(plateName);

            if (loaded)
            {
                // Only after the base load succeeds, the same name is fetched again from the
                // holder repository and cast to Plate to read its minimum water level.
                _holderRepository.GetHolder(plateName, out var holder, false);
                var plate = (Plate)holder;

                // The hidden load and run levels always show zero, matching the values that
                // SetPlateProperties saves.
                _plateViewModel.LoadWaterLevel = 0.ToString();
                _plateViewModel.RunWaterLevel = 0.ToString();
                _plateViewModel.MinimumWaterLevel = plate.MinimumWaterLevel.ToString();
                
                _plateViewModel.MaxUsagesPerPositionNote = "Applies to SonoLab 10.2.0 only";
            }

            return loaded;
        }

        protected override void SetPlateProperties(Plate plate)
        {
            // The base properties are set first, so the fixed zero water levels and the family tag
            // below replace anything the base wrote.
            base.SetPlateProperties(plate);

            plate.LoadWaterLevel = 0;
            plate.RunWaterLevel = 0;
            plate.MinimumWaterLevel = RoundFloat(_plateViewModel, "MinimumWaterLevel");
            plate.InstrumentPlateFamily = InstrumentPlateFamily.LE_E220P;
        }
    }
}
