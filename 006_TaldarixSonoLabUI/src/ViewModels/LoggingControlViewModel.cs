using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using Prism.Commands;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.Service;
using Taldarix.SonoLab.UI.Utilities;

namespace Taldarix.SonoLab.UI.ViewModels
{
  /// <summary>
  /// View model class for the core logging control.<para />
  /// This utility will enable to log arbitrary message, from an MRU
  /// with a rotating MRU displayed by pressing the UP/DOWN keys.  Messages
  /// can be sent to main or named log files.
  /// </summary>
  public class LoggingControlViewModel : ViewModelBase
  {
    #region Members

    private const int MAX_MRU = 10;
    private const int MAX_LOG_LINE_LENGTH = 256;
    private const string ALL_LOG_FILES = "ALL LOGS";

    private static readonly ILogger _logger = Taldarix.Common.LoggerManager.GetLogger();

    private List<string> _textMRU = new List<string>();         // Model

    private ContextMenu _MRUMenu = null; // View Model
    private ObservableCollection<string> _mruLoggings = new ObservableCollection<string>(); // View Model, no model as stores between runs
    private string _textToLog = string.Empty;

    private List<string> _logFiles = new List<string>();
    private string _namedLogFileSelected = ALL_LOG_FILES;
    private bool _isMainLogFileSelected = true;
    private int _indexOfLevelSelectedForMessage = -1;
    private string _logLevelSelectedForMessage = "Info";
    private List<string> _availableLogLevels = new List<string>();
    #endregion Members

    #region Constructor

    /// <summary>
    /// Constructs the LoggingControlViewModel
    /// </summary>
    public LoggingControlViewModel()
    {
      LogTextCommand = DelegateCommandHelper.CreateWithLogException(Exec_LogText, CanExec_LogText, _logger);
      FillInTextToLogCommand = new DelegateCommand<MenuItem>(Exec_FillInTextToLogCommand);

      UpdateLogFileList();
    }

    #endregion Constructor

    #region Properties

    /// <summary>
    /// Gets or sets the log level.
    /// </summary>
    public log4NetLogLevel LogLevel { get; set; } = log4NetLogLevel.Info;

    // These could be bound in XAML to LogLevel if we had converters...

    /// <summary>
    /// Gets or sets whether the logging level of the program is 'Debug' or not.
    /// </summary>
    public bool IsLogLevelDebug
    {
      get
      {
        return LogLevel == log4NetLogLevel.Debug;
      }
      set
      {
        if (value == true)
        {
          LogLevel = log4NetLogLevel.Debug;
        }
      }
    }

    /// <summary>
    /// Gets or sets whether the logging level of the program is 'Info' or not.
    /// </summary>
    public bool IsLogLevelInfo
    {
      get
      {
        return LogLevel == log4NetLogLevel.Info;
      }
      set
      {
        if (value == true)
        {
          LogLevel = log4NetLogLevel.Info;
        }
      }
    }

    /// <summary>
    /// Gets or sets whether the logging level of the program is 'Warn' or not.
    /// </summary>
    public bool IsLogLevelWarning
    {
      get
      {
        return LogLevel == log4NetLogLevel.Warning;
      }
      set
      {
        if (value == true)
        {
          LogLevel = log4NetLogLevel.Warning;
        }
      }
    }

    /// <summary>
    /// Gets or sets whether the logging level of the program is 'Error' or not.
    /// </summary>
    public bool IsLogLevelError
    {
      get
      {
        return LogLevel == log4NetLogLevel.Error;
      }
      set
      {
        if (value == true)
        {
          LogLevel = log4NetLogLevel.Error;
        }
      }
    }

    /// <summary>
    /// Gets or sets whether the logging level of the program is 'Fatal' or not.
    /// </summary>
    public bool IsLogLevelFatal
    {
      get
      {
        return LogLevel == log4NetLogLevel.Fatal;
      }
      set
      {
        if (value == true)
        {
          LogLevel = log4NetLogLevel.Fatal;
        }
      }
    }
    #region MRU

    /// <summary>
    /// Gets the MRU list of item entered in logging window.
    /// </summary>
    public ObservableCollection<string> MRU
    {
      get { return _mruLoggings; }
    }

    /// <summary>
    /// Adds an item to the MRU (will trim off the end if more than the max item count).<para />
    /// Will also update the MRU menu (so that it's always sync'd whenever the list is updated, whatever it takes)..
    /// </summary>
    public void AddTextToMRU()
    {
      if (_mruLoggings.Contains(TextToLog)) return;

      if (_mruLoggings.Count == MAX_MRU)
      {
        _mruLoggings.RemoveAt(0);
      }
      _mruLoggings.Add(TextToLog);
      RaisePropertyChanged("MRU");

      UpdateMRUMenu();
    }

