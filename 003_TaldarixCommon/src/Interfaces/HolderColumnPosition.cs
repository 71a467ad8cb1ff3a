namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// A column of a holder, named by its first-row position (A1 to A24).
    /// </summary>
    public enum HolderColumnPosition
    {
        None,
        A1, A2, A3, A4, A5, A6, A7, A8, A9, A10, A11, A12, A13, A14, A15, A16, A17, A18, A19, A20, A21, A22, A23, A24,
    }
}
