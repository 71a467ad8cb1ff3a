/*
 * Gives two lists of method names: those available to the current user and those available to any
 * user.
 */
using System.Collections.Generic;

namespace Taldarix.Common.Interfaces
{
    public interface IMethodQueries
    {
        #region Methods

        List<string> GetMethodsAvailableToCurrentUser();

        List<string> GetMethodsAvailableToAnyUser();

        #endregion
    }
}
