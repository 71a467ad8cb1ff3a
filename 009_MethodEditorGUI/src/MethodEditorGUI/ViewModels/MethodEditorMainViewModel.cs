using Taldarix.Common;

namespace MethodEditorGUI.ViewModels
{
    /// <summary>
    /// Base of the view models that belong to one method editor (steps, temperature settings): each
    /// reaches the editor through MethodEditorUserControlViewModel.
    /// </summary>
    public abstract class MethodEditorMainViewModel : ViewModelBase
    {
        public abstract MethodEditorUserControlViewModel MethodEditorUserControlViewModel { get; }
    }
}
