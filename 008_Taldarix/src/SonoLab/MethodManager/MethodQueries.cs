/*
 * Lists the names of cached methods that can run on this instrument, either for any user or only
 * for the current user. Both queries filter the cache's method info by instrument compatibility,
 * and the current-user query also asks the permissions manager. Each query runs through a retry
 * wrapper inside a duration logger.
 */
using System.Linq;
using System.Collections.Generic;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.Common.FileSystem;

namespace Taldarix.SonoLab.MethodManager
{
    public class MethodQueries : IMethodQueries
    {
        static private readonly ILogger _logger = LoggerManager.GetLogger();

        IMethodAndPlateInfoCache _methodAndPlateInfoCache;
        IPermissionsManager _permissionsManager;

        public MethodQueries(IMethodAndPlateInfoCache methodAndPlateInfoCache, IPermissionsManager permissionsManager)
        {
            _methodAndPlateInfoCache = methodAndPlateInfoCache;
            _permissionsManager = permissionsManager;
        }

        public List<string> GetMethodsAvailableToCurrentUser()
        {
            return ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
                {
                    // Assigned inside the retried action, so the list returned is the one from the
                    // attempt that completed.
                    List<string> result = null;
                    Retryer.DoWithRetries("MethodQueries.GetMethodsAvailableToUser", () =>
                    {
                        // Permission is checked for each method name, and only for methods that
                        // pass the instrument filter, since && stops at the first false.
                        result = _methodAndPlateInfoCache.GetAllMethodInfo()
                            .Where(methodInfo => IsCompatibleInstrumentType(methodInfo.InstrumentType)
                                                 && _permissionsManager.CanRunMethod(methodInfo.Name))
                            .Select(methodInfo => methodInfo.Name).ToList();
                    }, 5, 50, 1);

                    return result;
                },
                "MethodQueries.GetMethodsAvailableToUser", _logger);
        }

        public List<string> GetMethodsAvailableToAnyUser()
        {
            return ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
                {
                    List<string> result = null;
                    Retryer.DoWithRetries("MethodQueries.GetMethodsAvailableToAnyUser", () =>
                    {
                        result = _methodAndPlateInfoCache.GetAllMethodInfo()
                            .Where(methodInfo => IsCompatibleInstrumentType(methodInfo.InstrumentType))
                            .Select(methodInfo => methodInfo.Name).ToList();
                    }, 5, 50, 1);
                    return result;
                },
                "MethodQueries.GetMethodsAvailableToAnyUser", _logger);
        }

        /// <summary>
        /// A method is compatible when its instrument type is in the configured instrument's
        /// family. A cluster manager with the ML230 inclusion flag set also accepts methods of the
        /// ML230 family.
        /// </summary>
        private bool IsCompatibleInstrumentType(InstrumentType instrumentType)
        {
            if (instrumentType.IsInSameFamily(InstrumentConfiguration.Instrument))
                return true;

            else if (InstrumentConfiguration.ApplicationType.IsClusterManager() &&
                    InstrumentConfiguration.Taldarix_IncludeML230InCluster &&
                    instrumentType.IsInSameFamily(InstrumentType.ML230))
                return true;

            else
                return false;
        }
    }
}
