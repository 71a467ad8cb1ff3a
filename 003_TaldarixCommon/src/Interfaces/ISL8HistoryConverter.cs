/*
 * Runs one conversion of history data and returns a bool result.
 */
namespace Taldarix.Common.Interfaces
{
    public interface ISL8HistoryConverter
    {
        bool ConvertHistoryData();
    }
}
