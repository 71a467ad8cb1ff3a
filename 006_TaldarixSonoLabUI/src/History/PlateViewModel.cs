using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.History;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Taldarix.SonoLab.UI.History
{
    using Taldarix.Common;
    using Taldarix.SonoLab.History;
    using Taldarix.SonoLab.UI.History;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a plate as twelve checkable rows and exposes the checked rows as sample locations.
    /// </summary>
    public class PlateViewModel : ViewModelBase
    {
        public bool IsLabeled { get; } = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlateViewModel"/> class
        /// </summary>
        public PlateViewModel()
        {
            _RVM = new PlateRowViewModel[]
            {
                new PlateRowViewModel(false),
                new PlateRowViewModel(false),
                new PlateRowViewModel(false),
                new PlateRowViewModel(false),
                new PlateRowViewModel(false),
                new PlateRowViewModel(false),
                new PlateRowViewModel(false),
                new PlateRowViewModel(false),
                new PlateRowViewModel(false),
                new PlateRowViewModel(false),
                new PlateRowViewModel(false),
                new PlateRowViewModel(false)
            };
        }

        #region Event Handlers

        /// <summary>
        /// Handles the SampleLocationsChanged event of the PlateModel instance
        /// </summary>
        /// <param name="sender">Object that raised the event</param>
        /// <param name="e">The <see cref="SampleLocationsEventArgs"/> instance containing the event data</param>
        private void OnSampleLocationsChanged(object sender, SampleLocationsEventArgs e)
        {
            SampleLocations = e.Positions;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Applies the checkbox to just one row on the plate.
        /// </summary>
        /// <param name="position">Indicates which row is the one to check</param>
        public void CheckOne(int position)
        {
            SetAllRows(false);

            try
            {
                _RVM[position - 1].IsChecked = true;
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Unexpected position while trying to check one plate row: {0}:{1}{2}", position, Environment.NewLine, ex.ToString()), ex);
            }
        }

        /// <summary>
        /// Causes all rows to either be checked or not.
        /// </summary>
        /// <param name="isSelected">True to check all rows, false to uncheck them</param>
        public void SetAllRows(bool isSelected)
        {
            for (int i = 0; i < RVM.Length; i++)
            {
                RVM[i].IsChecked = isSelected;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the sample locations corresponding to the checked plate rows.
        /// </summary>
        public List<Common.Interfaces.HolderPosition> SampleLocations
        {
            get
            {
                _sampleLocations = new List<Common.Interfaces.HolderPosition>();

                if (RVM[0].IsChecked) _sampleLocations.Add(Common.Interfaces.HolderPosition.L1);
                if (RVM[1].IsChecked) _sampleLocations.Add(Common.Interfaces.HolderPosition.L2);
                if (RVM[2].IsChecked) _sampleLocations.Add(Common.Interfaces.HolderPosition.L3);
                if (RVM[3].IsChecked) _sampleLocations.Add(Common.Interfaces.HolderPosition.L4);
                if (RVM[4].IsChecked) _sampleLocations.Add(Common.Interfaces.HolderPosition.L5);
                if (RVM[5].IsChecked) _sampleLocations.Add(Common.Interfaces.HolderPosition.L6);
                if (RVM[6].IsChecked) _sampleLocations.Add(Common.Interfaces.HolderPosition.L7);
                if (RVM[7].IsChecked) _sampleLocations.Add(Common.Interfaces.HolderPosition.L8);
                if (RVM[8].IsChecked) _sampleLocations.Add(Common.Interfaces.HolderPosition.L9);
                if (RVM[9].IsChecked) _sampleLocations.Add(Common.Interfaces.HolderPosition.L10);
                if (RVM[10].IsChecked) _sampleLocations.Add(Common.Interfaces.HolderPosition.L11);
                if (RVM[11].IsChecked) _sampleLocations.Add(Common.Interfaces.HolderPosition.L12);

                return _sampleLocations;
            }

            set
            {
                _sampleLocations = value;
                SetAllRows(false);

                foreach (Common.Interfaces.HolderPosition sampleLocation in _sampleLocations)
                {
                    switch (sampleLocation)
                    {
                        case Common.Interfaces.HolderPosition.L1:
                            _RVM[0].IsChecked = true;
                            break;

                        case Common.Interfaces.HolderPosition.L2:
                            _RVM[1].IsChecked = true;
                            break;

                        case Common.Interfaces.HolderPosition.L3:
                            _RVM[2].IsChecked = true;
                            break;

                        case Common.Interfaces.HolderPosition.L4:
                            _RVM[3].IsChecked = true;
                            break;

                        case Common.Interfaces.HolderPosition.L5:
                             _RVM[4].IsChecked = true;
                            break;

                        case Common.Interfaces.HolderPosition.L6:
                            _RVM[5].IsChecked = true;
                            break;

                        case Common.Interfaces.HolderPosition.L7:
                            _RVM[6].IsChecked = true;
                            break;
                        case Common.Interfaces.HolderPosition.L8:
                            _RVM[7].IsChecked = true;
                            break;

                        case Common.Interfaces.HolderPosition.L9:
                             _RVM[8].IsChecked = true;
                            break;
                        case Common.Interfaces.HolderPosition.L10:
                            _RVM[9].IsChecked = true;
                            break;

                        case Common.Interfaces.HolderPosition.L11:
                             _RVM[10].IsChecked = true;
                            break;

                        case Common.Interfaces.HolderPosition.L12:
                            _RVM[11].IsChecked = true;
                            break;

                        default:
                            break;
                    }
                }

                RaisePropertyChanged("SampleLocations");
            }
        }

        /// <summary>
        /// Gets or sets the plate model class instance associated with this view model
        /// </summary>
        public IPlateModel PlateModel
        {
            get { return _plateModel; }
            set
            {
                if (_plateModel != value)
                {
                    _plateModel = value;
                }
            }
        }

        /// <summary>
        /// Gets an array of 12 plate row view model classes representing the 12 rows in the plate
        /// </summary>
        public PlateRowViewModel[] RVM
        {
            get { return _RVM; }
        }

        /// <summary>
        /// Gets a flag indicating if the plate is visible, which is the case when the motion system supports plates.
        /// </summary>
        public bool IsVisible
        {
            get { return (Taldarix.Common.MotionSystemExtensionMethods.PlateSupported(InstrumentConfiguration.Motion_System)); }
        }
        #endregion

        #region Private Data

        private static readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Holds the sample locations corresponding to the checked plate rows.
        /// </summary>
        List<Taldarix.Common.Interfaces.HolderPosition> _sampleLocations;

        /// <summary>
        /// Holds the model class instance associated with this view model
        /// </summary>
        private IPlateModel _plateModel;

        /// <summary>
        /// Holds the array of 12 plate row view model instances
        /// </summary>
        private readonly PlateRowViewModel[] _RVM;

        /// <summary>
        /// Holds a placeholder plate row view model instance
        /// </summary>
        private PlateRowViewModel _dummyPlateRowViewModel = new PlateRowViewModel(false);

        #endregion
    }
}
