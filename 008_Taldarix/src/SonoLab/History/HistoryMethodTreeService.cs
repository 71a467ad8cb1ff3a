/*
 * Builds a display tree from a method run summary, works out which holder positions each node in
 * the tree covers, and then walks the tree to number the steps that were run and attach
 * step-detail records to each node. The calls must come in a fixed order. BuildMethodTree creates
 * `_methodTree`, CalculateMethodTreeSamplePositions (called on the root) fills each node's
 * SamplePositions, and IndexMethodTree() then reads `_methodTree[0]` and those positions. During
 * indexing, `_parentItems` acts as a stack of the containers currently open, so each leaf step can
 * copy its detail up to every enclosing node. BuildStepDetailsForSelection then hands a node's
 * gathered details to a grid.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Diagnostics;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.Common.Helpers;

namespace Taldarix.SonoLab.History
{
    /// <summary>
    /// A wrapper class for IMethodRunSummary that lets us mark up and index the steps in order to find the details of a particular step
    /// </summary>
    public class HistoryMethodTreeService
    {
        /// <summary>
        /// Passed unchanged into every step-detail object that indexing creates.
        /// </summary>
        private readonly string _pathToHistoryData;
        private IMethodRunSummary _methodRunSummary;
        private IMeasurementDataSource _allMeasurements;
        /// <summary>
        /// Set only by BuildMethodTree; IndexMethodTree() reads element 0 of it, so BuildMethodTree
        /// must run first.
        /// </summary>
        private ObservableCollection<IHistoryMethodItem> _methodTree;
        /// <summary>
        /// Every item visited during indexing, held once each; it is cleared at the start of each
        /// IndexMethodTree() call.
        /// </summary>
        private List<IHistoryMethodItem> _methodItems = new List<IHistoryMethodItem>();
        private int _indent = -1;
        /// <summary>
        /// Method, process and repeat items are added before their children are indexed and removed
        /// afterwards, so at a leaf this holds exactly its enclosing containers, root included.
        /// </summary>
        private List<IHistoryMethodItem> _parentItems = new List<IHistoryMethodItem>();

        public HistoryMethodTreeService(string pathToHistoryData, IMethodRunSummary methodRunSummary, IMeasurementDataSource allMeasurements)
        {
            _pathToHistoryData = pathToHistoryData;
            _methodRunSummary = methodRunSummary;
            _allMeasurements = allMeasurements;
        }

        /// <summary>
        /// Creates a new collection on each call, holding a single root item labelled "Method" that
        /// stands for the whole method. The motion system is worked out once from the instrument
        /// model and passed to every node below.
        /// </summary>
        public ObservableCollection<IHistoryMethodItem> BuildMethodTree()
        {
            _methodTree = new ObservableCollection<IHistoryMethodItem>();

            // Add the entire method to the top of the tree
            var mSystem = InstrumentTypeHelper.InstrumentModelToMotionSystem(_methodRunSummary.InstrumentSummary.InstrumentModel);
            IHistoryMethodItem item = new HistoryMethodItem(_methodRunSummary.Method, "Method", mSystem);
            _methodTree.Add(item);

            // Add all other steps to the tree
            _parentItems.Clear();
            foreach (var step in _methodRunSummary.Method.MethodSteps)
            {
                BuildMethodTree(item, step, mSystem, null, item);
            }

            return _methodTree;
        }

        /// <summary>
        /// Recursively creates the item for one step and attaches it under `item`. Process and scan
        /// steps get their own dither parameters built from the step, and a process passes its
        /// parameters down to its inner steps. Repeat steps and all other steps reuse the inherited
        /// `ditherParams`, which are null at the top level. For example, a Treatment inside a
        /// Repeat inside a Process gets the process's parameters.
        /// </summary>
        private void BuildMethodTree(IHistoryMethodItem item, IStep step, MotionSystem instrumentMotionSystem, IHistoryDitherParametersDisplay ditherParams = null, IHistoryMethodItem parent = null)
        {
            IHistoryMethodItem childItem;

            // Build synthetic parameter objects to match process step changes
            if (step is ProcessStep process)
            {
                var procDitherParams = new HistoryDitherParameters(process, instrumentMotionSystem);
                childItem = new HistoryMethodItem(step, StepDescription(step), instrumentMotionSystem, procDitherParams, parent);
                foreach (var innerStep in process.InnerSteps)
                {
                    BuildMethodTree(childItem, innerStep, instrumentMotionSystem, procDitherParams, childItem);
                }
            }
            else if (step is RepeatStep repeat)
            {
                childItem = new HistoryMethodItem(step, StepDescription(step), instrumentMotionSystem, ditherParams, parent);
                foreach (var innerStep in repeat.InnerSteps)
                {
                    BuildMethodTree(childItem, innerStep, instrumentMotionSystem, ditherParams, childItem);
                }
            }
            else if (step is ScanStep scan)
            {
                var scanDitherParams = new HistoryDitherParameters(scan, instrumentMotionSystem);
                childItem = new HistoryMethodItem(step, StepDescription(step), instrumentMotionSystem, scanDitherParams, parent);
            }
            else
            {
                childItem = new HistoryMethodItem(step, StepDescription(step), instrumentMotionSystem, ditherParams, parent);
            }
            // The child is attached only after its whole subtree has been built.
            item.AddChild(childItem);
        }

        /// <summary>
        /// Fills SamplePositions for `item` and its subtree according to the step type. `positions`
        /// carries a process's position list down to the delay, prompt and treatment steps inside
        /// it. The root gathers the union of its children's positions, but it passes no positions
        /// down. As a result, a treatment, delay or prompt placed directly under the method ends up
        /// with an empty list.
        /// </summary>
        public void CalculateMethodTreeSamplePositions(IHistoryMethodItem item, IMethodRunDetails runDetails, List<HolderPosition> positions = null)
        {
            switch (item.MethodStep)
            {
                case Method _:

                    foreach (var child in item.Children)
                    {
                        // Called with no `positions`, so only scan and process children find
                        // positions of their own at this level.
                        CalculateMethodTreeSamplePositions(child, runDetails);
                        foreach (var position in child.SamplePositions)
                        {
                            if (!item.SamplePositions.Contains(position))
                            {
                                item.SamplePositions.Add(position);
                            }
                        }
                    }
                    break;
                case DelayStep _:
                case PromptStep _:
                case TreatmentStep _:
                    // These leaf steps have no positions of their own; they take the filtered
                    // positions handed down by the enclosing process or repeat, without a
                    // duplicate check.
                    if (positions != null)
                    {
                        foreach (var position in positions)
                        {
                            if (UnrestrictedPosition(runDetails, position))
                            {
                                item.SamplePositions.Add(position);
                            }
                        }
                    }
                    break;
                case ScanStep scan:
                    // Scan columns are filtered against the run restrictions but not checked for
                    // duplicates.
                    foreach (var position in scan.SampleColumns)
                    {
                        if (UnrestrictedPosition(runDetails, position))
                        {
                            item.SamplePositions.Add(position);
                        }
                    }
                    break;
                case ProcessStep process:
                    foreach (var info in process.SampleLocations)
                    {
                        if (UnrestrictedPosition(runDetails, info.Position))
                        {
                            // Duplicate sample locations are collapsed here, so each process
                            // position appears once.
                            if (!item.SamplePositions.Contains(info.Position))
                            {
                                item.SamplePositions.Add(info.Position);
                            }
                        }
                    }
                    foreach (var child in item.Children)
                    {
                        // Hands the process's own SamplePositions list to its children, so they
                        // read the positions gathered just above.
                        CalculateMethodTreeSamplePositions(child, runDetails, item.SamplePositions);
                    }
                    break;
                case RepeatStep repeat:
                    foreach (var child in item.Children)
                    {
                        // A repeat passes on whatever positions it received, then gathers the
                        // restricted, de-duplicated union of its children's positions.
                        CalculateMethodTreeSamplePositions(child, runDetails, positions);
                        foreach (var position in child.SamplePositions)
                        {
                            if (UnrestrictedPosition(runDetails, position))
                            {
                                if (!item.SamplePositions.Contains(position))
                                {
                                    item.SamplePositions.Add(position);
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Starts a fresh pass from the root with the counter at 0. The first numbered step gets 1,
        /// because the counter is raised before use. The starting position index is 0, or -1 when
        /// the instrument type can have process steps. Inside a process, the loop replaces it with
        /// the real position index.
        /// </summary>
        public void IndexMethodTree()
        {
            _methodItems.Clear();
            var index = 0;
            var pIdx = 0;
            var instrumentType = InstrumentTypeHelper.InstrumentModelToType(_methodRunSummary.InstrumentSummary.InstrumentModel);

            if (instrumentType.CanHaveProcessSteps())
            {
                pIdx = -1;
            }
            IndexMethodTree(_methodTree[0], ref index, null, pIdx);
        }

        /// <summary>
        /// `index` is passed by ref, so it is one running counter for the whole tree. Each visit to
        /// a treatment, scan or delay raises it by one; a prompt does not raise it and records the
        /// current value. Containers record the counter after all their descendants, so each holds
        /// the last number in its subtree. Children of a repeat are visited Iterations times, so
        /// repeat x2 over a scan and a delay gives 1, 2, 3, 4. Iterations of zero or less visits no
        /// children.
        /// </summary>
        public void IndexMethodTree(IHistoryMethodItem item, ref int index, List<HolderPosition> parentPositions = null, int posIx = -1)
        {
            // Items under a process or repeat are visited several times; this keeps them listed
            // once.
            if (!_methodItems.Contains(item))
            {
                _methodItems.Add(item);
            }

            if (item.MethodStep is Method)
            {
                _parentItems.Add(item);
                // Index all the child items of the method item
                foreach (var child in item.Children)
                {
                    IndexMethodTree(child, ref index, item.SamplePositions, posIx);
                }

                // Index the Method
                var positions = new List<HolderPosition>();
                var instrumentType = InstrumentTypeHelper.InstrumentModelToMotionSystem(_methodRunSummary.InstrumentSummary.InstrumentModel);

                // A single-sample motion system records only H12, whatever positions the tree
                // holds.
                if (instrumentType == MotionSystem.DirectPositioningOneSample)
                {
                    positions.Add(HolderPosition.H12);
                }
                else
                {
                    positions.AddRange(item.SamplePositions);
                }
                item.AddIndexedPositions(index, positions);
                _parentItems.Remove(item);
            }
            else if (item.MethodStep is ProcessStep)
            {
                _parentItems.Add(item);
                // Index all the child items of the process item
                for (var i = 0; i < item.SamplePositions.Count; i++)
                {
                    foreach (var child in item.Children)
                    {
                        IndexMethodTree(child, ref index, item.SamplePositions, i);
                    }
                }

                // Index the Process
                var positions = new List<HolderPosition>();
                var instrumentType = InstrumentTypeHelper.InstrumentModelToMotionSystem(_methodRunSummary.InstrumentSummary.InstrumentModel);
                if (instrumentType == MotionSystem.DirectPositioningOneSample)
                {
                    positions.Add(HolderPosition.H12);
                }
                else
                {
                    positions.AddRange(item.SamplePositions);
                }
                item.AddIndexedPositions(index, positions);
                _parentItems.Remove(item);
            }
            else if (item.MethodStep is RepeatStep repeat)
            {
                _parentItems.Add(item);
                // Index all the child items of the repeat item
                for (var i = 1; i <= repeat.Iterations; i++)
                {
                    foreach (var child in item.Children)
                    {
                        IndexMethodTree(child, ref index, item.SamplePositions, posIx);
                    }
                }

                _parentItems.Remove(item);
            }
            else if (item.MethodStep is TreatmentStep)
            {
                // Raised before the detail is created, so this treatment takes the next number in
                // sequence.
                index++;
                IStepDetail steps = new IndexedStepDetail(_pathToHistoryData, "Treatment", item.MethodStep, _methodRunSummary, _allMeasurements, index);
                var instrumentType = InstrumentTypeHelper.InstrumentModelToMotionSystem(_methodRunSummary.InstrumentSummary.InstrumentModel);
                if (instrumentType == MotionSystem.DirectPositioningOneSample)
                {
                    steps.SamplePositions.Add(HolderPosition.H12);
                }
                else
                {
                    // A treatment covers one position: the entry at `posIx` in the list passed
                    // from its parent.
                    steps.SamplePositions.Add(parentPositions[posIx]);
                }
                item.AddStepDetail(steps);

                if (instrumentType == MotionSystem.DirectPositioningOneSample)
                {
                    item.AddIndexedPositions(index, new List<HolderPosition> { HolderPosition.H12 });
                }
                else
                {
                    item.AddIndexedPositions(index, new List<HolderPosition> { parentPositions[posIx] });
                }

                // Add the step to all ancestors
                foreach (var parentItem in _parentItems)
                {
                    parentItem.AddStepDetail(steps);
                }
            }
            else if (item.MethodStep is ScanStep)
            {
                index++;
                IStepDetail steps = new IndexedStepDetail(_pathToHistoryData, "Scan", item.MethodStep, _methodRunSummary, _allMeasurements, index);
                // A scan's detail carries all of its positions, not a single one.
                steps.SamplePositions.AddRange(item.SamplePositions);
                item.AddStepDetail(steps);

                var positions = new List<HolderPosition>();
                positions.AddRange(item.SamplePositions);
                item.AddIndexedPositions(index, positions);

                // Add the step to all ancestors
                foreach (var parentItem in _parentItems)
                {
                    parentItem.AddStepDetail(steps);
                }
            }
            else if (item.MethodStep is DelayStep delay)
            {
                index++;
                // The label is built here from Duration with an "ms" suffix, separately from
                // StepDescription.
                IStepDetail detail = new IndexedStepDetail(_pathToHistoryData, $"Delay {delay.Duration} ms", item.MethodStep, _methodRunSummary, _allMeasurements, index);
                item.AddStepDetail(detail);

                // Add the step to all ancestors
                foreach (var parentItem in _parentItems)
                {
                    parentItem.AddStepDetail(detail);
                }

                var positions = new List<HolderPosition>();
                positions.AddRange(item.SamplePositions);
                item.AddIndexedPositions(index, positions);
            }
            else if (item.MethodStep is PromptStep prompt)
            {
                // A prompt gets a plain, unnumbered detail and shares the index of the last
                // numbered step before it.
                IStepDetail detail = new StepDetail(_pathToHistoryData, prompt.Message, item.MethodStep, _methodRunSummary, _allMeasurements);
                detail.SamplePositions.AddRange(item.SamplePositions);
                item.AddStepDetail(detail);

                var positions = new List<HolderPosition>();
                positions.AddRange(item.SamplePositions);
                item.AddIndexedPositions(index, positions);

                // Add the step to all ancestors
                foreach (var parentItem in _parentItems)
                {
                    parentItem.AddStepDetail(detail);
                }
            }
            // Lowered once per visited item of every kind.
            _indent--;
        }

        /// <summary>
        /// Gives a short type label for debug output, or "???" for any step type not listed.
        /// </summary>
        string ItemStr(IHistoryMethodItem item)
        {
            if (item.MethodStep is Method) return "Method";
            else if (item.MethodStep is ProcessStep) return "Process";
            else if (item.MethodStep is RepeatStep) return "Repeat";
            else if (item.MethodStep is TreatmentStep) return "Treatment";
            else if (item.MethodStep is ScanStep) return "Scan";
            else if (item.MethodStep is DelayStep) return "Delay";
            else if (item.MethodStep is PromptStep) return "Prompt";
            else return "???";
        }

        /// <summary>
        /// Writes one debug line for an item: its label, then the index of each indexed detail, or
        /// the description of any other detail.
        /// </summary>
        private void PrintStepDetails(IHistoryMethodItem item)
        {
            var sp = new string(' ', _indent);
            Debug.Write(sp + "==>" + ItemStr(item) + " ");
            if (item.StepDetails.Count == 0)
            {
                Debug.Write("has no step details");
            }
            else
            {
                foreach (var detail in item.StepDetails)
                {
                    if (detail is IIndexedStepDetail)
                    {
                        Debug.Write($"[{((IIndexedStepDetail)detail).Index}]");
                    }
                    else
                    {
                        Debug.Write("[" + detail.Description + "]");
                    }
                }
            }
            Trace.WriteLine("");
        }

        /// <summary>
        /// Copies the details into a new collection in the same order, so changes made to the
        /// grid's collection do not touch the item's own list.
        /// </summary>
        public ObservableCollection<IStepDetail> BuildStepDetailsForSelection(IHistoryMethodItem selectedItem)
        {
            var resultsForGrid = new ObservableCollection<IStepDetail>();

            foreach (var step in selectedItem.StepDetails)
            {
                resultsForGrid.Add(step);
            }
            return resultsForGrid;
        }

        private bool UnrestrictedPosition(IMethodRunDetails runDetails, HolderPosition pos)
        {
            // An empty restriction list means every position is allowed; otherwise only the listed
            // positions pass.
            if (runDetails.PositionRestrictions.Count == 0) return true;
            return runDetails.PositionRestrictions.Contains(pos);
        }

        /// <summary>
        /// Builds the tree labels. For example, a repeat with Iterations 3 gives "Repeat (x3)" and
        /// a treatment with Duration 2.5 gives "Treatment (2.5 s)". An unlisted step type falls
        /// back to its full type name.
        /// </summary>
        private string StepDescription(IStep step)
        {
            switch (step)
            {
                case ProcessStep process:
                    return $"Process ({process.SampleLocations.Count} positions)";
                case RepeatStep repeat:
                    return $"Repeat (x{repeat.Iterations})";
                case ScanStep scan:
                    return $"Scan ({scan.SampleColumns.Count} columns)";
                case TreatmentStep treatment:
                    return $"Treatment ({treatment.Duration:F1} s)";
                case DelayStep delay:
                    return $"Delay ({delay.Duration:F1} s)";
                case PromptStep _:
                    return "Prompt";
                default:
                    break;
            }
            return step.GetType().ToString();
        }
    }
}
