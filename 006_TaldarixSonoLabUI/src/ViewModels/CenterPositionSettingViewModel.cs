using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Prism.Commands;

using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;


namespace Taldarix.SonoLab.UI.ViewModels
{
	/// <summary>
	/// This class handles the Center Position setting
	/// </summary>
	internal class CenterPositionSettingViewModel : DialogViewModelBase
	{
		private const int CENTER_POSITION_Z_OFFSET_FOR_FIXTURE = 20;

		private readonly IInstrument _instrument;
		private readonly IInstrumentStatus _instrumentStatus;
		private readonly IBoardSettingsValidation _boardSettings;

		protected readonly ILogger _logger = LoggerManager.GetLogger();

		private bool _saveAsFactory = false;
		private bool _saveAsFactoryEnabled = false;
		private bool _restoreFactorySettingEnabled = false;
		private MotionSystem _motionSystem;

		/// <summary>
		/// Gets and sets whether the dialog is open
		/// </summary>
		private bool _isOpen;
		public bool IsOpen
		{
			get => _isOpen;
			private set => SetProperty(ref _isOpen, value);
		}

		/// <summary>
		/// Center Position setting Commands
		/// </summary>
		public DelegateCommand CloseCommand { get; private set; }
		public DelegateCommand SaveCenterPositionCommand { get; private set; }
		public DelegateCommand SaveCenterPositionForFixtureCommand { get; private set; }
		public DelegateCommand RestoreCenterPositionCommand { get; private set; }

		/// <summary>
		/// Center Position
		/// </summary>
		public List<string> Center { get; set; }

		/// <summary>
		/// Save the Center Position as the Factory Setting?
		/// </summary>
		public bool SaveAsFactory
		{
			get
			{
				return _saveAsFactory;
			}
			set
			{
				UILogger.LogValue(UICommand.ManField_CenterPositionAsFactory, value);
				SetProperty(ref _saveAsFactory, value);
			}
		}

		/// <summary>
		/// To display the current position
		/// </summary>
		public string CurrentPosition => $"Current Position: [{_instrumentStatus.Position.Copy()}]";

		/// <summary>
		/// To display the restore Factory Setting button
		/// </summary>
		public string RestoreTitle => "Restore\nFactory Position";

		/// <summary>
		/// To display the scan with fixture setting button
		/// </summary>
		public string SaveWithFixtureTitle => "Save using\n901539 fixture";

		/// <summary>
		/// Tooltip string for the restore factory setting button
		/// </summary>
		public string RestoreFactorySettingTooltip => "Restore the Center Position to the factory setting";

		/// <summary>
		/// Tooltip string for the set center position button
		/// </summary>
		public string SaveCenterPositionTooltip => "Save the current position as the Center Position";

		/// <summary>
		/// Tooltip string for the fixture center position button
		/// </summary>
		public string SaveCenterPositionFixtureTooltip => "Set the Center Position to 20 mm lower than the Current Position, to account for the fixture";

		/// <summary>
		/// controls the visibility of the fixture
		/// </summary>
		public bool SaveWithFixtureVisible => (InstrumentConfiguration.Instrument == InstrumentType.E220X);

		/// <summary>
		/// controls the visibility of the Restore Factory Setting button
		/// </summary>
		public bool RestoreFactorySettingVisible => true;

		/// <summary>
		/// Enable or Disable the Save As Factory button
		/// </summary>
		public bool SaveAsFactoryEnabled
		{
			get => _saveAsFactoryEnabled;
			set => SetProperty(ref _saveAsFactoryEnabled, value);
		}

		/// <summary>
		/// Enable or Disable the Factory Setting button
		/// </summary>
		public bool RestoreFactorySettingEnabled
		{
			get => _restoreFactorySettingEnabled;
			set => SetProperty(ref _restoreFactorySettingEnabled, value);
		}

		public CenterPositionSettingViewModel(IInstrument instrument, IInstrumentStatus instrumentStatus, IBoardSettingsValidation boardSettings)
		{
			_instrument = instrument;
			_instrumentStatus = instrumentStatus;
			_boardSettings = boardSettings;
			_motionSystem = InstrumentConfiguration.Motion_System;
			Center = _instrument.CenterPosition.Select(x => x.ToString("F2")).ToList();

			CloseCommand = new DelegateCommand(Close);
			SaveCenterPositionCommand = new DelegateCommand(SaveCenterPositionDefault);
			SaveCenterPositionForFixtureCommand = new DelegateCommand(SaveCenterPositionForFixture);
			RestoreCenterPositionCommand = new DelegateCommand(RestoreCenterPosition);

			if (_instrument.SonoLabEnabled)
			{
				SaveAsFactory = false;
				SaveAsFactoryEnabled = true;
				RestoreFactorySettingEnabled = true;
			}
			else // The save/retore buttons have no affect on non-SonoLab instrument
			{
				SaveAsFactory = true;
				SaveAsFactoryEnabled = false;
				RestoreFactorySettingEnabled = false;
			}
		}

		private void SaveCenterPositionDefault()
		{
			ICoordinate Center = _instrumentStatus.Position.Copy();
			UILogger.LogValue(UICommand.ManField_SaveCenterPositionDefault, $"{Center}");
			SaveCenterPosition(Center);
		}

