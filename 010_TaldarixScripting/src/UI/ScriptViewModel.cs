/*
 * Holds the state behind one script editor tab and passes tab actions to a parent editor.
 * Construction fills the text with default import lines through the Script setter. The
 * four-argument constructor then overwrites name, text and path and clears the edited flag last.
 * Display options are rebuilt as a whole object whenever the special-character switch changes.
 * Rename, close, delete and reload commands forward to the parent and do nothing when no parent
 * was given.
 */
using System.Diagnostics;
using System.Linq;
using System.Text;
using ICSharpCode.AvalonEdit;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.Scripting.Core;
using Prism.Commands;

namespace Taldarix.Scripting.UI
{
    /// <summary>
    /// Every setter raises a change notification under the property's own name, so bound views
    /// follow each assignment.
    /// </summary>
    public class ScriptViewModel : ViewModelBase
    {
        private string _name;
        private bool _isReadOnly;
        private bool _isDirty;
        private string _script;
        private string _fullpath;
        private bool _showSpecialCharacters = false;
        private TextEditorOptions _options = new TextEditorOptions();
        /// <summary>
        /// May be null; each command handler checks it before forwarding.
        /// </summary>
        private readonly IScriptEditorViewModel _scriptEditorViewModel = null;

        public ScriptViewModel(IScriptEditorViewModel vm)
        {
            _scriptEditorViewModel = vm;
            // Setting Script below marks the tab edited, because the null starting text always
            // differs from the import lines.
            IsReadOnly = true;
            BuildScriptSource();

            RenameScriptCommand = new DelegateCommand<string>(Execute_RenameCommand);
            CloseScriptCommand = new DelegateCommand<string>(Execute_CloseCommand);
            DeleteScriptCommand = new DelegateCommand<string>(Execute_DeleteCommand);
            ReloadScriptCommand = new DelegateCommand(Execute_ReloadScript);
        }

        public ScriptViewModel(string name, string script, string fullpath, IScriptEditorViewModel vm)
            : this(vm)
        {
            Name = name;
            Script = script;
            FullPath = fullpath;
            // IsDirty is cleared only after Script is set; in the other order the Script setter
            // would mark a freshly loaded script as edited.
            IsReadOnly = true;
            IsDirty = false;
            ShowSpecialCharacters = true;
        }

        /// <summary>
        /// Start the script with the standard imports.
        /// </summary>
        private void BuildScriptSource()
        {
            // Builds two import lines and a blank line, so typed code starts on a fresh line below
            // them.
            var sourceBuilder   = new StringBuilder();

            sourceBuilder.AppendLine("from System import *;");
            sourceBuilder.AppendLine("from System.IO import *;");
            sourceBuilder.AppendLine();
                 
           Script = sourceBuilder.ToString();
        }

        private string EnsureScriptNameIsNew()
        {
            string message;
            string confirmedScript;
            // CheckScriptFileName returning true yields the duplicate message, otherwise an empty
            // string; the confirmed name it returns is discarded.
            message = FileManager.CheckScriptFileName(Name, out confirmedScript) ? "Duplicate name - please choose another" : "";
            return message;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Determine whether or not the text can be changed.
        /// </summary>
        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set
            {
                _isReadOnly = value;
                RaisePropertyChanged("IsReadOnly");
            }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                _isDirty = value;
                RaisePropertyChanged("IsDirty");
            }
        }

        public bool ShowSpecialCharacters
        {
            get { return _showSpecialCharacters; }
            // Until this is first set, Options keeps the default instance built for the field.
            set
            {
                _showSpecialCharacters = value;
                // A new options object replaces the old one, so only the Options notification
                // fires; for example, setting true turns on spaces, tabs, line ends and
                // control-character boxes together.
                Options = new TextEditorOptions
                {
                    EnableImeSupport = false,
                    ShowBoxForControlCharacters = _showSpecialCharacters,
                    ShowSpaces = _showSpecialCharacters,
                    ShowTabs = _showSpecialCharacters,
                    ShowEndOfLine = _showSpecialCharacters
                };
            }
        }

        public TextEditorOptions Options
        {
            get { return _options; }
            set
            {
                _options = value;
                RaisePropertyChanged("Options");
            }
        }

        /// <summary>
        /// This actual script to edit.
        /// </summary>
        public string Script
        {
            get { return _script; }
            set
            {
                // Only a real change marks the script edited; assigning identical text never
                // clears the flag, and the change notification is raised either way.
                if (_script != value)
                {
                    IsDirty = true;
                }
                _script = value;
                RaisePropertyChanged("Script");
            }
        }

        public string FullPath
        {
            get { return _fullpath; }
            set
            {
                _fullpath = value;
                RaisePropertyChanged("FullPath");
            }
        }

        public void SetSelected()
        {
            // Raising the notification again without changing Options lets a bound editor reapply
            // the current options when this tab is selected.
            RaisePropertyChanged("Options");
        }

        public DelegateCommand<string> DeleteScriptCommand { get; private set; }
        /// <summary>
        /// The command parameter is forwarded to the parent unchanged, after a trace line is
        /// written.
        /// </summary>
        private void Execute_DeleteCommand(string scriptToDelete)
        {
            Trace.WriteLine("Deleting " + scriptToDelete);
            _scriptEditorViewModel?.DeleteScript(scriptToDelete);
        }

        public DelegateCommand<string> CloseScriptCommand { get; private set; }
        private void Execute_CloseCommand(string scriptToClose)
        {
            Trace.WriteLine("Closing " + scriptToClose);
            _scriptEditorViewModel?.CloseScript(scriptToClose);
        }

        public DelegateCommand<string> RenameScriptCommand { get; private set; }
        private void Execute_RenameCommand(string scriptToRename)
        {
            Trace.WriteLine("Renaming " + scriptToRename);
            _scriptEditorViewModel?.RenameScript(scriptToRename);
        }

        public DelegateCommand ReloadScriptCommand { get; private set; }
        /// <summary>
        /// Takes no parameter; the parent decides which script counts as current.
        /// </summary>
        private void Execute_ReloadScript()
        {
            Trace.WriteLine("Reloading current script.");
            _scriptEditorViewModel?.ReloadCurrentScript();
        }
    }
}
