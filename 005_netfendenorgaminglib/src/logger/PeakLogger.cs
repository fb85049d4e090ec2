/*
 * Buffers log messages from any thread and writes them to a file on one background thread. Log
 * fills a pooled message and adds it to the current list under _sync, pulsing the writer once
 * MaxEntryCount messages are waiting. Otherwise the writer wakes every AutoSaveInterval
 * milliseconds. The writer swaps the two lists inside the lock and does the file IO outside it, so
 * callers never wait on disk. Initialize must run before any logging call, and Terminate ends the
 * loop after its current wait.
 */
using System;
using System.Threading;
using net.fendenor.gaminglib.pooling;
using UnityEngine;
using System.Collections.Generic;

namespace net.fendenor.gaminglib.logger
{
	public class PeakLogger : IPeakLogger
	{
		private readonly object _sync = new object();
		private LoggerConfig _config;
		/// <summary>
		/// Read by the writer thread without a lock, so volatile makes Terminate's change visible.
		/// </summary>
		private volatile bool _isRunning;
		private Thread _writeThread;
		private Pool<LogMessage> _messagePool;
		private LogFileIO _writer;
		private bool _logConsole;
		/// <summary>
		/// The two lists are swapped on each flush, so callers fill one while the writer drains the
		/// other.
		/// </summary>
		private List<LogMessage> _currentMessages = new List<LogMessage> ();
		private List<LogMessage> _messagesBeingWritten = new List<LogMessage> ();
		public bool CallbacksRegistered;

		public event LogListener LogListener;

		public PeakLogger ()
		{
		}

		public Thread Writer {
			get { return _writeThread; }
		}

		public void Initialize (LoggerConfig config)
		{
			if (_isRunning) {
				return;
			}
			_config = config;
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
			}
			// With the default of 10 entries, the pool holds 20 messages.
			_messagePool = new Pool<LogMessage> (_config.MaxEntryCount * 2, () => new LogMessage (), true);
			_writer = new LogFileIO (config);
			_writeThread = new Thread (ClearBuffer);
			_isRunning = true;
			_writeThread.Start ();
		}

		private void Log (string message, LogType type = LogType.Info, Exception e = null)
		{
			if (e != null && e.StackTrace != null) {
				message += "\n" + e.StackTrace;
			}

			if (_logConsole) {
				var log = string.Format ("{0} | {1} | {2}", GetFormattedDate (), type.ToString ()[0], message);

				switch (type) {
				case LogType.Error:
					Debug.LogError (log);
					break;
				case LogType.Warning:
					Debug.LogWarning (log);
					break;
				default:
					Debug.Log (log);
					break;
				}
			}

			var poolMessage = _messagePool.GetInstance ();
			// The message is dropped, but still reaches the console above if console logging is
			// on.
			if (poolMessage == null) {
				return;
			}
			poolMessage.Fill (message, type, GetFormattedDate ());

			lock (_sync) {
				_currentMessages.Add (poolMessage);
				// With MaxEntryCount 10, the tenth queued message wakes the writer early.
				if (_currentMessages.Count >= _config.MaxEntryCount) {
					Monitor.Pulse (_sync);
				}
			}
		}

		public void D (string log)
		{
			// Reads _config, so Initialize must have run first.
			if (!_config.IsTestMode ()) {
				return;
			}

		    Debug.Log(log);
			//no need to log debug logs to the file since game logic will polute this file
		}

		public void I (string log, Exception e)
		{
			Log (log, LogType.Info, e);
		}

		public void W (string log, Exception e)
		{
			Log (log, LogType.Warning, e);
		}

		public void E (string log, Exception e)
		{
			Log (log, LogType.Error, e);
		}

		public void EnableNativeLogs ()
		{
			if (CallbacksRegistered) {
				return;
			}

			CallbacksRegistered = true;
            // In the editor, only the flag is set and no handler is attached.
            if (!Application.isEditor)
            {
                Application.logMessageReceived += HandleNativeLogMessages;
            }
		}

		public void EnableConsoleLogs ()
		{
			_logConsole = true;
		}

		public string ReadLogs ()
		{
			return _writer.Read();
		}

		private void ClearBuffer ()
		{
			while (_isRunning) {
				lock (_sync) {
					// Wait releases the lock until a pulse or timeout. Either way the buffers are
					// swapped, even when nothing is queued.
					Monitor.Wait (_sync, _config.AutoSaveInterval);
					var auxForSwap = _currentMessages;
					_currentMessages = _messagesBeingWritten;
					_messagesBeingWritten = auxForSwap;
					Monitor.Pulse (_sync);
				}
				try {
					// Count is read once, after the swap, from the list that callers no longer
					// touch.
					for (int i = 0, currentLogCount = _messagesBeingWritten.Count; i < currentLogCount; ++i) {
						try {
							var message = _messagesBeingWritten [i].ToString ();
							_writer.Write (message);
							if (LogListener != null) {
								LogListener (message);
							}
						} catch (Exception) {
						} finally {
							// Each message goes back to the pool even when the write or a listener
							// throws.
							_messagePool.ReturnInstance (_messagesBeingWritten [i]);
						}
					}
				} catch (Exception) {
				} finally {
					// Emptied so it is ready to become the current list on the next swap.
					_messagesBeingWritten.Clear ();
				}
			}

			try {
				_writer.Dispose ();
				_writeThread.Abort ();
			} catch (Exception e) {
				Debug.LogWarning ("Clear platform : " + e.Message);
			}
		}

		private void HandleNativeLogMessages (string message, string stackTrace, UnityEngine.LogType type)
		{
			// Plain Log messages return here. Only Error and Exception are queued, and other types
			// fall through the switch without being logged.
			if (type == UnityEngine.LogType.Log) {
				return;
			}
			if (!string.IsNullOrEmpty (stackTrace)) {
				message += "\n" + stackTrace;
			}
			switch (type) {
			case UnityEngine.LogType.Exception:
			case UnityEngine.LogType.Error:
				Log (message, LogType.Error);
				break;

			}
		}

		private static string GetFormattedDate ()
		{
			// Local time, unlike the UTC clock used for file names.
			return DateTime.Now.ToString ("yyyyMMdd HH:mm:ss.fff");
		}

		public void Terminate ()
		{
			// The writer finishes its current wait and write pass, then leaves the loop and
			// disposes the file writer.
			_isRunning = false;
		}
	}
}
