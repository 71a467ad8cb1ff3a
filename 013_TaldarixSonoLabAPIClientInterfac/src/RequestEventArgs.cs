using System;

namespace Taldarix.SonoLab.APIClient.Interfaces
{
    public class RequestEventArgs : EventArgs
    {
        public Request Request { get; private set; }
        public RequestEventArgs(Request req)
        {
            Request = req;
        }
    }
}
