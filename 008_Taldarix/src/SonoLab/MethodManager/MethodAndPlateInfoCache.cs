using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

using Prism.Events;

using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.Common.Events;

namespace Taldarix.SonoLab.MethodManager
{
	/// <summary>
	/// A thread-safe cache of Methods and Plate Definitions by watching the file system.
	/// </summary>
	public class MethodAndPlateInfoCache : IMethodAndPlateInfoCache
	{
		#region Protected Data Members
		protected virtual bool WatchMethodFiles => true;

		protected virtual bool WatchPlateDefFiles => true;

		readonly string METHOD_FILE_EXTENSION = $".{Standards.Instance.MethodExtension}";
		readonly string PLATE_FILE_EXTENSION = $".{Standards.Instance.PlateExtension}";

		readonly string _plateDefinitionsFolder = Standards.Instance.SonoLab10PlateDefinitionsDirectory;
		readonly string _methodExtension = Standards.Instance.MethodExtension;
		readonly string _plateDefinitionExtension = Standards.Instance.PlateExtension;
		protected virtual string MethodsFolderPath { get; } = Standards.Instance.SonoLab10MethodsDirectory;
		#endregion

		#region Private static data members
		static readonly ILogger _logger = LoggerManager.GetLogger();
		static object _fileChangedLockObject = new object();
		#endregion

		#region Private Data Members
		private IEventAggregator _eventAggregator;
		private FileSystemWatcher _methodFileSystemWatcher;
		private FileSystemWatcher _plateDefFileSystemWatcher;
		ConcurrentQueue<FileSystemEventArgs> _fileSystemEventArgQueue = new ConcurrentQueue<FileSystemEventArgs>();
		Task _collectFileChangesTask = null;
		private bool _refreshInProgress;

		object _lockObject = new object();
		bool _needsRefresh = true;

		Dictionary<string, MethodInfo> _methodNameToMethodInfo;
		Dictionary<string, PlateDefinitionInfo> _plateDefinitionNameToPlateInfo;

		private const int MILLISECONDS_BEFORE_PUBLISHING_FILE_CHANGE_EVENT = 200;
		#endregion

		#region Public Constructors
		/// <summary>
		/// Constructor for Method and Plate cache.
		/// </summary>
		/// <param name="eventAggregator">The event aggregator.</param>
		public MethodAndPlateInfoCache(IEventAggregator eventAggregator)
		{
			_eventAggregator = eventAggregator;
			_methodNameToMethodInfo = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
			_plateDefinitionNameToPlateInfo = new Dictionary<string, PlateDefinitionInfo>(StringComparer.OrdinalIgnoreCase);

			// Create the file folders if they don't exist.
			if (!Directory.Exists(MethodsFolderPath))
			{
				Directory.CreateDirectory(MethodsFolderPath);
			}
			if (WatchPlateDefFiles && !Directory.Exists(_plateDefinitionsFolder))
			{
				Directory.CreateDirectory(_plateDefinitionsFolder);
			}

			// Create and start the Method FileSystemWatcher.
			if (WatchMethodFiles)
			{
				_methodFileSystemWatcher = new FileSystemWatcher(MethodsFolderPath, "*" + METHOD_FILE_EXTENSION);
				_methodFileSystemWatcher.IncludeSubdirectories = false;
				_methodFileSystemWatcher.EnableRaisingEvents = true;
				_methodFileSystemWatcher.Changed += new FileSystemEventHandler(HandleFileChange);
				_methodFileSystemWatcher.Created += new FileSystemEventHandler(HandleFileChange);
				_methodFileSystemWatcher.Deleted += new FileSystemEventHandler(HandleFileChange);
				_methodFileSystemWatcher.Renamed += new RenamedEventHandler(HandleFileChange);
			}

			// Create and start the Plate FileSystemWatcher.
			if (WatchPlateDefFiles)
			{
				_plateDefFileSystemWatcher = new FileSystemWatcher(_plateDefinitionsFolder, "*" + PLATE_FILE_EXTENSION);
				_plateDefFileSystemWatcher.IncludeSubdirectories = false;
				_plateDefFileSystemWatcher.EnableRaisingEvents = true;
				_plateDefFileSystemWatcher.Changed += new FileSystemEventHandler(HandleFileChange);
				_plateDefFileSystemWatcher.Created += new FileSystemEventHandler(HandleFileChange);
				_plateDefFileSystemWatcher.Deleted += new FileSystemEventHandler(HandleFileChange);
				_plateDefFileSystemWatcher.Renamed += new RenamedEventHandler(HandleFileChange);
			}
		}
		#endregion

