using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using Taldarix.Common.Interfaces;
using Taldarix.Common.Exceptions;

namespace Taldarix.Common
{
	public class Zipper : IDisposable
	{
		static readonly ILogger _logger = LoggerManager.GetLogger();
		string _zipFileName;
		ZipArchive _archive;

		public long MaxTotalUncompressedFileSize { get; set; } = 500000000;

		long _totalUncompressedFileSize;
		long _count;

		public Zipper(string zipFileName)
		{
			_zipFileName = zipFileName;
			_totalUncompressedFileSize = 0;
			_count = 0;
		}

		public void CreateEntryFromFile(string sourceFilename, string entryName)
		{
			EnsureArchive(sourceFilename);

			try
			{
				_archive.CreateEntryFromFile(sourceFilename, entryName);
			}
			catch (IOException)
			{
				// IOException occurs when the file being added to the zip is also trying to be read.
				// Copying the file and adding the file copy to the zip fixes the problem
				// Need to have an exception handler for the IOException, as long as the source file
				// is being copied so that analysis can gather up the zipped files.
				string tempFilename = sourceFilename + ".copy.txt";
				File.Copy(sourceFilename, tempFilename);
				try
				{
					_archive.CreateEntryFromFile(tempFilename, entryName);
				}
				finally
				{
					ExceptionHandler.ExecuteAndIgnoreAllExceptions(() => File.Delete(tempFilename), true);
				}
				_logger.Info($"IOException while creating zip entry, had to copy file {sourceFilename}");
			}
		}

		public void CreateEntry(string entryName)
		{
			EnsureArchive();

			Retryer.DoWithRetries("CreateEntry", () => _archive.CreateEntry(entryName), 
				maxNumberOfAttempts: 5, 
				waitTime: 50, 
				waitTimeIncreaseFactor: 1, 
				retryPredicate: ex => ex is UnauthorizedAccessException == false); // DO NOT retry if UnauthorizedAccessException
		}

		public void Dispose()
		{
			if (_archive == null)
				return;

			Stopwatch sw = Stopwatch.StartNew();
			_archive.Dispose();
			string msg = $"Closed zip file elapsed={sw.Elapsed}, count={_count:N0}, total uncompressed file size added={_totalUncompressedFileSize:N0}";
			Debug.WriteLine(msg);

			_archive = null;
			_totalUncompressedFileSize = 0;
		}

		void EnsureArchive(string filePath = null)
		{
			// If file path is not null, then this is a call to a method that adds a file to the archive.
			// If the file would exceed the max total file size, dispose of the archive and start a new one after checking for null.
			if (filePath != null)
			{	
				if (_totalUncompressedFileSize >= MaxTotalUncompressedFileSize)
				{
					Dispose();	
				}

				_count++;
				FileInfo info = new FileInfo(filePath);
				_totalUncompressedFileSize += info.Length;
			}
				
			if (_archive == null)
			{
				Stopwatch sw = Stopwatch.StartNew();

				Retryer.DoWithRetries("Open zip file", 
					() =>									_archive = ZipFile.Open(_zipFileName, ZipArchiveMode.Update),
					maxNumberOfAttempts:									5, 
					waitTime:							50, 
					waitTimeIncreaseFactor:					1, 
					retryPredicate: ex => ex is UnauthorizedAccessException == false); // DO NOT retry if UnauthorizedAccessException

				string msg = $"Opened zip file {_zipFileName} elapsed={sw.Elapsed}";
				Debug.WriteLine(msg);
			}
		}
	}
}
