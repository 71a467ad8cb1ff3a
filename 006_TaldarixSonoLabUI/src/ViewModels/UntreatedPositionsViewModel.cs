using Taldarix.Common;
using Events = Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.MethodManager;
using Prism.Commands;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using WillNotRunReason = Taldarix.SonoLab.MethodManager.MethodWillNotRunReason;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class UntreatedPositionsViewModel : DialogViewModelBase
    {
        public enum UserReviewChoice
        {
            ReviewInProgress = -1,
            ContinueWithUntreatedPositions,
            EditPositionRestrictions,
            RescanTags
        }

        private const string NO_METHOD_SELECTED_WARNING = "No method selected.";

        private const string ILLEGAL_POSITION_RESTRICTION_SYNTAX_WARNING = "Positions-to-treat has syntax error.";
        private const string POSITION_RESTRICTIONS_OUT_OF_RANGE_WARNING = "Positions-to-treat contain positions out of range for the given plate and method.";
        private const string ALL_POSITIONS_ELIMINATED_BY_RESTRICTIONS_WARNING = "Positions-to-treat have eliminated all method positions.";
        private const string ALL_POSITIONS_ELIMINATED_BY_SKIPPED_TAGS_WARNING = "Skipped RFIDs have eliminated all method positions.";
        private const string ALL_POSITIONS_ELIMINATED_BY_COMBO_WARNING = "Positions-to-treat and skipped RFIDs have eliminated all method positions.";
        private const string ALL_SCAN_STEPS_ELIMINATED_WARNING = "Method will not run: skipped RFIDs have eliminated all scan steps.";

        private const string METHOD_WILL_NOT_RUN_TITLE = "Method Will Not Run";
        private const string SOME_POSITIONS_UNTREATED_TITLE = "Some Positions Will Not Be Treated";

        private readonly ILogger _logger = LoggerManager.GetLogger();
        private IInstrumentStatus _instrumentStatus;
        private ICurrentMethodManager _currentMethodManager;
        private IPositionsManager _positionsManager;
        private IMethodParser _methodParser;
        private IMethodWillRunChecker _methodWillRunChecker;
        private string _positionRestrictions;
        private MethodWillNotRunReason _methodWillNotRunReason = WillNotRunReason.NotDetermined; 


        public UntreatedPositionsViewModel(IInstrumentStatus instrumentStatus,
            ICurrentMethodManager currentMethodManager,
            IPositionsManager positionsManager,
            IMethodParser methodParser,
            IMethodWillRunChecker methodWillRunChecker,
            string positionRestrictions,
            bool tagsWereSkipped)
        {
            _instrumentStatus = instrumentStatus;
            _currentMethodManager = currentMethodManager;
            _positionsManager = positionsManager;
            _methodParser = methodParser;
            _methodWillRunChecker = methodWillRunChecker;
            _positionRestrictions = positionRestrictions;

            ExceptionHandler.ExecuteAndLogException(() =>
            {
                CheckIfMethodWillNotRun();

                TagsWereSkipped = tagsWereSkipped ? Visibility.Visible : Visibility.Collapsed;
                ReviewResult = UserReviewChoice.ReviewInProgress;

                CloseCommand = new DelegateCommand(Exec_Close);
                EditPositionRestrictionsCommand = new DelegateCommand(Exec_EditPositionRestrictionsCommand, () => _instrumentStatus.CurrentMethodState.IsntExecuting());
                RescanTagsCommand = new DelegateCommand(Exec_RescanTagsCommand, () => _instrumentStatus.CurrentMethodState.IsntExecuting());

                _eventAggregator.GetEvent<Events.MethodStateChanged>().Subscribe(HandleMethodStateChanged);
                _eventAggregator.GetEvent<Events.PositionRestrictionsChanged>().Subscribe(HandlePositionRestrictionsChanged);

                UpdateUI();
            }, _logger);
        }

        private void CheckIfMethodWillNotRun()
        {
            _methodWillNotRunReason = _methodWillRunChecker.CheckIfMethodWillRun();
        }

        private void HandlePositionRestrictionsChanged(string newRestrictions)
        {
            _methodWillNotRunReason = WillNotRunReason.NotDetermined;

            CheckIfMethodWillNotRun();
            UpdateUI();
        }


        private void HandleMethodStateChanged(MethodState c)
        {
            _methodWillNotRunReason = WillNotRunReason.NotDetermined;

            CheckIfMethodWillNotRun();
            UpdateUI();
        }

        protected override void UpdateUI()
        {
            RaisePropertyChanged("DialogTitle");
            RaisePropertyChanged("PositionsToTreat");
            RaisePropertyChanged("SkippedTags");
            RaisePropertyChanged("TagsWereSkipped");
            RaisePropertyChanged("HasPositionRestrictions");
            RaisePropertyChanged("MethodWillNotRunVisible");
            RaisePropertyChanged("MethodWillNotRunReason");
            EditPositionRestrictionsCommand.RaiseCanExecuteChanged();
            RescanTagsCommand.RaiseCanExecuteChanged();
        }

        public bool MethodWillNotRunVisible =>(_currentMethodManager.CurrentMethod == null) ||
                                                _methodWillNotRunReason switch
                                                {
                                                    WillNotRunReason.MethodWillRun => false,
                                                    WillNotRunReason.MethodWillRunButSomePositionsUntreated => false,
                                                    _ => true
                                                };

        public string MethodWillNotRunReason => _currentMethodManager.CurrentMethod == null
            ? NO_METHOD_SELECTED_WARNING
            : _methodWillNotRunReason switch
            {
                WillNotRunReason.IllegalPositionRestrictionSyntax => ILLEGAL_POSITION_RESTRICTION_SYNTAX_WARNING,
                WillNotRunReason.PositionRestrictionsIncludeAnOutOfRangePosition => POSITION_RESTRICTIONS_OUT_OF_RANGE_WARNING,
                WillNotRunReason.AllPositionsEliminatedSolelyByPositionRestrictions => ALL_POSITIONS_ELIMINATED_BY_RESTRICTIONS_WARNING,
                WillNotRunReason.AllPositionsEliminatedSolelyBySkippedTags => ALL_POSITIONS_ELIMINATED_BY_SKIPPED_TAGS_WARNING,
                WillNotRunReason.AllPositionsEliminatedByCombinationOfPositionRestrictionsAndSkippedTags => ALL_POSITIONS_ELIMINATED_BY_COMBO_WARNING,
                WillNotRunReason.AllScanStepsEliminatedBySkippingTags => ALL_SCAN_STEPS_ELIMINATED_WARNING,
                WillNotRunReason.OtherParsingProblem => _methodWillRunChecker.LastParseCodeDescription,
                _ => string.Empty
            };

        public Visibility HasPositionsRestrictions => string.IsNullOrEmpty(_positionRestrictions) ? Visibility.Collapsed : Visibility.Visible;

        public string PositionsToTreat => "Positions to Treat: " + _positionRestrictions;

        public string DialogTitle => _currentMethodManager.CurrentMethod == null
            ? METHOD_WILL_NOT_RUN_TITLE   
            : 
          _methodWillNotRunReason switch
          {
              WillNotRunReason.NotDetermined => SOME_POSITIONS_UNTREATED_TITLE,
              WillNotRunReason.IllegalPositionRestrictionSyntax => METHOD_WILL_NOT_RUN_TITLE,
              WillNotRunReason.PositionRestrictionsIncludeAnOutOfRangePosition => METHOD_WILL_NOT_RUN_TITLE,
              WillNotRunReason.AllPositionsEliminatedSolelyByPositionRestrictions => METHOD_WILL_NOT_RUN_TITLE,
              WillNotRunReason.AllPositionsEliminatedSolelyBySkippedTags => METHOD_WILL_NOT_RUN_TITLE,
              WillNotRunReason.AllPositionsEliminatedByCombinationOfPositionRestrictionsAndSkippedTags => METHOD_WILL_NOT_RUN_TITLE,
              WillNotRunReason.AllScanStepsEliminatedBySkippingTags => METHOD_WILL_NOT_RUN_TITLE,
              WillNotRunReason.OtherParsingProblem => METHOD_WILL_NOT_RUN_TITLE,
              _ =>  SOME_POSITIONS_UNTREATED_TITLE
          };


        private RFIDScanLevel GetScanLevel()
        {
            var scanLevel = RFIDScanLevel.None;
            var plate = (Plate)_currentMethodManager.CurrentHolder;
            if (plate != null && plate.RequiresIPValidation)
                scanLevel = plate.RFIDScanLevel;
            return scanLevel;
        }

        public Visibility TagsWereSkipped { get; private set; }

        public string SkippedTags
        {
            get
            {
                var scanLevel = GetScanLevel();

                var sb = new StringBuilder("Positions Skipped: ");
                foreach (HolderPosition p in _positionsManager.GetSkippedTags())
                {
                    switch (scanLevel)
                    {
                        case RFIDScanLevel.Position:
                            sb.Append(string.Format("{0} ", p));
                            break;
                        case RFIDScanLevel.Column:
                            sb.Append(string.Format("{0} ", p.GetColumnNumber()));
                            break;
                        case RFIDScanLevel.Single:
                            sb.Append(string.Format("{0} ", p));
                            break;
                        case RFIDScanLevel.None:
                            break;
                        default:
                            break;
                    }
                }

                return sb.ToString().TrimEnd(new char[] { });
            }
        }

        public UserReviewChoice ReviewResult { get; private set; }

        public DelegateCommand CloseCommand { get; private set; }

        private void Exec_Close()
        {
            ReviewResult = UserReviewChoice.ContinueWithUntreatedPositions;
            DialogResult = true;
            RequestClose();
        }

        public DelegateCommand EditPositionRestrictionsCommand { get; private set; }

        private void Exec_EditPositionRestrictionsCommand()
        {
            ReviewResult = UserReviewChoice.EditPositionRestrictions;
            DialogResult = true;
            RequestClose();
        }

        public DelegateCommand RescanTagsCommand { get; private set; }

        private void Exec_RescanTagsCommand()
        {
            ReviewResult = UserReviewChoice.RescanTags;
            DialogResult = true;
            RequestClose();
        }
    }
}
