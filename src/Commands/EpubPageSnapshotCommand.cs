/*
 * Builds one bitmap thumbnail per EPUB chapter and maps each spine entry to its thumbnail file.
 * execute checks the book's thumb folder. If the folder is missing or its file count differs from
 * the chapter count, each spine chapter's HTML and images are written to a temporary folder. The
 * page is rendered to a bitmap named after the chapter ID, encrypted in place and recorded in
 * thumbArry. getThumbImgs then pairs spine keys with those files in pageArry, and sanpshotComplete
 * deletes the temporary folder and raises completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WinOfflineReader.Model;
using System.Windows;
using System.IO;
using System.Drawing.Drawing2D;
using WinOfflineReader.Utils;
using WinOfflineReader.Enum;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Commands
{
    class EpubPageSnapshotCommand: AbstractCommand
    {
        private List<string> thumbArry;
        public Dictionary<int, ValueObj> pageArry;
        private string DamsIdPath = "";
        private string thumbPath = "";
        
        private string tempFolderPath = "";
        private DirectoryInfo directoryThumbInfo;
        private int pageCount = 0;
        private string imageDirectory = string.Empty;
        
        public EpubPageSnapshotCommand(string path)
        {
            DamsIdPath = path;
            // The temporary folder is a fresh random directory plus the current book's dams_id, so
            // a book must be loaded in ReaderViewModel first; the trailing separator matters
            // because file names are appended to it by plain concatenation.
            tempFolderPath = RandomDirectory.createRandomDirectory() + "\\" + ReaderViewModel.Instance.Book.dams_id + "\\";
            pageCount = EPUBModel.Instance.DictChapters.Count;   
        }

        public override void execute()
        {
            thumbArry = new List<string>();
            pageArry = new Dictionary<int, ValueObj>();
            thumbPath = DamsIdPath + "\\thumb\\";
            directoryThumbInfo = new DirectoryInfo(thumbPath);
            // Thumbnails are regenerated when the folder is new or its file count differs from the
            // chapter count: with 12 chapters, 12 files skip straight to mapping, while 11 files
            // rebuild every thumbnail.
            if (!directoryThumbInfo.Exists || (!(directoryThumbInfo.GetFiles().Length == pageCount))) {
                if (!directoryThumbInfo.Exists)
                {
                    directoryThumbInfo.Create();
                }

                int totalSpineCount = EPUBModel.Instance.Spine.Count;
                for (int ch = 0; ch < totalSpineCount; ch++)
                {
                    if (!Directory.Exists(tempFolderPath))
                    {
                        Directory.CreateDirectory(tempFolderPath);
                    }

                    string chapterID = EPUBModel.Instance.Spine[ch].ID;
                    string fileName = EPUBModel.Instance.Spine[ch].Source;

                    // Spine entries with no chapter content get no thumbnail, which leaves the
                    // file count short of the spine count.
                    if (EPUBModel.Instance.DictChapters.ContainsKey(chapterID))
                    {
                        string content = EPUBModel.Instance.DictChapters[chapterID];
                        // Every chapter reuses one HTML file, cp plus the spine source's extension
                        // (chapter1.xhtml gives cp.xhtml); images are copied first so the page
                        // renders with them.
                        string htmlPath = tempFolderPath + "cp" + System.IO.Path.GetExtension(fileName);
                        CopyImages(ch);
                        createHtml(content, htmlPath, chapterID); 
                    }
                }
            }
            if (getThumbImgs(thumbPath))
            {
                sanpshotComplete();      
            }
        }


        private void CopyImages(int ch)
        {
            try
            {
                IEnumerable<HtmlImage> hImage = EPUBModel.Instance.HtmlImages.Where(x => x.ChapterNo == ch && IsInsideTempRoot(x.ReferencePath));
                if (hImage.Count() == 0) return;
                // The folder comes from the first image only; if a later image sits in another
                // folder that does not exist, its write throws and the empty catch ends copying
                // for this chapter.
                imageDirectory = Path.GetDirectoryName(hImage.ElementAt(0).ReferencePath);
                if (!Directory.Exists(imageDirectory)) Directory.CreateDirectory(imageDirectory);

                foreach (HtmlImage image in hImage)
                {
                    using (FileStream fileStream = File.OpenWrite(image.ReferencePath))
                    {
                        foreach (byte fileBytes in image.ImageHtml.ToArray())
                        {
                            fileStream.WriteByte(fileBytes);
                        }
                    }
                }
            }
            catch
            { }
        }

        private bool IsInsideTempRoot(string path)
        {
            // The allowed root is the parent of the temporary folder: R\123\ is trimmed to R\123,
            // its parent R gets a separator, and only paths under R\ pass; the separator keeps
            // R2\x.png from matching.
            string root = Path.GetFullPath(Path.GetDirectoryName(tempFolderPath.TrimEnd('\\', '/')) ?? tempFolderPath);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private bool getThumbImgs(string path)
        {
            // The list is empty only when thumbnails were not regenerated in this run, so existing
            // files are read from disk instead.
            if (thumbArry.Count == 0)
            {
                string[] thumbBMPArry = System.IO.Directory.GetFiles(path);
                foreach (string thumImg in thumbBMPArry)
                {
                    thumbArry.Add(thumImg);
                }
            }
            System.Console.WriteLine("*** "+ thumbArry.Count.ToString());
            // Pages are mapped only when the thumbnail count equals the spine count; otherwise
            // pageArry stays empty, yet true is still returned and completion follows.
            if (EPUBModel.Instance.Spine.Count == thumbArry.Count)
            {
                foreach(int key in EPUBModel.Instance.Spine.Keys) { 
                    // SingleOrDefault gives null when no file is named after the chapter ID and
                    // throws if two files share that name with different extensions.
                    string result = thumbArry.SingleOrDefault(s => Path.GetFileNameWithoutExtension(s) == EPUBModel.Instance.Spine[key].ID);
                    pageArry.Add(key, new ValueObj{ Name= EPUBModel.Instance.Spine[key].ID, Path= result});
                }
            }

            return true;
        }

        private void createHtml(string content, string savePath, string fileName) {
            if (File.Exists(savePath))
            {
                File.Delete(savePath);
            }
            using (FileStream fs = new FileStream(savePath, FileMode.Create))
            {
                using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8))
                {
                    sw.WriteLine(content);
                }
            }
          
           // The bitmap is named after the chapter ID so getThumbImgs can match it by file name,
           // and it is encrypted over itself with the view model's key.
           string bmpPath = createImage(savePath, fileName+".bmp");
           SymetricDEncrypt.EncryptImgFile(bmpPath, bmpPath, ReaderViewModel.Instance.encryptKey);
           thumbArry.Add(bmpPath);
        }

        private string createImage(string path, string imageFileName)
        {
            string newImageFileName = thumbPath + imageFileName;
           PageSnapshot.Create(path, newImageFileName, 90, imageFileName);

            return newImageFileName;
        }

        private void sanpshotComplete() {
            System.Console.WriteLine("tempFolderPath :: " + tempFolderPath );
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(tempFolderPath);
                if (directoryInfo.Exists)
                {
                    RemoveDirectories(tempFolderPath);
                }
            }catch(Exception e)
            {
                System.Console.WriteLine(e.ToString() ?? "");
            }
            notifyComplete(this, RoutedEventArgs);
        }

        private void RemoveDirectories(string strpath)
        {
            foreach (string f in Directory.GetFiles(strpath))
            {
                File.Delete(f);
            }

            // Only top-level files were deleted, so a remaining subfolder makes this delete throw;
            // sanpshotComplete logs that and still raises completion.
            Directory.Delete(strpath);
        }
        public RoutedEventArgs RoutedEventArgs { get; set; }
    }

    public class ValueObj
    {
        public string Name { get; set; }
        public string Path { get; set; }
    }

    
}