		#region Public APIs
		/// <summary>
		/// Get method information for the method file that matches the passed method name.
		/// </summary>
		/// <param name="methodName">The name of the method file.</param>
		public MethodInfo GetMethodInfo(string methodName)
		{
			lock (_lockObject)
			{
				RefreshIfNeeded();

				MethodInfo methodInfo = null;
				_methodNameToMethodInfo.TryGetValue( methodName, out methodInfo);
				return methodInfo;
			}
		}

		/// <summary>
		/// Get plate definition information for the plate files that match the passed plate names.
		/// </summary>
		/// <param name="plateDefinitionName">The name of the plate file.</param>
		public PlateDefinitionInfo GetPlateDefinitionInfo(string plateDefinitionName)
		{
			if (string.IsNullOrEmpty(plateDefinitionName))
				return null;

			lock (_lockObject)
			{
				RefreshIfNeeded();
			
				PlateDefinitionInfo plateInfo = null;
				_plateDefinitionNameToPlateInfo.TryGetValue(plateDefinitionName, out plateInfo);
				return plateInfo;
			}
		}

		/// <summary>
		/// Enumerates all Method information that the cache knows about.
		/// </summary>
		public IEnumerable<MethodInfo> GetAllMethodInfo()
		{
			lock (_lockObject)
			{
				RefreshIfNeeded();

				return _methodNameToMethodInfo.Values.ToList();
			}
		}

		/// <summary>
		/// Enumerates all Plate Definition information that the cache knows about.
		/// </summary>
		public IEnumerable<PlateDefinitionInfo> GetAllPlateDefinitionInfo()
		{
			lock (_lockObject)
			{
				RefreshIfNeeded();

				return _plateDefinitionNameToPlateInfo.Values.ToList();
			}
		}
		#endregion

		#region File Watcher Handlers

		private void HandleFileChange(object sender, FileSystemEventArgs e)
		{
			lock (_fileChangedLockObject)
			{
				_fileSystemEventArgQueue.Enqueue(e);
				if (_collectFileChangesTask == null)
				{
					_collectFileChangesTask = StartCollectingFileChanges();
				}
			}
		}

		private Task StartCollectingFileChanges()
		{
			return TaskHelpers.RunAndLogException(() =>
			{ 
				try
				{
					List<FileChangeEventArg> fileChangeEventArgList = new List<FileChangeEventArg>();

					Trace.WriteLine($"{DateTime.Now.ToLongDateTimeString()} ThreadId={Thread.CurrentThread.ManagedThreadId}, Start collecting file changes");
					while (true)
					{
						int count = 0;
						while (_fileSystemEventArgQueue.TryDequeue(out FileSystemEventArgs e))
						{
							count++;
							FileChangeEventArg fileChangeEventArg = new FileChangeEventArg(e);
							Trace.WriteLine($"Received FileChangeEventArg: {fileChangeEventArg}");
							fileChangeEventArgList.Add(fileChangeEventArg);
						}
						if (count == 0)
							break;

						Trace.WriteLine($"{DateTime.Now.ToLongDateTimeString()} ThreadId={Thread.CurrentThread.ManagedThreadId}, received batch of {count} file changes");
						Thread.Sleep(MILLISECONDS_BEFORE_PUBLISHING_FILE_CHANGE_EVENT);
					}
					Trace.WriteLine($"{DateTime.Now.ToLongDateTimeString()} ThreadId={Thread.CurrentThread.ManagedThreadId}, Done collecting file changes, count={fileChangeEventArgList.Count}");

					// The files have changed, so we will refresh our list of methods and plates
					// the next time a public API is called on this cache.
					_needsRefresh = true;

					// Publish the file change events.
					_eventAggregator.GetEvent<MethodOrPlateDefFilesChanged>().Publish(fileChangeEventArgList);
				}
				finally
				{
					lock (_fileChangedLockObject)
					{
						_collectFileChangesTask = _fileSystemEventArgQueue.IsEmpty ? null : StartCollectingFileChanges();
					}
				}
			}, _logger);
		}
		#endregion

