/*
 * Immutable logger settings, created only through the nested Builder, whose setters chain and
 * whose defaults cover every field. LogFileIO reads the path, prefix, rotation and archive limit;
 * PeakLogger reads the buffer size, save interval and mode.
 */
using System;
using UnityEngine;

namespace net.fendenor.gaminglib.logger
{
	public class LoggerConfig
	{
		/// <summary>
		/// Both names are appended to path, which build makes end in a slash, e.g. "/data" becomes
		/// "/data/peak.log" and "/data/archive/".
		/// </summary>
		public const string LOG_FILE = "peak.log";
		public const string ARCHIVE_PATH = "archive/";

		public readonly string path;
		public readonly string logPrefix;
		public readonly RotationStrategy rotationStrategy;
		public readonly int rotationThreshold;
		public readonly int maxEntryCount;
		public readonly int autoSaveInterval;
		public readonly int maxArchiveFiles;
		public readonly bool isProductionMode;


		LoggerConfig(string path,
		             string prefix,
		             RotationStrategy strategy,
		             int threshold,
		             int maxEntry,
		             int autoSaveInterval,
		             int maxFiles,
		             bool isProductionMode)
		{
			this.path = path;
			this.logPrefix = prefix;
			this.rotationStrategy = strategy;
			this.rotationThreshold = threshold;
			this.maxEntryCount = maxEntry;
			this.autoSaveInterval = autoSaveInterval;
			this.maxArchiveFiles = maxFiles;
			this.isProductionMode = isProductionMode;
		}

		public class Builder
		{
			/// <summary>
			/// Unity's writable per-application folder.
			/// </summary>
			string path = Application.persistentDataPath; 
			string prefix = "peak-"; 
			RotationStrategy strategy;
			/// <summary>
			/// Stays 0 unless a rotation method is called, and LogFileIO skips rotation at 0.
			/// </summary>
			int threshold;
			/// <summary>
			/// Entries buffered before PeakLogger wakes its writer thread early; the message pool
			/// is sized at twice this.
			/// </summary>
			int maxEntry = 10;
			/// <summary>
			/// Milliseconds the writer thread waits between flushes when the buffer does not fill.
			/// </summary>
			int autoSaveInterval = 10000; //10 seconds
			int maxFiles = 5;
			bool isProductionMode = false;

			public Builder()
			{
			}

			public LoggerConfig build()
			{
				if (!path.EndsWith("/"))
				{
					path += "/";
				}
				return new LoggerConfig(path, prefix, strategy, threshold, maxEntry, autoSaveInterval, maxFiles, isProductionMode);
			}

			public Builder Path(string path)
			{
				this.path = path;
				return this;
			}

			public Builder Prefix(string prefix)
			{
				this.prefix = prefix; 
				return this;
			}

			public Builder BufferSize(int size)
			{
				maxEntry = size; 
				return this; 
			}

			/// <summary>
			/// Both rotation methods set strategy and threshold, so whichever is called last wins.
			/// </summary>
			public Builder RotationStrategyDays(int numDays)
			{
				this.strategy = RotationStrategy.DAY;
				this.threshold = numDays;
				return this; 
			}

			public Builder RotationStrategyFileSize(int numBytes)
			{
				this.strategy = RotationStrategy.FILE_SIZE;
				this.threshold = numBytes;
				return this; 
			}

			public Builder AutoSaveInterval(int miliseconds)
			{
				this.autoSaveInterval = miliseconds; 
				return this; 
			}

            public Builder MaxArchiveFiles(int max)
            {
                this.maxFiles = max;
                return this;
            }

			public Builder SetProductionMode(bool isProductionMode)
			{
				this.isProductionMode = isProductionMode;
				return this;
			}
		}

		/// <summary>
		/// Test mode is simply non-production; PeakLogger.D prints only in test mode.
		/// </summary>
		public bool IsTestMode()
		{
			return !IsProductionMode();
		}

		public bool IsProductionMode()
		{
			return isProductionMode;
		}
	}
}
