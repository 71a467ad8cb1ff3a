namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// The dialog that reminds the user to archive the history (Taldarix.SonoLab.UI.History.ArchiveReminderViewModel).
    /// </summary>
    public interface IArchiveReminderViewModel : IDialogViewModel
    {
    }
}
