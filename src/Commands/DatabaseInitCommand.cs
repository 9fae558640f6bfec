/*
 * Prepares the local SQLite database content.db under the user's Personal folder. A missing file
 * is created and given its tables. An existing file is first opened once as an encryption check,
 * unless localSetting is true, and then upgraded through dbupdateTables and alterTable. Completion
 * is raised on both paths.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Windows;
using WinOfflineReader.Enum;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Commands
{
    class DatabaseInitCommand : AbstractCommand
    {
       

        /// <summary>
        /// Read from the entry assembly when the command is constructed.
        /// </summary>
        System.Version version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;

        public DatabaseInitCommand()
        {
        }

        public override void execute()
        {
            string dbPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + System.IO.Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "\\content.db";
            Console.WriteLine("DB::" + File.Exists(dbPath));
            // On first run the tables are created. Listeners are told once initialization
            // finishes in either case.
            if (!File.Exists(dbPath))
            {

                // CreateFile makes an empty database file; createTables then builds the schema
                // through DBQueryManager.
                SQLiteConnection.CreateFile(dbPath);
                SQLiteConnection dbconn = new SQLiteConnection("Data Source=" + dbPath + "; Version=3;");
                createTables();
                notifyComplete(this, RoutedEventArgs);
            }
            else
            {
                // With localSetting true, the password check is skipped and only the upgrade steps
                // run.
                if (Constants.localSetting == false)
                {
                    encrptDatabase(dbPath);
                }
                // These upgrade steps run each time an existing file is found, not just once.
                updateTables();
                DBQueryManager.Instance.alterTable();
                notifyComplete(this, RoutedEventArgs);
            }

        }
        /// <summary>
        /// Opens the file with encryptKey as the password and closes it again. If that throws, it
        /// logs the exception and opens and closes the file once more without a password. No
        /// connection is kept and nothing is returned.
        /// </summary>
        private void encrptDatabase(string dbpath)
        {
            try
            {
                SQLiteConnection dbconn1 = new SQLiteConnection("Data Source=" + dbpath + "; Version=3; Password=" + ViewModel.ReaderViewModel.Instance.encryptKey + ";");
                dbconn1.Open();
                dbconn1.Close();
            }
            catch (Exception Ex)
            {
                Console.WriteLine("Message :-141-: " + Ex.ToString());
                SQLiteConnection dbconn2 = new SQLiteConnection("Data Source=" + dbpath + "; Version=3;");
                dbconn2.Open();
                dbconn2.Close();
            }

        }

        private void createTables()
        {
            DBQueryManager.Instance.dbcreateTables();
        }

        private void updateTables()
        {
            DBQueryManager.Instance.dbupdateTables();
        }

        private void largeThumbImageCommand_ErrorEvent(string msg)
        {
        }

        private void largeThumbImageCommand_CompleteEvent(object sender, EventArgs e)
        {
        }

        private void Instance_AppUpdatedEvent()
        {
            LargeThumbImageCommand largeThumbImageCommand = new LargeThumbImageCommand();
        }

        /// <summary>
        /// Forwards completion to this command's own listeners.
        /// </summary>
        private void authUserCommand_CompleteEvent(object sender, EventArgs e)
        {
            notifyComplete(this, RoutedEventArgs);
        }

        public RoutedEventArgs RoutedEventArgs { get; set; }
    }
}
