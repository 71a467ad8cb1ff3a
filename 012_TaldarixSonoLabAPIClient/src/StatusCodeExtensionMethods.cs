// Helper methods to make StatusCode checks easier to read
namespace Taldarix.SonoLab.APIClient
{
    public static class StatusCodeExtensionMethods
    {
        /// <summary>
        /// True for the six codes that reject the positions-to-treat argument, and so also for
        /// values received under their server aliases such as HolderPositionParse or
        /// InvalidPositionSyntax. Every other code, including Success and MethodNotFound, gives
        /// false.
        /// </summary>
        public static bool IndicatesMethodWillNotRun(this StatusCode code)
        {
            switch (code)
            {
                case StatusCode.IncorrectCommandArgumentsForMethodWithScanSteps:
                case StatusCode.IncorrectCommandArgumentsForMethodWithoutScanSteps:
                case StatusCode.PositionOutOfRange:
                case StatusCode.IncorrectCommandArgumentsForPointTransducerMethod:
                case StatusCode.IllegalPositionRestrictionsSyntax:
                case StatusCode.AllPositionsEliminatedByRestrictions:
                    return true;
                default:
                    return false;
            }
        }
    }
}
