using System.ComponentModel;

namespace Taldarix.Common.Enums
{
    /// <summary>
    /// specific categories of errors for fatal initialization errors in manfield
    /// </summary>
    public enum ManFieldInitExceptionType
    {
        [Description("Unspecified error")]
        Unspecified,
        [Description("No subsystem is responding")]
        AllSubsystemsFail
    }
}
