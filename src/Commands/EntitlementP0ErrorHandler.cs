/*
 * Fetches the book rows chosen by DBQueryManager.EntitlementP0ErrorHandler and removes the local
 * item stored for each one. execute records the row count and keeps the rows. deleteFolder then
 * builds each book's storage path from the row's site_id, user_id and damsid columns and deletes
 * the item there if File.Exists finds it.
 */
using System;
using WinOfflineReader.Managers;
using System.Data;
using System.Windows;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Model;

using System.IO;
using WinOfflineReader.Properties;
using WinOfflineReader.Utils;

namespace WinOfflineReader.Commands
{
    class EntitlementP0ErrorHandler : AbstractCommand
    {
        public RoutedEventArgs RoutedEventArgs { get; set; }
        
        private long cnt = 0;
        private DataTable cpBooks;

        public override void execute()
        {

            DataTable dt = DBQueryManager.Instance.EntitlementP0ErrorHandler();
            // A null table counts as zero rows.
            cnt = dt != null ? dt.Rows.Count : 0;

            // cpBooks starts as an empty table and is replaced only when rows came back, so
            // deleteFolder loops zero times on a null or empty result.
            cpBooks = new DataTable();

            if (dt != null && dt.Rows.Count > 0)
            {
                cpBooks = dt;
            }
            deleteFolder();
        }

        private void deleteFolder()
        {
            String dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string path = dir + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "\\";
            Console.WriteLine(cpBooks.Rows.Count + " /// " + path);

            for (int i = 0; i < cpBooks.Rows.Count; i++)
            {

                string folder = path + Path.DirectorySeparatorChar + cpBooks.Rows[i]["site_id"] + Path.DirectorySeparatorChar + cpBooks.Rows[i]["user_id"] + Path.DirectorySeparatorChar + cpBooks.Rows[i]["damsid"];

                if (File.Exists(folder))
                {
                    File.Delete(folder);
                }

            }
        }
    }
}
