/*
 * Names the four motion axes, A through D, as plain enumeration values.
 */
namespace Taldarix.Common.Interfaces
{
    public enum Axis
    {
        A,
        B,
        C,
        D
    }
}
