/*
 * Buffers log entries from any thread and writes them to the log file on a background thread. Log
 * fills a pooled LogMessage and adds it to currentMessages under sync. The thread started by
 * Initialize wakes every autoSaveInterval milliseconds, or sooner when the buffer reaches
 * maxEntryCount. It then swaps the two lists and writes the swapped batch outside the lock.
 * Initialize must run before any logging call, since Log and D read its config and pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;
using net.fendenor.gaminglib.pooling;

namespace net.fendenor.gaminglib.logger
{
	public class PeakLogger : IPeakLogger
	{
        /// <summary>
        /// When set, each logged message is also echoed with Debug.Log.
        /// </summary>
        bool LogConsole;
        public bool callbackesRegistered = false;
		private LoggerConfig config;
		/// <summary>
		/// volatile so the writer thread sees the change made by Terminate.
		/// </summary>
		private volatile bool isRunning = false;

		private readonly object sync = new object();
		private List<LogMessage> currentMessages = new List<LogMessage>();
		private List<LogMessage> messagesBeingWritten = new List<LogMessage>();

		private Thread writeThread;
		private Pool<LogMessage> messagePool;
		private LogFileIO writer;

		public event LogListener LogListener;

        public void Initialize(LoggerConfig config)
        {
            this.config = config;
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
			}

			// E.g. the default buffer of 10 entries gives a pool of 20.
			messagePool = new Pool<LogMessage>( config.maxEntryCount * 2, ()=> {return new LogMessage();}, copy:true);
            writer = new LogFileIO (config);

			writeThread = new Thread(ClearBuffer);
			isRunning = true;
			writeThread.Start();
        }


		private void Log(string message, object[] arguments = null, LogType type = LogType.INFO, Exception e = null)
		{
			if (e != null && e.StackTrace != null)
			{
				message += "\n" + e.StackTrace;
			}

            if (LogConsole)
                UnityEngine.Debug.Log(message);

            // If GetInstance returns null the message is dropped without notice.
            LogMessage newMessage = messagePool.GetInstance();
            if (newMessage != null)
            {
                newMessage.Fill(message, arguments, type, GetFormattedDate());
                lock (sync)
                {
                    currentMessages.Add(newMessage);
                    //Ask thread to write the buffer immediately when buffer is full
                    if (currentMessages.Count >= config.maxEntryCount)
                    {
                        Monitor.Pulse(sync);
                    }
                }
            }
		}

        /// <summary>
        /// Goes straight to the Unity console and never to the file; nothing is printed in
        /// production mode.
        /// </summary>
        public void D(string log, object[] arguments)
        {
            if (config.IsTestMode())
            {
                if (arguments != null)
                {
                    log = string.Format(log, arguments);
                }
                Debug.Log(log);
            }
        }

		public void I(string log, object[] arguments, Exception e)
		{
			Log(log, arguments, LogType.INFO, e);
		}

		public void W(string log, object[] arguments, Exception e)
		{
			Log(log, arguments, LogType.WARNING, e);
		}

		public void E(string log, object[] arguments, Exception e)
		{
			Log(log, arguments, LogType.ERROR, e);
        }

        /// <summary>
        /// Registers once, and only outside the editor; Unity errors and exceptions then reach the
        /// file through HandleNativeLogMessages.
        /// </summary>
        public void EnableNativeLogs()
        {
            if (callbackesRegistered)
                return;

            callbackesRegistered = true;

            if (!Application.isEditor)
                Application.logMessageReceived += new Application.LogCallback(HandleNativeLogMessages);
        }

        public void EnableConsoleLogs()
        {
            LogConsole = true;
        }

        public string ReadLogs()
        {
            return writer.Read();
        }

        private void ClearBuffer()
        {
            while (isRunning)
			{
				lock (sync)
				{
					// Returns on timeout or on a Pulse from Log; either way the lists swap. The
					// list emptied by the last pass becomes currentMessages, so producers never
					// touch the batch being written.
					Monitor.Wait(sync, config.autoSaveInterval);
					List<LogMessage> temp = currentMessages;
					currentMessages = messagesBeingWritten;
					messagesBeingWritten = temp;
					Monitor.Pulse(sync);
				}

				try
				{
					// Runs without the lock, and LogListener is invoked on this thread. A failure
					// on one entry is swallowed, and the entry still returns to the pool.
					for (int i = 0; i < messagesBeingWritten.Count; i++)
                    {
						try
						{
							string logText = messagesBeingWritten[i].ToString();
							writer.Write(logText);
							if (LogListener != null)
							{
								LogListener(logText);
							}
						}
						catch (Exception)
						{
						}
						finally
						{
							messagePool.ReturnInstance(messagesBeingWritten[i]);
						}
					}
				}
				finally
				{
					messagesBeingWritten.Clear();
				}
			}

			//After termination, clear the rest and release the resources of PeakLogger 
			try
			{
                // Reached once Terminate clears isRunning and the current pass ends, which can
                // take up to one autoSaveInterval.
                writer.Dispose();
                writeThread.Abort();
			}
			catch (Exception e)
			{
				Debug.LogWarning("Clear platform:" + e.Message);
			}
        }

		void HandleNativeLogMessages(string message, string stackTrace, UnityEngine.LogType type)
		{
			// Plain logs are ignored, which also keeps the LogConsole echo from coming back here;
			// warnings and asserts fall through the switch unlogged.
			if (type == UnityEngine.LogType.Log)
				return;

			if (!string.IsNullOrEmpty(stackTrace))
			{
				message += "\n" + stackTrace;
			}

			switch (type)
			{
			case UnityEngine.LogType.Exception:
			case UnityEngine.LogType.Error:
				Log(message, null, LogType.ERROR);
				break;
			}
		}

		string GetFormattedDate()
		{
			// Local time with milliseconds.
			return DateTime.Now.ToString("yyyyMMdd HH:mm:ss.fff");
		}

        /// <summary>
        /// Only signals the thread, which finishes its current pass and then disposes the writer.
        /// </summary>
        public void Terminate()
        {
            //Ask thread to stop
            isRunning = false;
        }
	}
}
