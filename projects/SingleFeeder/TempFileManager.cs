/*
 * Hands out unused file names in a "SingleFeeder" folder under the system temp path, and each
 * instance tracks files by string key so Dispose can delete them together. The static members only
 * choose names and never create the files themselves. One key can hold several files, and GetFile
 * returns the first of them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SingleFeeder
{
    public class TempFileManager : IDisposable
    {
        private static string _sfTempDirectory;
        /// <summary>
        /// The folder path is computed on first access, the folder is created if it is missing, and
        /// the result is cached in _sfTempDirectory.
        /// </summary>
        private static string sfTempDirectory
        {
            get
            {
                if (_sfTempDirectory == null)
                {
                    _sfTempDirectory = Path.Combine(Path.GetTempPath(), "SingleFeeder");
                    var tempDir = new DirectoryInfo(_sfTempDirectory);
                    if (!tempDir.Exists)
                    {
                        tempDir.Create();
                    }
                }
                return _sfTempDirectory;
            }
        }
        public static string GetTempPath()
        {
            return sfTempDirectory;
        }
        public static string GetTempFileName()
        {
            return GetTempFileInfo().FullName;
        }
        /// <summary>
        /// Random names are tried until one does not exist. The file is not created, so the caller
        /// must write it.
        /// </summary>
        public static FileInfo GetTempFileInfo()
        {
            // Path.GetTempFileName creates an empty file in the system temp folder; it is deleted
            // straight away.
            var dummyTempFile = Path.GetTempFileName();
            File.Delete(dummyTempFile);
            FileInfo fileInfo = null;
            while (fileInfo == null || fileInfo.Exists)
            {
                fileInfo = new FileInfo(Path.Combine(sfTempDirectory, Path.GetRandomFileName()));
            }
            return fileInfo;
        }

        /// <summary>
        /// Maps each key to the files registered under it.
        /// </summary>
        private Dictionary<string, List<FileInfo>> files = new Dictionary<string, List<FileInfo>>();

        public FileInfo AddFile(string key)
        {
            return AddFile(key, GetTempFileInfo());
        }

        public FileInfo AddFile(string key, string path)
        {
            return AddFile(key, new FileInfo(path));
        }

        public FileInfo AddFile(string key, FileInfo fileInfo)
        {
            files.AddSingle(key, fileInfo);
            return fileInfo;
        }

        /// <summary>
        /// Returns the first file registered for the key. An unknown key throws
        /// KeyNotFoundException from the dictionary indexer.
        /// </summary>
        public FileInfo GetFile(string key)
        {
            return files[key].First();
        }

        /// <summary>
        /// Every registered file is passed to SimpleHelper.DeleteTempFile, and the map is then
        /// cleared, so a second call deletes nothing.
        /// </summary>
        public void Dispose()
        {
            foreach (var file in files.SelectMany(pair => pair.Value))
            {
                SimpleHelper.DeleteTempFile(file);
            }
            files.Clear();
        }

        public bool Contains(string key)
        {
            return files.ContainsKey(key);
        }

        public FileStream OpenReaderStream(string insetId)
        {
            return GetFile(insetId).OpenRead();
        }
        public StreamReader OpenReader(string insetId)
        {
            return new StreamReader(OpenReaderStream(insetId));
        }

        /// <summary>
        /// Each file under oldKey is re-added under newKey through AddFile, which joins any files
        /// newKey already has. An unknown oldKey does nothing.
        /// </summary>
        public void ChangeKey(string oldKey, string newKey)
        {
            if (files.ContainsKey(oldKey))
            {
                var files = this.files[oldKey];
                this.files.Remove(oldKey);
                files.ForEach(file => { AddFile(newKey, file); });
            }
        }
    }
}
