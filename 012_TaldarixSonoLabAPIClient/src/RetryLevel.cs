/*
 * Three retry levels with values rising from None (0) to High (2).
 */
namespace Taldarix.SonoLab.APIClient
{
    public enum RetryLevel
    {
        None = 0,
        Low = 1,
        High = 2
    }
}
