namespace Taldarix.Common.Interfaces
{
    public enum UnlockScreenState
    {
        Displayed,
        Unlock,
        Cancel,
        Shutdown,
    }
}
