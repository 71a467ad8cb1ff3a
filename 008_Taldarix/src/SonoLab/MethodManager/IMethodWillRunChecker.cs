namespace Taldarix.SonoLab.MethodManager
{
    public enum MethodWillNotRunReason
    {
        NotDetermined = -1,

        /// <summary>
        /// CheckIfMethodWillRun() determined that the method will run.
        /// </summary>
        MethodWillRun = 0,

        /// <summary>
        /// CheckIfMethodWillRun() detected that the method will run
        /// but not all positions will be treated because of
        /// position restrictions or skipped tags.
        /// </summary>
        MethodWillRunButSomePositionsUntreated,

        /// <summary>
        ///  Method has positions restrictions but they do not use proper syntax.
        /// </summary>
        IllegalPositionRestrictionSyntax,

        /// <summary>
        ///   Method has positions restrictions that include an out-of-range position.
        /// </summary>
        PositionRestrictionsIncludeAnOutOfRangePosition,

        AllPositionsEliminatedSolelyByPositionRestrictions,

        AllPositionsEliminatedSolelyBySkippedTags,

        AllPositionsEliminatedByCombinationOfPositionRestrictionsAndSkippedTags,

        /// <summary>
        ///  The method has at least one scan step, but position restrictions and/or
        ///  user skipped tags eliminated all of the positions for all scan steps.
        /// </summary>
        AllScanStepsEliminatedBySkippingTags,

        /// <summary>
        /// Parsing to determine if the method will run completed with some
        /// issue being detected.  This also catches any exceptions thrown within the
        /// method.
        /// </summary>
        OtherParsingProblem,

        MissingPlateFile,

        MethodHasInvalidPositions,

        NotUnlocked,

        PlateNotFullyScanned,

        MissingOperatorTags,

        MethodWithObsoleteDevicesNotSupported,

        MethodWithBadFormatNotSupported
    }

    /// <summary>
    /// For checking if a method will run.
    /// This is intended for the case where a user loads a method and we need to determine if
    /// they can start it.
    /// </summary>
    public interface IMethodWillRunChecker
    {
        MethodWillNotRunReason CheckIfMethodWillRun();

        string LastParseCodeDescription { get; }
    }
}
