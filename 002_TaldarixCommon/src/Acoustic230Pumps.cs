/*
 * Pump identifiers equal to their numbers; Unknown is 0 and the default.
 */
namespace Taldarix.Common
{
    public enum Acoustic230Pumps
    {
        Unknown = 0,
        Pump1 = 1,
        Pump2 = 2,
        Pump3 = 3
    }
}
