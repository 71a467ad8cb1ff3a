/*
 * Edits the plate definitions of the R230 family, kept by the holder repository in the SonoLab 10
 * plate definitions folder. LoadPlate copies a plate's values into the plate view model as text,
 * SavePlate builds a Plate from the view model (SetPlateProperties, which the family adapters
 * extend), and the repository signs and writes it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Helpers;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.MethodManager;
using MethodEditorGUI.ViewModels;
using Prism.Events;

namespace MethodEditorGUI.InstrumentAdapters
{
    public class R230PlateAdapter : BasePlateAdapter
    {
        protected readonly IEventAggregator _eventAggregator;
        protected readonly IMethodAndPlateInfoCache _methodAndPlateInfoCache;
        protected readonly IHolderRepository _holderRepository;

        public R230PlateAdapter(IEventAggregator eventAggregator, PlateViewModel plateViewModel, IMethodAndPlateInfoCache methodAndPlateInfoCache, IHolderRepository holderRepository) : base(plateViewModel)
        {
            _eventAggregator = eventAggregator;
            _methodAndPlateInfoCache = methodAndPlateInfoCache;
            _holderRepository = holderRepository;
        }

        public override void Initialize()
        {
            base.Initialize();
            _plateViewModel.IsLoadWaterLevelVisible = true;
            _plateViewModel.IsRunWaterLevelVisible = true;
            _plateViewModel.IsMinimumWaterLevelVisible = false;
            _plateViewModel.IsSourceVisible = true;
            _plateViewModel.IsRFIDOffsetXVisible = true;
            _plateViewModel.IsRFIDOffsetYVisible = true;
            _plateViewModel.IsRFIDOffsetZVisible = true;
            _plateViewModel.IsFreqHoppingVisible = true;
            _plateViewModel.IsFreqHopping230 = true;
            _plateViewModel.IsBarcodeScanLevelVisible = true;
            _plateViewModel.IsColumnBarcodeScanLevelVisible = InstrumentConfiguration.HasMultipleColumns;
            _plateViewModel.IsMaxADitherVisible = true;
            _plateViewModel.IsMaxBDitherVisible = true;
            _plateViewModel.IsMaxCDitherVisible = true;
            _plateViewModel.AxisXName = "Max " + InstrumentConfiguration.Motion_FirstAxisName + " Dither(mm)";
            _plateViewModel.AxisYName = "Max " + InstrumentConfiguration.Motion_SecondAxisName + " Dither(mm)";
            _plateViewModel.AxisZName = "Max " + InstrumentConfiguration.Motion_ThirdAxisName + " Dither(mm)";
        }

        public override List<string> GetPlateList()
        {
            return _methodAndPlateInfoCache.GetAllPlateDefinitionInfo()
                .Where(plateDefinitionInfo => InstrumentTypeHelper.IsCompatiblePlateFamily(plateDefinitionInfo.InstrumentPlateFamily))
                .Select(plateDefinitionInfo => plateDefinitionInfo.Name)
                .ToList();
        }

        public override bool Exists(string plateName)
        {
            return ((HolderRepository)_holderRepository).HolderExists(plateName);
        }

        public override bool LoadPlate(string plateName)
        {
            var result = _holderRepository.GetHolder(plateName, out IHolder holder, true);
            var plate = holder as Plate;
            if (plate == null)
                throw new SonoLabMethodValidationException(result);

            _plateViewModel.IsSigned = plate.HasValidSignature;
            _plateViewModel.NeedsToBeUpdated = plate.NeedsToBeUpdated;
            _plateViewModel.Name = plate.Name;
            _plateViewModel.Version = plate.Version;
            _plateViewModel.Creator = plate.Creator;
            _plateViewModel.CreationDate = plate.CreationDate.ToString(CultureInfo.InvariantCulture);
            _plateViewModel.EditDate = plate.EditDate.ToString(CultureInfo.InvariantCulture);
            _plateViewModel.NumberOfColumns = plate.NumberOfColumns.ToString();
            _plateViewModel.NumberOfRows = plate.NumberOfRows.ToString();
            _plateViewModel.ColumnPitch = plate.ColumnPitch.ToString();
            _plateViewModel.RowPitch = plate.RowPitch.ToString();
            _plateViewModel.PlateOffset = plate.PlateOffset.ToString();
            _plateViewModel.MaxPIP = plate.MaxPIP.ToString();
            _plateViewModel.MaxAIP = plate.MaxAIP.ToString();
            _plateViewModel.MaxADither = plate.Max_A_DitherDistance.ToString();
            _plateViewModel.MaxBDither = plate.Max_B_DitherDistance.ToString();
            _plateViewModel.MaxCDither = plate.Max_C_DitherDistance.ToString();
            _plateViewModel.HolderPartNumber = plate.HolderPartNumber.ToString().Trim();
            _plateViewModel.HolderName = plate.HolderName;
            _plateViewModel.ConsumablePartNumber = plate.ConsumablePartNumber.ToString().Trim();
            _plateViewModel.ConsumableName = plate.ConsumableName;
            _plateViewModel.LoadWaterLevel = plate.LoadWaterLevel.ToString();
            _plateViewModel.RunWaterLevel = plate.RunWaterLevel.ToString();
            _plateViewModel.RFIDOffsetX = plate.RFIDOffsetX.ToString();
            _plateViewModel.RFIDOffsetY = plate.RFIDOffsetY.ToString();
            _plateViewModel.RFIDOffsetZ = plate.RFIDOffsetZ.ToString();
            _plateViewModel.RequiresIPValidation = plate.RequiresIPValidation;
            _plateViewModel.RFIDTypeIsChip = plate.RFIDType == RFIDType.Chip;
            _plateViewModel.RFIDTypeIsLabel = plate.RFIDType == RFIDType.Label;
            _plateViewModel.SourceIsTaldarix = plate.Source == PlateSource.Taldarix;
            _plateViewModel.SourceIsOther = plate.Source != PlateSource.Taldarix;
            _plateViewModel.UseFreqHopping = plate.UseFrequencyHopping;
            _plateViewModel.FreqHoppingExcursion = plate.FreqHoppingExcursion?.ToString();
            _plateViewModel.FreqHoppingPeriod = plate.FreqHoppingPeriod?.ToString();
            _plateViewModel.FreqHoppingMultiStepped = plate.FreqHoppingMultiStepped.GetValueOrDefault();
            _plateViewModel.BarcodeScanLevelIsNone = plate.BarcodeScanLevel == BarcodeScanLevel.None;
            _plateViewModel.BarcodeScanLevelIsSingle = plate.BarcodeScanLevel == BarcodeScanLevel.Single;
            _plateViewModel.BarcodeScanLevelIsColumn = plate.BarcodeScanLevel == BarcodeScanLevel.Column;
            _plateViewModel.BarcodeScanLevelIsPosition = plate.BarcodeScanLevel == BarcodeScanLevel.Position;
            _plateViewModel.RFIDScanLevelIsColumn = plate.RFIDScanLevel == RFIDScanLevel.Column;
            _plateViewModel.RFIDScanLevelIsPosition = plate.RFIDScanLevel == RFIDScanLevel.Position;
            _plateViewModel.RFIDScanLevelIsSingle = !_plateViewModel.RFIDScanLevelIsColumn && !_plateViewModel.RFIDScanLevelIsPosition;
            _plateViewModel.MaxUsages = plate.MaxUsages.ToString();
            _plateViewModel.MaxUsagesPerPosition = plate.MaxUsagesPerPosition.ToString();
            _plateViewModel.ExpirationDate = plate.ExpirationDate?.ToString("d", CultureInfo.InvariantCulture);
            _plateViewModel.EnforceMaxPIP = plate.EnforceMaxPIP;
            _plateViewModel.EnforceMaxAIP = plate.EnforceMaxAIP;
            _plateViewModel.EnforceMax_A_DitherDistance = plate.EnforceMax_A_DitherDistance;
            _plateViewModel.EnforceMax_B_DitherDistance = plate.EnforceMax_B_DitherDistance;
            _plateViewModel.EnforceMax_C_DitherDistance = plate.EnforceMax_C_DitherDistance;
            return true;
        }

        public override void SavePlate(string plateName, bool isNew)
        {
            var plate = new Plate { Name = plateName };
            SetPlateProperties(plate);
            if (!isNew && DateTime.TryParse(_plateViewModel.CreationDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out var creationDate))
                plate.CreationDate = creationDate;
            ((HolderRepository)_holderRepository).SaveHolder(plate, true, isNew);
        }

        public override bool Validate()
        {
            return !_plateViewModel.HasErrors;
        }

        /// <summary>
        /// Copies the view model's values into the plate; the family adapters add their own after this.
        /// </summary>
        protected virtual void SetPlateProperties(Plate plate)
        {
            plate.Version = _plateViewModel.Version;
            plate.Creator = _plateViewModel.Creator;
            plate.NumberOfColumns = _plateViewModel.NumberOfColumns.ToInt32(1);
            plate.NumberOfRows = _plateViewModel.NumberOfRows.ToInt32(1);
            plate.ColumnPitch = RoundFloat(_plateViewModel, "ColumnPitch");
            plate.RowPitch = RoundFloat(_plateViewModel, "RowPitch");
            plate.PlateOffset = RoundFloat(_plateViewModel, "PlateOffset");
            plate.MaxPIP = RoundFloat(_plateViewModel, "MaxPIP");
            plate.MaxAIP = RoundFloat(_plateViewModel, "MaxAIP");
            plate.Max_A_DitherDistance = RoundFloat(_plateViewModel, "MaxADither");
            plate.Max_B_DitherDistance = RoundFloat(_plateViewModel, "MaxBDither");
            plate.Max_C_DitherDistance = RoundFloat(_plateViewModel, "MaxCDither");
            plate.HolderPartNumber = _plateViewModel.HolderPartNumber.ToInt32(0);
            plate.HolderName = _plateViewModel.HolderName;
            plate.ConsumablePartNumber = _plateViewModel.ConsumablePartNumber.ToInt32(0);
            plate.ConsumableName = _plateViewModel.ConsumableName;
            plate.LoadWaterLevel = RoundFloat(_plateViewModel, "LoadWaterLevel");
            plate.RunWaterLevel = RoundFloat(_plateViewModel, "RunWaterLevel");
            plate.RFIDOffsetX = RoundFloat(_plateViewModel, "RFIDOffsetX");
            plate.RFIDOffsetY = RoundFloat(_plateViewModel, "RFIDOffsetY");
            plate.RFIDOffsetZ = RoundFloat(_plateViewModel, "RFIDOffsetZ");
            plate.RequiresIPValidation = _plateViewModel.RequiresIPValidation;
            plate.RFIDType = _plateViewModel.RFIDTypeIsLabel ? RFIDType.Label : RFIDType.Chip;
            plate.Source = _plateViewModel.SourceIsTaldarix ? PlateSource.Taldarix : PlateSource.Other;
            plate.UseFrequencyHopping = _plateViewModel.UseFreqHopping;
            plate.FreqHoppingExcursion = _plateViewModel.UseFreqHopping ? RoundFloat(_plateViewModel, "FreqHoppingExcursion") : null;
            plate.FreqHoppingPeriod = _plateViewModel.UseFreqHopping ? RoundFloat(_plateViewModel, "FreqHoppingPeriod") : null;
            plate.FreqHoppingMultiStepped = _plateViewModel.FreqHoppingMultiStepped;
            plate.BarcodeScanLevel = _plateViewModel.ComputeBarcodeScanLevel();
            plate.RFIDScanLevel = _plateViewModel.ComputeRFIDScanLevel();
            plate.MaxUsages = _plateViewModel.MaxUsages.ToInt32(-1);
            plate.MaxUsagesPerPosition = _plateViewModel.MaxUsagesPerPosition.ToInt32(-1);
            plate.ExpirationDate = DateTime.TryParse(_plateViewModel.ExpirationDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out var expirationDate) ? expirationDate : null;
            plate.EnforceMaxPIP = _plateViewModel.EnforceMaxPIP;
            plate.EnforceMaxAIP = _plateViewModel.EnforceMaxAIP;
            plate.EnforceMax_A_DitherDistance = _plateViewModel.EnforceMax_A_DitherDistance;
            plate.EnforceMax_B_DitherDistance = _plateViewModel.EnforceMax_B_DitherDistance;
            plate.EnforceMax_C_DitherDistance = _plateViewModel.EnforceMax_C_DitherDistance;
            plate.InstrumentPlateFamily = InstrumentConfiguration.Instrument.GetInstrumentPlateFamily();
        }
    }
}
