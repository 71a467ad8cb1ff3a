/*
 * Runs one conversion of plate data and returns a bool result.
 */
namespace Taldarix.Common.Interfaces
{
    public interface ISL8PlateConverter
    {
        bool ConvertPlateData();
    }
}
