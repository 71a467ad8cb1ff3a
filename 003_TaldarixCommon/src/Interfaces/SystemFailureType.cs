namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// The kind of a system failure recorded by ISystemFailuresInfo.
    /// </summary>
    public enum SystemFailureType
    {
        FailureInfo,
        Application,
        CommunicationsError,
        CannotSetDebugLevel,
        CannotSendParams,
        ChillerControlFaultFrom230,
        ChillerControlWarningFrom230,
        MotionError,
        Motion_Failure,
        Dither_Failure,
        TubeLoaderError,
        RFIDCommunicationsError,
        RFIDDataErrorFromAdapter,
        BarcodeError,
        WaterAdjustment,
        Water230,
        Water230FailedToStart,
        Water230FailedToStartPreCondition,
        Water230Timeout,
        Water230ReservoirError,
        Water230OpError,
        WaterLevelController,
        WaterLevelStartAdjustment,
        Treatment230FailedToStart,
        Treatment230FailedToStartPreCondition,
        Treatment230FailedDuringTreament,
        Treatment220FailedToStart,
        Treatment220FailedDuringTreament,
        WaterSupplyEmpty,
        WasteTankFull,
        WasteTankOverflowed,
        CoolingWaterFlowSwitchOff,
        CoolingWaterFlowSwitchOn,
        AstarDisconnected,
        UnableToFillTank,
        UnableToSupplyWater,
        SlowAddingSO,
        WaterLevelNotChanging,
    }
}
