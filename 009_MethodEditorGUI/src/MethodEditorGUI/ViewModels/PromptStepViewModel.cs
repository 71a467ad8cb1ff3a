/*
 * Holds the text of an operator prompt step, lets the user edit it in a message dialog and turns
 * it into a PromptStep. The step may sit at the top level or inside a process.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Prism.Commands;
using System;

namespace MethodEditorGUI.ViewModels
{
    public class PromptStepViewModel : StepViewModel
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();
        private string _message;

        public DelegateCommand EditCommand { get; set; }

        public override string DisplayName
        {
            get { return "Prompt"; }
        }

        /// <summary>
        /// Message to display when reaching prompt
        /// </summary>
        public string Message
        {
            get { return _message; }
            set 
            {
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    // Only a real change raises notification and flags the editor as changed, so
                    // assigning the same text again leaves ChangesMade alone.
                    if (value != _message)
                    {
                        _message = value;
                        RaisePropertyChanged(nameof(Message));
                        MethodEditorUserControlViewModel.ChangesMade = true;
                    }
                }
                , _logger);
            }
        }
        public PromptStepViewModel(CompositeStepViewModel parent) : base(parent)
        {
            EditCommand = new DelegateCommand(Edit);
        }

        /// <summary>
        /// Chains to the parent-only constructor so EditCommand exists before Message is set.
        /// </summary>
        public PromptStepViewModel(PromptStep step, CompositeStepViewModel parent) : this(parent)
        {
            Message = step.Message;
        }

        public override bool CanBeInProcess()
        {
            return true;
        }

        public override bool MustBeInProcess()
        {
            return false;
        }

        private void Edit()
        {
            var dialogViewModel = new InputMessageDialogViewModel("Enter Prompt Message", Message, false, "PromptStep.Message", true, false, -1);
            // Only an accepted dialog updates the message, and the text is trimmed before it is
            // stored, so surrounding spaces are dropped.
            if(StaticDialogBoxManager.ShowDialog(dialogViewModel) == true)
            {
                Message = dialogViewModel.Message.Trim();
                ChangesMade = true;
            }
        }

        public override Step ConvertToStep()
        {
            return new PromptStep(Message);
        }

        /// <summary>
        /// The copy keeps the same parent and message and gets its own EditCommand from the
        /// constructor.
        /// </summary>
        public override StepViewModel Copy()
        {
            return new PromptStepViewModel(Parent)
            {
                Message = Message
            };
        }
    }
}
