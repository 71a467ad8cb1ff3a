/*
 * Exception type signalling a script abort, tagged with the IIgnoreException interface.
 */
using Taldarix.SonoLab.APIClient.Interfaces;

namespace Taldarix.Common.Exceptions
{
    public class SonoLabScriptAbortException : SonoLabException, IIgnoreException
    {
        public SonoLabScriptAbortException()
            : base()
        {
        }
    }
}
