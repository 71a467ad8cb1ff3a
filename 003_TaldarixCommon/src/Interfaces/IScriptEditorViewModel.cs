/*
 * Renames, closes or deletes scripts by name, reloads the current script, and exposes a settable
 * instrument reference.
 */
namespace Taldarix.Common.Interfaces
{
    public interface IScriptEditorViewModel
    {
        void RenameScript(string scriptName);
        void CloseScript(string scriptName);
        void DeleteScript(string scriptName);
        void ReloadCurrentScript();

        IInstrument Instrument { get; set; }
    }
}
