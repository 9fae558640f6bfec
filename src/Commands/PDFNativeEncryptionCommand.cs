/*
 * Encrypts downloaded PDFs in place and records each one as a completed download. For each row
 * from getPDFNativeEncryption, execute builds the file path from the site, user and dams ids,
 * encryptPDFContent password-protects that PDF, and encryptPDFKey stores an encrypted key in the
 * pdfKey field, which bsDownload_complete then saves. Listeners are notified once, after every row
 * is handled.
 */
using System;
using System.Data;
using System.IO;
using System.Windows;
using pdftron;
using pdftron.PDF;
using pdftron.SDF;
using WinOfflineReader.Enum;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Commands
{
    class PDFNativeEncryptionCommand : AbstractCommand
    {
        /// <summary>
        /// Written by encryptPDFKey and read straight after in execute, so each row overwrites the
        /// previous row's value.
        /// </summary>
        String pdfKey = "";
        public PDFNativeEncryptionCommand()
        {
            
        }
       
        override public void execute()
        {
            String offlineApplicationFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal)+Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + Path.DirectorySeparatorChar;
            DataTable export_PDFNativeEncryption = DBQueryManager.Instance.getPDFNativeEncryption();
            string downloadComplete = BookType.PDF.Value;
            for (int k = 0; k < export_PDFNativeEncryption.Rows.Count; k++)
            {
                String userName = export_PDFNativeEncryption.Rows[k]["user_id"].ToString();
                String damsId = export_PDFNativeEncryption.Rows[k]["dams_id"].ToString();
                string siteId = export_PDFNativeEncryption.Rows[k]["site_id"].ToString();
                // Only the site and user folders are created here; if the dams folder is missing,
                // the PDF cannot exist and encryptPDFContent leaves it alone.
                if (!Directory.Exists(offlineApplicationFolder))
                {
                    Directory.CreateDirectory(offlineApplicationFolder);
                }
                String cloneFolderName = offlineApplicationFolder + Path.DirectorySeparatorChar + siteId;
                if (!Directory.Exists(cloneFolderName))
                {
                    Directory.CreateDirectory(cloneFolderName);
                }
                String installationFolder = cloneFolderName + Path.DirectorySeparatorChar + userName;
                if (!Directory.Exists(installationFolder))
                {
                    Directory.CreateDirectory(installationFolder);
                }
                String videoInstallationFolder = installationFolder + Path.DirectorySeparatorChar + damsId;
                
                // For example, damsId "123" gives a file named "pdf-123.pdf" inside the folder
                // "123".
                String actualFilePath = videoInstallationFolder + Path.DirectorySeparatorChar + "pdf-" + damsId + ".pdf";
                encryptPDFContent(actualFilePath);
                encryptPDFKey();
                // Runs even when the PDF was missing or could not be opened, so the row is still
                // recorded as complete.
                DBQueryManager.Instance.bsDownload_complete(downloadComplete, pdfKey, damsId, siteId.ToString(), userName);
            }
            // Called once after the loop, including when the query returned no rows.
            notifyComplete(this, RoutedEventArgs);
        }
       
      
        void encryptPDFKey()
        {
            // Uses the same encryptKey that encryptPDFContent sets as the PDF user password.
            pdfKey = AESEncryption.Instance.EncryptPDF(ReaderViewModel.Instance.encryptKey, OfflineModel.Instance.ZipKey, "CBC", true);
        }
        void encryptPDFContent(String path)
        {
            String complete_path = path;
            // For example, "pdf-123.pdf" is saved first as "pdf-123.pdf_enc".
            string save_path = path + "_enc";
            if (System.IO.File.Exists(path))
            {
                PDFNet.Initialize("YOUR_PDFNET_LICENSE_KEY");
                PDFDoc doc = new PDFDoc(path);

                // If the existing security cannot be initialised, only a console message is
                // written and the file is left unchanged.
                if (!doc.InitSecurityHandler())
                {
                    Console.WriteLine("Document authentication error...");
                }
                else
                {
                    StdSecurityHandler newHandler = new StdSecurityHandler();
                    String user_password = ReaderViewModel.Instance.encryptKey;
                    newHandler.ChangeUserPassword(user_password);
                    // Set Permissions
                    newHandler.SetPermission(SecurityHandler.Permission.e_doc_open, true);
                    newHandler.SetPermission(SecurityHandler.Permission.e_extract_content, true);
                    doc.SetSecurityHandler(newHandler);

                    doc.Save(save_path, default(SDFDoc.SaveOptions));
                    // Closed first, so the source file is free to be overwritten.
                    doc.Close();

                    if (System.IO.File.Exists(save_path))
                    {
                        // Overwrites the original with the encrypted copy, so the unencrypted file
                        // is replaced.
                        System.IO.File.Copy(save_path, path, true);
                    }
                    // File.Delete does not throw when the file is absent, so this is harmless if
                    // the save produced nothing.
                    System.IO.File.Delete(save_path);
                }
            }
        }
        /// <summary>
        /// Passed to notifyComplete at the end of execute.
        /// </summary>
        public System.Windows.RoutedEventArgs RoutedEventArgs { get; set; }
    }
}
