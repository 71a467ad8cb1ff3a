/*
 * Runs one conversion of method data and returns a bool result.
 */
namespace Taldarix.Common.Interfaces
{
    public interface ISL8MethodConverter
    {
        bool ConvertMethodData();
    }
}
