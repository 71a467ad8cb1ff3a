/*
 * Backs the script editor window. It keeps an observable list of script view models, and the
 * list's default collection view tracks the current script that most commands act on. Opening,
 * reloading, saving, renaming and deleting go through FileManager and the file system. Running
 * builds a fresh CommandsObject, ScriptingHelpers and ScriptExecutor on a worker task, opens a
 * PowerShell tail of the ScriptLogger file, and reports progress through UpdateStatus, which also
 * decides whether Run or Abort is enabled. When request logging is on, every API reply is copied
 * into the script log.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.APIClient;
using Taldarix.SonoLab.APIClient.Interfaces;
using Taldarix.Scripting.Core;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.IO;
using PubSubEvent = Prism.Events;

namespace Taldarix.Scripting.UI
{
	public class ScriptEditorViewModel : ViewModelBase, IScriptEditorViewModel
	{
		/// <summary>
		/// Passed to every ExceptionHandler call here, so failures in commands are logged rather
		/// than thrown to the UI.
		/// </summary>
		private static readonly ILogger _logger = LoggerManager.GetLogger();

		public const string PYTHON_FILTER = "*.py";
		public const string PYTHON_EXTENSION = ".py";

		/// <summary>
		/// Source list exposed as Scripts. The collection view over it holds the current item that
		/// GetCurrentScriptViewModel returns.
		/// </summary>
		ObservableCollection<ScriptViewModel> _scriptViewModels = new ObservableCollection<ScriptViewModel>();
		ICollectionView _iCollectionView;

		string _statusText;
		ICommandsObject _commandsObject;
		ScriptingHelpers _scriptingHelpers;
		/// <summary>
		/// Optional hook that receives each new ScriptExecutor before it runs. It stays null unless
		/// the second constructor supplies it.
		/// </summary>
		Action<ScriptExecutor> _scriptExecutorInitializer = null;
		/// <summary>
		/// Starts as Succeeded, so Run is enabled and Abort disabled before any run has happened.
		/// </summary>
		ScriptExecutionStatus _scriptExecutionStatus = ScriptExecutionStatus.Succeeded;

		/// <summary>
		/// IP address of instrument to connect to
		/// </summary>
		public string IPAddress { get; set; } = "127.0.0.1";

		/// <summary>
		/// Port of instrument IPC listener to connect to
		/// </summary>
		public ushort Port { get; set; } = 8100;

		/// <summary>
		/// Constructs a new instance of this class
		/// </summary>
		public ScriptEditorViewModel()
		{
			// The view must exist before LoadAllPythonScripts runs, because that method reads and
			// restores the view's current item.
			_iCollectionView = CollectionViewSource.GetDefaultView(_scriptViewModels);

			LoadAllPythonScripts();

			ParseCommand = new DelegateCommand(Execute_ParseAction);
			RunCommand = new DelegateCommand(Execute_RunAction, CanExecute_RunCommand);
			AbortCommand = new DelegateCommand(Execute_AbortAction, CanExecute_AbortCommand);
			OpenFileCommand = new DelegateCommand(Execute_OpenFileAction);
			ReloadFileCommand = new DelegateCommand(Execute_ReloadFileAction);
			SaveFileCommand = new DelegateCommand(Execute_SaveFileAction);
			SaveFileAsCommand = new DelegateCommand(Execute_SaveFileAsAction);
			NewScriptCommand = new DelegateCommand(Execute_NewScriptAction);
			AboutCommand = new DelegateCommand(Execute_AboutAction);
		}

		/// <summary>
		/// This() runs first, so scripts are already loaded and the commands built before the
		/// initializer is stored. The initializer is only used later, when a run starts.
		/// </summary>
		public ScriptEditorViewModel(Action<ScriptExecutor> scriptExecutorInitializer) : this()
		{
			_scriptExecutorInitializer = scriptExecutorInitializer;
		}

		/// <summary>
		/// Starts a separate PowerShell process that follows the current log file with Get-Content
		/// -Wait. Single quotes are doubled so the path stays inside the single-quoted literal,
		/// e.g. C:\it's.log becomes 'C:\it''s.log'. A null path is sent as an empty string.
		/// </summary>
		private void TailLogFile()
		{
			string logFilePath = ScriptLogger.Instance.LogFilePath;
			string args = "-Command Get-Content -Path '" + (logFilePath ?? "").Replace("'", "''") + "' -Wait";
			System.Diagnostics.Process.Start("powershell", args);
		}

		private ScriptViewModel GetCurrentScriptViewModel()
		{
			// Gives null when the view has no current item. Reload, parse and run check for that
			// and stop early.
			return (ScriptViewModel)_iCollectionView.CurrentItem;
		}

		/// <summary>
		/// Matches Name exactly and case-sensitively, and takes the first hit. It moves the view
		/// only on a match, and gives null without moving when nothing matches.
		/// </summary>
		private ScriptViewModel SetCurrent(string name)
		{
			foreach (var s in _scriptViewModels)
			{
				if (s.Name == name)
				{
					_iCollectionView.MoveCurrentTo(s);
					return s;
				}
			}
			return null;
		}

		/// <summary>
		/// Passed to ScriptExecutor.Run as its status callback and also called from the worker task
		/// on failure, so it can run off the UI thread. Raising CanExecuteChanged on both commands
		/// makes Run and Abort swap enabled state.
		/// </summary>
		private void UpdateStatus(ScriptExecutionStatus status)
		{
			_scriptExecutionStatus = status;
			StatusText = _scriptExecutionStatus.ToString();
			RunCommand.RaiseCanExecuteChanged();
			AbortCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Joins with no separator, e.g. ["a", "b"] gives "ab".
		/// </summary>
		string ArgsToString(string[] args)
		{
			return string.Join("", args);
		}

		/// <summary>
		/// Subscribed to AfterReply on each run's CommandsObject. It logs only when the latest
		/// ScriptingHelpers exists and has WriteRequestsToLog set. Each field is a separate
		/// WriteLine, so ScriptLogger appends its own time stamp to every line as well as to the
		/// dashed header.
		/// </summary>
		private void ReplyEventHandler(object sender, ReplyEventArgs e)
		{
			if (_scriptingHelpers != null && _scriptingHelpers.WriteRequestsToLog)
			{
				//Log request and reply
				Reply reply = e.Reply;
				// Each argument is quoted and then comma-joined, e.g. args a and b give "a", "b".
				string replyArgs = string.Join(", ", reply.Args.Select(a => $"\"{a}\""));

				Request request = e.Request;
				string requestArgs = string.Join(", ", request.Args.Select(a => $"\"{a}\""));

				ScriptLogger.Instance.WriteLine($"----- {DateTime.Now.ToLongDateTimeString()} -----");
				ScriptLogger.Instance.WriteLine($"RequestType: {request.RequestType}");
				ScriptLogger.Instance.WriteLine($"RequestArgs: {requestArgs}");
				ScriptLogger.Instance.WriteLine($"RequestResult: {reply.RequestResult}");
				ScriptLogger.Instance.WriteLine($"StatusCode: {reply.StatusCode}");
				ScriptLogger.Instance.WriteLine($"RequestId: {reply.RequestId}");
				ScriptLogger.Instance.WriteLine($"Message: {reply.Message}");
				ScriptLogger.Instance.WriteLine($"ReplyArgs: {replyArgs}");
				ScriptLogger.Instance.WriteLine($"DeviceStatus.Name: {reply.DeviceStatus.Name}");
				ScriptLogger.Instance.WriteLine($"DeviceStatus.IsConnected: {reply.DeviceStatus.IsConnected}");
				ScriptLogger.Instance.WriteLine($"DeviceStatus.IsHomed: {reply.DeviceStatus.IsHomed}");
				ScriptLogger.Instance.WriteLine($"DeviceStatus.CurrentMethod: {reply.DeviceStatus.CurrentMethod}");
				ScriptLogger.Instance.WriteLine($"DeviceStatus.MethodState: {reply.DeviceStatus.MethodStateText}");
				ScriptLogger.Instance.WriteLine($"DeviceStatus.MethodFailureInfo: {reply.DeviceStatus.MethodFailureInfo}");
				ScriptLogger.Instance.WriteLine($"DeviceStatus.CurrentBathTemp: {reply.DeviceStatus.CurrentBathTemp}");
				ScriptLogger.Instance.WriteLine($"DeviceStatus.WaterState: {reply.DeviceStatus.WaterStateText}");
			}
		}

		/// <summary>
		/// Tuples are passed in the same name, source, full path order that OpenScript uses when it
		/// builds a ScriptViewModel.
		/// </summary>
		private void LoadAllPythonScripts()
		{
			// Taken before Clear, because clearing the list drops the view's current item.
			var current = GetCurrentScriptViewModel();

			_scriptViewModels.Clear();

			List<Tuple<string, string, string>> scripts = FileManager.GetScripts(PYTHON_FILTER);

			foreach (Tuple<string, string, string> script in scripts)
			{
				var sVM = new ScriptViewModel(script.Item1, script.Item2, script.Item3, this);
				_scriptViewModels.Add(sVM);
			}
			if (current != null)
			{
				// FullPath is compared exactly here. SingleOrDefault throws if two loaded entries
				// share a path.
				var sVM = _scriptViewModels.SingleOrDefault(svm => svm.FullPath == current.FullPath);
				if (sVM != null)
				{
					_iCollectionView.MoveCurrentTo(sVM);
				}
			}
		}





		public string StatusText
		{
			get { return _statusText; }
			set
			{
				_statusText = value;
				RaisePropertyChanged("StatusText");
			}
		}

		public IEnumerable<ScriptViewModel> Scripts
		{
			get { return _scriptViewModels; }
		}

		public ICommand AddCommand { get; private set; }

		public DelegateCommand ParseCommand { get; private set; }

		public DelegateCommand RunCommand { get; private set; }

		public DelegateCommand AbortCommand { get; private set; }

		public DelegateCommand OpenFileCommand { get; private set; }

		public DelegateCommand ReloadFileCommand { get; private set; }

		public DelegateCommand SaveFileCommand { get; private set; }

		public DelegateCommand SaveFileAsCommand { get; private set; }

		public DelegateCommand NewScriptCommand { get; private set; }

		public DelegateCommand CommentCommand { get; private set; }

		public DelegateCommand UncommentCommand { get; private set; }

		public DelegateCommand AboutCommand { get; private set; }

		public DelegateCommand<string> RenameScriptCommand { get; private set; }

		private void Execute_OpenFileAction()
		{
			ExceptionHandler.ExecuteLogAndDisplayException(() =>
			{
				// Multiselect lets one dialog open several files. Each goes through OpenScript in
				// turn, so the last one ends up selected.
				var ofd = new Microsoft.Win32.OpenFileDialog() { CheckFileExists = true, Filter = "Python Files (.py)|*.py|All Files (*.*)|*.*", DefaultExt = $"{PYTHON_EXTENSION}", Multiselect = true, InitialDirectory = FileManager.ScriptsDir };
				if (ofd?.ShowDialog() == true)
				{
					foreach (var filePath in ofd.FileNames)
					{
						OpenScript(filePath);
					}
				}
			}, _logger);
		}

		/// <summary>
		/// The folder of the opened file becomes FileManager.ScriptsDir, which later dialogs use as
		/// their starting folder.
		/// </summary>
		private void OpenScript(string filePath)
		{
			string scriptName = Path.GetFileName(filePath);
			string scriptCode = FileManager.GetScriptSource(filePath);

			FileManager.ScriptsDir = Path.GetDirectoryName(filePath);

			// A path already in the list, compared ignoring case, is selected and reloaded from
			// disk instead of being added twice. That reload may ask about unsaved edits.
			var scriptView = _scriptViewModels.SingleOrDefault(svm => svm.FullPath.CaseInsensitiveEquals(filePath));
			if (scriptView == null)
			{
				scriptView = new ScriptViewModel(scriptName, scriptCode, filePath, this);
				_scriptViewModels.Add(scriptView);
				SelectScript(scriptView);
			}
			else
			{
				SelectScript(scriptView);
				ReloadCurrentScript();
			}
		}

		private void SelectScript(ScriptViewModel viewModel)
		{
			_iCollectionView.MoveCurrentTo(viewModel);
		}

		public void Execute_ReloadFileAction()
		{
			ExceptionHandler.ExecuteLogAndDisplayException(() =>
			{
				var scriptView = GetCurrentScriptViewModel();
				if (scriptView == null)
					return;

				// Only an explicit Yes discards unsaved edits. No and Cancel both leave the script
				// as it is.
				if (scriptView.IsDirty)
				{
					MessageBoxResult result = StaticDialogBoxManager.ShowMessage("Re-loading this file will overwrite changes to this script.", "Script in memory has unsaved changes", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
					if (result != MessageBoxResult.Yes)
						return;
				}
				var scriptCode = File.ReadAllText(scriptView.FullPath);
				scriptView.Script = scriptCode;
				scriptView.IsDirty = false;
			}, _logger);
		}

		private void Execute_SaveFileAction()
		{
			ExceptionHandler.ExecuteLogAndDisplayException(() => { SaveFile(); }, _logger);
		}

		/// <summary>
		/// Used by Save, by Save As when the chosen path is the same file, and by Run for a dirty
		/// script. IsDirty is cleared only after FileSave returns.
		/// </summary>
		private void SaveFile()
		{
			var scriptView = GetCurrentScriptViewModel();
			FileManager.FileSave(scriptView.FullPath, scriptView.Script);
			scriptView.IsDirty = false;
		}

		private void Execute_SaveFileAsAction()
		{
			ExceptionHandler.ExecuteLogAndDisplayException(() =>
			{
				var scriptView = GetCurrentScriptViewModel();
				var sfd = new Microsoft.Win32.SaveFileDialog();
				sfd.Title = "Save script as";
				sfd.Filter = "Python Files (.py)|*.py";
				sfd.InitialDirectory = FileManager.ScriptsDir;

				bool? dialogResult = sfd.ShowDialog();
				if (dialogResult == true)
				{
					string fileName = sfd.FileName;
					// Choosing the current file's own path, ignoring case, is just a plain save.
					if (fileName.CaseInsensitiveEquals(scriptView.FullPath))
					{
						SaveFile();
					}
					else
					{
						// The copy is written and then opened as its own entry, which becomes
						// current. The original entry keeps its path and dirty flag.
						FileManager.FileSaveAs(fileName, scriptView.Script);
						OpenScript(fileName);
					}
				}
			}, _logger);
		}

		private void Execute_ParseAction()
		{
			ExceptionHandler.ExecuteLogAndDisplayException(() =>
			{
				ScriptViewModel scriptView = GetCurrentScriptViewModel();
				if (scriptView == null)
				{
					StatusText = "Nothing to parse";
					return;
				}

				// Only checks the text through ScriptExecutor.Parse without running it. On failure
				// the parser's message is shown in a dialog.
				if (ScriptExecutor.Parse(scriptView.Script, out string message))
				{
					StatusText = "Parse succeeded";
				}
				else
				{
					StatusText = "Parse failed";
					StaticDialogBoxManager.ShowMessage(message, "PARSE", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				}
			}, _logger);
		}

		/// <summary>
		/// The outer handler covers the synchronous part on the UI thread. The worker task has its
		/// own handler, and when that handler reports failure the status becomes Failed, so Run is
		/// enabled again.
		/// </summary>
		private void Execute_RunAction()
		{
			ExceptionHandler.ExecuteLogAndDisplayException(() =>
			{
				var scriptView = GetCurrentScriptViewModel();
				if (scriptView == null)
					return;

				UILogger.LogValue(UICommand.Scripting_RunScript, scriptView.FullPath);

				// Marked as executing here, on the UI thread, so Run is disabled before the background run starts
				UpdateStatus(ScriptExecutionStatus.Executing);
				Task.Run(() =>
				{
					if (!ExceptionHandler.ExecuteLogAndDisplayException(() =>
					{
						// Saving first makes the file on disk match the text handed to the
						// executor.
						if (scriptView.IsDirty)
						{
							SaveFile();
						}
						var directory = Path.GetDirectoryName(scriptView.FullPath);

						// start script with clean slate
						ScriptExecutor.ClearAbort();

						// create command object
						_commandsObject = new SonoLab.APIClient.CommandsObject();
						// Every run gets a new CommandsObject and ScriptingHelpers, so the reply
						// handler is attached only to this run's object, and ReplyEventHandler's
						// logging check follows the latest helpers.
						_commandsObject.MultipleRequestsPerConnection = InstrumentConfiguration.Scripting_API_MultipleRequestsPerConnection;
						_commandsObject.AfterReply += ReplyEventHandler;
						_commandsObject.IPAddress = IPAddress;
						_commandsObject.Port = Port;

						// create our scripting helpers
						_scriptingHelpers = new ScriptingHelpers(_commandsObject);

						// create executor
						var scriptExecutor = new ScriptExecutor(scriptView.Script, scriptView.FullPath, _commandsObject, _scriptingHelpers, _eventAggregator);

						// allow controlling the exection
						_scriptExecutorInitializer?.Invoke(scriptExecutor);

						// Reads ScriptLogger.LogFilePath at this moment, before Run starts.
						TailLogFile();

						// Run receives UpdateStatus and reports later status changes through it.
						scriptExecutor.Run(UpdateStatus);
					}, _logger))
						UpdateStatus(ScriptExecutionStatus.Failed);
				});
			}, _logger);
		}

		private void Execute_NewScriptAction()
		{
			ExceptionHandler.ExecuteLogAndDisplayException(() =>
			{
				// The tuple from CreateNewScript is read in the same name, source, path order, and
				// the new entry becomes current.
				var fileDetails = FileManager.CreateNewScript();
				var scriptView = new ScriptViewModel(fileDetails.Item1, fileDetails.Item2, fileDetails.Item3, this);
				_scriptViewModels.Add(scriptView);
				_iCollectionView.MoveCurrentTo(scriptView);
			}, _logger);
		}

		private void Execute_AboutAction()
		{
			ExceptionHandler.ExecuteLogAndDisplayException(() =>
			{
				// Show version info.
				StaticDialogBoxManager.ShowMessage("Version: " + Standards.Instance.FullVersionNumber,
					"About SonoLab Scripter", MessageBoxButton.OK, MessageBoxImage.Information);
			}, _logger);
		}

		/// <summary>
		/// Run and Abort are exact opposites: Run is enabled in every status except Executing, and
		/// Abort only in Executing.
		/// </summary>
		private bool CanExecute_RunCommand()
		{
			return _scriptExecutionStatus != ScriptExecutionStatus.Executing;
		}

		private void Execute_AbortAction()
		{
			// Switch to main thread because otherwise Exception when sending reply:
			// "The calling thread cannot access this object because a different thread owns it."
			Application.Current.Dispatcher.InvokeAsync(() =>
			{
				return ExceptionHandler.ExecuteLogAndDisplayException(() =>
				{
					return ScriptExecutor.Abort();
				}, _logger, false);
			});
		}

		private bool CanExecute_AbortCommand()
		{
			return _scriptExecutionStatus == ScriptExecutionStatus.Executing;
		}





		/// <summary>
		/// The dialog view model starts with the current name, and nothing happens if the name
		/// comes back unchanged. Examples: "test" becomes "test.py", "test.txt" becomes
		/// "test.txt.py", "A.PY" becomes "A.PY.py" because the extension check is case-sensitive,
		/// and ".py" is refused because the part before the extension is empty.
		/// </summary>
		public void RenameScript(string scriptName)
		{
			var scriptView = SetCurrent(scriptName);

			var vm = new RenameViewModel(scriptView.Name);
			StaticDialogBoxManager.ShowDialog(vm);
			if (vm.FileName != scriptView.Name)
			{
				string fileName = vm.FileName;
				string filenameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
				string fileExtension = Path.GetExtension(fileName);
				if (!String.IsNullOrEmpty(fileName) && !String.IsNullOrEmpty(filenameWithoutExtension))
				{
					if (fileExtension != PYTHON_EXTENSION)
					{
						fileName += PYTHON_EXTENSION;
					}
					string newFullPath = Path.Combine(Path.GetDirectoryName(scriptView.FullPath), fileName);
					// An existing file at the target path blocks the rename and leaves everything
					// unchanged.
					if (File.Exists(newFullPath))
					{
						StaticDialogBoxManager.ShowMessage("Duplicate file", "File already exists\nChoose another name", MessageBoxButton.OK, MessageBoxImage.Information);
						return;
					}
					// The entry's Name and FullPath change only after File.Move returns, so a
					// failed move leaves the entry pointing at the old file.
					File.Move(scriptView.FullPath, newFullPath);
					scriptView.Name = fileName;
					scriptView.FullPath = newFullPath;
				}
				else
				{
					StaticDialogBoxManager.ShowMessage("Invalid file name", "Required part of file name was blank or extension wasn't '.py'", MessageBoxButton.OK, MessageBoxImage.Warning);
				}
			}
		}

		/// <summary>
		/// Stepping the view back first means the entry before the removed one becomes current. The
		/// file stays on disk.
		/// </summary>
		public void CloseScript(string scriptName)
		{
			var scriptView = SetCurrent(scriptName);
			_iCollectionView.MoveCurrentToPrevious();
			_scriptViewModels.Remove(scriptView);
		}

		/// <summary>
		/// FileRemove runs before the entry is removed, so if it throws, the entry stays in the
		/// list.
		/// </summary>
		public void DeleteScript(string scriptName)
		{
			var scriptView = SetCurrent(scriptName);

			FileManager.FileRemove(scriptView.FullPath);

			_iCollectionView.MoveCurrentToPrevious();
			_scriptViewModels.Remove(scriptView);
		}

		/// <summary>
		/// Same prompt-then-read steps as the reload command but with no exception handler, so
		/// errors reach the caller. OpenScript calls it from inside the Open command's handler.
		/// </summary>
		public void ReloadCurrentScript()
		{
			var scriptView = GetCurrentScriptViewModel();
			if (scriptView == null)
				return;

			if (scriptView.IsDirty)
			{
				MessageBoxResult result = StaticDialogBoxManager.ShowMessage("Re-loading this file will overwrite changes to this script.", "Script in memory has unsaved changes", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
				if (result != MessageBoxResult.Yes)
					return;
			}
			var scriptCode = File.ReadAllText(scriptView.FullPath);
			scriptView.Script = scriptCode;
			scriptView.IsDirty = false;
		}

		public IInstrument Instrument
		{
			get; set;
		}
	}
}
