using System.IO;
using net.fendenor.gaminglib.util;
using UnityEngine;

namespace net.fendenor.gaminglib.caching {

    /// <summary>
    /// Keeps each item in a file of its own under Application.persistentDataPath/DiskCache, named
    /// by the MD5 of its key.
    /// </summary>
    public class DiskCache : IDiskCache {
        private const string FOLDER = "DiskCache";
        private readonly string folder;
        private readonly object locker = new object();

        /// <summary>
        /// The folder is read here, on the main thread, as the engine requires.
        /// </summary>
        public DiskCache() {
            folder = Path.Combine(Application.persistentDataPath, FOLDER);
        }

        public byte[] Get(string key) {
            lock (locker) {
                string path = PathOf(key);
                return File.Exists(path) ? File.ReadAllBytes(path) : null;
            }
        }

        public void Put(string key, byte[] data) {
            lock (locker) {
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(PathOf(key), data);
            }
        }

        public void Remove(string key) {
            lock (locker) {
                string path = PathOf(key);
                if (File.Exists(path)) {
                    File.Delete(path);
                }
            }
        }

        public void Clear() {
            lock (locker) {
                if (Directory.Exists(folder)) {
                    Directory.Delete(folder, true);
                }
            }
        }

        private string PathOf(string key) {
            return Path.Combine(folder, CommonUtil.GetMD5FromString(key));
        }
    }
}
