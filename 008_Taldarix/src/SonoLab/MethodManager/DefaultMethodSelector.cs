using System;
using System.Collections.Generic;
using System.Linq;
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
    public class DefaultMethodSelector
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        IMethodRepository _methodRepository;
        ILastMethodAccessedRepository _lastMethodAccessedRepository;
        IMethodAndPlateInfoCache _methodAndPlateInfoCache;
        IPermissionsManager _permissionsManager;

        public DefaultMethodSelector(IMethodRepository methodRepository, ILastMethodAccessedRepository lastMethodAccessedRepository, 
            IMethodAndPlateInfoCache methodAndPlateInfoCache, IPermissionsManager permissionsManager)
        {
            _methodRepository = methodRepository;
            _lastMethodAccessedRepository = lastMethodAccessedRepository;
            _methodAndPlateInfoCache = methodAndPlateInfoCache;
            _permissionsManager = permissionsManager;
        }

        /// <summary>
        /// This will try to find the method to display when the SonoLab starts up and if one is not
        /// found it will return null.
        /// - Use the method from the command line, if any.
        /// - Otherwise, load the last loaded or saved method 
        /// - Otherwise, load the first method.
        /// </summary>
        public IMethod SelectDefaultMethod()
        {
            List<string> methodsToSkip = new List<string>();

            if (!string.IsNullOrEmpty(CommandLineArgs.FirstArg) && _methodRepository.IsMethodFilename(CommandLineArgs.FirstArg, out string methodNameFromCommandLine))
            {
                // Check the command line first; It's an override mechanism for automation and Test team.
                // If the method is corrupt/not-loadable, we'll fall through to use the last loaded or any loadable method.
                // Either way, the corrupt file at least doesn't cause the app to crash.
                try
                {
                    IMethod loadedMethod = TryLoadMethod(methodNameFromCommandLine);
                    if (loadedMethod == null)
                    {
                        methodsToSkip.Add(methodNameFromCommandLine);
                    }
                    else
                    {
                        _logger.Info($"SelectDefaultMethod: using command line, method.Name={loadedMethod.Name}");
                        return loadedMethod;
                    }
                }
                catch (Exception e)
                {
                    // Ignore errors and continue, rather than crashing the app.
                    methodsToSkip.Add(methodNameFromCommandLine);
                    _logger.Warn($"Could not load method from command line: {methodNameFromCommandLine}", e);
                }
            }

            string lastMethod = _lastMethodAccessedRepository.LastMethodAccessed;
            if (!string.IsNullOrEmpty(lastMethod))
            {
                // If LastMethodAccessed is corrupt/not-loadable, we'll fall through to use any loadable method.
                try
                {
                    IMethod loadedMethod = TryLoadMethod(lastMethod);
                    if (loadedMethod == null)
                    {
                        methodsToSkip.Add(lastMethod);
                    }
                    else
                    {
                        _logger.Info($"SelectDefaultMethod: using last method accessed, method.Name={loadedMethod.Name}");
                        return loadedMethod;
                    }
                }
                catch (Exception e)
                {
                    // Ignore errors and continue, rather than crashing the app.
                    methodsToSkip.Add(lastMethod);
                    _logger.Warn($"Could not load last method accessed: {lastMethod}", e);
                }
            }

            // Last loaded/accessed not found or not loadable. Find the first loadable method.
            var loadableMethod = FindFirstLoadableMethod(methodsToSkip);
            if (loadableMethod != null)
            {
                return loadableMethod;
            }

            return null;
        }

        private IMethod FindFirstLoadableMethod(List<string> methodsToSkip)
        {
            // Select first method from all methods
            foreach (string methodName in _methodAndPlateInfoCache.GetAllMethodInfo()
                .Where(methodInfo => methodInfo.InstrumentType.IsInSameFamily(InstrumentConfiguration.Instrument))
                .Select(methodInfo => methodInfo.Name)
                .Except(methodsToSkip))
            {
                try
                {
                    IMethod loadedMethod = TryLoadMethod(methodName);
                    if (loadedMethod != null)
                    {
                        _logger.Info($"SelectDefaultMethod: using first loadable method, method.Name={loadedMethod.Name}");
                        return loadedMethod;
                    }
                }
                catch (Exception e)
                {
                    // Ignore errors and continue, rather than crashing the app.
                    _logger.Warn($"Could not load next method in list: {methodName}", e);
                }
            }

            return null;
        }

        // Try loading the method and also check whether the user is allowed to run the method.
        private IMethod TryLoadMethod(string methodName)
        {
            MethodValidationResult validationResult = _methodRepository.GetMethod(methodName, out IMethod method, false); //should never be NOT_FOUND since it should come from the file system
            if (!validationResult.IsLoadableMethod() || !_permissionsManager.CanRunMethod(methodName))
            {
                return null;
            }
            return method;
        }
    }
}
