namespace Taldarix.Common.Interfaces
{
    // WARNING: If you change the order of this enumeration, the Update_For_520_HandheldRelease
    // code must also be updated since it knows that BarcodeScanLevel.Single is the default enum.
    public enum BarcodeScanLevel
    {
        None, Single, Column, Position
    }
}
