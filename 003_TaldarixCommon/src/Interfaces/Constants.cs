/*
 * Holds shared numeric constants; TEN_MICRONS equals 0.01, ten microns in millimetres.
 */
namespace Taldarix.Common.Interfaces
{
    public static class Constants
    {
        public const double TEN_MICRONS = 0.01;
    }
}
