/*
 * Runs one Python script on an IronPython engine built for that run, and holds the process-wide
 * abort flag that script code, file helpers and API requests check. The constructor opens the
 * script log and builds the engine and a fresh scope. It sets module search paths, publishes the
 * executor, helpers, logger, serial object, command object and custom variables as builtins, and
 * prepends the clr import lines. Run executes the script and maps the outcome to a
 * ScriptExecutionStatus. It always clears the abort flag, disconnects a connection the script
 * opened, and reports the final status. Abort, ClearAbort and ThrowIfAborted share _abortScript
 * under _lockObject.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.APIClient.Interfaces;
using IronPython.Compiler;
using IronPython.Hosting;
using IronPython.Runtime;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using Microsoft.Scripting.Hosting.Providers;
using Microsoft.Scripting.Runtime;
using Prism.Events;

namespace Taldarix.Scripting.Core
{
    public class ScriptExecutor
    {
        /// <summary>
        /// Set from successful Connect and Disconnect replies, so Run knows whether the command
        /// object needs disconnecting when the script ends.
        /// </summary>
        private bool _isConnected = false;
        /// <summary>
        /// Shared by every executor and by FileManager: Abort sets it, ThrowIfAborted reads it, and
        /// it is cleared at the start and end of each run.
        /// </summary>
        public static bool _abortScript;
        private static readonly ILogger _logger = LoggerManager.GetLogger();
        private static object _lockObject = new object();
        private ScriptEngine _scriptEngine;
        private ScriptScope _scriptScope;
        private ScriptSource _scriptSource;
        private string _scriptFilePath;
        /// <summary>
        /// Static, so the API client's log event is hooked only once per process, by the first
        /// executor constructed.
        /// </summary>
        private static bool _subscribedToCommandEvents;
        private ICommandsObject _commandsObject;
        private ScriptingHelpers _scriptingHelpers;
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Supplies extra builtins for each new executor; a null delegate or a null result adds
        /// nothing.
        /// </summary>
        public static GetCustomScriptVariables GetCustomScriptVariables { get; set; }

        /// <summary>
        /// Created for each execution of a script
        /// </summary>
        public ScriptExecutor(string source,
            string scriptFilePath,
            ICommandsObject commandsObject,
            ScriptingHelpers scriptingHelpers,
            IEventAggregator eventAggregator)
        {
            _commandsObject = commandsObject;
            _scriptingHelpers = scriptingHelpers;
            _eventAggregator = eventAggregator;

            _scriptFilePath = scriptFilePath;
          
            ScriptLogger.Instance.CreateFile(scriptFilePath);

            // Frames and FullFrames turn on IronPython's Python frame support, such as
            // sys._getframe, for the scripts.
            var dictionary = new Dictionary<string, object>();
            dictionary["Frames"] = true;
            dictionary["FullFrames"] = true;
            _scriptEngine = Python.CreateEngine(dictionary);

            // Scope created for each execution so that state variables do not carry from
            // any prior execution
            _scriptScope = _scriptEngine.CreateScope();

            // This allows us to compile the source
            var compilerOptions = (PythonCompilerOptions) _scriptEngine.GetCompilerOptions(_scriptScope);
            compilerOptions.ModuleName = "__main__";
            compilerOptions.Module |= ModuleOptions.Initialize;

            // Search paths are set, then builtins. SetCustomVariables runs after
            // SetStaticVariables, so a custom key with the same name, such as log, replaces the
            // static one.
            SetSearchPaths(scriptFilePath);

            SetStaticVariables();
            SetCustomVariables();
 
            _scriptSource = _scriptEngine.CreateScriptSourceFromString(DemandLoadIronPythonModulesLibrary(source));

            // In case the program crashes
            _commandsObject.AfterReply += CommandsObject_AfterReply;

        }

        /// <summary>
        /// Subscribed in the constructor, so Connect and Disconnect replies made while the script
        /// runs update _isConnected, which the finally block of Run reads.
        /// </summary>
        private void CommandsObject_AfterReply(object sender, Taldarix.SonoLab.APIClient.Interfaces.ReplyEventArgs e)
        {
            Trace.WriteLine($"ScriptExecutor AfterReply RequestType={e.Reply.RequestType} RequestResult={e.Reply.RequestResult} RequestResult={e.Reply.Message}");

            // Failed replies and other request types leave the state unchanged.
            if (e.Reply.RequestResult)
            {
                switch (e.Reply.RequestType)
                {
                    case "Connect":
                        Trace.WriteLine("ScriptExecutor _isConnected set to true");
                        _isConnected = true;
                        break;

                    case "Disconnect":
                        Trace.WriteLine("ScriptExecutor _isConnected set to false");
                        _isConnected = false;
                        break;
                }
            }
        }

        #region IronPython support

        /// <summary>
        ///   Load libraries for use by python scripting, you can load more libraries here
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private string DemandLoadIronPythonModulesLibrary(string source)
        {
            // Make sure that the iron python modules are loaded without the need for System:
            // Python 2.7 configuration for filename searching

            var currentDir = Directory.GetCurrentDirectory();

            var builder = new StringBuilder();
            builder.AppendLine("import clr");
            builder.AppendLine("clr.AddReferenceToFile(\"IronPython.Modules.dll\")");
            builder.Append(source);

            return builder.ToString();

        }
       
        #endregion

        #region Execution

        public void Run(Action<ScriptExecutionStatus> statusCallback)
        {
            var scriptExecutionStatus = ScriptExecutionStatus.Unknown;

            try
            {
                // Thread breakdown: GUI thread, any others register themselves with the stopwatch
                // helper class as they are created. Allows us to debug using thread name in debugger
                Thread.CurrentThread.Name = $"Script Executor ({Thread.CurrentThread.ManagedThreadId})";

                // Published inside the try block; once it is published, the finally block always
                // publishes ScriptEnded with the final status.
                _eventAggregator.GetEvent<ScriptStarting>().Publish(_scriptFilePath);

                // Ensure the state of the variable
                ClearAbort();

                statusCallback(ScriptExecutionStatus.Executing);

                _logger.Info($"SCRIPT STARTED *** {Path.GetFileName(_scriptFilePath)} ***");

                // Start after all ui created and visible
                var stopwatch = Stopwatch.StartNew();

                ScriptLogger.Instance.WriteLine( "Script started" );

                // Blocks this thread until the script finishes. An abort takes effect only when
                // script code, a file helper, an API request or an API log entry calls
                // ThrowIfAborted, whose exception leaves this call.
                _scriptSource.Execute(_scriptScope);
               
                ScriptLogger.Instance.WriteLine( "Script ended" );

                stopwatch.Stop();

                _logger.Info($"SUCCESS SCRIPT COMPLETE {stopwatch.Elapsed}");

                scriptExecutionStatus = ScriptExecutionStatus.Succeeded;
            }
            catch (SyntaxErrorException ex)
            {
                // The engine formats the syntax error, which is then logged and shown in a dialog,
                // and the run counts as Failed.
                var formattedSyntaxMessage = _scriptEngine.GetService<ExceptionOperations>().FormatException(ex);
                var message = $"SCRIPT SYNTAX EXCEPTION {formattedSyntaxMessage}";
                _logger.Error(message, ex);
                StaticDialogBoxManager.ShowMessage(message, "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                scriptExecutionStatus = ScriptExecutionStatus.Failed;
            }
            catch (SonoLabScriptAbortException)
            {
                ClearAbort();

                var message = $"Script aborted: {DateTime.Now.ToLongDateTimeString()}";
                _logger.Info(message);
                ScriptLogger.Instance.WriteLine( message );
                StaticDialogBoxManager.ShowMessage(message, "Script Aborted", MessageBoxButton.OK, MessageBoxImage.Information);
                scriptExecutionStatus = ScriptExecutionStatus.Aborted;
            }
            catch (IronPython.Runtime.Exceptions.SystemExitException)
            {
                // sys.exit is reported as SystemExit, without a dialog, rather than as a failure.
                var message = "Script: sys.exit called";
                _logger.Info(message);
                ScriptLogger.Instance.WriteLine(message);
                scriptExecutionStatus = ScriptExecutionStatus.SystemExit;

            }
            catch (Exception ex)
            {
                // Keep this to avoid crashing if IronPython engine crashes, need this to see if we
                // need to do something else to not crash the app
                // Processed by infrastructure, maybe will crash program if left unhandled depending on configuration
                var caption = "SCRIPT EXCEPTION";
                ScriptLogger.Instance.WriteLine("\n" + caption);
                ExceptionHandler.LogAndDisplayException(ex, _logger, caption);
                scriptExecutionStatus = ScriptExecutionStatus.Failed;
            }
            finally
            {
                // Clearing the flag after every outcome keeps a pending abort from stopping the
                // next run or the next FileManager call.
                ClearAbort();

                // Only a connection reported by a successful Connect reply on this executor's
                // command object is closed.
                if (_isConnected)
                {
                    _commandsObject.Disconnect();
                }
                _commandsObject.AfterReply -= CommandsObject_AfterReply;
                statusCallback(scriptExecutionStatus);
                _eventAggregator.GetEvent<ScriptEnded>().Publish(scriptExecutionStatus);
            }
        }
    
        public static bool Parse(string source, out string errorString)
        {
            var runtime = Python.CreateRuntime();
            var engine = Python.CreateEngine();
            errorString = null;
            try
            {
                // Builds a parser straight from the engine's language context, so the source is
                // parsed into a syntax tree but never compiled or run, and no builtins or search
                // paths are needed.
                var su = HostingHelpers.GetSourceUnit(engine.CreateScriptSourceFromString(source));
                var lc = HostingHelpers.GetLanguageContext(engine);
                var compilerContext = new CompilerContext(su, lc.GetCompilerOptions(), ErrorSink.Default);
                var parser = Parser.CreateParser(compilerContext, (PythonOptions) lc.Options);
                var ast = parser.ParseFile(true);
            }
            catch (Exception ex)
            {
                // Any parse failure gives false, with errorString holding the engine's formatted
                // message; on success errorString stays null.
                errorString = engine.GetService<ExceptionOperations>().FormatException(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// If aborted, this method will throw an exception rather than allowing the sleep to
        /// continue, should not be called from background threads but scrip execution thread. If
        /// library code uses a sleep, the library code will not sleep for as long, however will
        /// abort first without the version of the IronPython scripts with the nonblocking sleep
        /// that calls this method (bug in many of the legacy iron python runtime libraries that use
        /// the time.sleep).
        /// </summary>
        /// <param name="milliseconds"></param>
        public void Sleep(int milliseconds)
        {
            // Each ThrowIfAborted call pauses 20 ms, so Sleep(100) takes about 140 ms. An abort
            // raised during the sleep is thrown when the sleep ends.
            ThrowIfAborted();
            Thread.Sleep(milliseconds);
            ThrowIfAborted();
        }

        #endregion

        #region Script support functions

        /// <summary>
        /// Testable
        /// </summary>
        public static bool Abort()
        {
            _logger.Info("Enter ScriptExecutor.Abort");

            lock (_lockObject)
            {
                // Returns false while an abort is already pending, so only the first request
                // before the flag is cleared reports true.
                if (_abortScript)
                {
                    return false;
                }

                _abortScript = true;
                return true;
            }

        }

        public static void ClearAbort()
        {
            _logger.Info("Enter ScriptExecutor.ClearAbort");

            lock (_lockObject)
            {
                if (_abortScript)
                {
                    _abortScript = false;
                }
            }

        }

        /// <summary>
        /// Called periodically during script execution to determine if script should complete
        /// Also called during a sleep.  
        /// </summary>
        /// <param name="sleep">Nominal sleep in millisec</param>
        public static void ThrowIfAborted(int sleep = 20)
        {
            // The pause comes before the lock, so callers wait even when no abort is pending.
            // Passing 0, as Command_BeforeRequest does, keeps the check without the 20 ms delay.
            Thread.Sleep(sleep);
            lock (_lockObject)
            {
                if (_abortScript)
                {
                    _logger.Info("Throwing SonoLabScriptAbortException");
                    throw new SonoLabScriptAbortException();
                }
            }
        }

        /// <summary>
        /// Establishes the path to the IRonPython library runtime (as performed via another
        /// application)
        /// </summary>
        /// <param name="fileName"></param>
        private void SetSearchPaths(string fileName)
        {
            var paths = _scriptEngine.GetSearchPaths();

            // Not first time, editing an existing file, find the folder
            if (!string.IsNullOrEmpty(fileName))
            {
                // path is null when no directory can be taken from the file path, as for a root
                // path, and the scripts folder is used then.
                var path = Path.GetDirectoryName(_scriptFilePath);
                if (path == null)
                {
                    path = FileManager.ScriptsDir;
                }

                paths.Add(path);
            }

            // Get the path to the IronPython library runtime
            var pythonPaths = Environment.GetEnvironmentVariable("PYTHONPATH", EnvironmentVariableTarget.Machine);
            if (!string.IsNullOrEmpty(pythonPaths))
            {
                // Entries are separated by semicolons, and an entry whose folder does not exist is
                // skipped, so with two entries and one absent folder only one path is added.
                var split = pythonPaths.Split(';');
                foreach (var p in split)
                {
                    if (Directory.Exists(p))
                    {
                        paths.Add(p);
                    }
                }
            }

            var exeFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var ironpythonFolder = Path.Combine(exeFolder, "IronPython 3.4");
            var ironpythonLibFolder = Path.Combine(ironpythonFolder, "Lib");
            // The bundled Lib folder and its parent go last, so the script folder and PYTHONPATH
            // entries are searched first on import.
            paths.Add(ironpythonLibFolder);
            paths.Add(ironpythonFolder);
            _scriptEngine.SetSearchPaths(paths);
        }

        /// <summary>
        /// Builtins are visible from the main script and from every module it imports, without an
        /// import statement; context exposes this executor, so scripts can call context.Sleep.
        /// </summary>
        private void SetStaticVariables()
        {
            // At the global level allow scripts to see some variables
            Python.GetBuiltinModule(_scriptEngine).SetVariable("context", this);
            Python.GetBuiltinModule(_scriptEngine).SetVariable("helpers", _scriptingHelpers);
            Python.GetBuiltinModule(_scriptEngine).SetVariable("log", ScriptLogger.Instance);
            Python.GetBuiltinModule(_scriptEngine).SetVariable("serialIO", new SerialIO());

            SubscribeToAPIEvents();

            Python.GetBuiltinModule(_scriptEngine).SetVariable("sonoII", _commandsObject);
            // A copy of the previous - this solves the issue of warning the user that they need to upgrade to support multicenter only commands
            Python.GetBuiltinModule(_scriptEngine).SetVariable("api", _commandsObject);
        }

        private void SubscribeToAPIEvents()
        {
            _commandsObject.BeforeRequest += Command_BeforeRequest;
            if (!_subscribedToCommandEvents)
            {
                // Forwards API client log entries to this component's logger by level. Each entry
                // also checks for abort with the default 20 ms pause, so a script busy in API
                // calls stops at its next logged message.
                Taldarix.SonoLab.APIClient.Logger.LogEvent += (logType, msg, ex) =>
                {
                    switch (logType)
                    {
                        case Taldarix.SonoLab.APIClient.LogType.Error:
                            _logger.Error(msg, ex);
                            break;
                        case Taldarix.SonoLab.APIClient.LogType.Warn:
                            _logger.Warn(msg, ex);
                            break;
                        case Taldarix.SonoLab.APIClient.LogType.Info:
                            _logger.Info(msg, ex);
                            break;
                    }
                    ThrowIfAborted();
                };

                _subscribedToCommandEvents = true;
            }
        }

        private void Command_BeforeRequest(object sender, RequestEventArgs e)
        {
            // Checks before every API request without the usual pause, so an aborted script cannot
            // send another command.
            ThrowIfAborted(0);
        }

        private void SetCustomVariables()
        {
            // Invoked once per executor, so the objects registered through ScriptingCustomization
            // are set again for each run.
            var keyValues = GetCustomScriptVariables?.Invoke();
            if(keyValues!=null)
            foreach (var kv in keyValues)
            {
                Python.GetBuiltinModule(_scriptEngine).SetVariable(kv.Key, kv.Value);
            }
        }

        #endregion
    }
}
