/*
 * RFID kinds, numbered by order: Label 0, Chip 1, SameRFIDForAllWells 2.
 */
namespace Taldarix.Common
{
    public enum RFIDType
    {
        Label,
        Chip,
        SameRFIDForAllWells,
    }
}
