namespace Taldarix.SonoLab.APIClient.Interfaces
{
    /// <summary>
    /// Commands sent as the first argument of an Execute request; the name travels as text.
    /// </summary>
    public enum ExecuteCommand
    {
        GetPosition,
        MoveAbsolute,
        MoveRelative,
        ScheduleUpdateNotification,
        ToggleHandheldCapture
    }
}
