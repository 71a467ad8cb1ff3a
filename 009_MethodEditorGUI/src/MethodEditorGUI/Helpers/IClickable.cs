namespace MethodEditorGUI.Helpers
{
    /// <summary>
    /// A step that reacts to a click on its view (StepView calls Click).
    /// </summary>
    public interface IClickable
    {
        void Click();
    }
}
