/*
 * Delegate returning variables keyed by name as a dictionary of objects.
 */
using System.Collections.Generic;

namespace Taldarix.Common.Interfaces
{
    public delegate Dictionary<string, object> GetCustomScriptVariables();
}
