namespace Taldarix.SonoLab.History
{
    /// <summary>
    /// This allows us to track what amount of literal data is contained within the instance of specific history item
    /// </summary>
    public enum HistoryDataState
    {
        /// <summary>
        /// This is the normal state of the data before it has been okayed
        /// If the user selects this data, we need to read the file, if it fails, it becomes invalid
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// The state for records which we could not load or which we found to be bad
        /// </summary>
        Invalid = 0,

        /// <summary>
        /// Default read, this undicates that we've read all the data from the summary
        /// By definition, anything which loads the summary will return the methodrundetails and the instrumentsummary
        /// so those will both be known.
        /// </summary>
        SummaryLoaded = 1,

        /// <summary>
        /// Much higher cost to read all of the measurements, aslo know as instrument level data
        /// I didn't differentiate historical from so called realtime data, since presumably the realtime data could come
        /// from the same place.
        /// If we decide to consolidate the code which reads this stuff then we will need to splt apart the two classes of
        /// data more aggressively.
        /// </summary>
        MeasurementsLoaded = 2,

        /// <summary>
        /// This is to communicate the fact that measurements were found to be messed up during the reading.
        /// since we will be reading a partial data set, I want to keep track of what happened on the actual
        /// readings that we did perform.
        /// </summary>
        MeasurementsInvalid = 3,

        /// <summary>
        /// Ignoring method specific files for the moment, inclusion of actual quality is now possible
        /// </summary>
        FullyLoaded = 4,
    }
}
