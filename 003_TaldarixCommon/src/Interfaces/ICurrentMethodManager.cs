namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// The method loaded for running and its holder (Taldarix.SonoLab.MethodManager.CurrentMethodManager).
    /// </summary>
    public interface ICurrentMethodManager
    {
        string CurrentMethodName { get; }

        IMethod CurrentMethod { get; }

        IHolder CurrentHolder { get; }

        MethodValidationResult MethodValidationResult { get; }

        MethodValidationResult SetCurrentMethodName(string newMethodName, ActionSource actionSource,
            bool checkIfMethodIsRunning = true, bool forceUpdate = false);

        void RefreshCurrentMethod(bool checkIfMethodIsRunning);
    }
}
