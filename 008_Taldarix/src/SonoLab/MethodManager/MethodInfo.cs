/*
 * Holds read-only descriptions. MethodInfo pairs a method name with its instrument type and checks
 * that type against the configured instrument. PlateDefinitionInfo pairs a plate name with a
 * consumable part number and a plate family.
 */
using Taldarix.Common.Interfaces;
using Taldarix.Common;

namespace Taldarix.SonoLab.MethodManager
{
    public class MethodInfo
    {
        public MethodInfo( string name, InstrumentType instrumentType )
        {
            Name = name;
            InstrumentType = instrumentType;
        }

        public MethodInfo( string name, InstrumentType instrumentType, PlateDefinitionInfo plateDefinitionInfo, string creationNotes )
            : this( name, instrumentType )
        {
            PlateDefinitionInfo = plateDefinitionInfo;
            CreationNotes = creationNotes;
        }

        public string Name { get; private set; }

        public InstrumentType InstrumentType { get; private set; }
        public PlateDefinitionInfo PlateDefinitionInfo { get; private set; }
        public string CreationNotes { get; private set; }

        public bool IsInCurrentInstrumentFamily()
        {
            // Reads the global InstrumentConfiguration.Instrument on every call, so the answer
            // follows the instrument configured now rather than one captured at construction.
            return InstrumentType.IsInSameFamily( InstrumentConfiguration.Instrument );
        }

        public override string ToString()
        {
            return InstrumentType.ToString();
        }
    }

    /// <summary>
    /// Contains used-to-define-the-plate info.
    /// </summary>
    public class PlateDefinitionInfo
    {
        public PlateDefinitionInfo( string name, int consumablePartNumber, InstrumentPlateFamily instrumentPlateFamily )
        {
            Name = name;
            ConsumablePartNumber = consumablePartNumber;
            InstrumentPlateFamily = instrumentPlateFamily;
        }

        public string Name { get; private set; }

        public int ConsumablePartNumber { get; private set; }

        public InstrumentPlateFamily InstrumentPlateFamily { get; private set; }

        public override string ToString()
        {
            // Leaves the name out, so a part number of 500 gives text beginning "500, " followed
            // by the plate family.
            return string.Format( "{0}, {1}", ConsumablePartNumber, InstrumentPlateFamily );
        }

    }

}
