/*
 * Backs the admin screen: it exposes the general and users child view models and decides whether
 * the users tab is shown and which tab opens first, both fixed once in the constructor.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Prism.Commands;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class AdminViewModel : ViewModelBase
    {
        private bool _isUsersTabVisible;
        private int _selectedTabIndex;

        public AdminViewModel(AdminGeneralViewModel generalViewModel, AdminUsersViewModel usersViewModel)
        {
            GeneralVM = generalViewModel;
            UsersVM = usersViewModel;
            // The users tab is hidden only on a cluster instrument that is not the cluster
            // manager.
            IsUsersTabVisible = InstrumentConfiguration.ApplicationType.IsClusterManager() || !InstrumentConfiguration.IsClusterInstrument;
            // Opens on index 0 when the users tab is shown, otherwise on index 1.
            SelectedTabIndex = IsUsersTabVisible ? 0 : 1;
        }

        public bool IsUsersTabVisible
        {
            get { return _isUsersTabVisible; }
            set { SetProperty(ref _isUsersTabVisible, value); }
        }

        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set { SetProperty(ref _selectedTabIndex, value); }
        }

        public AdminGeneralViewModel GeneralVM { get; private set; }

        public AdminUsersViewModel UsersVM { get; private set; }
    }
}
