namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// A barcode scanned at a holder position.
    /// </summary>
    public class ScannedBarcode
    {
        public ScannedBarcode(HolderPosition position, string barcode)
        {
            Position = position;
            Barcode = barcode;
        }

        public HolderPosition Position { get; }

        public string Barcode { get; }
    }
}
