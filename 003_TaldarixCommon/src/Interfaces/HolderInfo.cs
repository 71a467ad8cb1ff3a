namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// A sample location of a process step: its holder position and the barcode scanned there, if any.
    /// </summary>
    public class HolderInfo
    {
        public HolderInfo() { }

        public HolderInfo(HolderPosition position, string barcode = null)
        {
            Position = position;
            Barcode = barcode;
        }

        public HolderInfo(HolderColumnPosition columnPosition, string barcode)
            : this(columnPosition.ToHolderPosition(), barcode) { }

        public HolderPosition Position { get; set; }

        public string Barcode { get; set; }
    }
}
