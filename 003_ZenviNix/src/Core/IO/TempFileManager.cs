/*
 * Creates uniquely named folders under a ZenviNix folder in the user's temp path. It keeps them in
 * a lock-guarded set so that DeleteTempFiles can remove any still left; a caller that must keep a
 * folder takes it out of the set first. Deleting swallows IO and access errors, so a file still in
 * use is left behind without notice. FileSystem passes straight through to System.IO.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ZenviNix.Core.IO
{
    /// <summary>
    /// Temporary folders and files under the user's temp path. Folders stay registered for deletion
    /// until DeregisterForDelete; DeleteTempFiles removes what is still registered.
    /// </summary>
    public static class TempFileManager
    {
        private static readonly HashSet<string> _Registered = new HashSet<string>();

        public static string NewTempFolder()
        {
            // Format "N" gives 32 hex digits without hyphens. CreateDirectory also creates the
            // ZenviNix parent when it is missing.
            var folder = Path.Combine(Path.GetTempPath(), "ZenviNix", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            lock (_Registered) _Registered.Add(folder);
            return folder;
        }

        public static void DeregisterForDelete(string path)
        {
            lock (_Registered) _Registered.Remove(path);
        }

        public static void DeleteTempFolder(string folder)
        {
            DeregisterForDelete(folder);
            // Deregistering comes before the delete attempt, so a folder that could not be deleted
            // is not retried by DeleteTempFiles.
            try { if (Directory.Exists(folder)) Directory.Delete(folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        public static void DeleteTempFile(string file)
        {
            try { File.Delete(file); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        public static void DeleteTempFiles()
        {
            string[] folders;
            // The set is copied under the lock because DeleteTempFolder removes entries from it
            // while the loop runs.
            lock (_Registered) folders = new List<string>(_Registered).ToArray();
            foreach (var folder in folders) DeleteTempFolder(folder);
        }
    }

    public static class FileSystem
    {
        public static StreamReader OpenStreamReader(string path) => new StreamReader(path);

        public static void WriteAllBytes(string path, byte[] bytes) => File.WriteAllBytes(path, bytes);

        public static string[] ReadAllLines(string path) => File.ReadAllLines(path);

        public static void WriteAllLines(string path, string[] lines) => File.WriteAllLines(path, lines);
    }
}
