
namespace Taldarix.SonoLab.APIClient.Interfaces
{
    public static class StatusCodeExtensionMethods
    {
        /// <summary>
        /// Used to determine if the status code returned in response to a method execution indicates that
        /// the method will not run. This may be because the command contained data not supported by the
        /// SonoLab service, or becasue that data implied restrictions the SonoLab could not satisfy.
        /// </summary>
        public static bool IndicatesMethodWillNotRun( this StatusCode code ) 
        {
            switch( code )
            {
                case StatusCode.IncorrectCommandArgumentsForMethodWithScanSteps:
                case StatusCode.IncorrectCommandArgumentsForMethodWithoutScanSteps:
                case StatusCode.PositionOutOfRange:
                case StatusCode.IncorrectCommandArgumentsForPointTransducerMethod:
                case StatusCode.IllegalPositionRestrictionsSyntax:
                case StatusCode.AllPositionsEliminatedByRestrictions:

                    return true;
            }

            return false;
        }
    }
}
