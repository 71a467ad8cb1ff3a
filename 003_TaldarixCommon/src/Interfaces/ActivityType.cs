namespace Taldarix.Common.Interfaces
{
    public enum ActivityType
    {
        None,
        SelectMethod,
        RunMethod,
        FillBathOnStartup,
        PeriodicFill,
        ScheduleReady,
        ScheduleOff,
        Startup,
        AutoDrain,
        AdjustWaterLevel,
        FillBath,
        FillToLoad,
        Drain,
        EstablishHome,
        MoveToLoad,
        MoveToStart,
        MoveToRFID,
        MoveToService,
        MoveToCenter,
        MoveToWaterAdjust,
        OpenCover,
        CloseCover,
        EnterStandby,
        MoveAbsolute,
        MoveRelative,
        Jog
    }

}
