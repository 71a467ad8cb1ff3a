using System.Globalization;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    /// <summary>
    /// A tag read (or skipped, Tag null) by the handheld scanner at one position, or by the built-in reader for the whole holder, at the plate's scan level.
    /// </summary>
    public class RFIDScannedTag : IScannedTag
    {
        public RFIDScannedTag(HolderPosition position, IRFIDTag tag, RFIDScanLevel scanLevel)
        {
            Position = position;
            Tag = tag;
            ScanLevel = scanLevel;
        }

        public HolderPosition Position { get; }
        public IRFIDTag Tag { get; }
        public RFIDScanLevel ScanLevel { get; }

        public string FormatSerialNumber() => Tag?.SerialNumber ?? string.Empty;
        public string FormatLotNumber() => Tag?.LotNumber ?? string.Empty;
        public string FormatBuildDate() => Tag == null ? string.Empty : Tag.BuildDate.ToString(CultureInfo.InvariantCulture);
    }
}
