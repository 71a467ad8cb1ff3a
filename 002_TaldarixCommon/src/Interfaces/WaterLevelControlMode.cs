/*
 * Two modes with explicit values 0 and 2; 1 has no name.
 */
namespace Taldarix.Common.Interfaces;

public enum WaterLevelControlMode
{
    AdjustLevel = 0,
    Drain = 2,
}
