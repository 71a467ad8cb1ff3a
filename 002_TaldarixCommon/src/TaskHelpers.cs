/*
 * Starts an action on the thread pool inside one of the ExceptionHandler wrappers and returns the
 * task. The first three methods pass the supplied logger with LogAction.Error.
 */
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using System;
using System.Threading.Tasks;

namespace Taldarix.Common
{
    public static class TaskHelpers
    {
        public static Task RunAndLogException(Action action, ILogger logger)
        {
            return Task.Run(() => ExceptionHandler.ExecuteAndLogException(action, logger, logAction: LogAction.Error));
        }

        /// <summary>
        /// The returned Task carries no result, so the bool returned by action is not available to
        /// the caller.
        /// </summary>
        public static Task RunAndLogException(Func<bool> action, ILogger logger)
        {
            return Task.Run(() => ExceptionHandler.ExecuteAndLogException(action, logger, logAction: LogAction.Error));
        }

        public static Task RunLogAndDisplayException(Action action, ILogger logger)
        {
            return Task.Run(() => ExceptionHandler.ExecuteLogAndDisplayException(action, logger, "SonoLab Error", logAction: LogAction.Error));
        }

        public static Task RunAndIgnoreAllExceptions(Action action)
        {
            return Task.Run(() => ExceptionHandler.ExecuteAndIgnoreAllExceptions(action));
        }
    }
}
