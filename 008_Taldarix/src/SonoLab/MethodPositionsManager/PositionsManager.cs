using System;
using System.Collections.Generic;
using System.Linq;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.APIClient.Interfaces;
using Taldarix.SonoLab.APIServer;
// ReSharper disable UnusedMember.Global
using Taldarix.Common.Exceptions;

namespace Taldarix.SonoLab.MethodPositionsManager
{
    public class PositionsManager : IPositionsManager
    {
        private IInstrumentStatus _instrumentStatus;
        private ICurrentMethodManager _currentMethodManager;
        private readonly ILogger _logger = LoggerManager.GetLogger();

        public PositionsManager(IInstrumentStatus instrumentStatus, ICurrentMethodManager currentMethodManager)
        {
            _instrumentStatus = instrumentStatus;
            _currentMethodManager = currentMethodManager;
        }

        private List<HolderPosition> GetUnskippedTags()
        {
            var unskippedTags = new List<HolderPosition>();
            foreach (var navTag in _instrumentStatus.ScannedTags)
            {
                if (navTag.Tag != null)
                {
                    unskippedTags.Add(navTag.Position);
                }
            }

            return unskippedTags;
        }

        public List<HolderPosition> GetSkippedTags()
        {
            var skippedTags = new List<HolderPosition>();
            if (_instrumentStatus.ScannedTags != null)
            {
                // Ensure we're iterating over a clone of the scanned tags, so the enumerator doesn't get messed up if another thread modifies the collection.
                var clonedScannedTags = new List<IScannedTag>(_instrumentStatus.ScannedTags);

                foreach (var tag in clonedScannedTags)
                {
                    if (tag != null && tag.Position == HolderPosition.High)
                        continue; // This position != null indicates that the high RFID tag has been scanned, which is not of interest here
                    if (tag != null && tag.Tag == null)
                    {
                        skippedTags.Add(tag.Position);
                    }
                }
            }

            return skippedTags;
        }

        public List<HolderPosition> GetPositionsSkippedByRestrictions(List<HolderPosition> positionsToTreat)
        {
            IEnumerable<HolderPosition> allPositions = _currentMethodManager.CurrentMethod.GetExpandedPositions();
            IEnumerable<HolderPosition> positionsSkippedByRestrictions = allPositions.Where(position => !positionsToTreat.Contains(position));
            return positionsSkippedByRestrictions.ToList();
        }

        public List<HolderPosition> CalcTreatedPositions(string posRestrictions)
        {
            List<HolderPosition> treatedPositions = new List<HolderPosition>();
            try
            {
                if (_currentMethodManager.CurrentMethod == null)
                {
                    return treatedPositions;
                }

                // We need to subtract skippedTags from each inferred position set
                List<HolderPosition> skippedTags = GetSkippedTags();

                // If no restrictions (or null) return all positions from the method
                IEnumerable<HolderPosition> positionsWithoutTags = _currentMethodManager.CurrentMethod.GetExpandedPositions().Where(position => !skippedTags.Contains(position));

                if (string.IsNullOrEmpty(posRestrictions))
                {
                    return positionsWithoutTags.ToList();
                }

                // Try to parse the restricted positions
                StatusCode resultCode = MethodPositionsParser.TryParseMethodPositions(posRestrictions, _currentMethodManager.CurrentMethod, out var positionRestrictions);

                if (resultCode == StatusCode.APIWarning_OkayButDataCorrupt)
                {
                    return treatedPositions;
                }
                else if (resultCode == StatusCode.Ok)
                {
                    // If a single position is in the restrictions, there is only one position that will be treated
                    // Otherwise, treat all positions in the inferred set
                    return positionRestrictions == null
                        ? positionsWithoutTags.ToList()
                        : positionsWithoutTags.Where(position => positionRestrictions.Contains(position)).ToList();
                }
                // Status code not recognized.
                return positionsWithoutTags.ToList();
            }
            catch(Exception e)
            {
                // Calculation is used to display information in UI only.
                // In case of failure just return empty container so the flows are not disrupted and UI is updated.
                _logger.Warn("Exception while calculating which positions are treated: ", e);
                return treatedPositions;
            }
        }
    }
}
