/*
 * Declares the read-only shapes that history data is viewed through. IHistoryData joins sorting,
 * sample locations and a measurement source. It exposes the run summary, run details, treatment
 * readings and measurements, plus a selected node in a tree of IHistoryMethodItem. Each step
 * detail links to a run summary and a read-only measurement collection. LoadMeasurementsResult
 * records how far measurement loading got.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.History
{
    public interface IIndexedStepDetail : IStepDetail
    {
        int Index { get; }
    }

    public interface IMethodRunSummary
    {
        /// <summary>
        /// This is the only settable member of this interface, and it is nullable, so it has three
        /// states.
        /// </summary>
        bool? WasConverted { set; get; }

        Taldarix.Common.Holder Holder { get; }

        Taldarix.Common.Method Method { get; }

        InstrumentSummary InstrumentSummary { get; }

        SoftwareSummary SoftwareSummary { get; }
    }

    public interface ITreatmentReading
    {
        DateTime TreatmentStartTime { get; }

        DateTime TreatmentEndTime { get; }

        string CurrentUser { get; }

        string SampleID { get; }

        string HolderBarcode { get; }

        string HolderLocation { get; }

        string ConsumableDescription { get; }

        string ConsumableLotNumber { get; }

        /// <summary>
        /// The part number is an int, while the lot numbers and serial numbers are strings.
        /// </summary>
        int ConsumablePartNumber { get; }

        string ProtocolName { get; }

        string RFID_SerialNumber { get; }

        string RFID_LotNumber { get; }

        float DutyFactor { get; }

        float PeakIncidentPower { get; }

        int CyclesPerBurst { get; }

        float ScanSpeed { get; }

        float Duration { get; }

        string PlateOrRackDescription { get; }

        int PlateOrRackCategory { get; }

        float StartWaterTemperatureInC { get; }

        float EndWaterTemperatureInC { get; }

        float StartWaterLevel { get; }

        float EndWaterLevel { get; }

        string TreatmentStatus { get; }

        string ErrorMessages { get; }
    }

    public interface IMethodRunDetails
    {
        DateTime StartTime { get; }

        string UserName { get; }

        string EndState { get; }

        DateTime EndTime { get; }

        string MethodErrorMessage { get; }

        string RFIDSerialNumber { get; }

        string RFIDLotNumber { get; }

        List<HolderPosition> PositionRestrictions { get; }
    }

    public interface IMeasurementInfo
    {
        DateTime MeasurementTime { get; }

        int StepIndex { get; }

        string StepType { get; }

        /// <summary>
        /// Steps are identified both by a position index and by a Guid.
        /// </summary>
        Guid StepID { get; }

        string PlateLocations { get; }

        float TimeOffset { get; }

        float Power { get; }

        float BathTemperatureInC { get; }

        float WaterLevel { get; }

        string InstrumentStatus { get; }

        string InstrumentErrors { get; }
    }

    public interface IPlateModel
    {
        List<HolderPosition> SampleLocations { get; }
    }

    /// <summary>
    /// NotLoaded sits below Success; the failure values count up from 1 in order, so
    /// MeasurementsFileNotFound is 1 and ExceptionWhileLoading is 5.
    /// </summary>
    public enum LoadMeasurementsResult
    {
        NotLoaded = -1,
        Success = 0,
        MeasurementsFileNotFound,
        MeasurementsFileEmpty,
        MeasurementsFileLockedByExcel,
        BadFormatMeasurementsFile,
        ExceptionWhileLoading
    }

    /// <summary>
    /// Extends IHolder with grid size, per-axis offsets, dither limits and water levels, all
    /// settable.
    /// </summary>
    public interface IPlate : IHolder
    {
        int NumberOfColumns { get; set; }

        int NumberOfRows { get; set; }

        float A_CenterOffset { get; set; }

        float B_CenterOffset { get; set; }

        float C_CenterOffset { get; set; }

        float D_CenterOffset { get; set; }

        float ColumnPitch { get; set; }

        float PlateOffset { get; set; }

        float Max_A_DitherDistance { get; set; }

        float Max_B_DitherDistance { get; set; }

        float Max_C_DitherDistance { get; set; }

        float LoadWaterLevel { get; set; }

        float RunWaterLevel { get; set; }
    }

    public interface IMeasurementDataSource
    {
        LoadMeasurementsResult MeasurementLoadStatus { get; }

        /// <summary>
        /// An ObservableCollection lets views track measurements added after loading begins.
        /// </summary>
        ObservableCollection<IMeasurementInfo> AllMeasurements { get; }
    }

    public interface IHistoryMethodItem
    {
        string Name { get; }
        object MethodStep { get; }

        /// <summary>
        /// Nodes form a tree through Children and Parent; keeping AddChild and Parent consistent is
        /// left to implementations.
        /// </summary>
        List<IHistoryMethodItem> Children { get; }
        IHistoryMethodItem Parent { get; }
        void AddChild(IHistoryMethodItem child);

        /// <summary>
        /// Positions are grouped by an int index and read back through IndexedPositions.
        /// </summary>
        void AddIndexedPositions(int index, List<HolderPosition> positions);

        List<IStepDetail> StepDetails { get; }
        void AddStepDetail(IStepDetail detail);

        List<HolderPosition> SamplePositions { get; }
        IndexedSamplePositions IndexedPositions { get; }

        /// <summary>
        /// The dither values are strings, ready for display, together with the instrument's motion
        /// system.
        /// </summary>
        IHistoryDitherParametersDisplay DitherParameters { get; }

        bool IsSelected { get; set; }
    }

    public interface IHistoryDitherParametersDisplay
    {
        string AAxisDither { get; }

        string BAxisDither { get; }

        string CAxisDither { get; }

        string DitherSpeed { get; }

        string DitherPause { get; }

        MotionSystem InstrumentMotionSystem { get; }
    }

    public interface IStepDetail
    {
        string Description { get; }

        object MethodStep { get; }

        IMethodRunSummary MethodRunSummary { get; }

        /// <summary>
        /// The read-only observable wrapper lets consumers watch measurements but not change them.
        /// </summary>
        ReadOnlyObservableCollection<IMeasurementInfo> Measurements { get; }

        List<HolderPosition> SamplePositions { get; }
    }

    /// <summary>
    /// IComparable uses the non-generic CompareTo, so sorting takes any object and implementations
    /// decide how other types compare.
    /// </summary>
    public interface IHistoryData : IComparable, IPlateModel, IMeasurementDataSource
    {
        HistoryDataState DataState { get; }

        IInstrumentSummary InstrumentSummary { get; }

        IMethodRunDetails MethodRunDetails { get; }

        IHolder HolderInfo { get; }

        string HolderFileName { get; }

        string PathToHistoryData { get; }

        string SummaryFileName { get; }

        IMethod MethodInfo { get; }

        int NumTreatmentReadings { get; }

        IReadOnlyList<ITreatmentReading> TreatmentReadings { get; }

        /// <summary>
        /// This is settable and has the same type as the read-only MeasurementLoadStatus it
        /// inherits.
        /// </summary>
        LoadMeasurementsResult MeasurementsState { get; set; }

        int NumMeasurements { get; }

        TimeSpan TotalTreatmentTime { get; }

        TimeSpan TotalMethodRunTime { get; }

        /// <summary>
        /// The selection is settable here, while each item also carries its own IsSelected flag.
        /// </summary>
        IHistoryMethodItem SelectedMethodItem { get; set; }

        ObservableCollection<IStepDetail> StepDetails { get; }
    }

    /// <summary>
    /// Follows the standard sender and arguments event shape.
    /// </summary>
    public delegate void SampleLocationsEvent(object sender, SampleLocationsEventArgs e);
}
