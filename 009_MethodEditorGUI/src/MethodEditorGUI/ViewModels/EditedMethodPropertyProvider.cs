using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace MethodEditorGUI.ViewModels
{
    /// <summary>
    /// Method properties of the method being edited (the pattern of Taldarix.SonoLab.MethodManager.CurrentMethodPropertyProvider),
    /// so parameter limits that depend on the temperature setpoint follow the editor's setpoint.
    /// </summary>
    public class EditedMethodPropertyProvider : IMethodPropertyProvider
    {
        private readonly MethodEditorUserControlViewModel _methodEditorUserControlViewModel;

        public EditedMethodPropertyProvider(MethodEditorUserControlViewModel methodEditorUserControlViewModel)
        {
            _methodEditorUserControlViewModel = methodEditorUserControlViewModel;
        }

        public float? GetFloatValue(string propertyName)
        {
            var tempSettingsViewModel = _methodEditorUserControlViewModel.TempSettingsViewModel;
            if (tempSettingsViewModel == null)
                return null;
            switch (propertyName)
            {
                case "Method.TempSetpoint":
                    return Conversions.TryToSingle(tempSettingsViewModel.TempSetpoint, out var value) ? value : null;
                default:
                    throw new SonoLabException("Unsupported property: " + propertyName);
            }
        }
    }
}
