/*
 * Abort exception whose IsCancelled flag, set once at construction and read-only afterwards, marks
 * a cancel; the flag defaults to false, with or without a message.
 */
using System;

namespace Taldarix.Common.Exceptions
{
    [Serializable]
    public class SonoLabMethodAbortException : SonoLabException
    {
        public bool IsCancelled { get; private set; }

        public SonoLabMethodAbortException(bool cancel = false)
        {
            IsCancelled = cancel;
        }

        public SonoLabMethodAbortException(string message, bool cancel = false)
            : base(message)
        {
            IsCancelled = cancel;
        }
    }
}
