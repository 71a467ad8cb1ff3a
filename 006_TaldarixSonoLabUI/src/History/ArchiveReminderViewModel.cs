/*
 * Shows a reminder dialog about stored method-run history, with the number of runs, the disk space
 * they use, the free space left and the size of the Archive folder, and offers two ways out. The
 * constructor reads the figures from HistoryFolderDiskUsage.DiskUsage and from the drive that
 * holds the history directory. It assigns them to write-only private properties, whose setters
 * format them into the bindable prompt strings, and SetProperty raises change notifications for
 * those. If reading the figures throws, the exception is logged and the prompts keep the zero
 * values set by the field initializers. Dismiss can push the next reminder a week ahead; Export
 * closes this dialog and opens the export wizard for history files.
 */
using System;

using Prism.Events;

using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

using System.IO;

using Prism.Commands;
using Taldarix.SonoLab.UI.Utilities.ImportExportFiles;
using OxyPlot;
using Taldarix.SonoLab.History;

namespace Taldarix.SonoLab.UI.History
{
	public class ArchiveReminderViewModel : DialogViewModelBase, IArchiveReminderViewModel
	{
		private const string NUMBER_OF_FILES_FORMAT_STRING = "There are presently {0:n0} method runs stored in the history folder on the system.";
		private const string DISK_SPACE_USED_STRING = "This data occupies roughly {0} on disk.";
		private const string DISK_SPACE_AVAILABLE_STRING = "There are {0} of disk space remaining.";
		private const string ARCHIVE_SPACE_USED_STRING = "In addition, there are {0} of data in the Archive folder.";

		private readonly ExportWizardViewModel _exportWizardViewModel;
		private readonly IDialogBoxManager _dialogBoxManager;
		private readonly ISonoLabSettingsRepository _sonoLabSettingsRepository;

		/// <summary>
		/// Shared by all instances; it is used only to log a failure while the disk figures are
		/// read in the constructor.
		/// </summary>
		private static ILogger _logger = LoggerManager.GetLogger();

		/// <summary>
		/// Defaults are built with zero values so each prompt reads sensibly if the constructor's
		/// reads fail, for example "0 B" for every size.
		/// </summary>
		private string _numFoldersWithCommas = String.Format(NUMBER_OF_FILES_FORMAT_STRING, 0);
		private string _diskSpaceUsedPrompt = String.Format(DISK_SPACE_USED_STRING, FormatBytes(0));
		private string _diskSpaceAvailablePrompt = String.Format(DISK_SPACE_AVAILABLE_STRING, FormatBytes(0));
		private string _archiveSpaceUsedPrompt = String.Format(ARCHIVE_SPACE_USED_STRING, FormatBytes(0));
		/// <summary>
		/// Starts true, so if the constructor's reads fail the archive sentence stays visible
		/// showing "0 B"; only a successful read of zero hides it.
		/// </summary>
		private bool _archiveSpaceVisible = true;
		private bool _snoozeFor_7_Days = false;

		///////////////////////////////////////////////////////////////////////////
		#region --  Constructor  ----------------------------------------------
		///////////////////////////////////////////////////////////////////////////

		public ArchiveReminderViewModel(ExportWizardViewModel exportWizardViewModel, IDialogBoxManager dialogBoxManager, ISonoLabSettingsRepository sonoLabSettingsRepository)
		{
			_exportWizardViewModel = exportWizardViewModel;
			_dialogBoxManager = dialogBoxManager;
			_sonoLabSettingsRepository = sonoLabSettingsRepository;

			DismissWarningCommand = new DelegateCommand(Exec_DismissWarningCommand);
			ExportHistoryCommand = new DelegateCommand(Exec_ExportHistoryCommand);

			ExceptionHandler.ExecuteAndLogException(() =>
			{
				NumberOfHistoryFiles = HistoryFolderDiskUsage.DiskUsage.NumberOfFolders;
				TotalHistoryFileSizeInBytes = HistoryFolderDiskUsage.DiskUsage.TotalFileSize;
				ArchiveFolderSizeInBytes = HistoryFolderDiskUsage.DiskUsage.ArchiveFolderFileSize;

				// DriveInfo resolves the drive from the history directory path, so the free space
				// reported is for that whole drive, not for the folder.
				DriveInfo driveInfo = new DriveInfo(Standards.Instance.SonoLab10HistoryDirectory);
				DiskSpaceAvailable = driveInfo.TotalFreeSpace;
			},
			_logger, "Exception while calculating disk space available"
			);
		}

		#endregion  Constructor  

