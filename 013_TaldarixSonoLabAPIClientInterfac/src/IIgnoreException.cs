namespace Taldarix.SonoLab.APIClient.Interfaces
{
    /// <summary>
    /// Marks an exception that the API client passes on without treating it as a communication failure.
    /// </summary>
    public interface IIgnoreException
    {
    }
}
