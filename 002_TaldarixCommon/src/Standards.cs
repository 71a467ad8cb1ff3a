/*
 * Builds one shared instance that works out the application's folder layout under the machine's
 * Common Documents folder, together with the standard file names, extensions and version strings.
 * Other code reads paths through Standards.Instance, builds method and plate definition paths from
 * bare names, and compares such names regardless of folder, extension or case. The path properties
 * never touch the disk. SetupSonoLab10Directories creates the folder tree and writes a default
 * config file, but only when no config file exists yet.
 */
using Taldarix.Common.FileSystem;
using System;
using System.IO;
using File = System.IO.File;
using System.Reflection;

namespace Taldarix.Common
{
    /// <summary>
    /// Sealed, with a private constructor, so Instance is the only object, and every path is fixed
    /// when it is constructed.
    /// </summary>
    public sealed class Standards
    {
        #region Standard Extensions

        /// <summary>
        /// Extensions are stored without the leading dot; GetMethodPath and GetPlateDefinitionPath
        /// add the dot themselves.
        /// </summary>
        private const string METHOD_EXTENSION = "mthd";
        private const string PLATE_EXTENSION = "plt";

        private const string HISTORY_SUMMARY_EXTENSION = "xml";
        private const string HISTORY_MEASUREMENTS_EXTENSION = "csv";
        private const string HISTORY_TREATMENTS_EXTENSION = "csv";

        private const string BARCODES_EXTENSION = "csv";
        private const string RFID_SCANS_EXTENSION = "csv";

        private const string LOG_EXTENSION = "log";

        #endregion Standard Extensions

        private const string METHOD_RUN_SUMMARY_FILE_PREFIX = "Summary";
        private const string MEASUREMENTS_FILE_PREFIX = "Measurements";

        private const string SONOLAB_CONFIG_FILENAME = "SonoLab.config";
        private const string CLUSTER_MANAGER_CONFIG_FILENAME = "ClusterManager.config";
        private const string CUSTOM_PARAMETERS_FILENAME = "CustomParameters.xml";

        /// <summary>
        /// Default content for the standalone config file: a loopback API address and port 8100.
        /// The cluster instrument variant below leaves appSettings without entries.
        /// </summary>
        private const string DEFAULT_CONFIG_FILE_XML = @"<?xml version=""1.0"" encoding=""utf-8"" ?>
<configuration>
    <appSettings>
        <add key=""API_IPAddress"" value=""127.0.0.1"" />
        <add key=""API_Port"" value=""8100"" />
        <!--<add key = ""User_LIMSFileCopyPath"" value=""ENTER PATH"" />-->
    </appSettings>
</configuration>";

        private const string DEFAULT_CLUSTER_INSTRUMENT_CONFIG_FILE_XML = @"<?xml version=""1.0"" encoding=""utf-8"" ?>
<configuration>
    <appSettings>
        <!--<add key = ""User_LIMSFileCopyPath"" value=""ENTER PATH"" />-->
    </appSettings>
</configuration>";

        private const string DEFAULT_CLUSTER_MANAGER_CONFIG_FILE_XML = @"<?xml version=""1.0"" encoding=""utf-8"" ?>
<configuration>
    <appSettings>
    </appSettings>
</configuration>";

        /// <summary>
        /// Also used as the application folder name under Taldarix, so changing it moves every
        /// SonoLab10 path.
        /// </summary>
        public const string SONOLAB_FAMILY = "SonoLab 10";

        /// <summary>
        /// Created by the static initializer, so the constructor runs once and its path and version
        /// values are shared by all callers.
        /// </summary>
        public static Standards Instance { get; } = new Standards();

        private readonly Taldarix.Common.Interfaces.ILogger _logger = LoggerManager.GetLogger();

        private Standards()
        {
            // UriBuilder.Path strips the file scheme from CodeBase, and UnescapeDataString decodes
            // escapes such as %20. ExeDirectory is therefore the folder that holds the assembly
            // containing this class.
            Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            string codeBase = assembly.CodeBase;
            UriBuilder builder = new UriBuilder(codeBase);
            string assemblyPath = Uri.UnescapeDataString(builder.Path);

            ExeDirectory = Path.GetDirectoryName(assemblyPath);

            // Common Documents is shared by all users of the machine, so every folder below forms
            // one per-machine tree, for example C:\Users\Public\Documents\Taldarix\SonoLab 10 on a
            // typical Windows install.
            RootDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);

