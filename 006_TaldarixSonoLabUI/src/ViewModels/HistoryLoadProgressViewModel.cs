/*
 * Shows progress while history folders load. Each progress event updates CurrentFolderNumber on
 * the UI thread, and the done event closes the dialog through RequestClose on the UI thread.
 */
using System;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Ookii.Dialogs.Wpf;
using Prism.Commands;
using Taldarix.Common.Events;

namespace Taldarix.SonoLab.UI.ViewModels
{
	public class HistoryLoadProgressViewModel : DialogViewModelBase
	{
		readonly ILogger _logger = LoggerManager.GetLogger();
		long _currentFolderNumber = 1;
		/// <summary>
		/// Nothing in this class updates the total, so it stays 1 unless set from outside.
		/// </summary>
		long _totalFolders = 1;

		public HistoryLoadProgressViewModel()
		{

			_eventAggregator.GetEvent<LoadHistoryFilesProgress>().Subscribe(currentFolderNum => CurrentFolderNumber = currentFolderNum, Prism.Events.ThreadOption.UIThread);
			_eventAggregator.GetEvent<LoadHistoryFilesDone>().Subscribe(() => UIHelpers.InvokeAsync(() =>
			{
				RequestClose();
			}));
		}

		public long CurrentFolderNumber
		{
			get { return _currentFolderNumber; }
			set { SetProperty(ref _currentFolderNumber, value); }
		}

		public long TotalFolders
		{
			get { return _totalFolders; }
			set { SetProperty(ref _totalFolders, value); }
		}
	}


}
