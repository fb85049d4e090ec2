/*
 * Holds the logger's settings as readonly fields read by LogFileIO and PeakLogger. They are built
 * through the nested Builder, which starts from defaults, lets callers chain overrides and makes
 * sure the path ends with a slash before constructing the config.
 */
using UnityEngine;

namespace net.fendenor.gaminglib.logger
{
	public class LoggerConfig
	{

	    public class Builder
		{
			/// <summary>
			/// Defaults to zero, which turns off both rotation and age-based deletion in LogFileIO.
			/// </summary>
			private int _threshold;
			private bool _isProductionMode;
			/// <summary>
			/// Read when the Builder is constructed, so Unity must be able to answer that call on
			/// the current thread.
			/// </summary>
			private string _path = Application.persistentDataPath;
			private string _name = "peak.log";
			private string _prefix = "peak-";
			/// <summary>
			/// Has no setter. PeakLogger wakes its writer once this many messages are queued, and
			/// sizes its pool at twice this number.
			/// </summary>
			private int _maxEntry = 10;
			/// <summary>
			/// Milliseconds the writer thread waits for a signal before flushing anyway.
			/// </summary>
			private int _autoSaveInterval = 10000;
			private int _maxFiles = 5;
			/// <summary>
			/// 131072 bytes is 128 KiB per file, and 1572864 bytes is 1.5 MiB across all files.
			/// </summary>
			private long _maxFileSize = 131072L;
			private long _maxTotalLogSize = 1572864L;
			/// <summary>
			/// The default clock returns UTC, and file names and rotation are based on it.
			/// </summary>
			private ITimeProvider _timeProvider = new DefaultTimeProvider ();

			public Builder ()
			{
			}

			public LoggerConfig Build ()
			{
				if (!_path.EndsWith ("/")) { //path MUST end with a slash
					_path = _path + "/";
				}
				return new LoggerConfig (_path, _prefix, _threshold, _maxEntry, _autoSaveInterval, _maxFiles, 
					_maxFileSize, _maxTotalLogSize, _isProductionMode, _timeProvider);
			}

			public Builder Prefix (string prefix)
			{
				_prefix = prefix;
				return this;
			}

			public Builder RotationDays (int numDays)
			{
				_threshold = numDays;
				return this;
			}

			public Builder AutoSaveInterval (int miliseconds)
			{
				_autoSaveInterval = miliseconds;
				return this;
			}
			
			public Builder MaxArchiveFiles (int max)
			{
				_maxFiles = max;
				return this;
			}

			public Builder MaxFileSize (long max)
			{
				_maxFileSize = max;
				return this;
			}

			public Builder MaxTotalLogSize (long max)
			{
				_maxTotalLogSize = max;
				return this;
			}

			public Builder SetProductionMode (bool isProductionMode)
			{
				_isProductionMode = isProductionMode;
				return this;
			}

			public Builder TimeProvider (ITimeProvider time)
			{
				_timeProvider = time;
				return this;
			}
			private class DefaultTimeProvider : ITimeProvider
			{
				public System.DateTime GetTime ()
				{
					return System.DateTime.UtcNow;
				}
			}
		}

		public readonly string Path;
		public readonly string LogPrefix;
		/// <summary>
		/// In days; zero turns off rotation and age-based deletion.
		/// </summary>
		public readonly int RotationThreshold;
	    public readonly long MaxFileSize;
		public readonly long MaxTotalLogSize;
		public readonly int MaxEntryCount;
		public readonly int AutoSaveInterval;
		public readonly int MaxArchiveFiles;
		public readonly ITimeProvider TimeProvider;
		    
		private readonly bool _isProductionMode;

		private LoggerConfig (string path, string prefix, int threshold, int maxEntry, int autoSaveInterval, 
		        int maxFiles, long maxFileSize, long maxTotalLogSize, bool isProductionMode, ITimeProvider timeProvider)
		{
			Path = path;
			LogPrefix = prefix;
			RotationThreshold = threshold;
			MaxEntryCount = maxEntry;
			AutoSaveInterval = autoSaveInterval;
			MaxArchiveFiles = maxFiles;
			MaxFileSize = maxFileSize;
			MaxTotalLogSize = maxTotalLogSize;
			_isProductionMode = isProductionMode;
			TimeProvider = timeProvider;
		}


		/// <summary>
		/// Test mode is simply the opposite of production mode. PeakLogger.D prints only in test
		/// mode.
		/// </summary>
		public bool IsTestMode ()
		{
			return !IsProductionMode ();
		}

		public bool IsProductionMode ()
		{
			return _isProductionMode;
		}
	}
}