            TaldarixDirectory = Path.Combine(RootDirectory, "Taldarix");
            SonoLab10Directory = Path.Combine(TaldarixDirectory, SONOLAB_FAMILY);
            SonoLab10LogsDirectory = Path.Combine(SonoLab10Directory, "Logs");
            SonoLab10MethodFailureLogsDirectory = Path.Combine(SonoLab10LogsDirectory, "Method Failure Reports");
            SonoLab10MethodsDirectory = Path.Combine(SonoLab10Directory, "Methods");
            SonoLab10MethodsArchiveDirectory = Path.Combine(SonoLab10MethodsDirectory, "Archive");
            SonoLab10MethodTemplatesDirectory = Path.Combine(SonoLab10MethodsDirectory, "Templates");
            SonoLab10HistoryDirectory = Path.Combine(SonoLab10Directory, "History");
            SonoLab10HistoryArchiveDirectory = Path.Combine(SonoLab10HistoryDirectory, "Archive");
            SonoLab10PlateDefinitionsDirectory = Path.Combine(SonoLab10Directory, "Plate Definitions");
            SonoLab10ScriptsDirectory = Path.Combine(SonoLab10Directory, "Scripts");
            ManFieldScriptsDirectory = Path.Combine(SonoLab10ScriptsDirectory, "Manfield");
            SonoLab10BoardSettingsDirectory = Path.Combine(SonoLab10Directory, "Board Settings");
            SonoLab10InstallDirectory = Path.Combine(SonoLab10Directory, "Install");
            SonoLab10DiagnosticsDirectory = Path.Combine(SonoLab10Directory, "Diagnostics");

            TaldarixRFIDFolder = Path.Combine(TaldarixDirectory, "RFID Programmer");

            FirmwareDirectory = Path.Combine(TaldarixDirectory, "Firmware");
            FirmwareBackupDirectory = Path.Combine(FirmwareDirectory, "Backup");

