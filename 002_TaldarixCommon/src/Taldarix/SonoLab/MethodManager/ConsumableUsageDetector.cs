/*
 * Enforces per-position usage limits on RFID-tagged consumables during a method run, and only does
 * so while the consumable-limit configuration flag is on. Initialize (or MethodStarted) must run
 * first: it captures the allowed method positions and the current plate and clears the per-run
 * record of counted positions. RFIDTagScanned compares stored counts with the holder's limit and
 * throws SonoLabConsumableUsageLimitExceeded, after recording an RFID system failure.
 * TreatmentStarted and ScanStarted find the tag for each treated position and increment its stored
 * count at most once per consumable and position in each run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Unity;

namespace Taldarix.SonoLab.MethodManager
{
    /// <summary>
    /// Identifies one consumable at one position; it is the element type of the per-run set of
    /// positions already counted.
    /// </summary>
    public struct ConsumablePosition
    {
        public string ConsumableId { get; set; }

        public HolderPosition Position { get; set; }

        public override string ToString()
        {
            return string.Format("Id:{0} Position:{1}", ConsumableId, Position);
        }
    }

    public class ConsumableUsageDetector : IConsumableUsageDetector
    {
        private readonly ILogger _logger = LoggerManager.GetLogger();
        /// <summary>
        /// Tag IDs with this prefix are ignored by RFIDTagScanned;
        /// ConsumableUsageRepository.CreateLotsOfData generates IDs with the same prefix.
        /// </summary>
        private const string EMULATED_ID_PREFIX = "GeneratedTagId";

        public ConsumableUsageDetector(ConsumableUsageRepository consumableUsageRepository,
                                       IInstrumentStatus instrumentStatus,
                                       ICurrentMethodManager currentMethodManager,
                                       IHandheldRFIDManager handheldRFIDManager,
                                       ISystemFailuresInfo systemFailuresInfo,
                                       IUnityContainer container)
        {
            _consumableUsageRepository = consumableUsageRepository;
            _positionsTreatedDuringMethodRun = new HashSet<ConsumablePosition>();
            _instrumentStatus = instrumentStatus;
            _currentMethodManager = currentMethodManager;
            _handheldRFIDManager = handheldRFIDManager;
            _systemFailuresInfo = systemFailuresInfo;
            _container = container;
        }

        public void MethodStarted()
        {
            if (!EnforceConsumableLimits()) return;

            Initialize();
        }

        /// <summary>
        /// Requires a current method and a current holder that is a Plate, because the cast below
        /// throws for any other holder type. Clearing the set lets positions be counted again in
        /// the new run.
        /// </summary>
        public void Initialize()
        {
            if (!EnforceConsumableLimits()) return;

            _positionsTreatedDuringMethodRun.Clear();

            var methodRunner = _container.Resolve<IMethodRunner>();

            List<HolderPosition> allowablePositions = methodRunner.PositionRestrictions;
            // Keeps only those method positions that the method runner permits; the result is the
            // set that CheckUsage tests against.
            _methodPositions = _currentMethodManager.CurrentMethod.FilterPositions(allowablePositions);

            _plate = (Plate)_currentMethodManager.CurrentHolder;
        }

        /// <summary>
        /// Both fields are set only by Initialize, so this stays false until Initialize has run
        /// with limits enabled.
        /// </summary>
        private bool IsInitialized() => _plate != null && _methodPositions != null;

        public void RFIDTagScanned(string consumableId, HolderPosition tagPosition)
        {
            // The empty-ID check comes before the flag check, so an empty ID throws even when
            // limits are disabled.
            if (string.IsNullOrEmpty(consumableId)) throw new ArgumentNullException("consumableId");
            if (!EnforceConsumableLimits()) return;

            // Defensive coding since this method can be called by handheld scanning. Should never happen in an actual treatment sequence.
            if (!IsInitialized()) return;

            if (_currentMethodManager.CurrentMethod == null) return;
            if (consumableId.StartsWith(EMULATED_ID_PREFIX)) return; // Don't record emulated tag IDs

            try
            {
                CheckUsage(consumableId, tagPosition);
            }
            catch (Exception exc) when (!(exc is SonoLabConsumableUsageLimitExceeded))
            {
                _logger.Warn(string.Format("Exception while checking usage for consumable {0}, tagPosition={1}", consumableId, tagPosition), exc);
            }
        }

        /// <summary>
        /// A position is over its limit when its stored count is greater than or equal to the
        /// maximum. For example, with a maximum of 3, a position already counted 3 times is
        /// rejected, while one counted 2 times passes.
        /// </summary>
        private void CheckUsage(string consumableId, HolderPosition tagPosition)
        {
            // throw exception if usageCount >= maxUsages
            int maxUsages = _currentMethodManager.CurrentHolder.MaxUsagesPerPosition;
            List<HolderPosition> exceededPositions = null;

            // Scan start/end, just check all positions of the holder
            if (tagPosition == HolderPosition.P12_B1)
            {
                // Every stored record for the consumable is checked; null entries and positions
                // outside the method are skipped, so several exceeded positions can be reported
                // together.
                exceededPositions =
                    _consumableUsageRepository.GetUseageCounts(consumableId)
                                              .Where(uc => uc != null && _methodPositions.Contains(uc.HolderPosition) && uc.UsageCount >= maxUsages)
                                              .Select(uc => uc.HolderPosition)
                                              .ToList();
            }
            else
            {
                // A position outside the method is never checked, and a missing record (null)
                // means the position has never been counted, so it passes.
                if (_methodPositions.Contains(tagPosition))
                {
                    var usageCount = _consumableUsageRepository.GetUseageCount(consumableId, tagPosition);
                    if (usageCount != null && usageCount.UsageCount >= maxUsages)
                    {
                        exceededPositions = new List<HolderPosition> { usageCount.HolderPosition };
                    }
                }
            }

            if (exceededPositions != null && exceededPositions.Count > 0)
            {
                // Don't continue, throw an exception about the usage limit being exceeded
                var exc = new SonoLabConsumableUsageLimitExceeded(exceededPositions);

                // The failure is recorded in the system failures info before throwing, so it is
                // kept even if a caller handles the exception.
                _systemFailuresInfo.AddRFIDError(SystemFailureErrorCodes.RFID_UsageLimitExeeded,
                                                 exc.Message);

                throw exc;
            }
        }

        public void TreatmentStarted(HolderPosition position)
        {
            // Only single positions are accepted; range positions are handled by ScanStarted.
            if (!position.IsSinglePosition()) throw new ArgumentOutOfRangeException("position");
            if (!EnforceConsumableLimits()) return;

            IncrementCountIfFirstTreatmentForThisRun(position);
        }

        public void ScanStarted(HolderPosition scanStart, HolderPosition scanEnd)
        {
            if (!scanStart.IsSinglePosition()) throw new ArgumentOutOfRangeException("scanStart");
            if (!scanEnd.IsSinglePosition()) throw new ArgumentOutOfRangeException("scanEnd");
            if (!EnforceConsumableLimits()) return;

            // Scans go up a column at a time
            IEnumerable<HolderPosition> range = HolderPositionHelper.GetColumnRange(scanStart, scanEnd);

            // Each position in the column range goes through the same once-per-run check, so
            // overlapping scans do not count a position twice.
            foreach (var position in range)
            {
                IncrementCountIfFirstTreatmentForThisRun(position);
            }
        }

        /// <summary>
        /// Returns true only when a count was written. It returns false when no scanned tag matches
        /// the position or when the pair was already counted in this run.
        /// </summary>
        private bool IncrementCountIfFirstTreatmentForThisRun(HolderPosition position)
        {
            string consumableID = GetConsumableIDForPosition(position);
            if (consumableID == null) return false;

            bool hasTreatedPositionAlready = _positionsTreatedDuringMethodRun.Any(cp => cp.ConsumableId == consumableID && cp.Position == position);

            if (!hasTreatedPositionAlready)
            {
                _consumableUsageRepository.IncrementUsageCount(consumableID, position);
                _positionsTreatedDuringMethodRun.Add(new ConsumablePosition { ConsumableId = consumableID, Position = position });
                return true;
            }

            return false;
        }

        private string GetConsumableIDForPosition(HolderPosition position)
        {
            // The first scanned tag whose position matches under the plate's scan level supplies
            // the ID, so at coarse scan levels a single tag covers many positions.
            IScannedTag scannedTag = _instrumentStatus.ScannedTags.FirstOrDefault(t => Matches(t.Position, position));

            return scannedTag?.Tag.TagID;
        }

        /// <summary>
        /// At Column level, positions match when their column numbers are equal, so a tag read at
        /// column 3 matches every row of column 3. At Position level they must be equal. Any other
        /// level matches everything. With no plate nothing matches, so no ID is found and nothing
        /// is counted.
        /// </summary>
        private bool Matches(HolderPosition position1, HolderPosition position2)
        {
            if (_plate == null) return false;

            switch (_plate.RFIDScanLevel)
            {
                case RFIDScanLevel.Column:
                    return position1.GetColumnNumber() == position2.GetColumnNumber();

                case RFIDScanLevel.Position:
                    return position1 == position2;

                default:
                    return true; // 1x1 positions always match
            }
        }

        private bool EnforceConsumableLimits()
        {
            // The configuration is read on every call, so a change to the flag takes effect at the
            // next entry point.
            return InstrumentConfiguration.Taldarix_ConsumableUsageLimit_Enabled;
        }

        private readonly ConsumableUsageRepository _consumableUsageRepository;
        private readonly IInstrumentStatus _instrumentStatus;
        private readonly ICurrentMethodManager _currentMethodManager;
        private readonly IHandheldRFIDManager _handheldRFIDManager;
        private readonly ISystemFailuresInfo _systemFailuresInfo;
        private readonly IUnityContainer _container;

        private IEnumerable<HolderPosition> _methodPositions; // Method positions that are allowed
        private Plate _plate;
        /// <summary>
        /// Cleared on each Initialize; its entries are what prevent double counting within one run.
        /// </summary>
        private HashSet<ConsumablePosition> _positionsTreatedDuringMethodRun;
    }
}
