/*
 * Describes a plate holder: grid size and pitch, dither limits with per-axis enforcement flags,
 * water levels, frequency-hopping settings and center offsets, all persisted through
 * XmlSerializer. The Effective members map 24- and 48-column plates onto a fixed 12 by 8 grid with
 * a pitch of 9. The row and column validators check against those effective sizes. GetFloatValue
 * lets callers read selected limits by parameter key.
 */
using Taldarix.Common.Interfaces;
using System.Xml;
using System.Xml.Serialization;

namespace Taldarix.Common
{
    /// <summary>
    /// A Plate is a holder that can contain anywhere from 1 to 1536 samples, provided the samples are in standard plate format.
    /// May be 384 or 1536-well.  Can confirm presence via engagement or presence of a 'Type A, Type B or Type C' plate RFID tag
    /// </summary>
    public class Plate : Holder
    {
        /// <summary>
        /// When the running program's entry assembly has the name checked below, serialization
        /// writes an XML comment into the plate document; otherwise the getter returns null and
        /// nothing is written. The empty setter lets XmlSerializer read such documents while
        /// discarding the comment.
        /// </summary>
        [XmlAnyElement("Comment")]
        public XmlComment Comment
        {
            get
            {
                var entryAssemblyName = System.Reflection.Assembly.GetEntryAssembly().GetName().Name;
                if (entryAssemblyName.Equals("PlateSigningService"))
                {
                    var doc = new XmlDocument();
                    return doc.CreateComment("Created with the Taldarix Plate Signing Service");

                }
                else return null;
            }
            set { }
        }

        [Parameter("Plate.NumRows")]
        public int NumberOfRows { get; set; }
        [Parameter("Plate.NumColumns")]
        public int NumberOfColumns { get; set; }

        [Parameter("Plate.RowPitch")]
        public float? RowPitch { get; set; }  //no xml “ZeroIsNull” support by silly MSFT so nullable type used
        [Parameter("Plate.ColumnPitch")]
        public float? ColumnPitch { get; set; }  //no xml “ZeroIsNull” support by silly MSFT so nullable type used

        [Parameter("Plate.PlateOffset")]
        public float PlateOffset { get; set; }

        [Parameter("Plate.MaxDitherA")]
        public float Max_A_DitherDistance { get; set; }

        [Parameter("Plate.MaxDitherB")]
        public float Max_B_DitherDistance { get; set; }

        [Parameter("Plate.MaxDitherC")]
        public float Max_C_DitherDistance { get; set; }

        [Parameter("Plate.LoadWaterLevel")]
        public float LoadWaterLevel { get; set; }

        [Parameter("Plate.RunWaterLevel")]
        public float RunWaterLevel { get; set; }

        [Parameter("Plate.MinimumWaterLevel")]
        public float MinimumWaterLevel { get; set; }

        public InstrumentPlateFamily InstrumentPlateFamily { get; set; }

        public bool UseFrequencyHopping { get; set; }

        public float? FreqHoppingExcursion { get; set; }

        public float? FreqHoppingPeriod { get; set; }

        public bool? FreqHoppingMultiStepped { get; set; }

        public string SoftwareVersion { get; set; }

        public PlateSource Source { get; set; } = PlateSource.LIMS;

        public bool NeedsToBeUpdated { get; set; }

        public int EffectiveNumberOfColumns
        {
            // A plate with 24 columns (Is384) gives 12 here and 8 rows below; any other column
            // count, such as 12, is returned unchanged.
            get => Is384 || Is1536 ? 12 : NumberOfColumns;
        }

        public int EffectiveNumberOfRows
        {
            get => Is384 || Is1536 ? 8 : NumberOfRows;
        }

        /// <summary>
        /// Plate size is inferred from the column count alone, and NumberOfRows is not consulted.
        /// </summary>
        public bool Is384 { get => NumberOfColumns == 24; }

        public bool Is1536 { get => NumberOfColumns == 48; }

        public float? EffectiveColumnPitch
        {
            // Fixed at 9 for 24- or 48-column plates; otherwise this is the stored pitch, which
            // may be null.
            get => Is384 || Is1536 ? 9 : ColumnPitch;
        }

        public float? EffectiveRowPitch
        {
            get => Is384 || Is1536 ? 9 : RowPitch;
        }

        public bool EnforceMax_A_DitherDistance { get; set; }

        public bool EnforceMax_B_DitherDistance { get; set; }

        public bool EnforceMax_C_DitherDistance { get; set; }

        [XmlIgnore]
        public object ValidationErrors { get; set; }

        public float? A_CenterOffset { get; set; }
        public float? B_CenterOffset { get; set; }
        public float? C_CenterOffset { get; set; }
        public float? D_CenterOffset { get; set; }


        public Plate()
        {
            Name = "Plate";
            Version = "1";
            Creator = "Default";
            CreationDate = System.DateTime.Now;
            EditDate = System.DateTime.Now;

            HolderName = "Taldarix Holder";
            ConsumableName = "Taldarix Consumable";

            InstrumentPlateFamily = InstrumentPlateFamily.Unknown;

            // Dither limits start out enforced on all three axes.
            EnforceMax_A_DitherDistance = true;
            EnforceMax_B_DitherDistance = true;
            EnforceMax_C_DitherDistance = true;

        }

        /// <summary>
        /// Column numbers are 1-based. On a 24-column plate the effective count is 12, so 12 passes
        /// and 13 or 0 fail.
        /// </summary>
        public bool IsValidColumnNumber(int columnNumber) => columnNumber > 0 && columnNumber <= EffectiveNumberOfColumns;

        public bool IsValidRowNumber(int rowNumber) => rowNumber > 0 && rowNumber <= EffectiveNumberOfRows;

        public override bool RequiresHandheld()
        {
            // Requires both IP validation and an RFID scan level whose own RequiresHandheld
            // returns true.
            return RequiresIPValidation && RFIDScanLevel.RequiresHandheld();
        }

        public override float? GetFloatValue(string propertyName)
        {
            // Maps parameter keys to values. MaxPIP and MaxAIP come from the Holder base, and any
            // key not listed throws, so a new key needs its own case here.
            switch (propertyName)
            {
                case "Plate.MaxPIP":
                    return MaxPIP;
                case "Plate.MaxAIP":
                    return MaxAIP;
                case "Plate.MaxDitherA":
                    return Max_A_DitherDistance;
                case "Plate.MaxDitherB":
                    return Max_B_DitherDistance;
                case "Plate.MaxDitherC":
                    return Max_C_DitherDistance;
                default:
                    throw new Exceptions.SonoLabException("Unsupported property: " + propertyName);
            }
        }
    }
}
