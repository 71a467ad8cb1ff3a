/*
 * Names each request kind with explicit values, so member order does not matter; Request stores
 * the member name as text. Invalid and Unknown also have the server spellings unknown and
 * Undefined, so either spelling parses to the same value, while ToString of -1 or -2 may give
 * either name.
 */
namespace Taldarix.SonoLab.APIClient.Interfaces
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
        ResumeMethods = 10,
        PauseMethods = 11,
        AbortMethods = 12,
        MoveHome = 13,
        MoveToLoadPosition = 14,
        MoveToRestPosition = 15,
        MoveToServicePosition = 16,
        MoveToProcessPosition = 17,
        MoveToCarouselPosition = 18,
        AdjustWaterLevel = 19,
        StopWater = 20,
        CoverControl = 21,
        CirculateBath = 22,
        DrainBath = 23,
        SetAutoFillEnable = 24,
        SetScheduleEnable = 25,
        Execute = 26,
        DownholderControl = 27,
        GetDownholderIsOpen = 28,
        GetDownholderIsPlatePresent = 29,
        // Names the server uses for the two values above that are not request names
        unknown = Invalid,
        Undefined = Unknown
    }
}
