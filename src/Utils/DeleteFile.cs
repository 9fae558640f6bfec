/*
 * Removes a directory tree in the background after halting media downloads. deleteFile clears the
 * view model's download and queue lists and stops the download manager, then hands DeleteDirectory
 * to the thread pool, so it returns before deletion finishes. DeleteDirectory works bottom-up:
 * subfolders first, then each file, then the folder itself.
 */
using System;
using System.IO;
using System.Threading;

namespace WinOfflineReader.Utils
{
    public class DeleteFile
    {

        private static DeleteFile _instance;
        public static DeleteFile Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DeleteFile();
                }
                return _instance;
            }
        }
        /*
         delete a directory and all of its contents
        */
        public static void DeleteDirectory(string path, bool recursive)
        {
            // Any exception not caught by the inner handlers, such as a missing path in
            // GetDirectories, is swallowed, so callers get no failure signal.
            try
            {
                if (recursive)
                {
                    var subfolders = Directory.GetDirectories(path);
                    foreach (var subfolder in subfolders)
                    {
                        DeleteDirectory(subfolder, recursive);
                    }
                }
                var files = Directory.GetFiles(path);
                foreach (string f in files)
                {
                    FileAttributes attributes = File.GetAttributes(f);
                    if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        // XOR clears only the read-only bit, because the check above proved it is
                        // set; a read-only file would otherwise make File.Delete fail.
                        File.SetAttributes(f, attributes ^ FileAttributes.ReadOnly);
                    }
                    // A file that cannot be deleted is skipped silently; the recursive
                    // Directory.Delete below gets another attempt at it and logs to the console if
                    // that fails.
                    try
                    {
                        if (File.Exists(f))
                        {
                            File.Delete(f);
                        }
                    }
                    catch
                    {
                    }
                }
                try
                {
                    if (Directory.Exists(path))
                    {
                        Directory.Delete(path, true);
                        File.Delete(path);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("Message :-117-: " + e.ToString());
                }
            }
            catch
            {
            }
        }


        public void deleteFile(string location)
        {
            try
            {
                // Failures while clearing the lists or stopping the manager are ignored, so
                // deletion is attempted regardless.
                ViewModel.ePubMediaViewModel.Instance.VdeoDownloadList.Clear();
                ViewModel.ePubMediaViewModel.Instance.VideoQueueList.Clear();

                Managers.DownloadVedioManager.downloadManager.stop("");
            }
            catch
            {
            }

            // An empty location skips deletion entirely, and a directory that does not exist is
            // skipped by the Exists check.
            if (location != "")
            {

                try
                {
                    if (Directory.Exists(location))
                    {

                        ThreadPool.QueueUserWorkItem(o => { DeleteDirectory(location, true); });
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        if (Directory.Exists(location))
                        {
                            ThreadPool.QueueUserWorkItem(o => { DeleteDirectory(location, true); });
                        }
                    }
                    catch (Exception k)
                    {
                        Console.WriteLine("Message :-60-: " + k.ToString());
                    }
                }
            }

        }

    }
}
