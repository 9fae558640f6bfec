/*
 * Loads a secret key from the PrivateData file in the app's els\com.microsoft folder under the
 * user's Personal folder. If that file is missing, it first rebuilds the folder as hidden,
 * generates a key with NIKey and writes it encrypted to the file. Either way the key is decrypted
 * into ReaderViewModel.Instance.encryptKey and completion is raised.
 */
using System;
using System.IO;
using System.Windows;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Commands
{
    class AppSecurityCommand : AbstractCommand
    {
        public RoutedEventArgs RoutedEventArgs { get; set; }

        public override void execute()
        {
            string elsPath,dirPath;
            dirPath=Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "\\els\\com.microsoft\\";
          
            elsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "\\els\\com.microsoft\\PrivateData";
            if (File.Exists(elsPath)) // Loading the key
            {
                getEncryptionKey(elsPath);
            }
            else // Create new key and save into a new file
            {
                if (Directory.Exists(dirPath)) 
                {
                    Directory.Delete(dirPath);
                } 
                DirectoryInfo di = Directory.CreateDirectory(dirPath);
                di.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
                string sSecretKey = NIKey.GenerateKey();
                Console.WriteLine("sSecretKey generated");
                // The new key is written and then read back from the file, so both branches set
                // encryptKey from the file rather than from sSecretKey.
                SymetricDEncrypt.elsFileEncrypt(sSecretKey, elsPath, "<els-file-password>");
                getEncryptionKey(elsPath);
            }
        }

        /// <summary>
        /// Decrypts with the same password string used when writing, stores the key, then raises
        /// completion with RoutedEventArgs.
        /// </summary>
        private void getEncryptionKey(string elsPath) // Enc key needed for decryption
        {
            string sSecretKey = SymetricDEncrypt.elsFileDecrypt(elsPath, "<els-file-password>");
            ReaderViewModel.Instance.encryptKey = sSecretKey;
            Console.WriteLine("Key loaded");
            notifyComplete(this, RoutedEventArgs);
        }
    }
}
