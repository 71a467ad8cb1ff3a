using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.FileSystem;
using Taldarix.SonoLab10BackupAndRestore;
using Xunit;

namespace Taldarix.Tests
{
    [CollectionDefinition(nameof(BackupAndRestoreTests), DisableParallelization = true)]
    public class WorkingFolderCollection { }

    /// <summary>
    /// Backup and restore of the SonoLab 10 folder. Off Windows, Standards.SonoLab10Directory is
    /// "Taldarix/SonoLab 10" under the working folder, so each test works in a temp folder of its own.
    /// </summary>
    [Collection(nameof(BackupAndRestoreTests))]
    public class BackupAndRestoreTests : IDisposable
    {
        private static readonly string[] BackedUpFiles = { "SonoLab.config", "SonoLab.sqlite", "Board Settings/board.xml",
            "History/run.csv", "Logs/SonoLab.log", "Methods/a.method", "Plate Definitions/p.plate", "Scripts/s.py" };

        private readonly string _previousFolder = Directory.GetCurrentDirectory();
        private readonly string _temp = Directory.CreateTempSubdirectory("backup").FullName;
        private readonly string _sonoLab;

        public BackupAndRestoreTests()
        {
            Directory.SetCurrentDirectory(_temp);
            _sonoLab = Standards.Instance.SonoLab10Directory;
            foreach (var file in BackedUpFiles.Append("notes.txt").Append("Install/setup.msi"))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(_sonoLab, file)));
                File.WriteAllText(Path.Combine(_sonoLab, file), file);
            }
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_previousFolder);
            Directory.Delete(_temp, true);
        }

        [Fact]
        public void BackupZipsConfigDatabasesAndNamedFolders_RestoreBringsThemBack()
        {
            var zipPath = Path.Combine(_temp, "backup.zip");
            Assert.True(new BackupSonoLabCommand(null).BackupSonoLab(new ZipFolder(zipPath, false)));

            var expected = BackedUpFiles.Append(BackupRestorePaths.BACKUP_INFO_FILENAME).OrderBy(f => f, StringComparer.Ordinal);
            using (var zip = ZipFile.OpenRead(zipPath))
                Assert.Equal(expected, zip.Entries.Where(e => e.Name != "").Select(e => e.FullName).OrderBy(f => f, StringComparer.Ordinal));

            File.WriteAllText(Path.Combine(_sonoLab, "SonoLab.config"), "changed");
            File.WriteAllText(Path.Combine(_sonoLab, "Methods/b.method"), "new");
            Assert.True(new RestoreSonoLabCommand().RestoreSonoLab(new ZipFolder(zipPath, true), new EventAggregator()));

            var restored = Directory.GetFiles(_sonoLab, "*", SearchOption.AllDirectories)
                .Select(p => Path.GetRelativePath(_sonoLab, p).Replace('\\', '/')).OrderBy(f => f, StringComparer.Ordinal);
            Assert.Equal(expected, restored);
            Assert.All(BackedUpFiles, f => Assert.Equal(f, File.ReadAllText(Path.Combine(_sonoLab, f))));
        }
    }
}
