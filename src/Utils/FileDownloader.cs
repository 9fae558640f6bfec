using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace WinOfflineReader.Utils
{
    /// <summary>
    /// Downloads the entries of Files over HTTP, one after another, into LocalDirectory on a
    /// background thread. Every event is raised on the thread that created the downloader (through
    /// its SynchronizationContext, as the views' handlers update controls), or on the background
    /// thread when that thread had none.
    /// Start fetches each file from its first byte. Pause ends the transfer and keeps the part
    /// already written; Resume asks for the rest with a Range header and appends it (a server
    /// that answers 200 instead of 206 sends the whole file again, which overwrites the part).
    /// Stop ends the transfer and raises nothing more for it.
    /// When the last file is done, Completed is raised. A failed file raises FileDownloadFailed
    /// and then Completed, so callers that wait for Completed always get it. Too little free
    /// disk space raises FileDownloadNotEnoughSpace first and then counts as a failure, unless a
    /// handler stopped the download.
    /// </summary>
    public class FileDownloader : IDisposable
    {
        public delegate void FailEventHandler(object sender, Exception ex);

        /// <summary>
        /// One file to fetch: its URL and the file name it gets in LocalDirectory.
        /// </summary>
        public class FileInfo
        {
            public string Path { get; set; }
            public string Name { get; set; }

            public FileInfo(string path, string name)
            {
                Path = path;
                Name = name;
            }
        }

        public event EventHandler ProgressChanged;
        public event EventHandler FileDownloadStarted;
        public event EventHandler Completed;
        public event EventHandler StateChanged;
        public event EventHandler FileDownloadNotEnoughSpace;
        public event FailEventHandler FileDownloadFailed;

        public List<FileInfo> Files { get; } = new List<FileInfo>();
        public string LocalDirectory { get; set; }
        public bool IsPaused { get; private set; }
        /// <summary>
        /// Size in bytes of the file being fetched; 0 while the server has not told it.
        /// </summary>
        public long CurrentFileSize { get; private set; }
        /// <summary>
        /// Bytes of the current file written to disk so far.
        /// </summary>
        public long CurrentFileProgress { get; private set; }

        private const int ERROR_HANDLE_DISK_FULL = 0x27;
        private const int ERROR_DISK_FULL = 0x70;

        private readonly object sync = new object();
        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private Transfer current;
        private bool disposed;

        /// <summary>
        /// One run of the worker thread. A new run waits for the previous thread to end, so two
        /// runs never write the same file at once.
        /// </summary>
        private class Transfer
        {
            public FileInfo[] files;
            public string directory;
            public int index;
            public bool resume;
            public Thread thread;
            public volatile HttpWebRequest request;
            public volatile bool cancelled;
            public volatile bool paused;
            // Set once the transfer itself is over and only the closing events remain, so that
            // a Start made from a FileDownloadFailed handler does not swallow the Completed that
            // follows.
            public volatile bool finished;
        }

        public double CurrentFilePercentage()
        {
            if (CurrentFileSize <= 0)
            {
                return 0;
            }
            return CurrentFileProgress * 100.0 / CurrentFileSize;
        }

        public void Start()
        {
            lock (sync)
            {
                if (disposed)
                {
                    return;
                }
                Transfer previous = current;
                if (previous != null && !previous.finished)
                {
                    Cancel(previous);
                }
                IsPaused = false;
                current = new Transfer { files = Files.ToArray(), directory = LocalDirectory, index = 0, resume = false };
                Launch(current, previous);
            }
        }

        public void Pause()
        {
            lock (sync)
            {
                if (current == null || current.finished || current.paused || current.cancelled)
                {
                    return;
                }
                current.paused = true;
                IsPaused = true;
                Abort(current);
            }
            Raise(() => StateChanged?.Invoke(this, EventArgs.Empty));
        }

        public void Resume()
        {
            lock (sync)
            {
                if (disposed || !IsPaused || current == null)
                {
                    return;
                }
                Transfer previous = current;
                IsPaused = false;
                current = new Transfer { files = previous.files, directory = previous.directory, index = previous.index, resume = true };
                Launch(current, previous);
            }
            Raise(() => StateChanged?.Invoke(this, EventArgs.Empty));
        }

        public void Stop()
        {
            lock (sync)
            {
                if (current != null && !current.finished)
                {
                    Cancel(current);
                }
                IsPaused = false;
            }
            Raise(() => StateChanged?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// A transfer already running is left to finish and raise its events
        /// (RESTService.downloadSrt disposes right after Start); no new one starts afterwards.
        /// </summary>
        public void Dispose()
        {
            lock (sync)
            {
                disposed = true;
            }
        }

        private void Launch(Transfer transfer, Transfer previous)
        {
            transfer.thread = new Thread(() => Run(transfer, previous));
            transfer.thread.IsBackground = true;
            transfer.thread.Start();
        }

        private void Cancel(Transfer transfer)
        {
            transfer.cancelled = true;
            Abort(transfer);
        }

        /// <summary>
        /// Unblocks a read that waits on the network. On the worker's own thread (a handler of
        /// ProgressChanged) this is not needed: the worker checks the flags after the handler.
        /// </summary>
        private static void Abort(Transfer transfer)
        {
            HttpWebRequest request = transfer.request;
            if (request != null && Thread.CurrentThread != transfer.thread)
            {
                request.Abort();
            }
        }

        private void Run(Transfer transfer, Transfer previous)
        {
            if (previous != null && previous.thread != null)
            {
                previous.thread.Join();
            }

            Exception error = null;
            try
            {
                for (; transfer.index < transfer.files.Length; transfer.index++)
                {
                    bool done = DownloadFile(transfer, transfer.files[transfer.index], transfer.resume);
                    transfer.resume = false;
                    if (!done)
                    {
                        // Paused or stopped.
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                if (transfer.cancelled || transfer.paused)
                {
                    // The exception comes from the abort of a pause or stop.
                    return;
                }
                if (IsDiskFull(ex))
                {
                    Raise(() => FileDownloadNotEnoughSpace?.Invoke(this, EventArgs.Empty));
                    if (transfer.cancelled)
                    {
                        return;
                    }
                }
                error = ex;
            }

            lock (sync)
            {
                transfer.finished = true;
                if (current == transfer)
                {
                    IsPaused = false;
                }
            }
            if (error != null)
            {
                Raise(() => FileDownloadFailed?.Invoke(this, error));
            }
            if (!transfer.cancelled)
            {
                Raise(() => Completed?.Invoke(this, EventArgs.Empty));
            }
        }

        /// <summary>
        /// Sent, not posted, so the worker goes on only after the handler has returned (a handler
        /// may pause or stop the transfer).
        /// </summary>
        private void Raise(Action raise)
        {
            if (context != null)
            {
                context.Send(_ => raise(), null);
            }
            else
            {
                raise();
            }
        }

        /// <summary>
        /// Returns false when the transfer was paused or stopped before the file was complete.
        /// </summary>
        private bool DownloadFile(Transfer transfer, FileInfo file, bool resume)
        {
            string path = Path.Combine(transfer.directory, file.Name);
            long offset = 0;
            if (resume && File.Exists(path))
            {
                offset = new System.IO.FileInfo(path).Length;
            }

            CurrentFileSize = 0;
            CurrentFileProgress = offset;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(file.Path);
            if (offset > 0)
            {
                request.AddRange(offset);
            }
            transfer.request = request;
            if (transfer.cancelled || transfer.paused)
            {
                return false;
            }

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                if (response.StatusCode != HttpStatusCode.PartialContent)
                {
                    offset = 0;
                }
                long length = response.ContentLength;
                CurrentFileProgress = offset;
                CurrentFileSize = length >= 0 ? offset + length : 0;

                if (length > 0 && !HasFreeSpace(transfer.directory, length))
                {
                    throw new IOException("There is not enough space on the disk.", unchecked((int)0x80070000) | ERROR_DISK_FULL);
                }

                Raise(() => FileDownloadStarted?.Invoke(this, EventArgs.Empty));

                using (Stream input = response.GetResponseStream())
                using (FileStream output = new FileStream(path, offset > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write))
                {
                    byte[] buffer = new byte[64 * 1024];
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        CurrentFileProgress += read;
                        Raise(() => ProgressChanged?.Invoke(this, EventArgs.Empty));
                        if (transfer.cancelled)
                        {
                            return false;
                        }
                        // A pause that comes with the last bytes lets the file count as done.
                        if (transfer.paused && !(CurrentFileSize > 0 && CurrentFileProgress >= CurrentFileSize))
                        {
                            return false;
                        }
                    }
                }
            }

            if (CurrentFileSize == 0)
            {
                // The server sent no length: what arrived is the whole file.
                CurrentFileSize = CurrentFileProgress;
            }
            return true;
        }

        /// <summary>
        /// True when the drive of the folder has room for the bytes still to come, or when its
        /// free space cannot be read (a network path, for example).
        /// </summary>
        private static bool HasFreeSpace(string directory, long bytes)
        {
            try
            {
                DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(directory)));
                return drive.AvailableFreeSpace >= bytes;
            }
            catch (ArgumentException)
            {
                return true;
            }
        }

        private static bool IsDiskFull(Exception ex)
        {
            if (!(ex is IOException))
            {
                return false;
            }
            int code = ex.HResult & 0xFFFF;
            return code == ERROR_DISK_FULL || code == ERROR_HANDLE_DISK_FULL;
        }
    }
}
