/*
 * Turns an IMethod into an INibletList; positions defaults to null and limitIterations to false.
 */
using System.Collections.Generic;

namespace Taldarix.Common.Interfaces
{
    public interface IMethodParser
    {
        #region Methods

        INibletList Parse(IMethod method, List<HolderPosition> positions=null, bool limitIterations=false);

        #endregion
    }
}
