namespace Taldarix.SonoLab.APIClient
{
    public enum RetryLevel
    {
        Low = 1,
        High = 2
    }
}