		///////////////////////////////////////////////////////////////////////////
		#region --  Private methods  ------------------------------------------
		///////////////////////////////////////////////////////////////////////////
		private static string FormatBytes(long bytes)
		{
			string[] suffix = { "B", "KB", "MB", "GB", "TB" };
			double dblSByte = bytes;
			int i = 0;
			// Divides by 1024 until the value drops below 1024 or the last suffix (TB) is reached;
			// dblSByte is computed before the integer division, so it holds the value at the
			// current suffix. Example: 1536 gives dblSByte 1.5 and i 1, printed "1.5 KB".
			for (; i < suffix.Length - 1 && bytes >= 1024; i++, bytes /= 1024)
			{
				dblSByte = bytes / 1024.0;
			}

			// Plain bytes are printed as a whole number with no decimals, e.g. 500 gives "500 B";
			// every larger unit gets one decimal place.
			if (i == 0)
				return String.Format("{0:D} {1}", Convert.ToInt32(dblSByte), suffix[i]);

			return String.Format("{0:F1} {1}", dblSByte, suffix[i]);
		}

		#endregion  Private methods

		#region --  Public properties  ----------------------------------------
		///////////////////////////////////////////////////////////////////////////

		public DelegateCommand DismissWarningCommand { get; private set; }
		public DelegateCommand ExportHistoryCommand { get; private set; }

		///////////////////////////////////////////////////////////////////////////

		private void Exec_DismissWarningCommand()
		{
			if (SnoozeFor7Days)
			{
				// The due date is only moved when the snooze box is ticked; otherwise the stored
				// reminder date is left as it was.
				_sonoLabSettingsRepository.NextReminderDueDate = DateTime.Now.AddDays(7);
			}
			DialogResult = true;
			RequestClose();
		}

		private void Exec_ExportHistoryCommand()
		{
			// This dialog is closed with a true result before the export wizard is set up for
			// History files and shown as a dialog of its own.
			DialogResult = true;
			RequestClose();
			UILogger.LogCommand(UICommand.OpenExportFiles);
			_exportWizardViewModel.Initialize(ImportExportFileTypes.History);
			_dialogBoxManager.ShowDialog(_exportWizardViewModel);
		}

		public string NumHistoryFilesPrompt
		{
			get => _numFoldersWithCommas;
			set
			{
				SetProperty(ref _numFoldersWithCommas, value);
			}
		}
		/// <summary>
		/// Write-only: the raw count is never stored, only turned into prompt text. The n0 format
		/// adds group separators, so 12345 reads as "12,345" in a culture that uses commas.
		/// </summary>
		private long NumberOfHistoryFiles
		{
			set
			{
				NumHistoryFilesPrompt = string.Format(NUMBER_OF_FILES_FORMAT_STRING, value);
			}
		}

		///////////////////////////////////////////////////////////////////////////

		public string DiskSpaceUsedPrompt
		{
			get => _diskSpaceUsedPrompt;
			set
			{
				SetProperty(ref _diskSpaceUsedPrompt, value);
			}
		}
		private long TotalHistoryFileSizeInBytes
		{
			set
			{
				DiskSpaceUsedPrompt = string.Format(DISK_SPACE_USED_STRING, FormatBytes(value));
			}
		}

		///////////////////////////////////////////////////////////////////////////
		public string ArchiveSpaceUsedPrompt
		{
			get => _archiveSpaceUsedPrompt;
			set
			{
				SetProperty(ref _archiveSpaceUsedPrompt, value);
			}
		}
		private long ArchiveFolderSizeInBytes
		{
			set
			{
				ArchiveSpaceUsedPrompt = string.Format(ARCHIVE_SPACE_USED_STRING, FormatBytes(value));
				// Hides the archive sentence when the archive folder is empty; any positive size
				// shows it.
				ArchiveSpaceVisible = value > 0;
			}
		}
		public bool ArchiveSpaceVisible
		{
			get => _archiveSpaceVisible;
			set
			{
				SetProperty(ref _archiveSpaceVisible, value);
			}
		}

		///////////////////////////////////////////////////////////////////////////

		public string DiskSpaceAvailablePrompt
		{
			get => _diskSpaceAvailablePrompt;
			set
			{
				SetProperty(ref _diskSpaceAvailablePrompt, value);
			}
		}
		private long DiskSpaceAvailable
		{
			set
			{
				DiskSpaceAvailablePrompt = string.Format(DISK_SPACE_AVAILABLE_STRING, FormatBytes(value));
			}
		}

		///////////////////////////////////////////////////////////////////////////
		public bool SnoozeFor7Days
		{
			get => _snoozeFor_7_Days;
			set
			{
				SetProperty(ref _snoozeFor_7_Days, value);
			}
		}

		/////  public properties /// 
		#endregion  public properties  
	}
}
