namespace Taldarix.Common.Interfaces
{
    public interface IHttpApiServer
    {
        bool IsRunning { get; }
        void Start();
        void Stop();
    }
}
