/*
 * Runs a dialog in which the user scans consumable RFID tags with a handheld reader. A scan is
 * done once (Single or MethodSelection level) or once for each column or position in a sorted
 * list. BeginScanning clears earlier results and starts a background loop. The loop calls
 * ScanCurrentPosition, which sorts each handheld reading into an outcome and raises warnings, then
 * records good tags in the instrument status, publishes the change and moves to the next position.
 * The Skip command changes the same shared state from the command side, while Cancel trips the
 * loop's cancellation token; FinishedWithScanning closes the dialog with a true result only when
 * that token was not cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Prism.Commands;
using Prism.Events;

namespace Taldarix.SonoLab.UI.ViewModels
{
   /// <summary>
   /// This is the View-Model that is tied to the ScanRFID dialog
   /// </summary>
   public class ScanRFIDViewModel : DialogViewModelBase
   {
      #region Constants

      /// <summary>
      /// Milliseconds the scan loop sleeps after a failed reading before it tries again. At the
      /// last position it tries again at once.
      /// </summary>
      private const int WAIT_AFTER_FAILED_SCAN = 100;
      private const bool TURN_OFF_LOGGING_WHILE_SCANNING = false;

      /// <summary>
      /// Description picks one of these three by scan level. The last one ends in a colon because
      /// Column and Position levels show PositionText as the target.
      /// </summary>
      private const string DESCRIPTION_ID_FOR_METHOD_SELECTION = "Use the handheld RFID scanner to scan the RFID tag on a consumable used for this method";
      private const string DESCRIPTION_SINGLE = "Use the handheld RFID scanner to scan the RFID tag on the consumable";
      private const string DESCRIPTION_COLUMN_OR_POSITION = "Use the handheld RFID scanner to scan the RFID tag on the consumable at:";

      /// <summary>
      /// All warnings share the single Warning slot. The {0} placeholders take either the holder's
      /// consumable part number or the scanned tag's part number.
      /// </summary>
      private const string WARNING_INVALID_PART_NUMBER = "Last tag scanned does not match the consumable part number in the plate definition [{0}]";
      private const string WARNING_DUPLICATE_TAG = "Tag has already been scanned. Please scan a different consumable.";
      private const string WARNING_SKIPPED_POSITIONS = "Skipped treatment positions will not be treated.";
      private const string WARNING_SKIP_SINGLE = "Method will not run unless holder is scanned.";
      private const string WARNING_UNPROGRAMMED_TAG = "The RFID tag on the consumable is not programmed.";
      private const string WARNING_EXPIRED_TAG = "Taldarix consumable {0} is past its expiration date";
      #endregion

      #region Constructors and Destructors

      public ScanRFIDViewModel(IInstrumentStatus instrumentStatus, ICurrentMethodManager currentMethodManager, IHandheldRFIDManager handheldRFIDManager, IDialogBoxManager dialogBoxManager, RFIDScanLevel scanLevel, List<HolderPosition> positionsToScan = null)
      {
         _instrumentStatus = instrumentStatus;
         _currentMethodManager = currentMethodManager;
         _handheldRFIDManager = handheldRFIDManager;
         _dialogBoxManager = dialogBoxManager;
         _scanLevel = scanLevel;
         _positionsToScan = positionsToScan;

         // Column and Position levels need a list, Single must not get one, and MethodSelection
         // accepts either.
         if (_positionsToScan == null && (_scanLevel == RFIDScanLevel.Column || _scanLevel == RFIDScanLevel.Position))
            throw new ArgumentNullException("positionsToScan");

         if (_positionsToScan != null && _scanLevel == RFIDScanLevel.Single)
            throw new ArgumentException("positionsToScan must be null for Single scan level");

         // The list must not be empty because SortPositions reads its first element.
         if (_positionsToScan != null && _positionsToScan.Count == 0)
            throw new ArgumentException("positionsToScan cannot be empty");

         // Both handlers are wrapped so that exceptions are logged and displayed; Cancel resolves
         // to the override at the end of the class.
         SkipCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Exec_SkipCommand, _logger);
         CancelCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Cancel, _logger);

         // IsColumnsFirst changes from its default false here, so when SetProperty reports the
         // change its setter already sorts once. IsRowsFirst stays false, so it triggers no sort.
         IsColumnsFirst = true;
         IsRowsFirst = false;

         if (_scanLevel == RFIDScanLevel.Single)
         {
            // Single level has no list, so the position is All and MoveToNextPosition never
            // advances it.
            _currentPosition = HolderPosition.All;
         }
         else
         {
            // Column and Position levels point at the first entry of the sorted list. For
            // MethodSelection, SortPositions returns at once and the position keeps its default
            // value.
            SortPositions();
            IsOrderEnabled = true;
         }
      }

      #endregion

      #region Private Fields

      /// <summary>
      /// Positions skipped in the current run. BeginScanning clears it, and the loop checks it
      /// before recording a good reading.
      /// </summary>
      private readonly List<HolderPosition> _skippedPositions = new List<HolderPosition>();

      private readonly ILogger _logger = LoggerManager.GetLogger();

      readonly IInstrumentStatus _instrumentStatus;
      readonly ICurrentMethodManager _currentMethodManager;
      private readonly IHandheldRFIDManager _handheldRFIDManager;
      private readonly IDialogBoxManager _dialogBoxManager;

      /// <summary>
      /// Created at the start of each scan run, then disposed and set to null when the run ends.
      /// CancelScanning uses ?. so it still works outside a run.
      /// </summary>
      private CancellationTokenSource _cancellationTokenSource;

      private bool _plateNotProgrammed;
      private bool _plateExpired;
      private bool _usageLimitExceeded;
      private string _usageLimitExceededMessage;

      /// <summary>
      /// Set by FinishedWithScanning, also when Skip finishes the last position. After a failed
      /// reading, the loop reads this flag to stop instead of trying again.
      /// </summary>
      private bool _finishedWithScanning;

      readonly RFIDScanLevel _scanLevel;
      /// <summary>
      /// Not readonly because SortPositions replaces it with a newly ordered list.
      /// </summary>
      List<HolderPosition> _positionsToScan;
      HolderPosition _currentPosition;

      private string _positionText = "";

      bool _isOrderEnabled;
      private bool _isColumnsFirst;
      private bool _isRowsFirst;

      private bool _duplicateTag;
      private bool _invalidPartNumber;

      /// <summary>
      /// A single warning slot: the latest DisplayWarning wins, and HideWarning hides it only while
      /// the text still matches.
      /// </summary>
      string _warning = string.Empty;
      bool _warningVisible = false;

      #endregion

      #region UI Commands & Properties

      public DelegateCommand CancelCommand { get; private set; }

      private bool InvalidPartNumber
      {
         get
         {
            return _invalidPartNumber;
         }
         set
         {
            // Show and hide build the same formatted string, so the equality check in HideWarning
            // can match a mismatch warning shown earlier.
            _invalidPartNumber = value;
            if (_invalidPartNumber)
            {
               DisplayWarning(String.Format(ScanRFIDViewModel.WARNING_INVALID_PART_NUMBER,
                  _currentMethodManager.CurrentHolder.ConsumablePartNumber));
            }
            else
            {
               HideWarning(String.Format(ScanRFIDViewModel.WARNING_INVALID_PART_NUMBER,
                  _currentMethodManager.CurrentHolder.ConsumablePartNumber));
            }
         }
      }

      private bool DuplicateTag
      {
         get
         {
            return _duplicateTag;
         }
         set
         {
            _duplicateTag = value;
            if (_duplicateTag)
            {
               DisplayWarning(WARNING_DUPLICATE_TAG);
            }
            else
            {
               HideWarning(WARNING_DUPLICATE_TAG);
            }
         }
      }

      public bool UsageLimitExceeded
      {
         get
         {
            return _usageLimitExceeded;
         }
      }

      /// <summary>
      /// The message is stored only when the flag is set, and clearing hides by the last stored
      /// message. Example: a usage warning is shown and the next reading is not usage-limited, so
      /// the warning is hidden; if a duplicate warning had replaced it in between, nothing is
      /// hidden.
      /// </summary>
      public void SetUsageLimitExceeded(bool value, string msg)
      {
         _usageLimitExceeded = value;

         if(_usageLimitExceeded)
         {
            _usageLimitExceededMessage = msg;
            DisplayWarning(_usageLimitExceededMessage);
         }
         else
         {
            HideWarning(_usageLimitExceededMessage);
         }
      }

      /// <summary>
      /// This setter only displays the warning. Setting false leaves it visible until another
      /// warning replaces its text.
      /// </summary>
      private bool PlateNotProgrammed
      {
         get
         {
            return _plateNotProgrammed;
         }
         set
         {
            _plateNotProgrammed = value;
            if (_plateNotProgrammed == true)
            {
               DisplayWarning(WARNING_UNPROGRAMMED_TAG);
            }
         }
      }


      /// <summary>
      /// Called only when the user declines an expired consumable; the warning names the tag's part
      /// number.
      /// </summary>
      private void SetPlateExpired(bool isExpired, IRFIDTag tag)
      {
         PlateExpired = isExpired;

         if (_plateExpired == true)     //only occurs if the USER opts not to use this Plate!
         {
            DisplayWarning(string.Format(WARNING_EXPIRED_TAG,tag.PartNumber));
         }
      }

      private bool PlateExpired
      {
         get
         {
            return _plateExpired;
         }
         set
         {
            _plateExpired = value;
         }
      }

      public Brush DescriptionColor
      {
         get
         {
            // A new brush is built on each read. It is red while the last check found a part
            // number mismatch.
            return InvalidPartNumber ? 
                  new SolidColorBrush(Colors.Red) : 
                  new SolidColorBrush(Colors.Black);
         }
      }

      public String Description
      {
         get
         {
            return _scanLevel == RFIDScanLevel.Single 
               ? DESCRIPTION_SINGLE 
               : _scanLevel == RFIDScanLevel.MethodSelection
                  ? DESCRIPTION_ID_FOR_METHOD_SELECTION
                  : DESCRIPTION_COLUMN_OR_POSITION;
         }
      }

      public bool IsSkipVisible
      {
         get
         {
            // Skip is offered only at levels that step through a list of targets.
            return _scanLevel == RFIDScanLevel.Column ||
                   _scanLevel == RFIDScanLevel.Position;
         }
      }

      public bool IsPositionVisible
      {
         get
         {
            return _scanLevel == RFIDScanLevel.Column ||
                   _scanLevel == RFIDScanLevel.Position;
         }
      }

      public String PositionLabel
      {
         get
         {
            // Every level except Column gets "Position", including Single and MethodSelection.
            return _scanLevel == RFIDScanLevel.Column ? "Column" : "Position";
         }
      }

      public String PositionsLabel
      {
         get
         {
            return _scanLevel == RFIDScanLevel.Column ? "Columns" : "Positions";
         }
      }

      private void HideWarning(string message)
      {
         // Example: Warning holds the duplicate text and HideWarning is called with the
         // unprogrammed text, so nothing changes. Hiding changes only visibility; the text stays
         // in Warning.
         if (_warning == message)
         {
            WarningVisible = false;
         }
      }

      private void DisplayWarning(string message)
      {
         Warning = message;
         WarningVisible = true;
      }


      public String Warning
      {
         get
         {
            return _warning;
         }
         set
         {
            SetProperty(ref _warning, value, nameof(Warning));
         }
      }

      public bool WarningVisible
      {
         get
         {
            return _warningVisible;
         }
         set
         {
            SetProperty(ref _warningVisible, value, nameof(WarningVisible));
            // Also raises a change for Warning so that bound text refreshes together with its
            // visibility.
            RaisePropertyChanged(nameof(Warning));
         }
      }

      public String SkippedScanWarning
      {
         get
         {
            return _scanLevel == RFIDScanLevel.Single ? WARNING_SKIP_SINGLE : WARNING_SKIPPED_POSITIONS;
         }
      }

      public bool PositionInfoVisible => _scanLevel != RFIDScanLevel.MethodSelection;

      public bool SkipTreatmentStepHintVisible
      {
         get
         {
            // Without a manager or a current method the hint stays hidden.
            return _scanLevel != RFIDScanLevel.MethodSelection &&
                   _currentMethodManager?.CurrentMethod?.HasTreatmentSteps() == true;
         }
      }

      public bool SkipScanStepHintVisible
      {
         get
         {
            return _scanLevel != RFIDScanLevel.MethodSelection &&
                   _currentMethodManager?.CurrentMethod?.HasScanSteps() == true;
         }
      }

      public String PositionText
      {
         get
         {
            return _positionText;
         }
         set
         {
            SetProperty(ref _positionText, value, nameof(PositionText));
         }
      }

      public bool IsOrderVisible
      {
         get
         {
            // The order choice matters only for per-position scans of a plate whose wells carry
            // separate tags. A null holder casts to null and gives false.
            if (_scanLevel != RFIDScanLevel.Position)
               return false;

            var plate = (Plate)_currentMethodManager.CurrentHolder;
            if (plate == null)
               return false;

            return plate.RFIDType != RFIDType.SameRFIDForAllWells;
         }
      }

      public bool IsOrderEnabled
      {
         get
         {
            return _isOrderEnabled;
         }
         set
         {
            SetProperty(ref _isOrderEnabled, value, nameof(IsOrderEnabled));
         }
      }

      public bool IsColumnsFirst
      {
         get
         {
            return _isColumnsFirst;
         }
         set
         {
            // A change re-sorts the list and resets the current position to its first entry.
            // SortPositions reads only IsColumnsFirst, so the other order is used whenever
            // IsColumnsFirst is false, whatever IsRowsFirst holds.
            if (SetProperty(ref _isColumnsFirst, value, nameof(IsColumnsFirst)))
            {
               SortPositions();
            }
         }
      }

      public bool IsRowsFirst
      {
         get
         {
            return _isRowsFirst;
         }
         set
         {
            if (SetProperty(ref _isRowsFirst, value, nameof(IsRowsFirst)))
            {
               SortPositions();
            }
         }
      }

      /// <summary>
      /// Set when the loop ends because a reading came back as Cancelled.
      /// </summary>
      public bool IsCancelled { get; private set; }

      #endregion

      #region UI Methods

      public DelegateCommand SkipCommand { get; private set; }

      private void Exec_SkipCommand()
      {
         UILogger.LogCommand(UICommand.Handheld_SkipTag);
         ExceptionHandler.ExecuteLogAndDisplayException(() =>
         {
            // The skip is recorded as a scanned entry with a null tag. The duplicate check
            // tolerates these entries.
            _skippedPositions.Add(_currentPosition);
            _instrumentStatus.ScannedTags.Add(new RFIDScannedTag(_currentPosition, null, _scanLevel));
            _eventAggregator.GetEvent<StatusScannedTagsChanged>().Publish(_instrumentStatus.ScannedTags);

            // Example: list [p1, p2] with current p2 finishes scanning; with current p1 it moves
            // to p2.
            if (_positionsToScan == null || _currentPosition == _positionsToScan.Last())
            {
               FinishedWithScanning();
            }
            else
            {
               MoveToNextPosition();
            }
         }, _logger);
      }
      #endregion

      #region Public Methods

      public Task BeginScanning()
      {
         // Results from a previous run are cleared before the loop starts, so the duplicate check
         // and the published list start empty.
         if (_instrumentStatus?.ScannedTags != null)
         {
            _instrumentStatus?.ScannedTags.Clear();
         }

         _skippedPositions.Clear();

         IsCancelled = false;

         // The task is created cold and started below, so the resets above run on the caller's
         // thread before the loop does.
         Task task = new Task(() =>
         {
            _logger.Debug("BeginScanning() Task start...");
            _finishedWithScanning = false;

            ExceptionHandler.ExecuteAndLogException(async () =>
            {
               _cancellationTokenSource = new CancellationTokenSource();

               try
               {
                  while (true)
                  {
                     ScanRFIDResult result = await ScanCurrentPosition(_cancellationTokenSource.Token);

                     // CancelScanning trips the token but does not leave the loop. At the latest,
                     // the next ScanCurrentPosition returns Cancelled because it checks the token
                     // after each reading, and the loop then ends with IsCancelled set.
                     if (!_handheldRFIDManager.HandheldRFID_Detected)
                     {
                        _logger.Info("Handheld device does not appear to be connected. Cancelling scan.");
                        CancelScanning();
                     }


                     if (result.Result == ResultOfScan.Success)
                     {
                        // A position already skipped keeps only its empty entry.
                        if (!_skippedPositions.Contains(_currentPosition))
                        {
                           _instrumentStatus.ScannedTags.Add(new RFIDScannedTag(_currentPosition, result.Tag, _scanLevel));
                           _eventAggregator.GetEvent<StatusScannedTagsChanged>().Publish(_instrumentStatus.ScannedTags);
                        }

                        // MethodSelection and unlisted scans stop after one good reading.
                        // Otherwise the loop stops after the last listed position.
                        if (_scanLevel == RFIDScanLevel.MethodSelection || _positionsToScan == null || _currentPosition == _positionsToScan.Last())
                           break; // all positions have been scanned
                        else
                           MoveToNextPosition();
                     }
                     else
                     {
                        if (result.Result == ResultOfScan.Cancelled)
                        {
                           _logger.Info("ScanRFIDViewModel: scanning has been cancelled");
                           IsCancelled = true;
                           break;
                        }
                        // Ends the loop without setting IsCancelled.
                        if (result.Result == ResultOfScan.HandheldNotConnected)
                        {
                           _logger.Info("ScanRFIDViewModel: handheld is not connected, cancelling scan");
                           break;
                        }
                        if (result.Result == ResultOfScan.InvalidTag)
                        {
                           DisplayWarning("Tag is invalid - try another consumable");
                           // Tries again at once, without the pause.
                           continue;
                        }
                        // Any other failure (scan failure, wrong part number, duplicate,
                        // unprogrammed, usage limit, declined expiry) tries the same position
                        // again unless Skip has finished the scan.
                        if (_finishedWithScanning == false)
                        {
                           if (_currentPosition != _positionsToScan?.Last())
                           {
                              Thread.Sleep(WAIT_AFTER_FAILED_SCAN); // wait a little bit before trying again
                           }
                        }
                        else
                        {
                           _logger.Info("ScanRFIDViewModel: last position skipped, finished with scanning");
                           break; // last position has been skipped: stop scanning
                        }
                     }
                  }

                  // Reached after success and after each break. FinishedWithScanning closes the
                  // dialog only if the token was not cancelled.
                  FinishedWithScanning();
               }
               catch (Exception ex)
               {
                  _logger.Warn("Exception while begiing to scan with handheld", ex);
               }
               finally
               {
                  _logger.Debug("BeginScanning() Task end...");

                  // Disposing and clearing the field here makes every run create its own token
                  // source.
                  _cancellationTokenSource.Dispose();
                  _cancellationTokenSource = null;
               }
            }, _logger).Wait();
         });

         task.Start();
         return task;
      }

      private bool IsTagInScannedList(IRFIDTag tag)
      {
         // When the configuration accepts duplicate scans, no tag counts as a duplicate.
         if (InstrumentConfiguration.Taldarix_AcceptDuplicateScansFromHandheld)
         {
            return false;
         }

         if (_instrumentStatus?.ScannedTags== null) return false;

         foreach (IScannedTag scannedTag in _instrumentStatus?.ScannedTags)
         {
            // Skipped entries carry a null tag, and the null-conditional chain lets them pass
            // without matching.
            if (scannedTag?.Tag?.TagID == tag.TagID) return true;
         }

         return false;
      }

      private async Task<ScanRFIDResult> ScanCurrentPosition(CancellationToken token)
        {
            // The checks run in a fixed order, and the first matching outcome returns. Warnings
            // are set as each flag is assigned.
            _logger.Info($"ScanCurrentPosition: _currentPosition={_currentPosition}");

            IRFIDScanResult scanResult = null;
            try
            {
                scanResult = await _handheldRFIDManager.ScanTag(token, _currentPosition, false);

                // Checked first, so any reading that returns while cancelling counts as Cancelled.
                if (token.IsCancellationRequested)
                    return new ScanRFIDResult(ResultOfScan.Cancelled);

                if (scanResult == null || scanResult.Outcome == ScanOutcome.ScanFailure)
                    return new ScanRFIDResult(ResultOfScan.ScanFailure);

                // Reassigned on every reading; it shows a warning only when set.
                PlateNotProgrammed = scanResult.Outcome == ScanOutcome.PlateNotProgrammed;
                if (PlateNotProgrammed)
                    return new ScanRFIDResult(ResultOfScan.UnprogrammedTag);

                if(scanResult.Outcome == ScanOutcome.NotConnected)
                    return new ScanRFIDResult(ResultOfScan.HandheldNotConnected);

                if (scanResult.Outcome == ScanOutcome.InvalidCryptoHash)
                    return new ScanRFIDResult(ResultOfScan.InvalidTag);

                // An expired tag asks the user, with OK as the default. OK turns the reading into
                // a success so the later checks still run; Cancel returns PlateExpired and the
                // loop scans again.
                PlateExpired = scanResult.Outcome == ScanOutcome.PlateExpired;
                if (PlateExpired)
                {
                  //allow the user to select OK or Cancel to use the plate that is expired!
                  MessageBoxResult userResponse = _dialogBoxManager.ShowMessage("Taldarix consumable " + scanResult.Tag.PartNumber +
                                                    " is past its expiration date."+Environment.NewLine+Environment.NewLine+
                                                    "Click OK to continue with this consumable or Cancel to scan a different one.",
                                                    "Consumable Expired",
                                                    MessageBoxButton.OKCancel,
                                                    MessageBoxImage.Question,
                                                    0,
                                                    MessageBoxResult.OK);
                  if (userResponse == MessageBoxResult.OK)
                  {
                    // Keeps the same tag, so usage, part number and duplicate checks apply to it.
                    scanResult = new RFIDScanResult(scanResult.Tag, ScanOutcome.Success); //continue like nothing happened
                  }
                  else
                  {
                    SetPlateExpired(true, scanResult.Tag);
                    return new ScanRFIDResult(ResultOfScan.PlateExpired, scanResult.Tag);
                  }

                }

                // Evaluated on every reading, so an earlier usage warning is hidden once a reading
                // is not usage-limited.
                SetUsageLimitExceeded(scanResult.Outcome == ScanOutcome.UsageLimitExceeded,scanResult.Message);
                if (UsageLimitExceeded)
                   return new ScanRFIDResult(ResultOfScan.UsageLimitExceeded, scanResult.Tag,scanResult.Message);

                // Any outcome not handled above counts as a plain scan failure.
                if (scanResult.Outcome != ScanOutcome.Success)
                    return new ScanRFIDResult(ResultOfScan.ScanFailure);

                if (_scanLevel == RFIDScanLevel.MethodSelection) // no need to check things below if all positions are treated the same
                    return new ScanRFIDResult(ResultOfScan.Success, scanResult.Tag);

                // Assigned on every reading, so an earlier mismatch warning is hidden once a
                // matching tag arrives.
                InvalidPartNumber = !scanResult.Tag.IsPartNumberValid(_currentMethodManager.CurrentHolder.ConsumablePartNumber);
                if (InvalidPartNumber)
                    return new ScanRFIDResult(ResultOfScan.InvalidPartNumber, scanResult.Tag);

                DuplicateTag = IsTagInScannedList(scanResult.Tag);
                if (DuplicateTag)
                    return new ScanRFIDResult(ResultOfScan.DuplicateTag, scanResult.Tag);
            }
            catch (Exception ex)
            {
              _logger.Error("Exception while scanning current position with handheld", ex);
              // An exception thrown while cancelling is reported as Cancelled rather than as a
              // failure.
              return new ScanRFIDResult(token.IsCancellationRequested ? ResultOfScan.Cancelled : ResultOfScan.ScanFailure);
            }

           _logger.Info("RFID Tag scanned with handheld");

            return new ScanRFIDResult(ResultOfScan.Success, scanResult.Tag);
        }

        private enum ResultOfScan
        {
            Success,
            ScanFailure,
            InvalidPartNumber,
            DuplicateTag,
            UnprogrammedTag,
            Timeout,
            Cancelled,
            UsageLimitExceeded,
            HandheldNotConnected,
            InvalidTag,
            PlateExpired
        }

        /// <summary>
        /// Immutable carrier for one reading: the outcome, the tag when one was read, and the
        /// message for usage-limit results.
        /// </summary>
        private class ScanRFIDResult
        {
            public ScanRFIDResult(ResultOfScan result, IRFIDTag tag = null, string msg = "")
            {
                Result = result;
                Tag = tag;
                Message = msg;
            }

            public ResultOfScan Result { get; private set; }
            public IRFIDTag Tag { get; private set; }
            public string Message { get; private set; }
        }

        private void FinishedWithScanning()
        {
            _finishedWithScanning = true;

            // Skip or the loop may call this after cancellation; the dialog then stays without a
            // true result.
            if (!_cancellationTokenSource.IsCancellationRequested)
            {
                DialogResult = true;

                RequestClose();
            }
        }

        /// <summary>
        /// Example: list [p1, p2, p3] with current p1 gives index 0, so p2 becomes current.
        /// </summary>
        private void MoveToNextPosition()
        {
            if (_scanLevel == RFIDScanLevel.Single)
                return;

            if (_currentPosition == _positionsToScan.Last())
                return; // we are at the last position

            int currentPosIdx = _positionsToScan.IndexOf(_currentPosition);
            SetCurrentPosition(_positionsToScan[currentPosIdx + 1]);

            // Once the first position has been passed, the scan order can no longer be changed.
            IsOrderEnabled = false;
        }

        private void SetCurrentPosition(HolderPosition newPosition)
        {
            _currentPosition = newPosition;

            // Column level shows the column number and Position level the position itself. Other
            // levels leave PositionText unchanged.
            if (_scanLevel == RFIDScanLevel.Column)
            {
                PositionText = _currentPosition.GetColumnNumber().ToString();
            }
            else if (_scanLevel == RFIDScanLevel.Position)
            {
                PositionText = _currentPosition.ToString();
            }
        }

        private void SortPositions()
        {
            if(_scanLevel == RFIDScanLevel.MethodSelection || _scanLevel == RFIDScanLevel.Single)
               return;

            // Column level orders by column index only. OrderBy keeps the given order for equal
            // keys.
            if (_scanLevel == RFIDScanLevel.Column)
            {
                _positionsToScan = _positionsToScan
                   .OrderBy(holderPosition => holderPosition.GetColumnIndex())
                   .ToList();
            }
            else if (_scanLevel == RFIDScanLevel.Position)
            {
                // Example: positions at (row 0, col 1), (row 1, col 0) and (row 0, col 0) come out
                // here as (0,0), (0,1), (1,0); the other branch gives (0,0), (1,0), (0,1).
                if (IsColumnsFirst)
                {
                    _positionsToScan = _positionsToScan
                      .OrderBy(holderPosition => holderPosition.GetRowIndex())
                      .ThenBy(holderPosition => holderPosition.GetColumnIndex())
                      .ToList();
                }
                else
                {
                    _positionsToScan = _positionsToScan
                      .OrderBy(holderPosition => holderPosition.GetColumnIndex())
                      .ThenBy(holderPosition => holderPosition.GetRowIndex())
                      .ToList();
                }
            }

            // Re-sorting always restarts at the first entry of the new order.
            SetCurrentPosition(_positionsToScan[0]);
        }

        protected void CancelScanning()
        {
            // Cancelling the token makes the running loop's next reading report Cancelled.
            // Clearing the tags discards this run's partial results.
            _cancellationTokenSource?.Cancel();
            _instrumentStatus?.ScannedTags?.Clear();
            base.Cancel();
        }

        #endregion

      protected override void Cancel()
        {
           // Logs the command, then goes through the same path as a lost handheld.
           UILogger.LogCommand(UICommand.Handheld_CancelScanning);
           CancelScanning();
        }
    }
}
