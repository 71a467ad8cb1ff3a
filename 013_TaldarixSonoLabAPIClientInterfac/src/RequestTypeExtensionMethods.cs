namespace Taldarix.SonoLab.APIClient.Interfaces
{
    /// <summary>
    /// Groups of requests the server treats alike (the server's APIServer RequestHandler).
    /// </summary>
    public static class RequestTypeExtensionMethods
    {
        public static bool IsMotionRequest(this RequestType requestType)
        {
            switch (requestType)
            {
                case RequestType.MoveHome:
                case RequestType.MoveToLoadPosition:
                case RequestType.MoveToRestPosition:
                case RequestType.MoveToServicePosition:
                case RequestType.MoveToProcessPosition:
                case RequestType.MoveToCarouselPosition:
                case RequestType.CoverControl:
                    return true;
            }

            return false;
        }

        public static bool IsWaterLevelChangeRequest(this RequestType requestType)
        {
            switch (requestType)
            {
                case RequestType.AdjustWaterLevel:
                case RequestType.CirculateBath:
                case RequestType.DrainBath:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Requests that only read state, connect, or stop what is running are allowed while a critical error is present.
        /// </summary>
        public static bool CanRunWithCriticalError(this RequestType requestType)
        {
            switch (requestType)
            {
                case RequestType.Connect:
                case RequestType.Disconnect:
                case RequestType.GetDeviceStatus:
                case RequestType.GetMethodsList:
                case RequestType.GetDownholderIsOpen:
                case RequestType.GetDownholderIsPlatePresent:
                case RequestType.PauseMethods:
                case RequestType.AbortMethods:
                case RequestType.StopWater:
                    return true;
            }

            return false;
        }
    }
}
