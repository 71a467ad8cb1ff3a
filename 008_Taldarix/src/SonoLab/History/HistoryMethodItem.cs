/*
 * Represents one node of a tree of method steps from a run history. It holds the step object, its
 * display name, an optional parent, child nodes, step details, sample positions and dither
 * parameters. Children, details and positions are exposed as the live lists, so builders fill them
 * through the Add methods or directly. Nodes start expanded, and when no dither parameters are
 * supplied, default ones are built from the instrument's motion system.
 */
using System.Collections.Generic;
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.History
{
    public class HistoryMethodItem : IHistoryMethodItem
    {
        private readonly object _methodStep;
        private readonly IHistoryDitherParametersDisplay _ditherParameters;
        private bool _isSelected;
        private readonly IHistoryMethodItem _parent = null;
        private List<IStepDetail> _stepDetails = new List<IStepDetail>();
        private List<HolderPosition> _samplePositions = new List<HolderPosition>();
        /// <summary>
        /// Holds an empty set with index -1 until AddIndexedPositions runs.
        /// </summary>
        private IndexedSamplePositions _indexedPositions = new IndexedSamplePositions();

        public HistoryMethodItem(object methodStep, string name, MotionSystem instrumentMotionSystem, IHistoryDitherParametersDisplay ditherParams = null, IHistoryMethodItem parent = null)
        {
            Name = name;
            _methodStep = methodStep;
            _parent = parent;
            // Supplied dither parameters take priority; otherwise, defaults are made from the
            // instrument's motion system so the property is never null.
            _ditherParameters = ditherParams ?? new HistoryDitherParameters(instrumentMotionSystem);
            Children = new List<IHistoryMethodItem>();
            IsExpanded = true;

        }

        public IndexedSamplePositions IndexedPositions
        {
            get => _indexedPositions;
            protected set { _indexedPositions = value; }
        }
        /// <summary>
        /// Replaces the current indexed set instead of adding to it; the positions list is stored
        /// as given, not copied.
        /// </summary>
        public void AddIndexedPositions(int index, List<HolderPosition> positions )
        {
            _indexedPositions = new IndexedSamplePositions(index, positions);
        }
        public void AddChild(IHistoryMethodItem child)
        {
            Children.Add(child);
        }
        public void AddStepDetail(IStepDetail detail)
        {
            _stepDetails.Add(detail);
        }

        public bool IsExpanded { get; set; }
        public string Name { get; protected set; }
        public List<IHistoryMethodItem> Children { get; protected set; }

        public IHistoryMethodItem Parent
        {
            get { return _parent; }
        }

        public object MethodStep
        {
            get { return _methodStep; }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Assigning the same value returns early, and no change notification is raised
                // either way.
                if (_isSelected == value)
                    return;
                _isSelected = value;
            }
        }

        public List<IStepDetail> StepDetails
        {
            get { return _stepDetails; }
        }

        public List<HolderPosition> SamplePositions
        {
            get { return _samplePositions; }
        }

        public IHistoryDitherParametersDisplay DitherParameters
        {
            get { return _ditherParameters; }
        }
    }
}