    /// <summary>
    /// Updates the MRU Menu.<para />
    /// </summary>
    private void UpdateMRUMenu()
    {
      _MRUMenu = null; // Forces recreating the Menu (as saves creating it if we never get the MRUMenu, but still creating it if we add items to the MRU)

      RaisePropertyChanged("MRUMenu");
    }

    /// <summary>
    /// Gets the MRUMenu.<para />
    /// </summary>
    public ContextMenu MRUMenu
    {
      get
      {
        if (_mruLoggings.Count == 0) return null;  // Nothing, for now...

        if (_MRUMenu != null) return _MRUMenu;

        _MRUMenu = new ContextMenu();
        _MRUMenu.IsEnabled = true;

        // Always Cut/Copy/Paste first
        _MRUMenu.Items.Add(ApplicationCommands.Cut);
        _MRUMenu.Items.Add(ApplicationCommands.Copy);
        _MRUMenu.Items.Add(ApplicationCommands.Paste);

        _MRUMenu.Items.Add(new Separator());

        foreach (var mruElement in _mruLoggings)
        {
          MenuItem item = new MenuItem();
          item.Command = FillInTextToLogCommand;
          item.CommandParameter = item;
          item.Header = mruElement;

          _MRUMenu.Items.Add(item);
        }

        return _MRUMenu;
      }
    }

    /// <summary>
    /// Gets/Sets the text to log.
    /// </summary>
    public string TextToLog
    {
      get { return _textToLog; }
      set
      {
        _textToLog = value.Length < MAX_LOG_LINE_LENGTH ? value : value.Substring(0, MAX_LOG_LINE_LENGTH);

        LogTextCommand.RaiseCanExecuteChanged();

        RaisePropertyChanged("TextToLog");
      }
    }

    #endregion MRU

    #region Log files

    /// <summary>
    /// Gets the Main Log Log File to use (one that's currently in use)
    /// </summary>
    private string MainLogFile
    {
        get
        {
            var version = Assembly.GetEntryAssembly().GetName().Version;

            var major = version.Major.ToString();
            var minor = version.Minor.ToString();
            switch (minor)
            {
                // Can make it more generic, in case this gets used on projects with different major, or in case we have 5.0, 5.1...
                case "0":
                case "1":
                case "2":
                    return "SonoLab_" + major + "_" + minor + ".log";
                default:
                    return ALL_LOG_FILES;
            }
        }
    }

    /// <summary>
    /// Gets the Error Log file to use (one that's currently in use)
    /// </summary>
    private string ErrorLogFile
    {
        get
        {
            var version = Assembly.GetEntryAssembly().GetName().Version;

            var major = version.Major.ToString();
            var minor = version.Minor.ToString();
            switch (minor)
            {
                // Can make it more generic, in case this gets used on projects with different major, or in case we have 5.0, 5.1...
                case "0":
                case "1":
                case "2":
                    return "SonoLab_" + major + "_" + minor + "-Errors.log";
                default:
                    return ALL_LOG_FILES;
            }
        }
    }

    /// <summary>
    /// Updates the list of log files
    /// </summary>
    private void UpdateLogFileList()
    {
      _logFiles = new List<string>();
    }

    /// <summary>
    /// Gets the list of NamedLogFiles.<para />
    /// </summary>
    public List<string> NamedLogFiles
    {
      get
      {
        if (_logFiles.Count == 0)
        {
          UpdateLogFileList();
        }

        return _logFiles;
      }
    }

    /// <summary>
    /// Gets/Sets the NamedLogFile Selected.<para />
    /// </summary>
    public string NamedLogFileSelected
    {
      get { return _namedLogFileSelected; }
      set
      {
        SetProperty(ref _namedLogFileSelected, value);

        // Refresh available loglevels
        RaisePropertyChanged("AvailableLogLevels");

        // Update the index selected : unlike log files, if a log level stops being available, no item is selected, but this becomes a requirement for being able to log
        if (AvailableLogLevels.Count == 0)
        {
          IndexOfLevelSelectedForMessage = -1;
        }
        else
        {
          if (!AvailableLogLevels.Contains(LogLevelSelectedForMessage))  // Should always default to Info when available
          {
            LogLevelSelectedForMessage = AvailableLogLevels[0];
          }
          IndexOfLevelSelectedForMessage = AvailableLogLevels.IndexOf(LogLevelSelectedForMessage);
        }
      }
    }

