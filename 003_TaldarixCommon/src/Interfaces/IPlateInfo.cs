/*
 * A read-only plate description: part number, name, and whether a barcode and a lot number apply.
 */
namespace Taldarix.Common.Interfaces
{
    public interface IPlateInfo
    {
        string PlatePartNumber { get; }
        string PlateName { get; }
        bool PlateHasBarcode { get; }
        bool LotNumberRequired { get; }
    }

}
