/*
 * Describes one step of a method run for history display; the indexed variant adds a position
 * prefix. Measurements load lazily. The first read of Measurements copies each measurement whose
 * StepID matches the step's ID from the shared data source into a private collection. That
 * collection is exposed through a read-only wrapper that reflects later additions. A method step
 * that is not an IStep carries only a description.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.History
{
  public class StepDetail : IStepDetail
  {
    private readonly object _methodStep;
    private readonly IMethodRunSummary _methodRunSummary;
    private readonly IMeasurementDataSource _srcForAllMeasurements;
    private readonly ReadOnlyObservableCollection<IMeasurementInfo> _readOnlyMeasurements;
    private readonly List<HolderPosition> _samplePositions = new List<HolderPosition>();
    private readonly ObservableCollection<IMeasurementInfo> _detailMeasurements = new ObservableCollection<IMeasurementInfo>();
    public string Description { get; protected set; }

    public StepDetail(string pathToHistoryData, string description, object methodStep, IMethodRunSummary runSummary, IMeasurementDataSource allMeasurements)
    {
      _methodStep = methodStep;
      _methodRunSummary = runSummary;
      Description = description;

      _srcForAllMeasurements = allMeasurements;
      _readOnlyMeasurements = new ReadOnlyObservableCollection<IMeasurementInfo>(_detailMeasurements);
    }

    public ReadOnlyObservableCollection<IMeasurementInfo> Measurements
    {
      get
      {
        // An empty collection starts a fresh search on every read, so a step with no matching
        // measurements scans the source again each time.
        if (_detailMeasurements.Count == 0)
        {
          FindMeasurementsForThisStep();
        }
        return _readOnlyMeasurements;
      }
    }

    /// <summary>
    /// Returns false when the collection is already filled or there is no data source, and true
    /// otherwise. That includes informational steps, which never load measurements. Measurements
    /// are added one at a time, so each addition raises its own collection change.
    /// </summary>
    public bool FindMeasurementsForThisStep()
    {
      if (_detailMeasurements.Count > 0)
        return false;

      if (_srcForAllMeasurements == null)
        return false;

      // If the method step isn't a Step, then the step detail is just informational.
      if (!(_methodStep is IStep step))
        return true;

      // If the method step is a Step, then the step detail is associated with measurements.
      foreach (IMeasurementInfo measurement in _srcForAllMeasurements.AllMeasurements)
      {
        if (measurement.StepID != step.ID)
        {
          continue;
        }
        _detailMeasurements.Add(measurement);
      }
      return true;
    }
    
    public override string ToString()
    {
      return "\t" + Description;
    }

    public object MethodStep
    {
      get { return _methodStep; }
    }

    public IMethodRunSummary MethodRunSummary
    {
      get => _methodRunSummary;
    }
    public List<HolderPosition> SamplePositions { get => _samplePositions; }
  }

  public class IndexedStepDetail : StepDetail, IIndexedStepDetail
  {
    public IndexedStepDetail(string pathToHistoryData, string description, object methodStep, 
      IMethodRunSummary runSummary, IMeasurementDataSource allMeasurements, int index) : base(pathToHistoryData,
      description, methodStep, runSummary, allMeasurements)
    {
      Index = index;
    }

    public override string ToString()
    {
      // For index 2 and description 'Rinse', this gives '[2]', a tab, then 'Rinse'.
      return string.Format("[{0}]\t{1}", Index, Description);
    }

    public int Index { get; protected set; }
  }
}
