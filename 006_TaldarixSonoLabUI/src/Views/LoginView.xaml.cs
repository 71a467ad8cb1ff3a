/*
 * Code-behind for the login screen that wires the username and password boxes to their description
 * labels and pushes typed passwords into the view model. A PasswordBox value cannot be bound from
 * XAML. On non-touch instruments it puts focus in the username box once the control loads.
 */
using System.Windows;
using System.Windows.Controls;
using Taldarix.SonoLab.UI.ViewModels;
using Taldarix.Common;

namespace Taldarix.SonoLab.UI.Views
{
    public partial class LoginView : UserControlViewBase   
    {
        public LoginViewModel _viewModel;
        private bool _handlersCreated;

        public LoginView()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(LoginView_Loaded);
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(LoginView_DataContextChanged);
        }

        void LoginView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e0)
        {
            _viewModel = this.DataContext as LoginViewModel;
            if (_handlersCreated)
            {
                return;
            }
            _handlersCreated = true;
            TextBoxAndPasswordBoxDescriptionHelper.CreateUsernameEventHandlers(this.Username, this.UsernameLabel);

            TextBoxAndPasswordBoxDescriptionHelper.CreatePasswordEventHandlers(this.Password, this.PasswordLabel);
            // The lambda reads the view model field, so edits go to the current DataContext.
            this.Password.PasswordChanged += (s, e) => { if (_viewModel != null) { _viewModel.Password = this.Password.Password; } };

        }

        void LoginView_Loaded(object sender, RoutedEventArgs e)
        {
            // Touch-screen instruments skip auto-focus, so no box is selected until the user taps
            // one.
            if (!InstrumentConfiguration.Instrument_IsTouchScreen)
            {
                this.Username.Focus();
            }
        }
    }
}
