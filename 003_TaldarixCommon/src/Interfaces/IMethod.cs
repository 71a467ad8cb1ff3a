using System;
using System.Collections.Generic;

namespace Taldarix.Common.Interfaces
{
    public interface IMethod
    {
        #region Fields

        #region Created / edited

        string CreatedBy { get; set; }
        DateTime CreatedOn { get; set; }

        string LastEditedBy { get; set; }
        DateTime LastEditedOn { get; set; }

        #endregion Created / edited

        #region Holder

        string HolderName { get; set; }
        IHolder Holder { get; set; }

        MethodValidationResult MethodValidationResult { get; set; }

        MethodValidationResult HolderValidationResult { get; set; }

        bool HasValidSignature { get; set; }
        bool IsSonoLab8Method { get; set; }

        bool Locked { get; set; }

        #endregion Holder

        #region Temperature Control
        float TempSetpoint { get; set; }
		float? TempOffset { get; set; }
		float ActualTempOffset { get; }
        float MaxRunningTemp { get; set; }
        float MaxTempResumeValue { get; set; }
        float MinRunningTemp { get; set; }
        float MinTempResumeValue { get; set; }
        #endregion Temperature Control

        #region Degas and Water Customization
        bool RunDegas { get; set; }
        bool AdjustWaterDuringMethod { get; set; }
        float MinWaterAdjustmentInterval { get; set; }
        float WaterAdjustmentLevelThreshold { get; set; }
        #endregion Degas and Water Customization

        #region Other

        string Name { get; set; }
        string Version { get; set; }

        InstrumentType Instrument { get; set; }

        string CreationNotes { get; set; }
        #endregion


        #endregion Fields

        /// <summary>
        /// Visits all the steps in a Methods (recursivesly), calling the function until the function returns true, or
        /// there are no steps left to visit.  Returns true if the function returns true
        /// </summary>
        /// <param name="func">Function to run on each step</param>
        /// <returns>True when the the function returns true, False when all steps have been visited and the function never returns true</returns>
        bool VisitSteps(Func<IStep, bool> func);

        bool DoesPositionFallWithinScanStep(HolderPosition pos);

        bool IsTaldarix { get; }

        IStep FirstAfaStep { get; }
        IStep FirstProcessStep { get; }
        string Signature { get; set; }
        string MultipartSignature { get; set; }

        /// <summary>
        /// Checks method if it has a TreatmentStartScan step
        /// </summary>
        bool HasScanSteps();

        /// <summary>
        /// Checks method if it has a Treatment steps
        /// </summary>
        bool HasTreatmentSteps();


        /// <summary>
        /// Fixed at the moment - this should be just for SL-8 and SL-10 methods, not all the other instruments.
        /// </summary>
        bool IsInCurrentInstrumentFamily();

        /// <summary>
        /// Gets a list of all the positions that the Niblet List would result in treatment for
        /// </summary>
        /// <returns>List of HolderPositions</returns>
        IEnumerable<HolderPosition> GetPositions();
        IEnumerable<HolderPosition> GetExpandedPositions();

        IEnumerable<HolderPosition> FilterPositions(List<HolderPosition> filterPositions);
    }
}