            // GetEntryAssembly returns null when the process was started from unmanaged code, so
            // the fallback strings keep both version properties non-null.
            var entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly == null)
            {
                ApplicationVersion = ApplicationName + " - no entry assembly";
                ApplicationVersionNumOnly = "no entry assembly";
            }
            else
            {
                Version version = Assembly.GetEntryAssembly().GetName().Version;
                string major = version.Major.ToString();
                string minor = version.Minor.ToString();
                ApplicationVersion = ApplicationName + " " + major + "." + minor;
                ApplicationVersionNumOnly = major + "." + minor;
            }
        }

        public string ExeDirectory { get; }
        public string RootDirectory { get; }

        public string TaldarixDirectory { get; }
        public string SonoLab10Directory { get; }
        /// <summary>
        /// These three paths are joined with a literal backslash rather than Path.Combine, so they
        /// assume Windows separators.
        /// </summary>
        public string SonoLab10ConfigFile { get { return SonoLab10Directory + @"\" + SONOLAB_CONFIG_FILENAME; } }
        public string ClusterManagerConfigFile { get { return SonoLab10Directory + @"\" + CLUSTER_MANAGER_CONFIG_FILENAME; } }
        public string CustomParametersFile { get { return SonoLab10Directory + @"\" + CUSTOM_PARAMETERS_FILENAME; } }

        public string SonoLab10MethodsDirectory { get; }
        public string SonoLab10MethodTemplatesDirectory { get; }
        public string SonoLab10MethodsArchiveDirectory { get; }

        public string SonoLab10HistoryDirectory { get; }
        public string SonoLab10HistoryArchiveDirectory { get; }

        public string SonoLab10PlateDefinitionsDirectory { get; }

        public string SonoLab10ScriptsDirectory { get; private set; }
        public string SonoLab10LogsDirectory { get; private set; }
        public string SonoLab10MethodFailureLogsDirectory { get; private set; }
        public string SonoLab10BoardSettingsDirectory { get; private set; }
        public string SonoLab10InstallDirectory { get; private set; }
        public string SonoLab10DiagnosticsDirectory { get; private set; }

        public string ManFieldScriptsDirectory { get; private set; }

        public string TaldarixRFIDFolder { get; private set; }

        public string FirmwareDirectory { get; private set; }
        public string FirmwareBackupDirectory { get; private set; }

        public string LogExtension => LOG_EXTENSION;

        public string MethodExtension => METHOD_EXTENSION;

        public string PlateExtension => PLATE_EXTENSION;

        public string HistorySummaryPrefix => METHOD_RUN_SUMMARY_FILE_PREFIX;

        public string HistorySummaryExtension => HISTORY_SUMMARY_EXTENSION;

        public string HistoryTreatmentsExtension => HISTORY_TREATMENTS_EXTENSION;

        public string HistoryMeasurementsPrefix => MEASUREMENTS_FILE_PREFIX;

        public string HistoryMeasurementsExtension => HISTORY_MEASUREMENTS_EXTENSION;

        public string BarcodesExtension => BARCODES_EXTENSION;
        public string RFIDScansExtension => RFID_SCANS_EXTENSION;

        /// <summary>
        /// Returns the DescriptionAttribute text of the current
        /// InstrumentConfiguration.ApplicationType, or the enum member name if there is no
        /// description.
        /// </summary>
        public string ApplicationName => InstrumentConfiguration.ApplicationType.ToDescription();

        /// <summary>
        /// The constructor sets this from ApplicationName, so it keeps the application type as it
        /// was at construction, while ApplicationVersionFull reads the type again on every call.
        /// </summary>
        public string ApplicationVersion { get; }
        public string ApplicationVersionNumOnly { get; }

        /// <summary>
        /// Read on every call rather than cached, and it includes all four version parts, e.g.
        /// 10.2.3.4.
        /// </summary>
        public string FullVersionNumber =>
            Assembly.GetEntryAssembly() == null
                ? "no entry assembly"
                : Assembly.GetEntryAssembly().GetName().Version.ToString();

        /// <summary>
        /// Version_SpecialInfo is appended directly after the version with no separator, so any
        /// spacing has to come from that value.
        /// </summary>
        public string ApplicationVersionFull => ApplicationName + " " + FullVersionNumber + InstrumentConfiguration.Version_SpecialInfo;

        /// <summary>
        /// With no cluster instrument name the file is SonoLab.config with the API defaults; with a
        /// name such as Inst1 it is Inst1.config with empty appSettings.
        /// </summary>
        public void CreateSonolabConfigFile(string clusterInstrumentName = "")
        {
            FileSystemHelpers.EnsureFolder(SonoLab10Directory);

            string fileName = string.IsNullOrEmpty(clusterInstrumentName) ? SonoLab10ConfigFile : SonoLab10Directory + @"\" + clusterInstrumentName + ".config";
            string xml = string.IsNullOrEmpty(clusterInstrumentName) ? DEFAULT_CONFIG_FILE_XML : DEFAULT_CLUSTER_INSTRUMENT_CONFIG_FILE_XML;

            // An existing file is never overwritten, so user edits survive repeated setup calls;
            // only a missing file gets the default text.
            if (!File.Exists(fileName))
            {
                File.WriteAllText(fileName, xml);
            }
        }

        /// <summary>
        /// Follows the same rule as CreateSonolabConfigFile: the file is written only if it is
        /// missing, and it gets an empty appSettings section.
        /// </summary>
        public void CreateClusterManagerConfigFile()
        {
            FileSystemHelpers.EnsureFolder(SonoLab10Directory);
            if (!File.Exists(ClusterManagerConfigFile))
            {
                File.WriteAllText(ClusterManagerConfigFile, DEFAULT_CLUSTER_MANAGER_CONFIG_FILE_XML);
            }
        }

        /// <summary>
        /// The extension is always appended, so pass a bare name: "Assay" gives Methods\Assay.mthd,
        /// but "Assay.mthd" would give Assay.mthd.mthd.
        /// </summary>
        public string GetMethodPath(string methodName) => Path.Combine(SonoLab10MethodsDirectory, methodName + "." + MethodExtension);

        public string GetPlateDefinitionPath(string plateDefinitionName) => Path.Combine(SonoLab10PlateDefinitionsDirectory, plateDefinitionName + "." + PlateExtension);

        public bool IsMethodFilename(string filename) => FileSystemHelpers.HasExtension(filename, MethodExtension);

        public bool IsPlateDefinitionFilename(string filename) => FileSystemHelpers.HasExtension(filename, PlateExtension);

        /// <summary>
        /// Both inputs go through RemoveExtension with the method extension, and Path.GetFileName
        /// then drops any folder. The remaining names are compared ignoring case, so a full path
        /// and a bare name can count as the same method.
        /// </summary>
        public bool IsSameMethodName(string methodNameOrPath1, string methodNameOrPath2)
        {
            string methodName1 = Path.GetFileName(FileSystemHelpers.RemoveExtension(methodNameOrPath1, MethodExtension));
            string methodName2 = Path.GetFileName(FileSystemHelpers.RemoveExtension(methodNameOrPath2, MethodExtension));
            return methodName1.CaseInsensitiveEquals(methodName2);
        }

        public bool IsSamePlateDefinitionName(string plateDefNameOrPath1, string plateDefNameOrPath2)
        {
            string plateDefName1 = Path.GetFileName(FileSystemHelpers.RemoveExtension(plateDefNameOrPath1, PlateExtension));
            string plateDefName2 = Path.GetFileName(FileSystemHelpers.RemoveExtension(plateDefNameOrPath2, PlateExtension));
            return plateDefName1.CaseInsensitiveEquals(plateDefName2);
        }

        /// <summary>
        /// Parent folders are ensured before their children (Taldarix, then SonoLab 10, then the
        /// subfolders), and the config file is written last, after its folder exists.
        /// SonoLab10InstallDirectory and the RFID programmer folder are not created here; the RFID
        /// folder has its own method.
        /// </summary>
        public void SetupSonoLab10Directories()
        {
            FileSystemHelpers.EnsureFolder(TaldarixDirectory);
            FileSystemHelpers.EnsureFolder(SonoLab10Directory);

            FileSystemHelpers.EnsureFolder(SonoLab10LogsDirectory);
            FileSystemHelpers.EnsureFolder(SonoLab10MethodFailureLogsDirectory);

            FileSystemHelpers.EnsureFolder(SonoLab10MethodsDirectory);
            FileSystemHelpers.EnsureFolder(SonoLab10MethodsArchiveDirectory);
            FileSystemHelpers.EnsureFolder(SonoLab10MethodTemplatesDirectory);

            FileSystemHelpers.EnsureFolder(SonoLab10HistoryDirectory);
            FileSystemHelpers.EnsureFolder(SonoLab10HistoryArchiveDirectory);

            FileSystemHelpers.EnsureFolder(SonoLab10PlateDefinitionsDirectory);

            FileSystemHelpers.EnsureFolder(SonoLab10ScriptsDirectory);
            FileSystemHelpers.EnsureFolder(ManFieldScriptsDirectory);

            FileSystemHelpers.EnsureFolder(SonoLab10BoardSettingsDirectory);
            FileSystemHelpers.EnsureFolder(SonoLab10DiagnosticsDirectory, true);

            SetupFirmwareDirectories();

            // Passes the configured cluster instrument name, so an empty name produces the
            // standalone SonoLab.config with the API defaults.
            CreateSonolabConfigFile(InstrumentConfiguration.ClusterInstrumentName);
        }

        public void SetupFirmwareDirectories()
        {
            FileSystemHelpers.EnsureFolder(FirmwareDirectory);
            FileSystemHelpers.EnsureFolder(FirmwareBackupDirectory);
        }

        public void SetupRFIDProgrammerDirectories()
        {
            FileSystemHelpers.EnsureFolder(TaldarixRFIDFolder);
        }
    }
}
