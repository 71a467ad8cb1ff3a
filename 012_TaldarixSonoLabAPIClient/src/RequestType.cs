namespace Taldarix.SonoLab.APIClient
{
    public enum RequestType
    {
        Unknown = -2,
        Invalid = -1,
        Connect = 0,
        Disconnect = 1,
        DegasPumpControl = 2,
        LightControl = 3,
        OverrideDegas = 4,
        OverrideTemp = 5,
        GetMethodsList = 6,
        GetDeviceStatus = 7,
        LoadMethod = 8,
        RunMethod = 9,
        ResumeMethod = 10,
        PauseMethod = 11,
        AbortMethod = 12,
        MoveHome = 13,
        MoveLoad = 14,
        MoveCenter = 15,
        MoveService = 16,
        MoveStart = 17,
        MoveRFIDScan = 18,
        AdjustWaterLevel = 19,
        StopWater = 20,
        CoverControl = 21,
        CirculateWater = 22,
        DrainWater = 23,
        AutoFillEnabled = 24,
        ScheduleEnabled = 25,
        Execute = 26,
        DownholderControl = 27,
        GetDownholderIsOpen = 28,
        GetDownholderIsPlatePresent = 29
    }
}
