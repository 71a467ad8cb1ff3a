using System;
using System.Diagnostics.CodeAnalysis;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Prism.Commands;

namespace Taldarix.Common
{
    /// <summary>
    /// Helper class for DelegateCommands to catch exceptions.
    /// </summary>
    public static class DelegateCommandHelper
    {
        /// <summary>
        /// The logger
        /// </summary>
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Creates a new instance of a<see cref="DelegateCommand"/> with the and passes the <see cref="Action"/>
        /// and the <see cref="Func{TResult}"/> to System.Windows.Input.ICommand.Execute and System.Windows.Input.ICommand.CanExecute. 
        /// </summary>
        /// <param name="executeAction">An execute action wrapped in exception logging. </param>
        /// <param name="canExecuteFunction">A canexecute action wrapped in exception logging. </param>
        /// <param name="logger">The underlying ILogger to use when logging any exception encountered.</param>
        /// <param name="canExecuteDefaultIfException">True if canExecuteFunction should return true in the event that an exception occurs while executing; 
        /// false canExecuteFunction should return false in the event an exception occurs while excecuting.
        /// Defaults to false. </param>
        /// <returns>
        /// DelegateCommand
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Suppress FxCop warnings")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Suppress FxCop warnings")]
        public static DelegateCommand CreateWithLogException(Action executeAction, Func<bool> canExecuteFunction,
            ILogger logger, bool canExecuteDefaultIfException = false)
        {
            logger = logger ?? _logger;

            var newCommand = new DelegateCommand(
                    () => ExceptionHandler.ExecuteAndLogException(executeAction, logger),
                    () => ExceptionHandler.ExecuteAndLogException(canExecuteFunction, logger, resultIfException: canExecuteDefaultIfException));

            return newCommand;
        }

        /// <summary>
        /// Creates a new instance of a<see cref="DelegateCommand"/> with the <paramref name="executeAction"/> wrapped with exception logging 
        /// and passes the <paramref name="executeAction"/> to System.Windows.Input.ICommand.Execute.
        /// </summary>
        /// <param name="executeAction">The actions. </param>
        /// <param name="logger">The underlying ILogger to use when logging any exception encountered.</param>
        /// <returns>
        /// DelegateCommand
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Suppress FxCop warnings")]
        public static DelegateCommand CreateWithLogException(Action executeAction, ILogger logger)
        {
            logger = logger ?? _logger;
            var newCommand = new DelegateCommand(() => ExceptionHandler.ExecuteAndLogException(executeAction, logger));

            return newCommand;
        }

        /// <summary>
        /// Creates a new instance of a<see cref="DelegateCommand"/> with the and passes the <paramref name="executeAction"/> and
        /// the <paramref name="canExecuteFunction"/> to System.Windows.Input.ICommand.Execute and System.Windows.Input.ICommand.CanExecute. 
        /// </summary>
        /// <param name="executeAction">An execute action wrapped in exception logging and display of pop-up dialog. </param>
        /// <param name="canExecuteFunction">A canexecute action wrapped in exception logging and display of pop-up dialog. </param>
        /// <param name="logger">The underlying ILogger to use when logging any exception encountered.</param>
        /// <param name="canExecuteDefaultIfException">True if canExecuteFunction should return true in the event that an exception occurs while executing; 
        /// false canExecuteFunction should return false in the event an exception occurs while excecuting.
        /// Defaults to false. </param>
        /// <returns>
        /// DelegateCommand
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Suppress FxCop warnings")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Suppress FxCop warnings")]
        public static DelegateCommand CreateWithLogAndDisplayException(Action executeAction, Func<bool> canExecuteFunction,
            ILogger logger, bool canExecuteDefaultIfException = false)
        {
            logger = logger ?? _logger;

            var newCommand = new DelegateCommand(
                    () => ExceptionHandler.ExecuteLogAndDisplayException(executeAction, logger),
                    () => ExceptionHandler.ExecuteLogAndDisplayException(canExecuteFunction, logger, resultIfException: canExecuteDefaultIfException));

            return newCommand;
        }

        /// <summary>
        /// Creates a new instance of a<see cref="DelegateCommand"/> with the <paramref name="executeAction"/> wrapped with exception logging and display of pop-up dialog
        /// and passes the <paramref name="executeAction"/> to System.Windows.Input.ICommand.Execute.
        /// </summary>
        /// <param name="executeAction">The actions. </param>
        /// <param name="logger">The underlying ILogger to use when logging any exception encountered.</param>
        /// <returns>
        /// DelegateCommand
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Suppress FxCop warnings")]
        public static DelegateCommand CreateWithLogAndDisplayException(Action executeAction, ILogger logger)
        {
            logger = logger ?? _logger;
            var newCommand = new DelegateCommand(() => ExceptionHandler.ExecuteLogAndDisplayException(executeAction, logger));

            return newCommand;
        }
    }
}
