/*
 * Base of the application's view models. Change notification comes from BindableBase, and the
 * shared event aggregator is resolved from the Unity container. IsBusy and DoBusy mark long work
 * and refresh the commands through UpdateUI. Properties tagged with [Parameter] are validated and
 * formatted through their tag's rules, which a view model can override per tag; a property that
 * fails keeps an error (INotifyDataErrorInfo, so bound boxes show it) until a later value of it
 * passes, and HasErrors tells whether any property still fails. When a touchable
 * box gains focus, PrepareForEditing shows the tag's prompt and, on touch screens, opens the
 * on-screen keyboard that fits the box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using Prism.Events;
using Prism.Mvvm;
using Unity;
using Taldarix.Common.Interfaces;
using Taldarix.Common.UI;

namespace Taldarix.Common
{
    public abstract class ViewModelBase : BindableBase, INotifyDataErrorInfo
    {
        protected IEventAggregator _eventAggregator;

        /// <summary>
        /// The touchable box that last gained focus; set by TouchableBoxBase before it calls
        /// PrepareForEditing.
        /// </summary>
        public static FrameworkElement ElementBeingEdited { get; set; }

        private static bool _keyboardCloseSubscribed;

        protected ViewModelBase()
        {
            _eventAggregator = UnityContainerSingleton.Instance.Resolve<IEventAggregator>();
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (SetProperty(ref _isBusy, value))
                    UpdateUI();
            }
        }

        private bool _validationError;
        public virtual bool ValidationError
        {
            get => _validationError;
            set => SetProperty(ref _validationError, value);
        }

        /// <summary>
        /// The error text of each property whose last validated value failed, by property name.
        /// </summary>
        protected readonly Dictionary<string, string> _validationErrors = new Dictionary<string, string>();

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors => _validationErrors.Count > 0;

        public IEnumerable GetErrors(string propertyName)
        {
            return propertyName != null && _validationErrors.TryGetValue(propertyName, out var error) ? new[] { error } : new string[0];
        }

        private string _promptMessage;
        public virtual string PromptMessage
        {
            get => _promptMessage;
            set => SetProperty(ref _promptMessage, value);
        }

        /// <summary>
        /// Runs the action with IsBusy set, and clears it afterwards even when the action throws.
        /// </summary>
        protected void DoBusy(Action action)
        {
            IsBusy = true;
            try
            {
                action();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Refreshes what depends on the view model's state, typically the commands' CanExecute.
        /// </summary>
        protected virtual void UpdateUI()
        {
        }

        /// <summary>
        /// Called once the view showing this view model has loaded.
        /// </summary>
        public virtual void OnLoaded()
        {
        }

        /// <summary>
        /// Validates a value for the [Parameter] tag of the named property and records the outcome
        /// in ValidationError and in the property's error, whose text is the tag's prompt.
        /// </summary>
        public ParameterValidationResult ValidateParameter(object value, [CallerMemberName] string propertyName = null)
        {
            var tagName = TagLookup.GetTagName(this, propertyName);
            var result = ComputeParameterValidation(tagName, value);
            var failed = result != ParameterValidationResult.Success;

            bool changed;
            if (failed)
            {
                var tag = tagName == null ? null : TagLookup.Singleton.GetTag(tagName);
                var message = tag == null ? "Invalid value" : ComputePromptMessage(tag);
                changed = !_validationErrors.TryGetValue(propertyName, out var oldMessage) || oldMessage != message;
                _validationErrors[propertyName] = message;
            }
            else
            {
                changed = _validationErrors.Remove(propertyName);
            }
            if (changed)
            {
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
                RaisePropertyChanged(nameof(HasErrors));
            }

            ValidationError = failed;
            return result;
        }

        /// <summary>
        /// A value without a tag has no rules to break.
        /// </summary>
        public virtual ParameterValidationResult ComputeParameterValidation(string tagName, object value)
        {
            if (tagName == null)
                return ParameterValidationResult.Success;
            return ParameterValidation.Validate(tagName, value);
        }

        public virtual string ComputePromptMessage(ITagInformation tagInfo)
        {
            return TagLookup.Singleton.GetKeyboardPrompt(tagInfo);
        }

        /// <summary>
        /// Rewrites the text of the property tagged tagName in the tag's decimal format.
        /// </summary>
        public virtual void FormatParameter(string tagName)
        {
            foreach (var property in GetType().GetProperties())
            {
                if (TagLookup.GetTagName(property) == tagName)
                    FormatProperty(property, tagName);
            }
        }

        public virtual void FormatParameters()
        {
            foreach (var property in GetType().GetProperties())
            {
                var tagName = TagLookup.GetTagName(property);
                if (tagName != null)
                    FormatProperty(property, tagName);
            }
        }

        private void FormatProperty(PropertyInfo property, string tagName)
        {
            if (tagName == null || property.PropertyType != typeof(string) || !property.CanWrite || property.GetIndexParameters().Length > 0)
                return;

            var tag = TagLookup.Singleton.GetTag(tagName);
            if (tag == null || tag.Type != ParameterType.Decimal)
                return;

            if (Conversions.TryToSingle(property.GetValue(this), out var value))
                property.SetValue(this, tag.FormatDecimal(value));
        }

        /// <summary>
        /// Shows the prompt of the edited box's tag and, on a touch screen or when forced, opens
        /// the numeric or the alphanumeric on-screen keyboard for it. A text box without a tag
        /// gets no keyboard, so scanners can type into it.
        /// </summary>
        public virtual void PrepareForEditing(bool forceKeyboard)
        {
            var element = ElementBeingEdited;
            if (element == null)
                return;

            var tagName = Convert.ToString(element.Tag);
            var tag = string.IsNullOrEmpty(tagName) ? null : TagLookup.Singleton.GetTag(tagName);
            if (tag != null)
                PromptMessage = ComputePromptMessage(tag);

            if (!forceKeyboard && !InstrumentConfiguration.Instrument_IsTouchScreen)
                return;
            if (!(element is TouchablePasswordBox) && string.IsNullOrEmpty(tagName))
                return;

            if (!_keyboardCloseSubscribed)
            {
                _keyboardCloseSubscribed = true;
                _eventAggregator.GetEvent<Events.OnscreenKeyboardCloseRequested>().Subscribe(() => UIHelpers.Invoke(CloseKeyboards));
            }

            CloseKeyboards();
            var promptText = tag?.DisplayName ?? string.Empty;
            var owner = Window.GetWindow(element);
            if (element is TouchableTextBox && tag != null && (tag.Keyboard == KeyboardKind.Numeric || tag.Type == ParameterType.Integer || tag.Type == ParameterType.Decimal))
            {
                var keyboard = new NumericKeyboardDialog { DataContext = new NumericKeyboardViewModel(promptText, element), Owner = owner };
                keyboard.UpperLeft = NumericKeyboardDialog.CalcPositionForKeyboard(element);
                keyboard.Show();
            }
            else
            {
                var keyboard = new AlphaKeyboardDialog { DataContext = new AlphaKeyboardViewModel(promptText, element), Owner = owner };
                keyboard.UpperLeft = AlphaKeyboardDialog.CalcPositionForKeyboard(element);
                keyboard.Show();
            }
        }

        private static void CloseKeyboards()
        {
            NumericKeyboardDialog.CloseKeyboard();
            AlphaKeyboardDialog.CloseKeyboard();
        }
    }
}
