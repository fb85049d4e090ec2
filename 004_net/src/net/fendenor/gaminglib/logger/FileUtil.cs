/*
 * Helpers that pick and order log file paths; FilterFiles and SortFiles each give the caller's ref
 * variable a new list rather than changing the list passed in.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace net.fendenor.gaminglib.logger
{
    /// <summary>
    /// File helpers for the log writer and its archive folder.
    /// </summary>
    public static class FileUtil
    {
        public static FileStream CreateFileStream(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return new FileStream(path, mode, access, share);
        }

        /// <summary>
        /// Keeps only the paths whose file name starts with prefix.
        /// </summary>
        public static void FilterFiles(ref IList<string> files, string prefix)
        {
            var filtered = new List<string>();
            foreach (var file in files)
            {
                // Ordinal: exact, case-sensitive character match, independent of culture.
                if (Path.GetFileName(file).StartsWith(prefix, StringComparison.Ordinal))
                {
                    filtered.Add(file);
                }
            }
            files = filtered;
        }

        public static void SortFiles(ref IList<string> files, SortType sortType)
        {
            var sorted = new List<string>(files);
            // Any other sort value leaves the copy in its given order.
            switch (sortType)
            {
                case SortType.CREATION_TIME_ASC:
                    // Reads each file's creation time from disk on every comparison, so the oldest
                    // file comes first.
                    sorted.Sort((a, b) => File.GetCreationTime(a).CompareTo(File.GetCreationTime(b)));
                    break;
            }
            files = sorted;
        }
    }
}
