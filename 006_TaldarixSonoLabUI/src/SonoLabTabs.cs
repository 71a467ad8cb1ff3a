/*
 * Names seven tab positions, numbered 0 to 6 in declaration order.
 */
namespace Taldarix.SonoLab.UI
{
    #region [ Enums ]

    public enum SonoLabTabs
    {
        Method,
        Schedule,
        History,
        Admin,
        ManField,
        Engineering,
        About
    }

    #endregion
}
