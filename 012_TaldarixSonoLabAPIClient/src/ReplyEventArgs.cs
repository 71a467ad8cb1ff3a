/*
 * Event data pairing a Request with its Reply, both fixed at construction because the setters are
 * private.
 */
using System;

namespace Taldarix.SonoLab.APIClient.Interfaces
{
    public class ReplyEventArgs : EventArgs
    {
        public Request Request { get; private set; }
        public Reply Reply { get; private set; }
        public ReplyEventArgs(Request req, Reply rep)
        {
            Request = req;
            Reply = rep;
        }
    }
}