		#region Class Public Methods
		private bool RefreshIfNeeded()
		{
			lock (_lockObject)
			{
				if (_needsRefresh == false || _refreshInProgress == true)
				{
					// No refresh needed.
					return false;
				}
				// We need a refresh.
				// Oddly, ParseMethods asks for the parsed plate list, so lets make sure we don't recursively call this function.
				_refreshInProgress = true;
				try
				{
					Trace.WriteLine("MethodAndPlateInfoCache.Refresh");
					ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
					{
						_needsRefresh = false;
						_methodNameToMethodInfo.Clear();
						_plateDefinitionNameToPlateInfo.Clear();

						// Parse the plates first.  This way when we parse the methods, we can attach the plate infos to the methods.
						ExcessiveDurationHelper.LogIfExcessiveDuration(() => ParsePlateDefinitions(), "MethodAndPlateInfoCache.ParsePlateDefinitions", _logger, 10000);

						ExcessiveDurationHelper.LogIfExcessiveDuration(() => ParseMethods(), "MethodAndPlateInfoCache.ParseMethods", _logger, 10000);
					}, "MethodAndPlateInfoCache.Refresh", _logger, 10000);
				}
				finally
				{
					_refreshInProgress = false;
				}
			}
			return true;
		}

		/// <summary>
		/// Gets the names of the methods from files in the directory.
		/// </summary>
		/// <returns>The names of the methods stored in files in the directory.</returns>
		public virtual List<string> GetMethodNames()
		{
			if (!Directory.Exists(MethodsFolderPath))
			{
				Directory.CreateDirectory(MethodsFolderPath);
			}

			IEnumerable<string> methodFilePaths = Directory.EnumerateFiles(MethodsFolderPath, "*.*", SearchOption.TopDirectoryOnly)
				.Where(s => s.EndsWith(METHOD_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase));
			return methodFilePaths
				.Select(fileName => Path.GetFileNameWithoutExtension(fileName))
				.OrderBy(name => name)
				.ToList();
		}

