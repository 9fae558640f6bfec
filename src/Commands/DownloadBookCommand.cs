/*
 * Downloads one book for a site and user into its own folder, then unpacks it, encrypts it and
 * records it. execute either asks a REST service for the download location (scholar mode or cp
 * "0") or uses the given path directly (cp "1" or "2"). The response handlers set fileformat and
 * bk and then call downloadFile, which starts a FileDownloader whose events drive progress, pause,
 * failure and completion. On completion, EPUB and video books are extracted from the
 * password-protected archive and their content files are encrypted; a PDF is password-protected
 * instead when no key exists, and the key is stored with the download record. bk, fileformat,
 * SaveTo and isfailed are shared state passed between these stages, so each handler relies on
 * values set by the one before it.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using Ionic.Zip;
using Newtonsoft.Json;
using pdftron;
using pdftron.PDF;
using pdftron.SDF;
using WinOfflineReader.Json;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;
using WinOfflineReader.Services;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;
using System.Windows.Controls;
using WinOfflineReader.View;
using WinOfflineReader.Enum;
using System.Linq;

namespace WinOfflineReader.Commands
{
    internal class DownloadBookCommand : AbstractCommand
    {
        /// <summary>
        /// dams_id, site_id and user_id name the book's folder and database row. cp picks the
        /// download route: "0" goes through the server call, while "1" and "2" use filePath
        /// directly. bk holds the archive password or its encrypted form as it moves from the
        /// response to completion.
        /// </summary>
        public string dams_id, cp, siteURL, fileformat, damsDirPath, bk, SaveTo, fileName;
        /// <summary>
        /// Set when the downloader reports failure; downloader_Completed reads it to skip all
        /// post-processing and clears it for the next run.
        /// </summary>
        public bool isfailed = false;
        double bytesIn, totalBytes;
        string bookUrl;
        FileDownloader downloader;
        public long site_id;
        public long download_Date;
        public string user_id, downloadStatus;
        /// <summary>
        /// Highest whole percent already reported, so progress notifications go out only when the
        /// truncated value rises.
        /// </summary>
        private double percentage = 0;
        public string filePath = "";
        private string decryption_key = "";
        private string pdfKey = "";

        /// <summary>
        /// Raised from downloadFailed with the matching book from the shelf collection, which is
        /// null if no entry has this dams_id and site_id.
        /// </summary>
        public delegate void downloadFailedEventHandler(BSBookModel Data);
        public event downloadFailedEventHandler bookdownloadFailedEvent;

        public RoutedEventArgs RoutedEventArgs { get; set; }

        public DownloadBookCommand()
        {
        }

        public DownloadBookCommand(string id, long site, string user, string c, string sURL, string format, string applyrule, string filepath, string Bk, string decrption_key)
        {
            dams_id = id;
            site_id = site;
            user_id = user;
            cp = applyrule;
            siteURL = sURL;
            filePath = filepath;
            bk = Bk;
            if(decrption_key != "")
            decryption_key = decrption_key;
            if (format != "")
                fileformat = format;
            Console.WriteLine("siteURL::" + siteURL);
            //Creating Offline folder path
            string offlineDirpath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "\\";
            Console.WriteLine("offlineDirpath ::: " + offlineDirpath);
            if (!Directory.Exists(offlineDirpath))
            {
                Directory.CreateDirectory(offlineDirpath);
            }
            string sitedirpath = offlineDirpath + Path.DirectorySeparatorChar + site_id;
            if (!Directory.Exists(sitedirpath))
            {
                Directory.CreateDirectory(sitedirpath);
            }
            string userdirpath = sitedirpath + Path.DirectorySeparatorChar + user_id;
            if (!Directory.Exists(userdirpath))
            {
                Directory.CreateDirectory(userdirpath);
            }

            damsDirPath = userdirpath + Path.DirectorySeparatorChar + dams_id;
            if (!Directory.Exists(damsDirPath))
            {
                Directory.CreateDirectory(damsDirPath);
            }
        }

        /// <summary>
        /// Only the paused state is forwarded; other state changes are not reported from here.
        /// </summary>
        void stateChanged(object sender, EventArgs e)
        {
            if (downloader.IsPaused)
                notifyState(BookDownloadStatus.PAUSE.Value);
        } 

        /// <summary>
        /// Scholar mode or cp "0" asks the server for the download location first, and the reply
        /// arrives in a resultHandler overload. cp "1" or "2" downloads filePath at once, with bk
        /// as passed in. Any other cp value does nothing.
        /// </summary>
        public override void execute()
        {
            Console.WriteLine(cp + " // " + filePath + " // " + bk);
            if (cp == "0" || OfflineModel.Instance.Scholar)
            {
                //Cloud Path and Physical FIle Path.
                bk = "";
                StringBuilder sb = new StringBuilder();
                RESTService reqService = new RESTService();
                if (OfflineModel.Instance.Scholar)
                {
                    sb.Append(siteURL);
                    sb.Append("/catalog/v1/products/");
                    sb.Append(dams_id);
                    sb.Append("/subscriptionContentUrl?type=offline");
                    // Scholar replies come through this event and the Scholar_DownloadBookParser
                    // overload. The non-scholar URL is siteURL followed by
                    // "webcall/bookdownloadurl".
                    reqService.ScholarBookDownloadResponseEvent += resultHandler;
                }
                else
                {
                    sb.Append(siteURL);
                    sb.Append("webcall/");
                    sb.Append("bookdownloadurl");                    
                }

                var urlParameters = new[] { dams_id, user_id, "1", "en_IN", ReaderViewModel.Instance.physicalKey, Constants.version };

                // Removing before adding keeps a single subscription of the handler.
                reqService.BookDownloadResponseEvent -= resultHandler;
                reqService.BookDownloadResponseEvent += resultHandler;
                reqService.HttpBookDownload(sb.ToString(), APIsConstants.APIsDownloadBookParaName, urlParameters);
            }
            else if (cp == "1" || cp == "2")
            {
                downloadFile(filePath);
            }
        }
        /// <summary>
        /// When S is "1" and cp is "0", the unzip password and download path are taken from the
        /// reply. When S is "0", the download is marked failed and the server's error text is
        /// reported. Other S values are ignored.
        /// </summary>
        private void resultHandler(DownloadBookParser response)
        {
            if (response.S == "1")
            {
                if (cp == "0")//for licensed we dont get the path in separate api call thats why we use returned physical path from clicked ressource
                {
                    bk = response.UnzipPassword;
                    downloadFile(response.DownloadPath);
                }
            }
            else if (response.S == "0")
            {
                downloadFailed(null, null);
                notifyError(response.E);
            }
        }

        private void resultHandler(Scholar_DownloadBookParser response)
        {

            // A "200" status sets fileformat from the content type and saves it to the database
            // before the download starts, because downloadFile picks the file name from it. bk is
            // replaced only when the reply carries Meta.
            if (response.Status == "200")
            {
                 fileformat = response.Data.ContentUrl.ContentType.ToString();
                 DBQueryManager.Instance.updateBookFileFormat(user_id,site_id,fileformat,dams_id);
                 if (response.Data.ContentUrl.Meta != null)
                 {
                     bk = response.Data.ContentUrl.Meta.offline.Encryption;
                 }
                downloadFile(response.Data.ContentUrl.Offine);
             }
             else
             {
                downloadFailed(null, null);
                notifyError(response.Error.Message);
             }
        }

        /// <summary>
        /// The file name follows fileformat: for example, PDF with dams_id "123" gives
        /// "pdf-123.pdf", and video books are saved as ".epub". A format that matches none keeps
        /// fileName's earlier value. Each call creates a new FileDownloader, which replaces the
        /// field used by pause, resume and the progress handlers.
        /// </summary>
        private void downloadFile(string downloadUrl)
        {
            SaveTo = string.Empty;
            string thuURL = string.Empty;
            bookUrl = downloadUrl;
            if (fileformat == BookType.EPUB.Value)
            {
                fileName = "epub-" + dams_id + ".epub";
            }
            else if (fileformat == BookType.PDF.Value)
            {
                fileName = "pdf-" + dams_id + ".pdf";
            }
            else if (fileformat == BookType.VideoBook.Value)
            {
                fileName = "epub-" + dams_id + ".epub";
            }
            SaveTo = damsDirPath + Path.DirectorySeparatorChar + fileName;
            Console.WriteLine("p::" + downloadUrl + " :saveto::" + SaveTo);
            downloader = new FileDownloader();

            // Removing before adding leaves each handler attached once.
            downloader.ProgressChanged -= downloader_ProgressChanged;
            downloader.FileDownloadStarted -= downloader_FileDownloadStarted;
            downloader.FileDownloadFailed -= downloadFailed;
            downloader.Completed -= downloader_Completed;
            downloader.StateChanged -= stateChanged;

            downloader.ProgressChanged += downloader_ProgressChanged;
            downloader.FileDownloadStarted += downloader_FileDownloadStarted;
            downloader.Completed += downloader_Completed;
            downloader.StateChanged += stateChanged;
            downloader.FileDownloadFailed += downloadFailed;
            downloader.LocalDirectory = damsDirPath;
            // The list is cleared so that this downloader fetches exactly one file into
            // damsDirPath.
            downloader.Files.Clear();
            downloader.Files.Add(new FileDownloader.FileInfo(downloadUrl, fileName));
            downloader.Start();
        }

        void downloader_FileDownloadNotEnoughSpace(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// isfailed makes the later Completed event skip extraction and key storage.
        /// </summary>
        void downloadFailed(object sender, Exception ex)
        {
            isfailed = true;
            if (bookdownloadFailedEvent != null)
            {
                BSBookModel data = BooksViewModel.instance.BookArrColl.FirstOrDefault(i => i.dams_id == dams_id && i.site_id == site_id);
                bookdownloadFailedEvent(data);
            }
         }
        void downloader_ProgressChanged(object sender, EventArgs e)
        {
            //Update the prograss bar
            var currentPercentage = Math.Truncate(downloader.CurrentFilePercentage());
            if (currentPercentage > percentage)
            {
                Console.WriteLine("Downloading...." + currentPercentage);
                var bookModel = BooksViewModel.instance.BookArrColl.FirstOrDefault(i => i.dams_id == dams_id && i.site_id == site_id);
                if (bookModel != null)
                {
                    // The book's download_status, set elsewhere, is applied to the downloader
                    // here, so pause and resume requests take effect at the next progress tick.
                    if (bookModel.download_status == BookDownloadStatus.PAUSE.Value)
                        pauseDownload();
                    else if (bookModel.download_status == BookDownloadStatus.RESUME.Value)
                        ResumeDownload();
                }

                percentage = currentPercentage;
                // The model passed on is null when no shelf entry matches.
                notifyProgress(int.Parse(Math.Truncate(percentage).ToString()), bookModel);
            }
        }

        void downloader_FileDownloadStarted(object sender, EventArgs e)
        {
            // Unlike the other lookups, this one matches on dams_id only and takes the first book
            // found across all sites.
            BSBookModel bFormat = BooksViewModel.instance.BookArrColl.FirstOrDefault(i => i.dams_id == dams_id.ToString());
            if (OfflineModel.Instance.Scholar && bFormat != null)
            {
                bFormat.fileformat = fileformat;
            }
            if (bFormat != null)
                bFormat.readerStatus = BookDownloadStatus.DOWNLOADING.Value;
            ShelvesView.Instance.bookCountShow();
        }

        /// <summary>
        /// Walks path and, when recursive is set, every subfolder. It clears the read-only flag on
        /// each file and deletes every file that is not ".epub" or ".pdf"; the folders themselves
        /// are kept.
        /// </summary>
        public static void DeleteDirectory(string path, bool recursive)
        {

            if (recursive)
            {
                // Delete all child directories
                string[] directories = Directory.GetDirectories(path);
                foreach (string directory in directories)
                    DeleteDirectory(directory, recursive);
            }

            //Delete all files from the Directory
            string[] files = Directory.GetFiles(path);
            foreach (string file in files)
            {
                // unset read-only attribute set by zip lib
                FileAttributes attributes = File.GetAttributes(file);
                if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)  
                {
                    // XOR clears the flag here only because the check above found it set.
                    File.SetAttributes(file, attributes ^ FileAttributes.ReadOnly); 
                }
                if ((Path.GetExtension(file) != ".epub") && (Path.GetExtension(file) != ".pdf"))
                {
                    File.Delete(file);
                }
            }
        }
        /// <summary>
        /// A failed run only resets isfailed. Otherwise the book folder is cleared of everything
        /// except ".epub" and ".pdf" files, EPUB and video books are extracted and their content
        /// encrypted, and the archive is removed. The key is then saved with the completion record
        /// before listeners are notified.
        /// </summary>
        void downloader_Completed(object sender, EventArgs e)
        {
            downloader.Dispose();
            if (isfailed) //dont do anything since the book was already removed
            {
                isfailed = false;
            }
            else
            {
                var thuPath = damsDirPath;
                try
                {
                    // Runs pending finalizers before the files are deleted. Errors in this cleanup
                    // are logged and the run continues.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    DirectoryInfo di = new DirectoryInfo(damsDirPath);
                    foreach (FileInfo file in di.GetFiles())
                    {
                        if (file.Extension != ".epub" && file.Extension != ".pdf")
                        {
                            FileAttributes attributes = File.GetAttributes(file.FullName);
                            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                            {
                                File.SetAttributes(file.FullName, attributes ^ FileAttributes.ReadOnly);
                            }
                            file.Delete();
                        }
                    }
                    DeleteDirectory(damsDirPath, true);
                }
                catch (Exception result)
                {
                    Console.WriteLine("Message :-9-: " + result.ToString());
                }
                if (fileformat == BookType.EPUB.Value || fileformat == BookType.VideoBook.Value)
                {

                    string opsFolderPath = string.Empty;
                    try
                    {
                        string iv = "";
                        string key = "";
                        using (ZipFile zip = ZipFile.Read(SaveTo))
                        {
                            // A value of -1 turns off DotNetZip's parallel deflate.
                            zip.ParallelDeflateThreshold = -1;
                            zip.Encryption = EncryptionAlgorithm.WinZipAes256; // To achieve the AES solution
                            int intZipItems = zip.Entries.Count;
                            // The password source follows the route. Scholar mode decrypts bk with
                            // ZipKey into JSON holding the password plus the IV and key later used
                            // for the scholar files. cp "0" decrypts bk straight to the password,
                            // cp "1" or "2" uses bk as given, and an empty bk means no password.
                            if (bk != null && bk != "")
                            {
                                if (cp == "0" || OfflineModel.Instance.Scholar)
                                {
                                    if (OfflineModel.Instance.Scholar)
                                    {
                                        var unzipPasswordData = JsonConvert.DeserializeObject<UnzipPasswordData>(AESEncryption.Instance.Decrypt(bk,OfflineModel.Instance.ZipKey,"CBC",true));
                                        zip.Password = unzipPasswordData.Password.ToString();
                                        iv = unzipPasswordData.IV;
                                        key = unzipPasswordData.KEY;
                                    }
                                    else
                                    {
                                        zip.Password = AESEncryption.Instance.Decrypt(bk,OfflineModel.Instance.ZipKey,"CBC",true);//decrypt
                                    }

                                }
                                else
                                {
                                    zip.Password = bk;
                                }
                            }
                            else
                            {
                                zip.Password = "";
                            }

                            // Zip errors reset the book to ready-to-download and report the entry
                            // name.
                            zip.ZipError += zip_ZipError;
                            foreach (ZipEntry entry in zip)
                            {
                                try
                                {
                                    // Entries whose path resolves outside damsDirPath are logged
                                    // and skipped. An entry that fails to extract is logged, and
                                    // the loop moves on to the next one.
                                    if (!IsInsideFolder(damsDirPath, entry.FileName))
                                    {
                                        File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { "log function=Book Extract skipped entry outside book folder ,message=" + entry.FileName });
                                        Console.WriteLine("Skipped entry: " + entry.FileName);
                                        continue;
                                    }
                                    entry.Extract(damsDirPath, ExtractExistingFileAction.OverwriteSilently);
                                }
                                catch (Exception er)
                                {
                                    File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { "log function=Book Extract missing files ,message=" + er.Message });
                                    Console.WriteLine(er.Message);
                                }
                            }

                            //Decrypt scholar book files
                            if (OfflineModel.Instance.Scholar)
                            {
                                SymetricDEncrypt.DecryptScholarFiles(damsDirPath, iv, key);
                            }

                            encryptEpubContent(damsDirPath);
                        }
                        // The archive is removed only after the extraction pass completes.
                        if (File.Exists(SaveTo))
                        {
                            File.Delete(SaveTo);
                        }
                    }
                    catch (Exception result)
                    {
                        Console.WriteLine("Message :-12-: " + result.ToString());
                        // A failure here resets the book to ready-to-download, reports the message
                        // and returns before any key is stored or completion is signalled.
                        failToDownload(result.Message);
                        return;
                    }

                }
                // For scholar PDFs, bk still holds the encrypted JSON; it is replaced by the plain
                // password inside it.
                if (OfflineModel.Instance.Scholar && fileformat == BookType.PDF.Value && bk != "")
                {
                    var unzipPasswordData = JsonConvert.DeserializeObject<UnzipPasswordData>(AESEncryption.Instance.Decrypt(bk,OfflineModel.Instance.ZipKey,"CBC",true));
                    bk = unzipPasswordData.Password;
                }
                string storedKey = "";
                // The stored key is bk alone for cp "0" and scholar mode. Otherwise it is bk and
                // EntitlementModel's Biv joined by "|||"; for example, bk "k1" gives "k1|||"
                // followed by Biv.
                if (cp == "0" || OfflineModel.Instance.Scholar)//for licensed biv is encrypted
                {
                    storedKey = bk;
                }
                else
                {
                    storedKey = bk + "|||" + EntitlementModel.Instance.Biv;
                }
                // When there is no bk, the key already saved for this book is reused.
                if (bk == null || bk=="")
                {
                    storedKey = DBQueryManager.Instance.bsGetBookKey(dams_id,site_id.ToString(),user_id);
                }

                

                // A PDF with no key at all is password-protected here, and the encrypted form of
                // that password becomes the stored key. If protection fails, the empty key is
                // stored.
                if (fileformat == BookType.PDF.Value && String.IsNullOrEmpty(storedKey))
                {
                    encryptPDFKey();
                    bool isPDFEncrypted = encryptPDFContent(SaveTo);
                    if (isPDFEncrypted)
                    {
                        storedKey = pdfKey;
                    }
                }

                // Records the format, key and completion for this book and keeps the returned
                // download date.
                download_Date = DBQueryManager.Instance.bsDownload_complete(fileformat, storedKey, dams_id, site_id.ToString(), user_id);
                notifyComplete(this, RoutedEventArgs);
            }
        }
        
        /// <summary>
        /// Requires downloadFile to have run, since downloader is created there.
        /// </summary>
        public void pauseDownload()
        {
            downloadStatus = Properties.Resources.Pause;
            downloader.Pause();
        }

        public void ResumeDownload()
        {
            downloadStatus = Properties.Resources.Resume;
            downloader.Resume();
        }
        void disposed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Resets the book to ready-to-download before reporting the error.
        /// </summary>
        void failToDownload(string err)
        {
            DBQueryManager.Instance.bsReadytoDownloadstatus(dams_id,site_id.ToString(),user_id);
            notifyError(err);
        }

        /// <summary>
        /// Encrypts ReaderViewModel's encryptKey with ZipKey. encryptPDFContent uses the plain
        /// encryptKey as the user password, so pdfKey is the stored form of that password.
        /// </summary>
        private void encryptPDFKey()
        {
            pdfKey = AESEncryption.Instance.EncryptPDF(ReaderViewModel.Instance.encryptKey, OfflineModel.Instance.ZipKey,"CBC",true);
        }
        /// <summary>
        /// Writes a copy protected by a standard security handler, with encryptKey as the user
        /// password and open and extract permissions. It then copies that over the original and
        /// deletes the copy; for example, "pdf-123.pdf" goes through "pdf-123.pdf_enc". Returns
        /// false when the file is missing or its existing security cannot be opened.
        /// </summary>
        private bool encryptPDFContent(string path)
        {
            string inputPath = path;
            string outputPath = path + "_enc";
            bool pdfEncrypted = false;
            if (File.Exists(path))
            {
                PDFNet.Initialize("YOUR_PDFNET_LICENSE_KEY");
                pdftron.PDF.PDFDoc doc = new pdftron.PDF.PDFDoc(inputPath);
                if (!doc.InitSecurityHandler())
                {
                    Console.WriteLine("Document authentication error...");
                    return pdfEncrypted;
                }
                var sec_handler = new StdSecurityHandler();
                string pass = ReaderViewModel.Instance.encryptKey; 
                sec_handler.ChangeUserPassword(pass);
                sec_handler.SetPermission(SecurityHandler.Permission.e_doc_open, true);
                sec_handler.SetPermission(SecurityHandler.Permission.e_extract_content, true);

                doc.SetSecurityHandler(sec_handler);	// 	Assign new security handler to modified document.
                doc.Save(outputPath, default(SDFDoc.SaveOptions));
                doc.Close();
                if (File.Exists(outputPath))
                {
                    File.Copy(outputPath, path, true);
                }
                File.Delete(outputPath);
                pdfEncrypted = true;
            }
            return pdfEncrypted;
        }

        /// <summary>
        /// Text and audio files are encrypted through a copy with "i" appended to the name, which
        /// then replaces the file, and only for licensed or scholar books. Images are encrypted in
        /// place, except for assets\css\logo.png.
        /// </summary>
        private void encryptEpubContent(string path)
        {
            // Walks every subfolder. Contains compares extensions exactly, so ".HTML" or ".JPG"
            // fall to the last branch and are left as they are.
            DirectoryInfo d = new DirectoryInfo(path);

            FileInfo[] Files = d.GetFiles("*.*", SearchOption.AllDirectories);
            string[] textType = { ".html", ".xhtml", ".htm", ".mp3", ".txt" };
            string[] imageType = { ".jpg", ".jpeg", ".png", ".bmp", ".gif" };
            foreach (FileInfo file in Files)
            {
                if (textType.Contains(file.Extension) && (cp == "0" || OfflineModel.Instance.Scholar))
                {
                    SymetricDEncrypt.EncryptFile(file.FullName, file.FullName + "i");
                }
                else if (imageType.Contains(file.Extension))
                {
                    if (file.FullName.IndexOf(@"\assets\css\logo.png") < 0)
                        SymetricDEncrypt.EncryptImgFile(file.FullName, file.FullName, ReaderViewModel.Instance.encryptKey);
                }
                else
                {
                    Console.WriteLine("None of those ");
                }
            }

        }

        /// <summary>
        /// Resolves the entry against the folder plus a trailing separator and checks the prefix,
        /// ignoring case. For example, with folder "C:\Books\12", "OPS/a.html" resolves to
        /// "C:\Books\12\OPS\a.html" and passes, while "../x.txt" resolves to "C:\Books\x.txt" and
        /// fails. The trailing separator stops "C:\Books\123" from passing as inside "C:\Books\12".
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string entryName)
        {
            string basePath = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string target = Path.GetFullPath(Path.Combine(basePath, entryName));
            return target.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        private void zip_ZipError(object sender, ZipErrorEventArgs e)
        {
            DBQueryManager.Instance.bsReadytoDownloadstatus(dams_id,site_id.ToString(),user_id);
            notifyError(e.FileName + Properties.Resources.cannot_extract);
        }

        /// <summary>
        /// Logs the whole percent from byte counts; for example, 512 of 2048 bytes gives 25. The
        /// local percentage hides the field, which is left unchanged.
        /// </summary>
        void wcDownloadbook_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            bytesIn = Double.Parse(e.BytesReceived.ToString());
            totalBytes = Double.Parse(e.TotalBytesToReceive.ToString());
            double percentage = (bytesIn / totalBytes) * 100;
            Console.WriteLine("Downloading...." + int.Parse(Math.Truncate(percentage).ToString()));
        }
    }
}
