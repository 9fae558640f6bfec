/*
 * Encrypts and decrypts the reader's local content with three separate schemes: AES-128 CBC for
 * documents and archives, keyed from ReaderViewModel.Instance or from caller-supplied strings; DES
 * for images and short text, keyed from the first 16 bytes of a SHA-1 hash or directly from an
 * 8-character string; and, for videos, either a fixed 10-byte prefix or AES keyed by HMAC-SHA256
 * tokens derived from a content id. Encrypt and decrypt pairs must derive identical key and IV
 * bytes. Key and branch selection read ReaderViewModel.Instance and OfflineModel.Instance, so
 * those singletons must be populated first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Utils
{
    internal static class SymetricDEncrypt
    {
        const int Iterations = 1042;



        /// <summary>
        /// Returns a new random DES key, 8 bytes, turned into an 8-character string by ASCII
        /// decoding.
        /// </summary>
        public static string GenerateKey()
        {
            DESCryptoServiceProvider key = (DESCryptoServiceProvider)DES.Create();
            byte[] keyBytes = key.Key;
            return Encoding.ASCII.GetString(keyBytes);
        }
        /// <summary>
        /// Loads inputFile fully into a new MemoryStream, AES-128-CBC-decrypting it with PKCS7
        /// padding when decrptyBool is true and copying the bytes unchanged otherwise; the stream
        /// comes back rewound and the caller owns and disposes it.
        /// </summary>
        public static MemoryStream DecryptMemoryStream(string inputFile, bool decrptyBool)
        {
            byte[] keyBytes = new byte[16];
            byte[] ivBytes = new byte[16];
            string key = "";
            string iv = "";
            // A non-empty cp_encryptKey takes precedence over encryptKey; DecryptFile applies the
            // same selection, so both read a given file the same way.
            if (ReaderViewModel.Instance.cp_encryptKey == "")
            {
                key = ReaderViewModel.Instance.encryptKey;
            }
            else
            {
                key = ReaderViewModel.Instance.cp_encryptKey;
            }

            // A key written as "secret|||vector" is split into key and IV parts; text after a
            // second separator is dropped, and without a separator the IV later falls back to the
            // key bytes.
            if(key.IndexOf("|||") >-1)
            {
                string[] keyAndIv = key.Split(new string[] { "|||" }, StringSplitOptions.None);
                key = keyAndIv[0];
                iv = keyAndIv[1];
            }
            

            var keyByte = Encoding.UTF8.GetBytes(key);
          
            // The UTF-8 key bytes are copied into a zero-filled 16-byte array, giving a 128-bit
            // key for any length: a 10-byte key gains six trailing zeros, a 20-byte key loses its
            // last four bytes. The IV is fitted to 16 bytes the same way.
            Array.Copy(keyByte, keyBytes, Math.Min(keyBytes.Length, keyByte.Length));
            if (iv != "")
            {
                var ivByte = Encoding.UTF8.GetBytes(iv);
                Array.Copy(ivByte, ivBytes, Math.Min(ivBytes.Length, ivByte.Length));
            }
            else
            {
                // ivBytes becomes the same array object as keyBytes, not a copy.
                ivBytes = keyBytes;
            }
            Console.WriteLine("Input File name :: " + inputFile);
            MemoryStream ms = new MemoryStream();
            using (FileStream fsCrypt = new FileStream(inputFile, FileMode.Open))
            {
                if (decrptyBool == true)
                {
                    RijndaelManaged rij = new RijndaelManaged();
                    rij.Mode = CipherMode.CBC;
                    rij.Padding = PaddingMode.PKCS7;
                    rij.KeySize = 128;
                    rij.BlockSize = 128;

                    rij.Key = keyBytes;
                    rij.IV = ivBytes;

                    // Plaintext is pulled one byte at a time until ReadByte returns -1. A wrong
                    // key or IV usually surfaces as a padding exception at the final block; that
                    // exception is only logged, so the caller gets the bytes decrypted before it.
                    CryptoStream cs = new CryptoStream(fsCrypt, rij.CreateDecryptor(), CryptoStreamMode.Read);
                    try
                    {
                        int data;
                        while ((data = cs.ReadByte()) != -1)
                            ms.WriteByte((byte)data);

                        cs.Close();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
                else
                {
                    fsCrypt.CopyTo(ms);
                    ms.Position = 0;

                }
                fsCrypt.Close();

                // Writing left the position at the end; without rewinding, the caller's first read
                // would return nothing.
                ms.Position = 0;
                return ms;
            }

        }

        /// <summary>
        /// Decrypts a DES-encrypted image entirely in memory and returns the MemoryStream it wrote
        /// to; key and IV come from SHA-1 of keyStr, as in the other image methods.
        /// </summary>
        public static MemoryStream DecryptImgFile(string filePath, string keyStr)
        {
            MemoryStream mStream = new MemoryStream();
            try
            {
                DESCryptoServiceProvider dsP = new DESCryptoServiceProvider();

                FileStream fs = File.OpenRead(filePath);
                byte[] imgBytes = new byte[fs.Length];
                fs.Read(imgBytes, 0, (int)fs.Length);
                fs.Close(); 
             
                // Encoding.Default varies by platform and runtime, so a keyStr with non-ASCII
                // characters gives the same key bytes only where the encrypting side used the same
                // default encoding.
                byte[] bKKey = System.Text.Encoding.Default.GetBytes(keyStr);
                SHA1 shaKey = new SHA1Managed();
                byte[] bKey = shaKey.ComputeHash(bKKey);
                byte[] bIv = new byte[8];
                byte[] bV = new byte[8];
                // SHA-1 yields 20 bytes: bytes 0–7 become the 8-byte DES key and bytes 8–15 the
                // IV, while bytes 16–19 go unused. EncryptImgFile and the decrypt overloads use
                // this same split.
                for (int i = 0; i < 8; ++i)
                    bIv[i] = bKey[i];

                for (int i = 8; i < 16; ++i)
                    bV[i - 8] = bKey[i];



                dsP.Key = bIv;
                dsP.IV = bV;
                CryptoStream cryStream = new CryptoStream(mStream, dsP.CreateDecryptor(),
                   CryptoStreamMode.Write);
                cryStream.Write(imgBytes, 0, imgBytes.Length);
                // FlushFinalBlock processes the last block and checks its PKCS7 padding, so a
                // wrong keyStr normally throws here.
                cryStream.FlushFinalBlock();

                mStream.Close();
                fs.Close();
                cryStream.Close();


            }
            catch (Exception ex)
            {
                mStream.Close();
            }
            return mStream;
        }

        /// <summary>
        /// DES-encrypts the UTF-8 bytes of sEncStr into sOutputFilename, using the ASCII bytes of
        /// sKey as both key and IV. DES needs exactly 8 bytes for each, so sKey must be 8 ASCII
        /// characters or the Key setter throws. elsFileDecrypt reverses it with the same sKey.
        /// </summary>
        public static void elsFileEncrypt(string sEncStr, string sOutputFilename, string sKey)
        {
            MemoryStream smem = new MemoryStream(Encoding.UTF8.GetBytes(sEncStr));
            FileStream fsOutput = new FileStream(sOutputFilename, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            des.Key = Encoding.ASCII.GetBytes(sKey);
            des.IV = Encoding.ASCII.GetBytes(sKey);
            ICryptoTransform desencrypt = des.CreateEncryptor();
            CryptoStream cryptostream = new CryptoStream(fsOutput, desencrypt, CryptoStreamMode.Write);
            byte[] bInput = new byte[smem.Length];
            smem.Read(bInput, 0, bInput.Length);
            cryptostream.Write(bInput, 0, bInput.Length);
            // Closing the CryptoStream writes the final padded block and also closes fsOutput
            // beneath it.
            cryptostream.Close();
            smem.Close();
            fsOutput.Close();
        }

        /// <summary>
        /// Decrypts a file written by elsFileEncrypt with the same 8-character sKey and returns the
        /// plaintext. StreamReader honours a byte order mark and otherwise reads UTF-8, matching
        /// the encoding used on encryption; disposing the reader closes the CryptoStream and the
        /// file.
        /// </summary>
        public static string elsFileDecrypt(string sInputFilename, string sKey)
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            des.Key = Encoding.ASCII.GetBytes(sKey);
            des.IV = Encoding.ASCII.GetBytes(sKey);
            FileStream fsread = new FileStream(sInputFilename, FileMode.Open, FileAccess.Read);
            ICryptoTransform desdecrypt = des.CreateDecryptor();
            CryptoStream cryptostreamDecr = new CryptoStream(fsread, desdecrypt, CryptoStreamMode.Read);
            string sReadToEnd;
            using (StreamReader sr = new StreamReader(cryptostreamDecr))
            {
                sReadToEnd = sr.ReadToEnd();
            }

            return sReadToEnd;
        }

        /// <summary>
        /// Encrypt a file
        /// </summary>
        /// <param name="inputFile">The input file path</param>
        /// <param name="outputFile">The output file path</param>
        public static void EncryptFile(string inputFile, string outputFile)
        {
            // On success the encrypted output replaces the original: inputFile is deleted and
            // outputFile is renamed to its name, so outputFile serves only as a temporary path.
            // Any exception skips the delete and rename, leaving inputFile as it was.
            try
            {

                byte[] keyBytes = new byte[16];
                // Only encryptKey is used here, never cp_encryptKey or a '|||' IV part. Its UTF-8
                // bytes are fitted to 16 bytes and passed as both key and IV, while the
                // RijndaelManaged defaults supply CBC mode, PKCS7 padding and a 128-bit block.
                var keyByte = Encoding.UTF8.GetBytes(ReaderViewModel.Instance.encryptKey);
                Array.Copy(keyByte, keyBytes, Math.Min(keyBytes.Length, keyByte.Length));
                string UNENCRYPTED_FILE = outputFile;
                FileStream fsCrypt = new FileStream(UNENCRYPTED_FILE, FileMode.Create);

                RijndaelManaged rij = new RijndaelManaged();
                // pass encryption key here
                CryptoStream cs = new CryptoStream(fsCrypt, rij.CreateEncryptor(keyBytes, keyBytes), CryptoStreamMode.Write);
                FileStream fsIn = new FileStream(inputFile, FileMode.Open);

                int data;
                while ((data = fsIn.ReadByte()) != -1)
                    cs.WriteByte((byte)data);


                // Every stream must be closed before the delete and move, because Windows refuses
                // to delete or rename a file that still has an open handle; closing cs also
                // flushes the final block and closes fsCrypt.
                fsIn.Close();
                cs.Close();
                fsCrypt.Close();
                File.Delete(inputFile);
                File.Move(outputFile, inputFile);
            }
            catch
            {
                System.Console.WriteLine("Encryption failed!", "Error");
            }
        }

        /// <summary>
        /// Decrypts a file
        /// </summary>
        /// <param name="inputFile">The input file path</param>
        /// <param name="outputFile">The output file path</param>
        public static void DecryptFile(string inputFile, string outputFile)
        {
            // Uses the same key selection, '|||' split and 16-byte fitting as DecryptMemoryStream,
            // but streams the plaintext straight to outputFile instead of memory.
            try
            {
                byte[] keyBytes = new byte[16];
                byte[] ivBytes = new byte[16];
                string key = "";
                string iv = "";
                if (ReaderViewModel.Instance.cp_encryptKey == "")
                {
                    key = ReaderViewModel.Instance.encryptKey;
                }
                else
                {
                    key = ReaderViewModel.Instance.cp_encryptKey;
                }

                if(key.IndexOf("|||") >-1)
                {
                    string[] keyAndIv = key.Split(new string[] { "|||" }, StringSplitOptions.None);
                    key = keyAndIv[0];
                    iv = keyAndIv[1];
                }    

                var keyByte = Encoding.UTF8.GetBytes(key);
                Array.Copy(keyByte, keyBytes, Math.Min(keyBytes.Length, keyByte.Length));

                if(iv!="")
                {
                    var ivByte = Encoding.UTF8.GetBytes(iv);
                    Array.Copy(ivByte, ivBytes, Math.Min(ivBytes.Length, ivByte.Length));
                }
                else
                {
                    ivBytes = keyBytes;
                }

                FileStream fsCrypt = new FileStream(inputFile, FileMode.Open);

                RijndaelManaged rij = new RijndaelManaged();
                rij.Mode = CipherMode.CBC;
                // Zeros padding makes the decryptor skip any padding check, so a wrong key yields
                // unreadable output instead of an exception; ciphertext whose length is not a
                // multiple of 16 bytes still throws.
                rij.Padding = PaddingMode.Zeros;
                rij.KeySize = 128;
                rij.BlockSize = 128;

                rij.Key = keyBytes;
                rij.IV = ivBytes;

                CryptoStream cs = new CryptoStream(fsCrypt, rij.CreateDecryptor(), CryptoStreamMode.Read);

                // FileMode.Create truncates or replaces any existing outputFile.
                FileStream fsOut = new FileStream(outputFile, FileMode.Create);

                int data;
                while ((data = cs.ReadByte()) != -1)
                    fsOut.WriteByte((byte)data);

                fsOut.Close();
                cs.Close();
                fsCrypt.Close();
            }
            catch (Exception ex)
            {
                // Failures are only written to the console and the method returns nothing, so
                // callers must inspect outputFile to learn the outcome.
                Console.WriteLine("Message :-120-: " + ex.ToString());
            }
        }

        public static void EncryptImgFile(string filePath, string savePath, string keyStr)
        {


            // Images whose immediate parent folder is named VDPLocalImageDirectory.Directory.Value
            // are left as they are, and nothing is written to savePath.
            if (Path.GetFileName(Directory.GetParent(filePath).FullName) == VDPLocalImageDirectory.Directory.Value)
                return;


            // Every exception from this block is caught and discarded, so the method returns
            // normally whether or not savePath was written.
            try
            {
                DESCryptoServiceProvider dsP = new DESCryptoServiceProvider();

                FileStream fs = File.OpenRead(filePath);
                byte[] imgBytes = new byte[fs.Length];
                fs.Read(imgBytes, 0, (int)fs.Length);
                fs.Close();

                // This derivation must stay identical to the decrypt overloads: Encoding.Default
                // bytes of keyStr, SHA-1, then bytes 0–7 as key and 8–15 as IV.
                byte[] bKKey = System.Text.Encoding.Default.GetBytes(keyStr);
                SHA1 shaKey = new SHA1Managed();
                byte[] bKey = shaKey.ComputeHash(bKKey);
                byte[] bIv = new byte[8];
                byte[] bV = new byte[8];
                for (int i = 0; i < 8; ++i)
                    bIv[i] = bKey[i];

                for (int i = 8; i < 16; ++i)
                    bV[i - 8] = bKey[i];



                dsP.Key = bIv;
                dsP.IV = bV;
                // The whole ciphertext is built in memory before savePath is opened, so a failure
                // during encryption leaves savePath untouched.
                MemoryStream mStream = new MemoryStream();
                CryptoStream cryStream = new CryptoStream(mStream, dsP.CreateEncryptor(),
                   CryptoStreamMode.Write);
                cryStream.Write(imgBytes, 0, imgBytes.Length);
                cryStream.FlushFinalBlock();

                try
                {
                    fs = File.OpenWrite(savePath);
                    foreach (var item in mStream.ToArray())
                    {
                        fs.WriteByte(item);

                    }


                }
                catch (Exception ex)
                {


                }

                fs.Close();
                cryStream.Close();
                mStream.Close();
            }
            catch (Exception ex)
            {


            }


        }

        public static bool DecryptImgFile(string filePath, string savePath, string keyStr)
        {
           
            // An existing savePath counts as already decrypted: the method returns true without
            // reading filePath or checking that file's content.
            if (!File.Exists(savePath))
            {
                try
                {
                    DESCryptoServiceProvider dsP = new DESCryptoServiceProvider();

                    FileStream fs = File.OpenRead(filePath);
                    byte[] imgBytes = new byte[fs.Length];
                    fs.Read(imgBytes, 0, (int)fs.Length);

                    fs.Close();
                    byte[] bKKey = System.Text.Encoding.Default.GetBytes(keyStr);
                    SHA1 shaKey = new SHA1Managed();
                    byte[] bKey = shaKey.ComputeHash(bKKey);
                    byte[] bIv = new byte[8];
                    byte[] bV = new byte[8];
                    for (int i = 0; i < 8; ++i)
                        bIv[i] = bKey[i];

                    for (int i = 8; i < 16; ++i)
                        bV[i - 8] = bKey[i];



                    dsP.Key = bIv;
                    dsP.IV = bV;
                    MemoryStream mStream = new MemoryStream();
                    CryptoStream cryStream = new CryptoStream(mStream, dsP.CreateDecryptor(),
                       CryptoStreamMode.Write);
                    cryStream.Write(imgBytes, 0, imgBytes.Length);
                    // FlushFinalBlock verifies the PKCS7 padding, so a wrong keyStr usually throws
                    // here, before savePath is created, and the method returns false.
                    cryStream.FlushFinalBlock();


                    fs = File.OpenWrite(savePath);
                    foreach (var item in mStream.ToArray())
                    {
                        fs.WriteByte(item);

                    }
                    fs.Close();
                    cryStream.Close();
                    mStream.Close();
                    return true;
                }
                catch (Exception ex)
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Same DES decryption as the bool overload, but savePath is written even when it already
        /// exists, and failures are only logged, with no return value.
        /// </summary>
        public static void DecryptScholarImgFile(string filePath, string savePath, string keyStr)
        {
          
            try
            {
                DESCryptoServiceProvider dsP = new DESCryptoServiceProvider();

                FileStream fs = File.OpenRead(filePath);
                byte[] imgBytes = new byte[fs.Length];
                fs.Read(imgBytes, 0, (int)fs.Length);

                fs.Close();
                byte[] bKKey = System.Text.Encoding.Default.GetBytes(keyStr);
                SHA1 shaKey = new SHA1Managed();
                byte[] bKey = shaKey.ComputeHash(bKKey);
                byte[] bIv = new byte[8];
                byte[] bV = new byte[8];
                for (int i = 0; i < 8; ++i)
                    bIv[i] = bKey[i];

                for (int i = 8; i < 16; ++i)
                    bV[i - 8] = bKey[i];



                dsP.Key = bIv;
                dsP.IV = bV;
                MemoryStream mStream = new MemoryStream();
                CryptoStream cryStream = new CryptoStream(mStream, dsP.CreateDecryptor(),
                   CryptoStreamMode.Write);
                cryStream.Write(imgBytes, 0, imgBytes.Length);
                cryStream.FlushFinalBlock();
                fs = File.OpenWrite(savePath);
                foreach (var item in mStream.ToArray())
                {
                    fs.WriteByte(item);

                }
                fs.Close();

                mStream.Close();

            }
            catch (Exception ex)
            {
                Console.WriteLine("Message :-2-: " + ex.ToString());
            }

        }

		/// <summary>
		/// Decrypts in place every file under zipPath and its subfolders with AES-128 CBC, taking
		/// key and IV from the Key and Iv arguments instead of the view model. Both are fitted to
		/// 16 UTF-8 bytes as in DecryptMemoryStream, and an empty Iv reuses the key bytes.
		/// </summary>
		internal static void DecryptScholarFiles(string zipPath, string Iv, string Key)
		{
            
            DirectoryInfo d = new DirectoryInfo(zipPath);
            FileInfo[] infos = d.GetFiles("*.*", SearchOption.AllDirectories);
            foreach (FileInfo fl in infos)
            {
                byte[] keyBytes = new byte[16];
                byte[] ivBytes = new byte[16];
                string key = Key;
                string iv = Iv;
                 
                var keyByte = Encoding.UTF8.GetBytes(key);
                Array.Copy(keyByte, keyBytes, Math.Min(keyBytes.Length, keyByte.Length));
                if (iv != "")
                {
                    var ivByte = Encoding.UTF8.GetBytes(iv);
                    Array.Copy(ivByte, ivBytes, Math.Min(ivBytes.Length, ivByte.Length));
                }
                else
                {
                    ivBytes = keyBytes;
                }
                using (FileStream fsCrypt = new FileStream(fl.FullName, FileMode.Open))
                using (MemoryStream ms = new MemoryStream())
                {
                    RijndaelManaged rij = new RijndaelManaged();
                    rij.Mode = CipherMode.CBC;
                    rij.Padding = PaddingMode.PKCS7;

                    bool decrypted = false;
                    // The first pass uses PKCS7. A retry with Zeros padding happens only when the
                    // exception message exactly equals the runtime's invalid-padding text. Zeros
                    // padding performs no padding check, so the second pass cannot raise that
                    // message again. Any other exception breaks out with decrypted still false.
                    while (true)
                    {
                        rij.KeySize = 128;
                        rij.BlockSize = 128;

                        rij.Key = keyBytes;
                        rij.IV = ivBytes;

                        CryptoStream cs = new CryptoStream(fsCrypt, rij.CreateDecryptor(), CryptoStreamMode.Read);
                        try
                        {
                            int data;
                            while ((data = cs.ReadByte()) != -1)
                                ms.WriteByte((byte)data);

                            cs.Close();
                            decrypted = true;
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                            if (ex.Message == "Padding is invalid and cannot be removed.")
                            {
                                // retry the whole file without padding removal
                                rij.Padding = PaddingMode.Zeros;
                                // Without rewinding the source and emptying ms, the retry would
                                // start mid-file and append to the bytes of the failed pass.
                                fsCrypt.Position = 0;
                                ms.SetLength(0);
                                continue;
                            }
                        }
                        break;
                    }

                    // A file that could not be decrypted is skipped and keeps its encrypted
                    // content.
                    if (!decrypted)
                    {
                        continue;
                    }

                    ms.Position = 0;
                    var zipByte = ms.ToArray();
                    // cs.Close() has already closed fsCrypt, which releases the file so it can be
                    // emptied and overwritten with the plaintext; until this point the source
                    // still holds its encrypted bytes.
                    File.WriteAllText(fl.FullName, String.Empty);
                    File.WriteAllBytes(fl.FullName, zipByte);
                    fsCrypt.Close();
                }

            }


        }

        /// <summary>
        /// Reads filePath's bytes unchanged and returns them as a data URI with a fixed image/png
        /// media type. Base64 maps every 3 bytes to 4 characters, so a 300-byte file gives 400
        /// characters after the prefix.
        /// </summary>
        public static string decryptImgBase64(string filePath)
        {
            Console.WriteLine(filePath);
            DESCryptoServiceProvider dsP = new DESCryptoServiceProvider();
            FileStream fs = File.OpenRead(filePath);
            byte[] imgBytes = new byte[fs.Length];
            fs.Read(imgBytes, 0, (int)fs.Length);

            fs.Close();


            string base64String = Convert.ToBase64String(imgBytes, 0, imgBytes.Length);
            return "data:image/png;base64," + base64String;

        }

        public static void EncryptVideoFile(string srcFilename, string destFilename,  string id)
        {

               

            // When OfflineModel.Instance.pub_Name equals either of two resource strings, the video
            // is copied to destFilename behind the 10 ASCII bytes of a fixed signature, which
            // DecryptVideoFile skips by length alone. For any other value the source is copied as
            // is, and only when destFilename does not yet exist.
            if (OfflineModel.Instance.pub_Name == WinOfflineReader.Properties.Resources.AHA ||
                OfflineModel.Instance.pub_Name == WinOfflineReader.Properties.Resources.BRIVILIO)
            {
                byte[] signature = Encoding.ASCII.GetBytes("helloworld");
                using (Stream destination = File.OpenWrite(destFilename))
                using (Stream source = File.OpenRead(srcFilename))
                {
                    destination.Write(signature, 0, signature.Length);
                    source.CopyTo(destination);
                }

            }
            else
            {
                if (!System.IO.File.Exists(destFilename))
                {
                    System.IO.File.Copy(srcFilename, destFilename, true);
                }
                else
                {
                    // Do nothing because file is existing
                }
            }
        }

        /// <summary>
        /// Returns the HMAC-SHA256 of message keyed by secret, both taken as ASCII bytes,
        /// Base64-encoded: the 32-byte digest always gives 44 characters ending in one '='. A null
        /// secret is treated as an empty key.
        /// </summary>
        private static string CreateToken(string message, string secret)
        {
            secret = secret ?? "";
            var encoding = new System.Text.ASCIIEncoding();
            byte[] keyByte = encoding.GetBytes(secret);
            byte[] messageBytes = encoding.GetBytes(message);
            using (var hmacsha256 = new HMACSHA256(keyByte))
            {
                byte[] hashmessage = hmacsha256.ComputeHash(messageBytes);
                return Convert.ToBase64String(hashmessage);
            }
        }
        public static void DecryptVideoFile(string srcFilename, string destFilename, string id)
        {
            // This branch must match EncryptVideoFile's signature length: the source is read from
            // byte 10 onward, and an existing destFilename is not rewritten.
            if (OfflineModel.Instance.pub_Name == WinOfflineReader.Properties.Resources.AHA ||
                OfflineModel.Instance.pub_Name == WinOfflineReader.Properties.Resources.BRIVILIO)
            {
                byte[] signature = Encoding.ASCII.GetBytes("helloworld");
                if (!File.Exists(destFilename))
                {
                    using (Stream destination = File.OpenWrite(destFilename))
                    using (Stream source = File.OpenRead(srcFilename))
                    {
                        source.Seek(signature.Length, SeekOrigin.Begin);
                        source.CopyTo(destination);
                    }

                }

            }

            else
            {
                if (!File.Exists(destFilename))
                {

                    // Key derivation takes two HMAC steps: the first 16 Base64 characters of a
                    // token over fixed constants become the secret for a token over id, so the key
                    // depends on id. From that 44-character result, characters 0–15 become the
                    // AES-128 key and characters 28–43 the IV, each 16 UTF-8 bytes because Base64
                    // output is ASCII.
                    string hashToken_ = CreateToken("AHA eBooks", "<VIDEO_KEY_SALT>");

                    var ivKey_ = hashToken_.Substring(0, 16);
                    var hashToken = CreateToken(id, ivKey_);

                    System.Security.Cryptography.AesManaged aesEncryption = new AesManaged();
                    aesEncryption.Key = System.Text.Encoding.UTF8.GetBytes(hashToken.Substring(0, 16));
                    aesEncryption.IV = System.Text.Encoding.UTF8.GetBytes(hashToken.Substring(hashToken.Length - 16));
                    aesEncryption.Mode = System.Security.Cryptography.CipherMode.CBC;
                    aesEncryption.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

                    ICryptoTransform crypto1 = aesEncryption.CreateDecryptor(aesEncryption.Key, aesEncryption.IV);

                    string dirPath = Path.GetDirectoryName(destFilename);  //Get the directory name of target video.

                    //This line is used for creating new directory also, in case of the directory does not existed.
                    if (!Directory.Exists(dirPath)) Directory.CreateDirectory(dirPath);

                    try
                    {
                        // CreateNew fails if destFilename appeared after the existence check; that
                        // IOException, like any other error here, reaches the outer catch and is
                        // only logged.
                        using (FileStream fsCrypt = new FileStream(destFilename, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                        using (CryptoStream cs = new CryptoStream(fsCrypt, crypto1, CryptoStreamMode.Write))
                        {
                            try
                            {
                                using (FileStream fsIn = new FileStream(srcFilename, FileMode.Open, FileAccess.Read, FileShare.Read))
                                {
                                    // Decryption happens as the source is copied into the
                                    // CryptoStream. The final block and its padding are processed
                                    // when cs closes, so a wrong key can throw there rather than
                                    // during the copy, and that exception lands in the outer
                                    // handler.
                                    fsIn.CopyTo(cs);
                                    fsIn.Close();
                                }
                            }
                            catch (CryptographicException cr)
                            {
                                Console.WriteLine("Message :-113-: " + cr.ToString());
                                try
                                {
                                    // A failure writing to LogFile is swallowed, leaving only the
                                    // console line.
                                    File.AppendAllLines(OfflineModel.Instance.LogFile, new List<String> { "Decryption failed!" });
                                }
                                catch (Exception ex)
                                {

                                }
                            }
                            cs.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Message :-84-: " + ex.ToString());
                    }

                }


            }
        }
        private static byte[] GetBytes(string str)
        {
            byte[] bytes = new byte[str.Length];
            var charArr = str.ToCharArray();

            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }
    }
}
