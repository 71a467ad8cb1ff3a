/*
 * View model for a dialog that reports an exception. The constructor copies the title and the
 * exception message, takes the details either from the caller's text or from ExceptionHandler's
 * formatted text of the exception, and wires a close command to the base class Cancel.
 */
using Taldarix.Common.Exceptions;
using System;

using Prism.Commands;

namespace Taldarix.Common
{
	public class ExceptionDialogViewModel : DialogViewModelBase
	{

		public MessageBoxIconViewModel MessageBoxIconVM
		{
			get => _messageBoxIconVM;
			set => SetProperty(ref _messageBoxIconVM, value);
		}
		private MessageBoxIconViewModel _messageBoxIconVM = new MessageBoxIconViewModel();

		public string Title { get => _title; set => SetProperty(ref _title, value); }
		private string _title;

		public string ExceptionMessage { get => _exceptionMessage; set => SetProperty(ref _exceptionMessage, value); }
		private string _exceptionMessage;

		public string ExceptionDetails { get => _exceptionDetails; set => SetProperty(ref _exceptionDetails, value); }
		private string _exceptionDetails;

		public string DebugInfo { get => Standards.Instance.ApplicationVersionFull ?? "";}
		/// <summary>
		/// Recomputed on every read, so a binding shows the time of reading, not the time of the
		/// exception.
		/// </summary>
		public string DebugTimeStamp => DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();

		public ExceptionDialogViewModel(string title, Exception ex, string exceptionDetails = null)
		{
			Title = title;
			ExceptionMessage = ex.Message;
			// An empty string counts the same as null here, so callers cannot force blank details.
			ExceptionDetails = string.IsNullOrEmpty(exceptionDetails) ? ExceptionHandler.CreateExceptionMessage(ex) : exceptionDetails;
			CloseCommand = new DelegateCommand(() => Cancel());
		}

		public DelegateCommand CloseCommand { get; }
	}
}
