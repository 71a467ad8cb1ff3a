/*
 * Registers a factory with ScriptExecutor that gives every later script run the instrument, its
 * status, the application and the script control object under fixed Python names.
 */
using System.Collections.Generic;
using Taldarix.Common.Interfaces;

namespace Taldarix.Scripting.Core
{
    public class ScriptingCustomization
    {
        public void CustomizeScriptVariables(
            IInstrument instrument, 
            IInstrumentStatus status, 
            ISonoLabApplication application, 
            IScriptInstrumentControl scriptInstrumentControl)
        {
            // The lambda captures the four arguments, and calling this method again replaces the
            // earlier factory.
            ScriptExecutor.GetCustomScriptVariables = () =>
            {
                var dict = new Dictionary<string, object>
                {
                    { "instrument", instrument },
                    { "script", scriptInstrumentControl },
                    { "status", status },
                    { "application", application }
                };

                return dict;
            };

        }

    }
}
