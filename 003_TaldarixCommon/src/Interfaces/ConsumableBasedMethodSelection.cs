/*
 * Three selection modes; Optional is zero, so an unset field reads as Optional.
 */
namespace Taldarix.Common.Interfaces
{
    public enum ConsumableBasedMethodSelection
    {
        Optional, AlwaysOn, AlwaysOff
    }
}
