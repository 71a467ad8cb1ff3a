/*
 * Edits plate definitions kept as separate signed files in the Plate Definitions folder under the
 * SonoLab 8 directory. The constructor fixes that folder once, and GetPlateList, Exists, LoadPlate
 * and SavePlate all find files in it, through GetPlatePath for single plates. LoadPlate copies a
 * file's values into the shared plate view model as strings. SavePlate rebuilds a Plate from those
 * strings through CreatePlate, signs it and writes it back. Validate checks the row and column
 * layout and reports a bad layout in a message box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using TaldarixAFAControl;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using MethodEditorGUI.DomainModels;
using MethodEditorGUI.Services;
using MethodEditorGUI.ViewModels;
using Prism.Events;
using Plate = TaldarixAFAControl.Plate;


namespace MethodEditorGUI.InstrumentAdapters
{
    public class LE220PForSL8xPlateAdapter : BasePlateAdapter
    {
        /// <summary>
        /// Full folder path, such as &lt;TaldarixDirectory&gt;\SonoLab 8\Plate Definitions, built
        /// once in the constructor and read by GetPlateList and GetPlatePath.
        /// </summary>
        private string _sonoLab8PlateDefinitionsFolder;

        public LE220PForSL8xPlateAdapter(PlateViewModel plateViewModel) : base(plateViewModel)
        {
            var sonoLab8Folder = Path.Combine(Standards.Instance.TaldarixDirectory, "SonoLab 8");
            _sonoLab8PlateDefinitionsFolder = Path.Combine(sonoLab8Folder, "Plate Definitions");
        }

        public override void Initialize()
        {
            // Base setup runs first, so every flag assigned below overrides whatever the base
            // chose.
            base.Initialize();

            _plateViewModel.IsMinimumWaterLevelVisible = true;
            _plateViewModel.IsSingleBarcodeVisible = true;
            _plateViewModel.IsMaxUsagesVisible = false;
            _plateViewModel.IsExpirationDateVisible = false;
            _plateViewModel.IsMaxADitherVisible = true;
            _plateViewModel.IsMaxBDitherVisible = true;
            _plateViewModel.IsMaxCDitherVisible = true;
            // Labels take the configured motion axis names, so a first axis named X gives "Max X
            // Dither(mm)".
            _plateViewModel.AxisXName = "Max " + InstrumentConfiguration.Motion_FirstAxisName + " Dither(mm)";
            _plateViewModel.AxisYName = "Max " + InstrumentConfiguration.Motion_SecondAxisName + " Dither(mm)";
            _plateViewModel.AxisZName = "Max " + InstrumentConfiguration.Motion_ThirdAxisName + " Dither(mm)";
            _plateViewModel.IsSourceVisible = true;
            _plateViewModel.IsRFIDOffsetXVisible = false;
            _plateViewModel.IsRFIDOffsetYVisible = false;
            _plateViewModel.IsRFIDOffsetZVisible = false;
            _plateViewModel.IsRFIDTypeVisible = true;
            _plateViewModel.IsFreqHopping230 = false;
            _plateViewModel.IsFreqHoppingVisible = false;
            _plateViewModel.IsBarcodeScanLevelVisible = false;
            _plateViewModel.IsRFIDScanLevelVisible = false;
            _plateViewModel.IsRFIDScanLevelEnabled = false;
            _plateViewModel.IsMaxUsagesVisible = false;
            _plateViewModel.IsMaxUsagesPerPositionVisible = false;
            _plateViewModel.IsEnforceVisible = false;

            // All four limits are switched on here, and with IsEnforceVisible false this view
            // offers no control to change them.
            _plateViewModel.EnforceMaxPIP = true;
            _plateViewModel.EnforceMaxAIP = true;
            _plateViewModel.EnforceMax_A_DitherDistance = true;
            _plateViewModel.EnforceMax_B_DitherDistance = true;
            _plateViewModel.EnforceMax_C_DitherDistance = true;

            // The RFID offsets are hidden above and fixed at zero, held as strings like every
            // other view-model field.
            _plateViewModel.RFIDOffsetX = 0.ToString();
            _plateViewModel.RFIDOffsetY = 0.ToString();
            _plateViewModel.RFIDOffsetZ = 0.ToString();
        }

        public override void SetDefaults()
        {
            // The base defaults are applied first, and then this family's layout replaces the row
            // and column counts.
            base.SetDefaults();

            // The default 8 columns by 12 rows stays within the limits that Validate accepts
            // without the 16 by 24 exception.
            _plateViewModel.NumberOfColumns = "8";
            _plateViewModel.NumberOfRows = "12";
        }

        public override List<string> GetPlateList()
        {
            // Every file in the folder is listed whatever its extension, with the extension
            // removed, so Plate1.<ext> shows as Plate1. Directory.GetFiles throws if the folder
            // does not exist.
            return new List<string>(Directory.GetFiles(_sonoLab8PlateDefinitionsFolder).Select(o => Path.GetFileNameWithoutExtension(o)));
        }

        public override bool Exists(string plateName)
        {
            var path = GetPlatePath(plateName);

            return File.Exists(path);
        }

        public override bool LoadPlate(string plateName)
        {
            var loaded = false;

            // If the file is missing, the method returns false and leaves the view model
            // unchanged.
            if (Exists(plateName))
            {
                var path = GetPlatePath(plateName);
                var plate = Plate.LoadFromFile(path);
                _plateViewModel.IsSigned = PlateSigner.VerifySignature(plate);

                if (plate != null)
                {
                    _plateViewModel.Name = plate.Name;
                    _plateViewModel.Version = plate.Version;
                    _plateViewModel.Creator = plate.Creator;
                    // Dates and numbers become text in the current culture's default format.
                    // CreatePlate later reads the date back with DateTime.Parse.
                    _plateViewModel.CreationDate = plate.CreationDate.ToString();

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
                    // Part numbers are turned into text and trimmed before they are shown.
                    _plateViewModel.HolderPartNumber = plate.HolderPartNumber.ToString().Trim();
                    _plateViewModel.HolderName = plate.HolderName;
                    _plateViewModel.ConsumablePartNumber = plate.ConsumablePartNumber.ToString().Trim();
                    _plateViewModel.ConsumableName = plate.ConsumableName;
                    _plateViewModel.MinimumWaterLevel = plate.MinimumWaterLevel.ToString();
                    // A plate with no single-barcode setting is shown as false.
                    _plateViewModel.IsSingleBarcode = plate.IsSingleBarcode.HasValue ? plate.IsSingleBarcode.Value : false;

                    
                    _plateViewModel.RequiresIPValidation = plate.RequiresIPValidation;
                    // Each enum is split into a pair of flags. An enum value that matches neither
                    // member leaves both flags false.
                    _plateViewModel.RFIDTypeIsChip = plate.RFIDType == RFIDType.Chip;
                    _plateViewModel.RFIDTypeIsLabel = plate.RFIDType == RFIDType.Label;
                    _plateViewModel.SourceIsTaldarix = plate.Source == PlateSource.Taldarix;
                    _plateViewModel.SourceIsOther = plate.Source == PlateSource.Other;

                    loaded = true;
                }
            }

            return loaded;
        }

        public override void SavePlate(string plateName, bool isNew)
        {
            // The plate is built from the view model and signed before it is saved, so the written
            // file carries the signature. The file name comes from plate.Name, which CreatePlate
            // takes from plateName.
            var plate = CreatePlate(plateName, isNew);
            PlateSigner.Sign(plate, "1.0"); 
            var path = GetPlatePath(plate.Name);
            plate.Save(path);
        }

        public override bool Validate()
        {
            // These counts are nullable, and their comparisons below are lifted.
            int? columns = _plateViewModel.NumberOfColumns.ToInt32();
            int? rows = _plateViewModel.NumberOfRows.ToInt32();

            // A layout above 12 rows or 8 columns passes only as exactly 24 rows by 16 columns. So
            // 12 by 8 passes, 24 by 16 passes, and 12 by 9 or 24 by 12 fails with the message. A
            // null count makes its own comparison false, so a null count alone never causes the
            // failure.
            if (rows > 12 || columns > 8)
            {    
                if (!(rows == 24 && columns == 16))
                {
                    StaticDialogBoxManager.ShowMessage("Plate definition has an invalid number of columns and rows.\n\nIf more than 12 rows or 8 columns then 24 rows and 16 columns are the only valid values.", "Invalid Plate Definition", MessageBoxButton.OK, MessageBoxImage.Exclamation);

                    return false;
                }
            }
            
            return true;
        }

        private string GetPlatePath(string plateName)
        {
            // The name goes through SystemHelpers.GetFileNameWithoutExtension with the plate
            // extension, and then that extension is added, giving
            // <folder>\<name>.<PlateExtension>. Exists, LoadPlate and SavePlate all rely on this
            // one mapping.
            plateName = SystemHelpers.GetFileNameWithoutExtension(plateName, Standards.Instance.PlateExtension);
            return Path.Combine(_sonoLab8PlateDefinitionsFolder, plateName + "." + Standards.Instance.PlateExtension);
        }

        /// <summary>
        /// Builds a new Plate only from the view model's current strings and flags, the reverse of
        /// the copying in LoadPlate.
        /// </summary>
        private Plate CreatePlate(string plateName, bool isNew)
        {
            Plate plate = new Plate();

            plate.Name = plateName;
            plate.Version = _plateViewModel.Version;
            plate.Creator = _plateViewModel.Creator;
            // An edited plate keeps its stored creation date, parsed from the view model text. A
            // new plate, or one with no date text, gets the current time. EditDate is always set
            // to the save time.
            plate.CreationDate = !isNew && _plateViewModel.CreationDate != null ? DateTime.Parse(_plateViewModel.CreationDate) : DateTime.Now;
            plate.EditDate = DateTime.Now;

            plate.NumberOfColumns = _plateViewModel.NumberOfColumns.ToInt32();
            plate.NumberOfRows = _plateViewModel.NumberOfRows.ToInt32();
            // Decimal fields are read through the base RoundFloat, named by view-model property,
            // rather than taken directly from the strings.
            plate.ColumnPitch = RoundFloat(_plateViewModel, "ColumnPitch");
            plate.RowPitch = RoundFloat(_plateViewModel, "RowPitch");
            plate.PlateOffset = RoundFloat(_plateViewModel, "PlateOffset");

            plate.MaxPIP = RoundFloat(_plateViewModel, "MaxPIP");
            plate.MaxAIP = RoundFloat(_plateViewModel, "MaxAIP");
            plate.Max_A_DitherDistance = RoundFloat(_plateViewModel, "MaxADither");
            plate.Max_B_DitherDistance = RoundFloat(_plateViewModel, "MaxBDither");
            plate.Max_C_DitherDistance = RoundFloat(_plateViewModel, "MaxCDither");
            plate.HolderPartNumber = _plateViewModel.HolderPartNumber.ToInt32();
            plate.HolderName = _plateViewModel.HolderName;
            plate.ConsumablePartNumber = _plateViewModel.ConsumablePartNumber.ToInt32();
            plate.ConsumableName = _plateViewModel.ConsumableName;

            plate.MinimumWaterLevel = RoundFloat(_plateViewModel, "MinimumWaterLevel");
            plate.IsSingleBarcode = _plateViewModel.IsSingleBarcode;
            plate.RequiresIPValidation = _plateViewModel.RequiresIPValidation;

            // Only the Label and Taldarix flags are checked. With neither RFID flag set the plate
            // is saved as Chip, and any source that is not Taldarix is saved as Other.
            plate.RFIDType = _plateViewModel.RFIDTypeIsLabel ? RFIDType.Label : RFIDType.Chip;
            plate.Source = _plateViewModel.SourceIsTaldarix ? PlateSource.Taldarix : PlateSource.Other;

            return plate;
        }
    }
}
