/*
 * Origins of a plate, numbered by order: Taldarix 0, Other 1, LIMS 2.
 */
namespace Taldarix.Common
{
    public enum PlateSource
    {
        Taldarix,
        Other,
        LIMS,
    }
}
