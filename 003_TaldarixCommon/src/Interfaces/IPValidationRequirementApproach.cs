/*
 * Six approaches with explicit values 0 to 5, so each member's number stays fixed even if members
 * are reordered.
 */
namespace Taldarix.Common.Interfaces
{
    public enum IPValidationRequirementApproach
    {
        Holder = 0,
        PartNumberList = 1,
        None = 2,
        AutoSampleSubnet = 3,
        InstrumentIP = 4,
        Error = 5,
    }
}
