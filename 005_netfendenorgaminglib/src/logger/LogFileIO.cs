/*
 * Writes log lines to a timestamped file in the configured directory and rotates to a new file
 * once the current one reaches MaxFileSize or is a day old. Each time a file is created, older
 * files are pruned by count, age and total size. A reader-writer lock keeps writes, which may
 * rotate the file, apart from reads, which join every prefixed file oldest first. The constructor
 * opens the first file, Write checks for rotation before each line, and Dispose flushes and closes
 * the current writer.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using net.fendenor.gaminglib.util;
using UnityEngine;

namespace net.fendenor.gaminglib.logger
{
	internal class LogFileIO : IDisposable
	{
		/// <summary>
		/// The date is written into file names and parsed back by ExtractDateFromLogFileName. Each
		/// field is fixed width and ordered from year down to milliseconds, so sorting by name
		/// sorts by time, and the format's length is the length of the text to cut out.
		/// </summary>
		private const string LogFileNameDateFormat = "yyyyMMdd-HH.mm.ss.fff";
		private readonly LoggerConfig _config;
		private readonly ReaderWriterLockSlim _readerWriterLock = new ReaderWriterLockSlim();
		private string _logFile;
		private StreamWriter _streamWriter;
		private readonly ITimeProvider _timeProvider;
		private DateTime _currentLogFileDate;

		internal LogFileIO (LoggerConfig config)
		{
			_config = config;
			_timeProvider = _config.TimeProvider;
			GenerateLogFile ();
		}

		private void CreateLogFileStreamWriter ()
		{
			try {
				_streamWriter = new StreamWriter (FileUtil.CreateFileStream (_logFile, FileMode.Append, FileAccess.Write,
					FileShare.ReadWrite));
			} catch (Exception e) {
				Debug.LogError ("Cannot create streamWriter : " + e);
			}
		}

		public void Write (string message)
		{
			if (string.IsNullOrEmpty (message)) {
				return;
			}
			_readerWriterLock.EnterWriteLock ();
			try {
				// Rotation runs inside the write lock, so Read never sees the writer half closed.
				CheckForArchiving ();
				_streamWriter.WriteLine (message);
				_streamWriter.Flush ();
			} catch (Exception e) {
				Debug.LogError ("Cannot flush streamWriter : " + e);
			} finally {
				_readerWriterLock.ExitWriteLock ();
			}
		}

		public string Read ()
		{
			_readerWriterLock.EnterReadLock ();
			try {
				return ReadDayRotationStrategyLogs ();
			} catch (Exception e) {
				Debug.LogError ("Cannot read stream : " + e);
			} finally {
				_readerWriterLock.ExitReadLock ();
			}
			return string.Empty;
		}

		private string ReadDayRotationStrategyLogs ()
		{
			// Ascending name order is oldest first, so the joined text reads in time order.
			var files = new DirectoryInfo (_config.Path)
					.GetFiles (_config.LogPrefix + "*")
					.OrderBy (f => f.Name)
					.ToArray ();

			var fileCount = files.Length;
			if (fileCount <= 0) {
				return string.Empty;
			}
			
			var stringBuilder = new System.Text.StringBuilder();
			for (var i = 0; i < fileCount; i++) {
                // Sharing ReadWrite lets this open succeed while the writer still holds the
                // current file.
                using (var streamReader = new StreamReader (FileUtil.CreateFileStream (files [i].FullName, FileMode.OpenOrCreate, FileAccess.ReadWrite,
					FileShare.ReadWrite))) 
                {
                    stringBuilder.Append (streamReader.ReadToEnd ());
                }
			}
			return stringBuilder.ToString ();

		}

		private void CheckForArchiving ()
		{
			var threshold = _config.RotationThreshold;
			// A threshold of zero turns off both checks below, so the current file then grows
			// without limit.
			if (threshold == 0) {
				return;
			}
			// Days counts whole 24-hour spans from the file's creation, not calendar days: a file
			// created at 23:00 rotates at 23:00 the next day, not at midnight.
			if (_streamWriter.BaseStream.Length >= _config.MaxFileSize ||
					_timeProvider.GetTime ().Subtract (_currentLogFileDate).Days >= 1) {
				RotateCurrentFile ();
			}
		}

		private void RotateCurrentFile ()
		{
			_streamWriter.Close ();

			GenerateLogFile ();
		}

		private void GenerateLogFile ()
		{
			_currentLogFileDate = _timeProvider.GetTime ();

			_logFile = _config.Path + _config.LogPrefix + _currentLogFileDate.ToString (LogFileNameDateFormat) + ".log";

			CreateLogFileStreamWriter ();

			// Pruning runs after the new file exists, so that file is listed first (newest) and
			// counts toward the limits.
			RemoveLogsExceedingSizeOrTimeLimit ();
		}

		private void RemoveLogsExceedingSizeOrTimeLimit ()
		{
			var files = new DirectoryInfo (_config.Path)
				.GetFiles (_config.LogPrefix + "*")
				.OrderByDescending (f => f.Name)
				.ToArray ();

			long sizeSum = 0;
			var fileCount = files.Length;
			// Files deleted here stay in the array, and the File.Exists check below skips them.
			DeleteLogsExceedingMaxArchiveLimit (files);

			for (var i = 0; i < fileCount; i++) {

				var fileInfo = files [i];

				if (!File.Exists (fileInfo.FullName)) {
					continue;
				}

				try {
					// A name that does not parse throws, and the catch below leaves that file in
					// place.
					var fileCreationDate = ExtractDateFromLogFileName (fileInfo, _config.LogPrefix);
					var differenceInDays = _timeProvider.GetTime ().Subtract (fileCreationDate).Days;

					// A threshold of zero turns off rotation, so no file is deleted here for its
					// age.
					if (_config.RotationThreshold != 0 && differenceInDays >= _config.RotationThreshold) {
						DeleteLogFile (fileInfo);
						continue;
					}
					// Sizes add up from newest to oldest. With 131072-byte files and a 1572864
					// limit, the sum reaches the limit at the twelfth newest file, so that file
					// and every older one are deleted.
					sizeSum += fileInfo.Length;
					if (sizeSum < _config.MaxTotalLogSize) {
						continue;
					}
					for (var j = i; j < fileCount; j++) {
						DeleteLogFile (files [j]);
					}
					break;
				} catch (Exception e) {
					Debug.LogError ("Error occured while checking a log file : " + e);
				}
			}
		}

		private void DeleteLogsExceedingMaxArchiveLimit (FileInfo[] fileInfoArray)
		{
			// The array is newest first, so the tail holds the oldest files. With 7 files and a
			// maximum of 5: 2 to delete, lastIndex 6, initialIndex 4, so indices 6 and 5 go. With
			// fewer files than the maximum the count is negative and the loop does not run.
			var numberOfFilesToDelete = fileInfoArray.Length - _config.MaxArchiveFiles;
			var lastIndex = fileInfoArray.Length - 1;
			var initialIndex = lastIndex - numberOfFilesToDelete;

			for (var i = lastIndex; i > initialIndex; i--) {
			    DeleteLogFile(fileInfoArray[i]);
			}
		}

		private static DateTime ExtractDateFromLogFileName (FileInfo fileInfo, string logPrefix)
		{
			// Replace removes every occurrence of the prefix. The next 21 characters are then the
			// timestamp.
			var nameCutted = fileInfo.Name.Replace (logPrefix, string.Empty)
					.Substring (0, LogFileNameDateFormat.Length);
			var fileCreationDate = DateTime.ParseExact (nameCutted, LogFileNameDateFormat, CultureInfo.InvariantCulture);
			return fileCreationDate;
		}

		private static void DeleteLogFile (FileInfo fileInfo)
		{
			if (File.Exists(fileInfo.FullName))
			    File.Delete(fileInfo.FullName);
		}

		public void Dispose ()
		{
			// The writer is null when CreateLogFileStreamWriter failed in the constructor.
			if (_streamWriter == null) {
				return;
			}
			_streamWriter.Flush ();
			_streamWriter.Close ();
		}
	}
}
