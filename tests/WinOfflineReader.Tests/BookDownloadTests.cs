// Downloading a book: the FileDownloader transfer, the book key AES decryption, and the file encryption the reader relies on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Ionic.Zip;
using Newtonsoft.Json;
using WinOfflineReader.Json;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;
using Xunit;

namespace WinOfflineReader.Tests
{
    // DownloadBookCommand itself does not load here (its base AbstractCommand uses
    // RoutedEventArgs), so its steps are followed: FileDownloader, AESEncryption and
    // SymetricDEncrypt with the keys it passes. ReaderViewModel loads and holds the reader's keys.
    [Collection("Reader state")]
    public class BookDownloadTests
    {
        // Stands for OfflineModel.ZipKey, which the server shares with the reader.
        private const string ZipKey = "TestZipKey-00001";
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

        /// <summary>
        /// Follows the cp "0" download end to end: the package is served and downloaded, opened
        /// with the password decrypted from bk, and one extracted page is encrypted with the
        /// reader's key and read back the way EpubView reads it.
        /// </summary>
        [Fact]
        public void DownloadedPackageOpensWithTheDecryptedBookKeyAndIsEncryptedForTheReader()
        {
            string dir = NewFolder();
            byte[] chapter = Encoding.UTF8.GetBytes("<html><body>Chapter one</body></html>");
            // The zip is WinZip AES-256 encrypted under "zip-password-7", the same text bk
            // carries, so extraction below succeeds only if bk decrypts to exactly that password.
            byte[] package = MakePackage("zip-password-7", "OEBPS/ch1.xhtml", chapter);
            // cp "0": the download reply carries the package password AES-encrypted with ZipKey.
            string bk = ServerEncrypt("zip-password-7", ZipKey, ZipKey, PaddingMode.PKCS7);

            // With no pause, no Range header is expected, so the server answers 200 with the whole
            // package even though honourRange is set.
            using (var server = new LocalServer(package, true))
            {
                var downloader = new FileDownloader();
                var done = new ManualResetEventSlim();
                Exception failure = null;
                double lastPercentage = 0;
                // Only the last percentage seen is kept; the test expects it to have reached 100
                // by the time Completed fires.
                downloader.ProgressChanged += (s, e) => lastPercentage = downloader.CurrentFilePercentage();
                // The exception is stored rather than thrown so that, once Completed has fired,
                // Assert.Null can report a failed transfer.
                downloader.FileDownloadFailed += (s, ex) => failure = ex;
                downloader.Completed += (s, e) => done.Set();
                downloader.LocalDirectory = dir;
                // The file is expected under LocalDirectory with this name, which is the path read
                // back below.
                downloader.Files.Add(new FileDownloader.FileInfo(server.Url, "epub-7.epub"));
                downloader.Start();

                // Wait returns false after the 15 seconds, so a downloader that never raises
                // Completed fails here instead of hanging the run.
                Assert.True(done.Wait(Wait));
                Assert.Null(failure);
                Assert.Equal(100, lastPercentage);
            }

            string saveTo = Path.Combine(dir, "epub-7.epub");
            // Byte-for-byte equality shows the saved file holds exactly the served bytes, with
            // nothing cut off or appended.
            Assert.Equal(package, File.ReadAllBytes(saveTo));
            using (ZipFile zip = ZipFile.Read(saveTo))
            {
                // bk was made with ZipKey as both key and IV and with PKCS7 padding, so
                // Decrypt(bk, ZipKey, "CBC", true) is expected to give "zip-password-7"; a wrong
                // password would make extraction fail.
                zip.Password = AESEncryption.Instance.Decrypt(bk, ZipKey, "CBC", true);
                foreach (ZipEntry entry in zip)
                {
                    // Entries keep their folder path, so "OEBPS/ch1.xhtml" lands at
                    // dir/OEBPS/ch1.xhtml, the path used next.
                    entry.Extract(dir, ExtractExistingFileAction.OverwriteSilently);
                }
            }

            string page = Path.Combine(dir, "OEBPS", "ch1.xhtml");
            // SymetricDEncrypt reads its keys from this shared singleton, so both are set before
            // each call; the "Reader state" collection keeps xUnit from running tests that change
            // them in parallel.
            ReaderViewModel.Instance.encryptKey = "device-secret-key";
            ReaderViewModel.Instance.cp_encryptKey = "";
            // A second path is passed, yet the next assertion expects the file at page itself to
            // no longer hold the plain chapter.
            SymetricDEncrypt.EncryptFile(page, page + "i");
            Assert.NotEqual(chapter, File.ReadAllBytes(page));
            // ToArray copies the whole buffer whatever the stream's Position, so this check does
            // not depend on where decryption left it.
            Assert.Equal(chapter, SymetricDEncrypt.DecryptMemoryStream(page, true).ToArray());
            // EpubView serves the chapter from the start of the returned stream, through a StreamReader.
            MemoryStream served = SymetricDEncrypt.DecryptMemoryStream(page, true);
            // A StreamReader starts reading at Position, so the stream is rewound to 0 before
            // reading, as EpubView does.
            served.Position = 0;
            Assert.Equal("<html><body>Chapter one</body></html>", new StreamReader(served).ReadToEnd());
        }

