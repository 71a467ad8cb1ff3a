namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// Error Codes when attempting to load a holder(s) from an XML file.
    /// </summary>
    public enum HolderLoadErrorType
    {
        NoError,
        UnknownError,
        Missing,
        CannotLoad,
        UnknownVersion,
    }
}
