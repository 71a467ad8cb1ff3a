/*
 * Code-behind for the password-change screen that wires each username and password box to its
 * description label and copies typed passwords into the view model, since a PasswordBox value is
 * not bound through XAML. The view model is fetched when the DataContext changes, and the Loaded
 * handler reads it, so the DataContext must be set before the control loads.
 */
using System.Windows;
using System.Windows.Controls;
using Taldarix.SonoLab.UI.ViewModels;
using Taldarix.Common;

namespace Taldarix.SonoLab.UI.Views
{
    public partial class SetPasswordView : UserControlViewBase    
    {
        private SetPasswordViewModel _viewModel;
        private bool _handlersCreated;

        public SetPasswordView()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(SetPasswordView_Loaded);
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(SetPasswordView_DataContextChanged);
        }

        void SetPasswordView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e0)
        {
            _viewModel = this.DataContext as SetPasswordViewModel;

            if (_handlersCreated)
            {
                return;
            }
            _handlersCreated = true;

            TextBoxAndPasswordBoxDescriptionHelper.CreateUsernameEventHandlers(this.Username, this.UsernameLabel);

            TextBoxAndPasswordBoxDescriptionHelper.CreatePasswordEventHandlers(this.OldPassword, this.OldPasswordLabel);
            // The lambda reads the _viewModel field when the event fires, so it writes to
            // whichever view model was assigned last.
            this.OldPassword.PasswordChanged += (s, e) => { _viewModel.OldPassword = this.OldPassword.Password; };

            TextBoxAndPasswordBoxDescriptionHelper.CreatePasswordEventHandlers(this.NewPassword, this.NewPasswordLabel);
            this.NewPassword.PasswordChanged += (s, e) => { _viewModel.NewPassword = this.NewPassword.Password; };

            TextBoxAndPasswordBoxDescriptionHelper.CreatePasswordEventHandlers(this.ConfirmPassword, this.ConfirmPasswordLabel);
            this.ConfirmPassword.PasswordChanged += (s, e) => { _viewModel.ConfirmPassword = this.ConfirmPassword.Password; };

        }

        void SetPasswordView_Loaded(object sender, RoutedEventArgs e)
        {
            // On non-touch screens, focus goes to the new password box in admin mode, otherwise to
            // the username box.
            if (!InstrumentConfiguration.Instrument_IsTouchScreen)
            {
                if (_viewModel.IsAdminMode)
                {
                    this.NewPassword.Focus();
                }
                else
                {
                    this.Username.Focus();
                }
            }
        }
    }
}