        /// <summary>
        /// A 404 must raise FileDownloadFailed and then Completed, must not raise
        /// FileDownloadStarted, and must leave no file behind.
        /// </summary>
        [Fact]
        public void MissingFileRaisesFailedBeforeCompletedAndWritesNothing()
        {
            string dir = NewFolder();
            // The content is never sent, because every request in this test goes to a path the
            // server rejects.
            using (var server = new LocalServer(new byte[0], true))
            {
                var downloader = new FileDownloader();
                var done = new ManualResetEventSlim();
                var events = new List<string>();
                Exception failure = null;
                downloader.FileDownloadStarted += (s, e) => events.Add("started");
                downloader.FileDownloadFailed += (s, ex) => { failure = ex; events.Add("failed"); };
                downloader.Completed += (s, e) => { events.Add("completed"); done.Set(); };
                downloader.LocalDirectory = dir;
                // The request path becomes "/bookmissing", which is not "/book", so Serve answers
                // 404.
                downloader.Files.Add(new FileDownloader.FileInfo(server.Url + "missing", "pdf-8.pdf"));
                downloader.Start();

                Assert.True(done.Wait(Wait));
                // "started" is absent from the expected list, so FileDownloadStarted must not fire
                // for a request that fails with 404.
                Assert.Equal(new[] { "failed", "completed" }, events);
                var web = Assert.IsType<WebException>(failure);
                // The WebException must carry the server's HttpWebResponse, whose status is
                // NotFound.
                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)web.Response).StatusCode);
                Assert.False(File.Exists(Path.Combine(dir, "pdf-8.pdf")));
            }
        }

        // DownloadBookCommand pauses from a ProgressChanged tick and resumes later. A server that
        // honours the Range header sends only the rest; one that answers 200 sends the whole file
        // again, which replaces the part.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PausedDownloadResumesIntoTheWholeFile(bool honourRange)
        {
            // Each theory row uses its own folder, so the two rows never share a partial file.
            string dir = NewFolder();
            byte[] content = new byte[256 * 1024];
            // The fixed seed gives every run the same 262,144 bytes, enough for the transfer to be
            // paused before it ends.
            new Random(5).NextBytes(content);

            using (var server = new LocalServer(content, honourRange))
            {
                var downloader = new FileDownloader();
                var done = new ManualResetEventSlim();
                // Besides signalling the test thread, the event works as a one-shot flag, so only
                // the first progress tick pauses.
                var paused = new ManualResetEventSlim();
                Exception failure = null;
                int completions = 0;
                downloader.ProgressChanged += (s, e) =>
                {
                    if (!paused.IsSet)
                    {
                        // Pause is called from inside the progress handler, as DownloadBookCommand
                        // does.
                        downloader.Pause();
                        paused.Set();
                    }
                };
                downloader.FileDownloadFailed += (s, ex) => failure = ex;
                // Completed is counted atomically because the test expects exactly one Completed
                // across the pause and the resume.
                downloader.Completed += (s, e) => { Interlocked.Increment(ref completions); done.Set(); };
                downloader.LocalDirectory = dir;
                downloader.Files.Add(new FileDownloader.FileInfo(server.Url, "epub-9.epub"));
                downloader.Start();

                Assert.True(paused.Wait(Wait));
                Assert.True(downloader.IsPaused);
                // For 300 ms no Completed may arrive while the download is paused.
                Assert.False(done.Wait(TimeSpan.FromMilliseconds(300)));
                downloader.Resume();

                Assert.True(done.Wait(Wait));
                Assert.Null(failure);
                Assert.Equal(1, completions);
                Assert.False(downloader.IsPaused);
                // Whichever way the server answers the resume, the saved file must equal the whole
                // content.
                Assert.Equal(content, File.ReadAllBytes(Path.Combine(dir, "epub-9.epub")));

                // Two requests are expected: the first with no Range header, recorded as null, and
                // the resume with "bytes=N-", where N has no leading zero.
                Assert.Equal(2, server.Ranges.Count);
                Assert.Null(server.Ranges[0]);
                Assert.Matches("^bytes=[1-9][0-9]*-$", server.Ranges[1]);
                // Substring(6) drops "bytes=" and TrimEnd drops the dash, so "bytes=65536-" gives
                // 65536.
                long from = long.Parse(server.Ranges[1].Substring(6).TrimEnd('-'));
                // The resume point must lie strictly inside the file: some bytes already kept and
                // some still missing.
                Assert.InRange(from, 1, content.Length - 1);
                // With Range honoured the server sends the remainder (262,144 − 65,536 = 196,608
                // in the example); otherwise it answers 200 with all 262,144 bytes, which the
                // downloader must write over the partial file.
                Assert.Equal(honourRange ? content.Length - from : content.Length, server.Sent[1]);
            }
        }

        // EntitlementGetFileCommand: fields come zero-padded with the transaction time as IV; the
        // PKCS7 attempt must throw so that its retry with the other flag runs.
        [Fact]
        public void ZeroPaddedEntitlementValueDecryptsOnlyWithoutPkcs7()
        {
            string transactionTime = "1700000123";
            // With Zeros padding the 7 bytes of "LIBRARY" are filled out to one 16-byte block with
            // 9 zero bytes, and Pad16 turns the 10-character time into an IV of 10 bytes plus 6
            // zeros.
            string cipher = ServerEncrypt("LIBRARY", ZipKey, transactionTime, PaddingMode.Zeros);

            // A final byte of 0 is not valid PKCS7 padding, so the PKCS7 attempt is expected to
            // throw a CryptographicException.
            Assert.ThrowsAny<CryptographicException>(() => AESEncryption.Instance.DecryptCp(cipher, ZipKey, transactionTime, "CBC", true));
            // With the flag false the trailing zeros are expected to be removed, leaving
            // "LIBRARY".
            Assert.Equal("LIBRARY", AESEncryption.Instance.DecryptCp(cipher, ZipKey, transactionTime, "CBC", false));
        }

        // A PDF without a key stores EncryptPDF(encryptKey); PDFViewWPFSecurityHandler reads it
        // back with Decrypt.
        [Fact]
        public void StoredPdfKeyDecryptsBackToThePassword()
        {
            // The stored value is EncryptPDF's output with ZipKey in CBC mode, and it must differ
            // from the password it hides.
            string stored = AESEncryption.Instance.EncryptPDF("device-secret-key", ZipKey, "CBC", true);

            Assert.NotEqual("device-secret-key", stored);
            Assert.Equal("device-secret-key", AESEncryption.Instance.Decrypt(stored, ZipKey, "CBC", true));
        }

        // Scholar books: bk decrypts to JSON with the zip password, IV and key; the unpacked
        // files are AES-encrypted with those, PKCS7 or zero padded.
        [Theory]
        [InlineData(PaddingMode.PKCS7)]
        [InlineData(PaddingMode.Zeros)]
        public void ScholarFilesDecryptWithTheKeyAndIvFromTheBookKey(PaddingMode padding)
        {
            // The key and IV are each 16 characters long, so Pad16 uses them as they are, with no
            // cut and no zero fill.
            string json = "{\"password\":\"zip-pw\",\"iv\":\"scholar-iv-00001\",\"key\":\"scholar-key-0001\"}";
            // This bk is built like the cp "0" one, with ZipKey as both key and IV and PKCS7
            // padding.
            string bk = ServerEncrypt(json, ZipKey, ZipKey, PaddingMode.PKCS7);
            var data = JsonConvert.DeserializeObject<UnzipPasswordData>(AESEncryption.Instance.Decrypt(bk, ZipKey, "CBC", true));
            Assert.Equal("zip-pw", data.Password);

            string dir = NewFolder();
            byte[] plain = Encoding.UTF8.GetBytes("<p>scholar chapter text here</p>");
            string file = Path.Combine(dir, "ch1.xhtml");
            // The chapter is encrypted with the key and IV from the JSON, padded as the theory row
            // gives.
            File.WriteAllBytes(file, AesEncrypt(plain, "scholar-key-0001", "scholar-iv-00001", padding));

            // Decryption is expected in place, with either padding, since the same path is read
            // back as plain text.
            SymetricDEncrypt.DecryptScholarFiles(dir, data.IV, data.KEY);

            Assert.Equal(plain, File.ReadAllBytes(file));
        }

        // cp "1"/"2" books keep the server's encryption; the reader key is "key|||iv".
        [Fact]
        public void CpFileDecryptsWithKeyAndIvFromTheReaderKey()
        {
            string dir = NewFolder();
            byte[] plain = Encoding.UTF8.GetBytes("<p>licensed chapter text, ok</p>");
            string file = Path.Combine(dir, "ch1.xhtml");
            // Zero padding is used here, and DecryptFile is expected to strip it, since the output
            // is compared with the unpadded text.
            File.WriteAllBytes(file, AesEncrypt(plain, "cp-book-key-0001", "cp-book-iv-00001", PaddingMode.Zeros));

            // The reader key holds the book key and IV joined by "|||", the form DecryptFile is
            // expected to split.
            ReaderViewModel.Instance.cp_encryptKey = "cp-book-key-0001|||cp-book-iv-00001";
            SymetricDEncrypt.DecryptFile(file, Path.Combine(dir, "cp.xhtml"));
            // The key is cleared again so that later tests in the collection do not see it.
            ReaderViewModel.Instance.cp_encryptKey = "";

            Assert.Equal(plain, File.ReadAllBytes(Path.Combine(dir, "cp.xhtml")));
        }

        // Images are encrypted in place at download and decrypted to a copy for display; those of
        // the video panel folder stay as they are.
        [Fact]
        public void BookImagesRoundTripAndVideoPanelImagesStayPlain()
        {
            string dir = NewFolder();
            byte[] image = new byte[1000];
            new Random(3).NextBytes(image);
            string img = Path.Combine(dir, "cover.png");
            File.WriteAllBytes(img, image);
            Directory.CreateDirectory(Path.Combine(dir, "VDPImages"));
            string videoImg = Path.Combine(dir, "VDPImages", "thumb.png");
            File.WriteAllBytes(videoImg, image);

            // Source and target are the same path, so the image is encrypted in place, as at
            // download.
            SymetricDEncrypt.EncryptImgFile(img, img, "device-secret-key");
            SymetricDEncrypt.EncryptImgFile(videoImg, videoImg, "device-secret-key");

            Assert.NotEqual(image, File.ReadAllBytes(img));
            // The copy in the VDPImages folder must keep its original bytes, although it went
            // through the same call.
            Assert.Equal(image, File.ReadAllBytes(videoImg));
            string shown = Path.Combine(dir, "shown.png");
            // DecryptImgFile reports success by returning true and writes the plain image to a
            // separate file for display.
            Assert.True(SymetricDEncrypt.DecryptImgFile(img, shown, "device-secret-key"));
            Assert.Equal(image, File.ReadAllBytes(shown));
        }

        /// <summary>
        /// A fresh folder under the temp path for each test, so files from different tests and
        /// theory rows never collide.
        /// </summary>
        private static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Password and Encryption are set before AddEntry, because DotNetZip applies them to
        /// entries added after they are set; the saved zip is returned as bytes.
        /// </summary>
        private static byte[] MakePackage(string password, string entryName, byte[] entry)
        {
            using (var zip = new ZipFile())
            using (var ms = new MemoryStream())
            {
                zip.Password = password;
                zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                zip.AddEntry(entryName, entry);
                zip.Save(ms);
                return ms.ToArray();
            }
        }

        // What the server sends: AES-128-CBC over the UTF-8 text, Base64.
        private static string ServerEncrypt(string text, string key, string iv, PaddingMode padding)
        {
            // Key and IV strings are turned into 16-byte values by Pad16 inside AesEncrypt.
            return Convert.ToBase64String(AesEncrypt(Encoding.UTF8.GetBytes(text), key, iv, padding));
        }

        /// <summary>
        /// A 16-byte key means AES-128; TransformFinalBlock encrypts and pads the whole input in
        /// one call.
        /// </summary>
        private static byte[] AesEncrypt(byte[] plain, string key, string iv, PaddingMode padding)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = padding;
                aes.Key = Pad16(key);
                aes.IV = Pad16(iv);
                using (ICryptoTransform t = aes.CreateEncryptor())
                {
                    return t.TransformFinalBlock(plain, 0, plain.Length);
                }
            }
        }

        /// <summary>
        /// Copies at most 16 UTF-8 bytes of s into a zeroed 16-byte array: longer text is cut and
        /// shorter text is zero-filled.
        /// </summary>
        private static byte[] Pad16(string s)
        {
            byte[] b = new byte[16];
            byte[] src = Encoding.UTF8.GetBytes(s);
            Array.Copy(src, b, Math.Min(16, src.Length));
            return b;
        }

        /// <summary>
        /// Serves one file at Url on a free 127.0.0.1 port (anything else is 404), answering a
        /// Range request with 206 when honourRange is set. Records each request's Range header and
        /// the bytes sent.
        /// </summary>
        private sealed class LocalServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            private readonly Thread thread;
            private readonly byte[] content;
            private readonly bool honourRange;
            public readonly string Url;
            /// <summary>
            /// Ranges and Sent are appended on the server thread under lock(Ranges), one pair per
            /// request to "/book", and read by the test once Completed has fired.
            /// </summary>
            public readonly List<string> Ranges = new List<string>();
            public readonly List<long> Sent = new List<long>();

            public LocalServer(byte[] content, bool honourRange)
            {
                this.content = content;
                this.honourRange = honourRange;
                // Binding port 0 lets the system pick a free port; the probe is stopped so
                // HttpListener can take that port number.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                // HttpListener prefixes must end with "/", and the file itself is served at
                // "/book".
                string prefix = "http://127.0.0.1:" + port + "/";
                Url = prefix + "book";
                listener.Prefixes.Add(prefix);
                listener.Start();
                // A background thread does not keep the test process alive if Join times out.
                thread = new Thread(Loop) { IsBackground = true };
                thread.Start();
            }

            private void Loop()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try
                    {
                        // GetContext blocks until a request arrives; after Stop or Close it
                        // throws, which ends the loop.
                        ctx = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    try
                    {
                        // Errors from Serve are swallowed so that a broken connection does not
                        // stop the next request from being served.
                        Serve(ctx);
                    }
                    catch (Exception)
                    {
                        // The client closed the connection (a pause).
                    }
                    finally
                    {
                        // The response is closed for every request, including a 404 that returned
                        // without a body.
                        try { ctx.Response.Close(); } catch (Exception) { }
                    }
                }
            }

            private void Serve(HttpListenerContext ctx)
            {
                // Any path other than "/book" gets a bare 404.
                if (ctx.Request.Url.AbsolutePath != "/book")
                {
                    ctx.Response.StatusCode = 404;
                    return;
                }
                string range = ctx.Request.Headers["Range"];
                long from = 0;
                // A Range header is used only when honourRange is set; otherwise it is recorded
                // but ignored, and the full file goes out with the default 200.
                if (honourRange && range != null)
                {
                    from = long.Parse(range.Substring(6).TrimEnd('-'));
                    ctx.Response.StatusCode = 206;
                    // For 262,144 bytes from 65,536 this gives "bytes 65536-262143/262144".
                    ctx.Response.AddHeader("Content-Range", "bytes " + from + "-" + (content.Length - 1) + "/" + content.Length);
                }
                long length = content.Length - from;
                // The request is recorded before writing, so a write cut short by a pause still
                // appears in Ranges and Sent.
                lock (Ranges)
                {
                    Ranges.Add(range);
                    Sent.Add(length);
                }
                // The length is set before any body byte is written, as HttpListener requires.
                ctx.Response.ContentLength64 = length;
                ctx.Response.OutputStream.Write(content, (int)from, (int)length);
            }

            public void Dispose()
            {
                // Stop and Close make a blocked GetContext throw, so Loop returns and Join, capped
                // at 5 seconds, can finish.
                listener.Stop();
                listener.Close();
                thread.Join(TimeSpan.FromSeconds(5));
            }
        }
    }
}