    /// <summary>
    /// Gets/Sets whether the main log file is selected as a destination for the message (Default for logging).
    /// </summary>
    public bool IsMainLogFileSelected
    {
      get { return _isMainLogFileSelected; }
      set
      {
        SetProperty(ref _isMainLogFileSelected, value);
      }
    }

    /// <summary>
    /// Gets/Sets the index within the available log levels of the destination chosen for the message to log.
    /// </summary>
    public int IndexOfLevelSelectedForMessage
    {
      get
      {
        if (!AvailableLogLevels.Contains(LogLevelSelectedForMessage))  // Should always default to Info when available
        {
          LogLevelSelectedForMessage = AvailableLogLevels[0];
        }
        _indexOfLevelSelectedForMessage = AvailableLogLevels.IndexOf(LogLevelSelectedForMessage);
        return _indexOfLevelSelectedForMessage;
      }
      set
      {
        SetProperty(ref _indexOfLevelSelectedForMessage, value);

        LogLevelSelectedForMessage = _indexOfLevelSelectedForMessage == -1 ? "Info" : AvailableLogLevels[_indexOfLevelSelectedForMessage];
      }
    }

    /// <summary>
    /// Gets/Sets the log level chosen for the message to log.
    /// </summary>
    public string LogLevelSelectedForMessage
    {
      get
      {
        return _logLevelSelectedForMessage;
      }
      set
      {
        _logLevelSelectedForMessage = value;
      }
    }

    public List<string> AvailableLogLevels
    {
      get
      {
        if (_availableLogLevels.Count == 0)
        {
          _availableLogLevels.Add("Fatal");
          _availableLogLevels.Add("Error");
          _availableLogLevels.Add("Warn");
          _availableLogLevels.Add("Info");
          _availableLogLevels.Add("Debug");
        }
        return _availableLogLevels;
      }
    }

    #endregion Log files

    #endregion Properties

    #region Commands

    /// <summary>
    /// Gets the log text command.
    /// </summary>
    public DelegateCommand LogTextCommand
    {
      get; private set;
    }

    private void LogText(log4NetLogLevel level, string textToLog = "")
    {
      switch (level)
      {
        case log4NetLogLevel.Debug:
          _logger.Debug(textToLog);
          break;
        case log4NetLogLevel.Fatal:
          _logger.Fatal(textToLog);
          break;
        case log4NetLogLevel.Error:
          _logger.Error(textToLog);
          break;
        case log4NetLogLevel.Warning:
          _logger.Warn(textToLog);
          break;
        default:
          _logger.Info(textToLog);
          break;
      }
    }

    private log4NetLogLevel GetLevelToLog()
    {
      switch (LogLevelSelectedForMessage)
      {
        case "Debug":
          return log4NetLogLevel.Debug;
        case "Fatal":
          return log4NetLogLevel.Fatal;
        case "Error":
          return log4NetLogLevel.Error;
        case "Warn":
          return log4NetLogLevel.Warning;
        default:
          return log4NetLogLevel.Info;
      }
    }

    /// <summary>
    /// Executes the LogText command.
    /// </summary>
    public void Exec_LogText()
    {
      LogText(GetLevelToLog(), TextToLog);

      AddTextToMRU();

      _textToLog = string.Empty;
      RaisePropertyChanged("TextToLog");
    }

    /// <summary>
    /// Can execute the LogText command.
    /// </summary>
    /// <returns></returns>
    public bool CanExec_LogText()
    {
      return !string.IsNullOrEmpty(TextToLog);
    }

    /// <summary>
    /// Gets the command to fill in the text to log.
    /// </summary>
    public DelegateCommand<MenuItem> FillInTextToLogCommand
    {
      get;
    }

    /// <summary>
    /// Executes the fill in text to log command.
    /// </summary>
    /// <param name="item">Menu item.</param>
    private void Exec_FillInTextToLogCommand(MenuItem item)
    {
      ExceptionHandler.ExecuteAndLogException(() =>
      {
        if (item != null)
        {
          TextToLog = item.Header.ToString();
          if (((ContextMenu)item.Parent).PlacementTarget is TextBox)
          {
            ((TextBox)((ContextMenu)item.Parent).PlacementTarget).Select(((TextBox)((ContextMenu)item.Parent).PlacementTarget).Text.Length, 0);
          }
        }
      }, _logger);
    }

    #endregion Commands
  }
}
