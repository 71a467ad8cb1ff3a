/*
 * Data formats with fixed numeric codes: Binary 0, ASCII 1.
 */
namespace Taldarix.Common.Interfaces
{
    public enum GAO_DataType
    {
        Binary = 0,
        ASCII = 1
    }
}