		/// <summary>
		/// Gets the file paths of the methods from files in the directory.
		/// </summary>
		/// <returns>The file path of the methods stored in files in the folder.</returns>
		public virtual IEnumerable<string> GetMethodFilePaths()
		{
			if (!Directory.Exists(MethodsFolderPath))
			{
				Directory.CreateDirectory(MethodsFolderPath);
			}

			return Directory.EnumerateFiles(MethodsFolderPath, "*.*", SearchOption.TopDirectoryOnly)
				.Where(s => s.EndsWith(METHOD_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Gets the names of the holders from files in the directory.
		/// </summary>
		/// <returns>The names of the holders stored in files in the directory.</returns>
		public virtual List<string> GetHolderNames()
		{
			switch (InstrumentConfiguration.HolderType)
			{
				case HolderType.Plate:
					return GetPlateNames();
				default:
					throw new Exception($"HolderType not supported: {InstrumentConfiguration.HolderType}");
			}
		}

		/// <summary>
		/// Parses the file to determine the Taldarix.Common.Interfaces.InstrumentType.
		/// </summary>
		/// <param name="methodFilePath">The path of the method file on disk.</param>
		/// <param name="parseAll">True to parse the entire method xml file. Parsing can stop before the entire file is parsed.</param>
		/// <param name="instrumentType">The type of instrument that this method file supports.</param>
		/// <param name="holderName">The name of the plate or vial holder that this method file uses.</param>
		/// <returns>True if method file was able to be parsed; false otherwise.</returns>
		public virtual bool ParseMethod(string methodFilePath, bool parseAll, out InstrumentType instrumentType, out string holderName, out string creationNotes)
		{
			using (var stream = new FileStream(methodFilePath, FileMode.Open, FileAccess.Read))
			{
				return ParseMethod(stream, parseAll, out instrumentType, out holderName, out creationNotes);
			}
		}

		/// <summary>
		/// Parses the file to determine the Taldarix.Common.Interfaces.InstrumentType.
		/// </summary>
		/// <param name="methodFileStream">Stream to read the method from, typically a file.</param>
		/// <param name="parseAll">True to parse the entire method xml file. Parsing can stop before the entire file is parsed.</param>
		/// <param name="instrumentType">The type of instrument that this method file supports.</param>
		/// <param name="holderName">The name of the plate or vial holder that this method file uses.</param>
		/// <returns>True if method file was able to be parsed; false otherwise.</returns>
		public virtual bool ParseMethod(Stream methodFileStream, bool parseAll, out InstrumentType instrumentType, out string holderName,
			out string creationNotes)
		{
			instrumentType = InstrumentType.None;
			holderName = null;
			creationNotes = null;
			try
			{
				using (XmlReader reader = XmlReader.Create(methodFileStream))
				{
					bool contentRead = false;
					while (contentRead || reader.Read())
					{
						contentRead = false;
						switch (reader.NodeType)
						{
							case XmlNodeType.Element:
								switch (reader.Name)
								{
									case "Instrument":
										instrumentType = (InstrumentType)Enum.Parse(typeof(InstrumentType), reader.ReadElementContentAsString());
										contentRead = true;
										break;
									case "HolderName":
										holderName = reader.ReadElementContentAsString();
										contentRead = true;
										break;
									case "CreationNotes":
										creationNotes = reader.ReadElementContentAsString();
										contentRead = true;
										break;
								}
								if (!parseAll && instrumentType != InstrumentType.None && holderName != null && creationNotes != null)
								{
									return true;
								}
								break;
						}
					}
				}
			}
			catch
			{
				// The XML file is probably in-flight being copied onto us.  Return false.
				return false;
			}
			return true;
		}

		private List<string> GetPlateNames()
		{
			// Create the file folders if they don't exist.
			if (!Directory.Exists(Standards.Instance.SonoLab10PlateDefinitionsDirectory))
			{
				Directory.CreateDirectory(Standards.Instance.SonoLab10PlateDefinitionsDirectory);
			}

			IEnumerable<string> plateFiles = Directory.EnumerateFiles(Standards.Instance.SonoLab10PlateDefinitionsDirectory, "*.*", SearchOption.TopDirectoryOnly)
				.Where(s => s.EndsWith(PLATE_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase));

			return plateFiles
				.Select(fileName => Path.GetFileNameWithoutExtension(fileName))
				.ToList();
		}

		/// <summary>
		/// Gets the file paths of the holders from files in the directory.
		/// </summary>
		/// <returns>The file paths of the holders stored in files in the directory.</returns>
		public virtual IEnumerable<string> GetHolderFilePaths()
		{
			switch (InstrumentConfiguration.HolderType)
			{
				case HolderType.Plate:
					return GetPlateFilePaths();
				default:
					throw new Exception($"HolderType not supported: {InstrumentConfiguration.HolderType}");
			}
		}

		public IEnumerable<MethodInfo> GetMethodInfosThatUsePlates(IEnumerable<string> plateNames)
		{
			// Linq version.
			return GetAllMethodInfo()
				.Where(methodInfo => methodInfo.PlateDefinitionInfo != null &&
							plateNames.Contains(methodInfo.PlateDefinitionInfo.Name, StringComparer.OrdinalIgnoreCase));
		}
		#endregion

		#region Class Private Methods
		private IEnumerable<string> GetPlateFilePaths()
		{
			// Create the file folders if they don't exist.
			if (!Directory.Exists(Standards.Instance.SonoLab10PlateDefinitionsDirectory))
			{
				Directory.CreateDirectory(Standards.Instance.SonoLab10PlateDefinitionsDirectory);
			}

			IEnumerable<string> plateFiles = Directory.EnumerateFiles(Standards.Instance.SonoLab10PlateDefinitionsDirectory, "*.*", SearchOption.TopDirectoryOnly)
				.Where(s => s.EndsWith(PLATE_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase));

			return plateFiles;
		}

		private void ParsePlateDefinitions()
		{
			// This only needs to be run when a new Plate Definition file is added or an existing Plate Definition file has changed.
			ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
			{ 
				foreach (string plateDefinitionName in GetHolderNames())
				{
					if (ParsePlateDefinition(plateDefinitionName, out int consumablePartNumber, out InstrumentPlateFamily instrumentPlateFamily, /*parseAll=*/true))
					{
						_plateDefinitionNameToPlateInfo.Add(plateDefinitionName, new PlateDefinitionInfo(plateDefinitionName, consumablePartNumber, instrumentPlateFamily));
					}
				}
			}, "MethodAndPlateInfoCache.ParsePlateDefinitions", _logger, 10000);
		}
		private void ParseMethods()
		{
			// This only needs to be run when a new Method file is added or an existing Method file has changed.
			ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
			{ 

				foreach (string methodName in GetMethodNames())
				{
					try
					{
						string methodFilePath = Path.Combine(MethodsFolderPath, methodName + "." + _methodExtension);

						if (!ParseMethod(methodFilePath, true, out InstrumentType instrumentType, out string plateDefinitionName, out string creationNotes))
						{
							continue;
						}

						PlateDefinitionInfo plateInfo = GetPlateDefinitionInfo(plateDefinitionName);
						_methodNameToMethodInfo.Add(methodName, new MethodInfo(methodName, instrumentType, plateInfo, creationNotes));
					}
					catch
					{
					}
				}
			}, "MethodAndPlateInfoCache.ParseMethods", _logger, 10000);
		}
		protected virtual bool ParsePlateDefinition(string plateDefinitionName, out int consumablePartNumber, out InstrumentPlateFamily instrumentPlateFamily, bool parseAll)
		{
			bool consumablePartNumberRead = false;
			bool instrumentPlateFamilyRead = false;

			consumablePartNumber = -1;
			instrumentPlateFamily = InstrumentPlateFamily.Unknown;

			try
			{
				string filePath = Path.Combine(_plateDefinitionsFolder, plateDefinitionName + "." + _plateDefinitionExtension);
				using (XmlReader reader = XmlReader.Create(filePath))
				{
					while (reader.Read())
					{
						switch (reader.NodeType)
						{
							case XmlNodeType.Element:
								if (reader.Name == "ConsumablePartNumber")
								{
									consumablePartNumber = int.Parse(reader.ReadElementContentAsString());
									consumablePartNumberRead = true;
									if (consumablePartNumberRead && instrumentPlateFamilyRead && !parseAll)
									{
										return true;
									}
								}
								else if (reader.Name == "InstrumentPlateFamily")
								{
									instrumentPlateFamily = (InstrumentPlateFamily)Enum.Parse(typeof(InstrumentPlateFamily), reader.ReadElementContentAsString());
									instrumentPlateFamilyRead = true;
									if (consumablePartNumberRead && instrumentPlateFamilyRead && !parseAll)
									{
										return true;
									}
								}
								break;
						}
					}
				}
			}
			catch
			{
				return false;
			}
			return true;
		}
		#endregion
	}
}
