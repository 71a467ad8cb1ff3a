/*
 * Holds the behaviour common to plate adapters that drive a PlateViewModel. Subclasses load, list,
 * save and validate plates. Initialize sets which fields are visible, and SetDefaults fills a new
 * plate definition. For each set of radio-style options, SetDefaults makes exactly one choice
 * true.
 */
using Taldarix.Common.Interfaces;
using MethodEditorGUI.ViewModels;
using System;
using System.Collections.Generic;
using Taldarix.Common;
using MethodEditorGUI.Helpers;

namespace MethodEditorGUI.InstrumentAdapters
{
    public abstract class BasePlateAdapter : IPlateAdapter, IExists
    {
        const string MAX_USAGES_PER_POSITION_LABEL_TEXT = "Maximum # of Usages per ";
        /// <summary>
        /// Matches the text of DateTime.MinValue in US-style formatting.
        /// </summary>
        protected const string DefaultForDateTimeType = "1/1/0001 12:00:00 AM";

        protected PlateViewModel _plateViewModel;

        public abstract bool LoadPlate(string plateName);
        public abstract List<string> GetPlateList();
        public abstract void SavePlate(string plateName, bool isNew);
        public abstract bool Exists(string plateName);
        public abstract bool Validate();

        public BasePlateAdapter(PlateViewModel plateViewModel)
        {
            _plateViewModel = plateViewModel;
        }

        public virtual void Initialize()
        {
            _plateViewModel.IsRFIDTypeVisible = false;
            _plateViewModel.IsMaxUsagesVisible = true;
            _plateViewModel.IsMaxUsagesPerPositionVisible = true;
            _plateViewModel.IsExpirationDateVisible = true;
            _plateViewModel.IsEnforceVisible = true;
            // Adds the transducer shape's position name to the label, giving "Maximum # of Usages
            // per " followed by that name.
            _plateViewModel.MaxUsagesPerPositionLabel = MAX_USAGES_PER_POSITION_LABEL_TEXT +
                InstrumentConfiguration.Instrument_TransducerShape.GetPositionName();
        }

        public virtual void SetDefaults()
        {
            _plateViewModel.RFIDOffsetX = 0.ToString();
            _plateViewModel.RFIDOffsetY = 0.ToString();
            _plateViewModel.RFIDOffsetZ = 0.ToString();
            _plateViewModel.RFIDTypeIsChip = false;
            _plateViewModel.RFIDTypeIsLabel = true;
            _plateViewModel.SourceIsTaldarix = true;
            _plateViewModel.SourceIsOther = false;
            _plateViewModel.RequiresIPValidation = true;
            _plateViewModel.UseFreqHopping = true;
            _plateViewModel.BarcodeScanLevelIsNone = false;
            _plateViewModel.BarcodeScanLevelIsSingle = true;
            _plateViewModel.BarcodeScanLevelIsColumn = false;
            _plateViewModel.BarcodeScanLevelIsPosition = false;
            _plateViewModel.RFIDScanLevelIsSingle = true;
            _plateViewModel.RFIDScanLevelIsColumn = false;
            _plateViewModel.RFIDScanLevelIsPosition = false;
        }

        #region HELPER METHODS
        /// <summary>
        /// Reads the property's value through the tag lookup and rounds it to the tag's precision
        /// in decimal, which avoids binary float rounding errors. For example, 2.345 with precision
        /// 2 gives 2.35, where banker's rounding would give 2.34.
        /// </summary>
        protected float RoundFloat(object obj, string propName)
        {
            ITagInformation tagInfo = TagLookup.Singleton.GetTag(obj, propName);
            object correspondingDataObjectValue = TagLookup.Singleton.GetValue(obj, propName);
            return (float)Math.Round(System.Convert.ToDecimal(correspondingDataObjectValue), tagInfo.Precision,
                MidpointRounding.AwayFromZero);
        }
        #endregion
    }
}