		/// <summary>
		/// Saves the current position, lowered to account for the fixture, as the Center Position
		/// </summary>
		private void SaveCenterPositionForFixture()
		{
			ICoordinate Center = _instrumentStatus.Position.Copy();
			Center[1] -= CENTER_POSITION_Z_OFFSET_FOR_FIXTURE;    //Save the current position but at a z value lower

			UILogger.LogValue(UICommand.ManField_SaveCenterPositionWithFixture, $"{Center}");
			SaveCenterPosition(Center);
		}

		private bool SaveCenterPosition(ICoordinate centerPos)
		{
			bool result = true;

			// show the current position here
			List<string> newCenter = centerPos.Select(x => x.ToString("F2")).ToList();

			string displayedCenter = string.Empty;

			if (_motionSystem.CenterPosFourthAxisSupported() || _motionSystem.IsTwoAxisSystem())
			{
				displayedCenter = string.Join(", ", newCenter);
			}
			else
			{
				displayedCenter = string.Join(", ", newCenter.SkipLast());
			}

			MessageBoxResult ans = StaticDialogBoxManager.ShowMessage($"Please confirm that you want to change the Center Position to [{displayedCenter}].\n\nClick OK to confirm or CANCEL to cancel the change", "CHANGE CENTER POSITION", MessageBoxButton.OKCancel, MessageBoxImage.None);
			if (ans == MessageBoxResult.OK)
			{
				//save the new center position variable temporarily
				string newCenterString = string.Join(", ", newCenter);

				ExceptionHandler.ExecuteLogAndDisplayException(() =>
				{
					_logger.Info($"Changing Center Position from ({string.Join(", ", Center)}) to ({newCenterString})");

					//orig center position is saved as string, store newCenter
					Center = newCenter;

					// update the instrument.CenterPosition
					_instrument.CenterPosition = centerPos;
					_instrument.SetSoftLimits();

					StaticDialogBoxManager.ShowMessage("New center position set as (" + string.Join(", ", Center) + ")");

					try
					{
						if (_boardSettings.FoundBackupBoardSettings())
						{
							_boardSettings.SaveBoardSetting(BoardSettingEnum.CenterPosition, centerPos.ToString(), SaveAsFactory);
						}
					}
					catch (System.Exception ex) // For HP-440  there is no Board Settings file, so safe to ignore the error and move on
					{
						const string errorMsg = "Error saving the updated center position to the Board Settings validation file.";

						_logger.Error(errorMsg, ex);
						StaticDialogBoxManager.ShowMessage($"{errorMsg}\n{ex.Message}", "Board Settings File Error", MessageBoxButton.OK, MessageBoxImage.Error);
					}
				}, _logger, "SonoLab Error");
			}
			else
			{
				result = true;
			}

			return result;
		}

		private void RestoreCenterPosition()
		{
			// CHECK if there's a backuped board settings file
			bool foundBackup = _boardSettings.FoundBackupBoardSettings();

			if (!foundBackup)
			{
				StaticDialogBoxManager.ShowMessage($"Board Settings file does not have a backup set to match\n Instrument Model = {_instrument.InstrumentModel}, Serial Number = {_instrument.InstrumentSerialNumber}", "", MessageBoxButton.OK, MessageBoxImage.Warning);
			}
			else
			{
				// SHOW confirmation message
				string warning = string.Empty;

				if (_instrument.TransducerSerialNumber != _boardSettings.GetFactoryTransducerSN())
				{
					warning = "WARNING: The factory setting of the Center Position was set using a different transducer.\n\n";
				}

				ExceptionHandler.ExecuteLogAndDisplayException(() =>
				{
					Coordinate center = new Coordinate(_boardSettings.GetBoardSetting(BoardSettingEnum.CenterPosition, true));
					List<string> centerString = center.Select(x => x.ToString("F2")).ToList();

					var img = string.IsNullOrEmpty(warning) ? MessageBoxImage.Information : MessageBoxImage.Warning;
					MessageBoxResult ans = StaticDialogBoxManager.ShowMessage($"{warning}Please confirm that you want to change the Center Position to the backed up FACTORY Center Position [{center}].\n\n" + "Click OK to confirm or CANCEL to cancel the change", "CHANGE CENTER POSITION", MessageBoxButton.OKCancel, img);

					if (ans == MessageBoxResult.OK)
					{
						_logger.Info($"Changing Center Position from ({string.Join(", ", Center)}) to ({string.Join(", ", centerString)})");

						//orig center position is saved as string, store newCenter
						Center = centerString;

						_instrument.CenterPosition = center;
						_instrument.SetSoftLimits();
						StaticDialogBoxManager.ShowMessage("New center position set as (" + string.Join(", ", Center) + ")");

						// reset current Center position and save as the current board settings center position file
						_boardSettings.SaveBoardSetting(BoardSettingEnum.CenterPosition, center.ToString(), false);

						UILogger.LogValue(UICommand.ManField_RestoreFactoryCenterPosition, center.ToString());
					}
				}, _logger, "SonoLab Error");
			}
		}

		/// <summary>
		/// closes the dialog
		/// </summary>
		protected void Close()
		{
			IsOpen = false;
			RequestClose();
		}
	}
}
