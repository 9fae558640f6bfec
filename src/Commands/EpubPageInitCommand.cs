/*
 * Decrypts an epub page into a sibling file before display: execute writes page to a cp file with
 * the same extension and then signals completion with RoutedEventArgs, while tempExecute does the
 * same for tpage into a tp file without signaling.
 */
using System;
using System.IO;
using System.Windows;
using WinOfflineReader.Utils;

namespace WinOfflineReader.Commands
{
    class EpubPageInitCommand : AbstractCommand
    {
        public String page { get; set; }

        public String tpage { get; set; }

        public override void execute()
        {
            if (page.Contains("file://"))
            {
                page = page.Remove(0, 7);
            }
            String baseLocationPath = Path.GetDirectoryName(page);
            // For C:\b\p.xhtml this yields C:\b\cp.xhtml.
            String decryptDataPath = baseLocationPath + "\\cp" + Path.GetExtension(page);
            if (File.Exists(decryptDataPath))
            {
                File.Delete(decryptDataPath);
            }

            SymetricDEncrypt.DecryptFile(page, decryptDataPath);
            notifyComplete(this, this.RoutedEventArgs);
        }

        public void tempExecute()
        {
            if (tpage.Contains("file://"))
            {
                tpage = tpage.Remove(0, 7);
            }
            String baseLocationPath = Path.GetDirectoryName(tpage);
            String decryptDataPath = baseLocationPath + "\\tp" + Path.GetExtension(tpage);
            if (File.Exists(decryptDataPath))
            {
                File.Delete(decryptDataPath);
            }

            SymetricDEncrypt.DecryptFile(tpage, decryptDataPath);
        }

        /// <summary>
        /// Passed along by execute when it notifies completion.
        /// </summary>
        public RoutedEventArgs RoutedEventArgs { get; set; }
    }
}
