using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Prism.Events;
using Taldarix.Common;
using Taldarix.SonoLab10BackupAndRestore;
using Unity;
using Xunit;
using ZipFolder = Taldarix.Common.FileSystem.ZipFolder;

namespace Taldarix.Tests
{
    [CollectionDefinition(nameof(BackupAndRestoreTests), DisableParallelization = true)]
    public class WorkingFolderCollection { }

    /// <summary>
    /// Restore of the SonoLab 10 folder. Off Windows, Standards.SonoLab10Directory is "Taldarix/SonoLab 10"
    /// under the working folder, so each test works in a temp folder of its own, also its home
    /// (the restore screen starts in the documents folder, $HOME/Documents there). The backup itself
    /// (BackupSonoLabCommand) cannot run here: its error path names WPF's MessageBoxButton.
    /// </summary>
    [Collection(nameof(BackupAndRestoreTests))]
    public class BackupAndRestoreTests : IDisposable
    {
        private static readonly string[] BackupFiles = { "SonoLab.config", "SonoLab.sqlite", BackupRestorePaths.BACKUP_INFO_FILENAME,
            "Board Settings/board.xml", "History/run.csv", "Logs/SonoLab.log", "Methods/a.method", "Plate Definitions/p.plate", "Scripts/s.py" };

        private readonly string _previousFolder = Directory.GetCurrentDirectory();
        private readonly string _previousHome = Environment.GetEnvironmentVariable("HOME");
        private readonly string _temp = Directory.CreateTempSubdirectory("backup").FullName;
        private readonly string _documents;

        public BackupAndRestoreTests()
        {
            Directory.SetCurrentDirectory(_temp);
            Environment.SetEnvironmentVariable("HOME", _temp);
            _documents = Directory.CreateDirectory(Path.Combine(_temp, "Documents")).FullName;
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_previousFolder);
            Environment.SetEnvironmentVariable("HOME", _previousHome);
            Directory.Delete(_temp, true);
        }

        private string MakeZip(string name, params string[] entries)
        {
            var path = Path.Combine(_documents, name);
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
                foreach (var entry in entries)
                    using (var writer = new StreamWriter(zip.CreateEntry(entry).Open())) writer.Write(entry);
            return path;
        }

        [Fact]
        public void RestoreReplacesTheSonoLabFolderWithTheBackup()
        {
            var sonoLab = Standards.Instance.SonoLab10Directory;
            Directory.CreateDirectory(Path.Combine(sonoLab, "Methods"));
            System.IO.File.WriteAllText(Path.Combine(sonoLab, "SonoLab.config"), "changed");
            System.IO.File.WriteAllText(Path.Combine(sonoLab, "Methods/b.method"), "not in the backup");
            var zipPath = MakeZip("backup.zip", BackupFiles);

            Assert.True(new RestoreSonoLabCommand().RestoreSonoLab(new ZipFolder(zipPath, true), new EventAggregator()));

            var restored = Directory.GetFiles(sonoLab, "*", SearchOption.AllDirectories).Select(p => Path.GetRelativePath(sonoLab, p).Replace('\\', '/'));
            Assert.Equal(BackupFiles.OrderBy(f => f, StringComparer.Ordinal), restored.OrderBy(f => f, StringComparer.Ordinal));
            Assert.All(BackupFiles, f => Assert.Equal(f, System.IO.File.ReadAllText(Path.Combine(sonoLab, f))));
        }

        [Fact]
        public void RestoreRefusesAZipWithoutTheBackupStamp()
        {
            UnityContainerSingleton.Instance.RegisterType<IEventAggregator, EventAggregator>(TypeLifetime.ContainerControlled);
            MakeZip("other.zip", "SonoLab.config");
            MakeZip("backup.zip", BackupFiles);
            var viewModel = new RestoreSonoLabViewModel(new RestoreSonoLabCommand(), null);
            var other = viewModel.SelectFolderVM.Children.Single(c => c.Name == "other.zip");
            var backup = viewModel.SelectFolderVM.Children.Single(c => c.Name == "backup.zip");

            other.IsSelected = true;
            Assert.False(((System.Windows.Input.ICommand)viewModel.RestoreCommand).CanExecute(null));
            Assert.Equal("Not a SonoLab Backup Zip Folder", viewModel.RestoreFolder);

            other.IsSelected = false;
            backup.IsSelected = true;
            Assert.True(((System.Windows.Input.ICommand)viewModel.RestoreCommand).CanExecute(null));
        }
    }
}
