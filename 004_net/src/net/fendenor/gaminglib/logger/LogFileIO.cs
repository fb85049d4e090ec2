/*
 * Appends log lines to one working file under the configured path and rotates it into an archive
 * folder by age or size. Write checks for rotation before every line. When rotation is due,
 * MoveToArchive moves the working file there through MoveTo, reopens an empty working file and
 * deletes the oldest archives beyond the configured maximum. Read returns the archives followed by
 * the working file as one string. File work runs under the sync lock, which is reentrant, so Write
 * can reach MoveToArchive and MoveTo under nested locks on one thread.
 */
using System.IO;
using System.Text;
using System;
using System.Collections.Generic;
using net.fendenor.gaminglib.util;

namespace net.fendenor.gaminglib.logger
{
    class LogFileIO : IDisposable
    {
        private LoggerConfig config;
        private string logFile;
        private string archivePath;
        /// <summary>
        /// Set while a move or copy runs; meanwhile MoveTo and CopyTo return at once and rotation
        /// is skipped.
        /// </summary>
        private bool isCopying;
        private object sync;

        private StreamWriter streamWriter;

        /// <summary>
        /// Unix epoch, the base for millisecond archive names.
        /// </summary>
        static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        internal LogFileIO(LoggerConfig config)
        {
            this.config = config;
            sync = new object();
            logFile = config.path + LoggerConfig.LOG_FILE;
            archivePath = config.path + LoggerConfig.ARCHIVE_PATH;
            if (!Directory.Exists(archivePath))
            {
                Directory.CreateDirectory(archivePath);
            }

            // On failure streamWriter stays null: Write then drops messages and size rotation is
            // skipped.
            try
            {
                lock (sync)
                {
                    // The file is opened and positioned at its end, so new writes follow the
                    // older content.
                    streamWriter = new StreamWriter(FileUtil.CreateFileStream(logFile, FileMode.OpenOrCreate,
                        FileAccess.ReadWrite, FileShare.ReadWrite));
                    streamWriter.BaseStream.Seek(0, SeekOrigin.End);
                }
			}
            catch (Exception e)
			{
				UnityEngine.Debug.LogError("Cannot create streamWriter : " + e);
			}
        }

        public void Write(string message)
        {
            lock (sync)
            {
                // Rotation runs before the null checks, so a due rotation happens even for a null
                // message.
                CheckForArchiving();

                if (message == null || streamWriter == null)
                {
                    return;
                }

                streamWriter.WriteLine(message);
                // Flushing each line keeps the file current for Read and CopyTo, which open it
                // separately.
                streamWriter.Flush();
            }
        }

        public string Read()
        {
            lock (sync)
            {
                StringBuilder sb = new StringBuilder();
                // Archives come first, run through FileUtil.FilterFiles with the log prefix and
                // sorted with SortType.CREATION_TIME_ASC; the working file is appended last.
                IList<string> files = new List<string>(Directory.GetFiles(archivePath));
                FileUtil.FilterFiles(ref files, config.logPrefix);
                FileUtil.SortFiles(ref files, SortType.CREATION_TIME_ASC);
                foreach (var file in files)
                {
                    sb.Append(File.ReadAllText(file));
                }

                // FileShare.ReadWrite lets this reader open the file while streamWriter still
                // holds it.
                using (StreamReader r = new StreamReader(FileUtil.CreateFileStream(logFile, FileMode.Open,
                    FileAccess.ReadWrite, FileShare.ReadWrite)))
                {
                    sb.Append(r.ReadToEnd());
                }

                return sb.ToString();
            }
        }

        //Move and close current writer
        public void MoveTo(string destination)
		{
			if (isCopying)
			{
				return;
			}
			isCopying = true;

			try
			{
				// File.Move throws when the destination exists, so an earlier file at that name is
				// deleted first and lost.
				if (File.Exists(destination))
				{
					File.Delete(destination);
				}

                lock (sync)
                {
                    streamWriter.Close();
                    File.Move(logFile, destination);
                    // Setting the archive's creation time to now makes creation-time sorting
                    // follow the order of rotation.
                    File.SetCreationTime(destination, DateTime.Now);
                    // FileMode.OpenOrCreate starts a fresh file at the just-moved path.
                    streamWriter = new StreamWriter(FileUtil.CreateFileStream(logFile, FileMode.OpenOrCreate,
                        FileAccess.ReadWrite, FileShare.ReadWrite));
                }
			}
            catch (Exception e)
			{
				// Any failure is logged to the Unity console and swallowed; isCopying is reset
				// below either way.
				UnityEngine.Debug.LogError("Copy Working File Exception For Destination (" + destination + ") : " + e);
			}
			isCopying = false;
        }

        public void CopyTo(string destination)
        {
            if (isCopying)
            {
                return;
            }
            isCopying = true;

            try
            {
                lock (sync)
                {
                    // Overwrites the destination; the working file stays open and keeps receiving
                    // writes.
                    File.Copy(logFile, destination, true);
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Copy Working File Exception : " + e);
            }

            isCopying = false;
        }

        public void Dispose()
        {
            if (streamWriter != null)
            {
                streamWriter.Flush();
                streamWriter.Close();
            }
        }

        private void CheckForArchiving()
        {
            RotationStrategy strategy = config.rotationStrategy;
            int threshold = config.rotationThreshold;

            // NONE or a threshold of 0 turns rotation off; DAY counts whole days and FILE_SIZE
            // counts bytes.
            if (strategy != RotationStrategy.NONE && threshold != 0 && !isCopying)
            {
                String newFilename = null;
                switch (strategy)
                {
                    case RotationStrategy.DAY:
                        // Days truncates, so a threshold of 1 needs the working file to be a full
                        // 24 hours old by local time.
                        if (DateTime.Now.Subtract(File.GetCreationTime(logFile)).Days >= threshold)
                        {
                            // Two day rotations on the same UTC day give the same name, and MoveTo
                            // then replaces the earlier archive.
                            newFilename = config.logPrefix + DateTime.UtcNow.ToString("yyyyMMdd") + ".log";
                            MoveToArchive(newFilename);
                        }
                        break;
                    case RotationStrategy.FILE_SIZE:
                        if (streamWriter != null && streamWriter.BaseStream != null
                            && streamWriter.BaseStream.Length >= threshold)
                        {
                            // Milliseconds since the epoch give each size-rotated archive its own
                            // name unless two rotations fall in the same millisecond.
                            newFilename = config.logPrefix + CurrentTimeMillis() + ".log";
                            MoveToArchive(newFilename);
                        }
                        break;
                }
            }
        }

        private void MoveToArchive(String filename)
        {
            lock (sync)
            {
                MoveTo(archivePath + filename);

                IList<String> files = new List<String>(Directory.GetFiles(archivePath));
                FileUtil.FilterFiles(ref files, config.logPrefix);
                FileUtil.SortFiles(ref files, SortType.CREATION_TIME_ASC);
                int maxFiles = config.maxArchiveFiles;
                // E.g. 7 archives and a maximum of 5 give 2, deleting files[0] and files[1], the
                // first two in CREATION_TIME_ASC order; a negative count deletes nothing.
                int toDelete = files.Count - maxFiles;
                for (int i = 0; i < toDelete; i++)
                {
                    File.Delete(files[i]);
                }
            }
        }

        private static long CurrentTimeMillis()
        {
            // TotalMilliseconds is a double; the cast drops the fraction.
            long currentTimeMillis = (long)(DateTime.UtcNow - epoch).TotalMilliseconds;
            return currentTimeMillis;
        }
    }
}
