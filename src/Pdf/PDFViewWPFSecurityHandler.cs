/*
 * A PDFTron standard security handler that supplies the password for an encrypted book when the
 * library asks for authorization. GetAuthorizationData fetches the book's key through
 * GetBookKeyCommand, using the dams, site and user IDs of ReaderViewModel.Instance.Book. It then
 * derives the password along one of three paths, chosen by applyrule and the Scholar flag, and
 * calls InitPassword with it. Create and Clone return new instances, and editing security data is
 * refused.
 */
using pdftron.SDF;
using System;
using System.Windows;
using WinOfflineReader.Commands;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.View;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Pdf
{
    class PDFViewWPFSecurityHandler : StdSecurityHandler
    {
        public static PdfView MainWindow;
        public PDFViewWPFSecurityHandler(int key_len, int enc_code)
            : base(key_len, enc_code)
        {
              
        }

        public PDFViewWPFSecurityHandler(PDFViewWPFSecurityHandler s)
            : base(s)
        {
        }

        /// <summary>
        /// If applyrule is "0" and Scholar is set, the raw key is tried first. If that execute
        /// throws, the key is fetched again and AES-decrypted with ZipKey in CBC mode, and if that
        /// also fails the key becomes empty. If applyrule is "0" without Scholar, the decrypt runs
        /// without a catch, so its exceptions propagate. For any other applyrule, the key is the
        /// text before the first "|||", so "abc|||xyz" gives "abc".
        /// </summary>
        public override bool GetAuthorizationData(SecurityHandler.Permission p)
        {
            var key_cmd = new GetBookKeyCommand();
            key_cmd.dams_id = ReaderViewModel.Instance.Book.dams_id.ToString();
            key_cmd.site_id = ReaderViewModel.Instance.Book.site_id.ToString();
            key_cmd.user_id = ReaderViewModel.Instance.Book.user_id.ToString();
            string key = "";
            if (ReaderViewModel.Instance.Book.applyrule == "0")
            {
                if (OfflineModel.Instance.Scholar)
                {
                    try
                    {
                        key = key_cmd.execute();
                    }
                    catch (Exception)
                    {
                        try
                        {
                            key = AESEncryption.Instance.Decrypt(key_cmd.execute(), OfflineModel.Instance.ZipKey, "CBC", true);
                        }
                        catch (Exception)
                        {
                            key = "";
                        }
                    }
                }
                else
                {
                    key = AESEncryption.Instance.Decrypt(key_cmd.execute(), OfflineModel.Instance.ZipKey, "CBC", true);
                }
            }
            else
            {
                string[] decryptedKey;
                decryptedKey = key_cmd.execute().Split(new[] {"|||"}, StringSplitOptions.None);
                key = decryptedKey[0];
            }
            // A null or empty key leaves the password unset and reports that authorization failed.
            if (key != null && key != "")
            {
                InitPassword(key);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returning false rejects any change to the document's security settings.
        /// </summary>
        public override bool EditSecurityData(SDFDoc doc)
        {
            return false;
        }

        public override void AuthorizeFailed()
        {
        }
        public static SecurityHandler Create(String name, int key_len, int enc_code)
        {
            return new PDFViewWPFSecurityHandler(key_len, enc_code);
        }

        public override SecurityHandler Clone()
        {
            return new PDFViewWPFSecurityHandler(this);
        }

    }
}
