/*
 * Builds the SQLite connection strings for content.db in the user's Personal folder and runs
 * commands and queries against that file. A single shared instance is created the first time
 * Instance is read. Callers can take a connection from Openconn, which the class keeps in a field
 * and releases through CloseConnection. Otherwise they use ExecuteQueryCommand or returnDataTable,
 * each of which opens and disposes its own connection per call. Those two methods catch every
 * exception and report it rather than throw it, and returnDataTable also appends the failed query
 * to the log file.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using WinOfflineReader.Model;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Managers
{
    public class DBManager
    {
        #region Members
        /// <summary>
        /// Shared instance, created the first time Instance is read and reused after that.
        /// </summary>
        private static DBManager _instance;
        #endregion

        #region Properties
        /// <summary>
        /// The constructor reads OfflineModel.Instance and ReaderViewModel.Instance.encryptKey, so
        /// both must be ready before the first read. The connection strings are fixed at that
        /// moment unless a caller sets them again.
        /// </summary>
        public static DBManager Instance
        {
            get 
            {
                if (_instance == null)
                {
                    _instance = new DBManager();
                }
                return _instance;
            }
        }

        public string ConnectionString
        {
            get;
            set;
        }
        /// <summary>
        /// Points at the same content.db file but has no Password entry.
        /// </summary>
        public string ConnectionStringNoPassword
        {
            get;
            set;
        }
        bool setpassword = false;

        public bool SetPassword
        {
            get
            {
                return setpassword;
            }
            set
            {
                setpassword = value;
            }
        }

        /// <summary>
        /// Holds the connection most recently returned by Openconn. Each call replaces it, so
        /// CloseConnection only acts on the latest one.
        /// </summary>
        SQLiteConnection conn;
        #endregion

        #region Methods

        public DBManager()
        {
            //Initialize the ConnectionString values
            //the Database can be altered from here
            if (Constants.localSetting)
            {
                // The path is the Personal folder, a separator, ApplicationFolder and
                // "\content.db". When Constants.localSetting is true, no password is added.
                ConnectionString = @"Data Source=" + Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"" + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + @"\content.db; Version=3;";
            }
            else
            {
                // Otherwise the SQLite provider receives encryptKey as the Password and uses it to
                // open the database file.
                ConnectionString = @"Data Source=" + Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"" + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + @"\content.db; Version=3; Password=" + ReaderViewModel.Instance.encryptKey + ";";
            }
            ConnectionStringNoPassword = @"Data Source=" + Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"" + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + @"\content.db; Version=3;";
        }

        /// <summary>
        /// Makes up to three open attempts. If the first fails, it waits 50 ms and retries with a
        /// fresh connection. If the second fails, it prints the error and tries a third time, and
        /// an exception from that third Open reaches the caller. The caller must release the
        /// connection through CloseConnection or by disposing it.
        /// </summary>
        public SQLiteConnection Openconn()
        {
            conn = new SQLiteConnection(ConnectionString);
            try
            {
                conn.Open();
            }
            catch (Exception)
            {
                System.Threading.Thread.Sleep(50);
                conn = new SQLiteConnection(ConnectionString);
                try
                {
                    conn.Open();
                }
                catch(Exception e1)
                {
                    Console.WriteLine("Message :-93-: " + e1.ToString());
                    conn = new SQLiteConnection(ConnectionString);
                    conn.Open();
                }
            }
            return conn;
        }

        /// <summary>
        /// Does nothing when Openconn has never been called.
        /// </summary>
        public void CloseConnection()
        {
            if (conn != null)
            {
                conn.Close();
                conn.Dispose();
            }
        }
        /// <summary>
        /// The caller's command is never executed itself. Its text and parameters are moved onto a
        /// new command bound to a fresh connection, run inside a transaction and committed. On any
        /// exception the transaction is disposed without Commit and the error is only printed, so
        /// callers get no sign of failure.
        /// </summary>
        public void ExecuteQueryCommand(SQLiteCommand _cmd)
        {
            string CommandText = _cmd.CommandText;
            try
            {
                using (SQLiteConnection _conn = new SQLiteConnection(ConnectionString))
                {
                    _conn.Open();
                    using (SQLiteCommand _cmdcon = new SQLiteCommand())
                    {
                        using (SQLiteTransaction transaction = _conn.BeginTransaction())
                        {
                            _cmdcon.CommandText = _cmd.CommandText;
                            foreach (var item in _cmd.Parameters)
                            {
                                _cmdcon.Parameters.Add(item);
                            }

                            _cmdcon.Connection = _conn;
                            _cmdcon.ExecuteNonQuery();
                            transaction.Commit();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine("Database ExecuteQueryCommand error! " + _cmd.CommandText + " exception " + exception.Message);
            }
        }

        /// <summary>
        /// Runs the raw SQL text through a data adapter on a connection of its own. On failure it
        /// returns an empty DataTable, so callers see the same result as a query that matched no
        /// rows.
        /// </summary>
        public DataTable returnDataTable(string txtQuery)
        {
            try
            {
                using (SQLiteConnection _conn = new SQLiteConnection(ConnectionString))
                {
                    _conn.Open();
                    using (SQLiteCommand _cmdcon = new SQLiteCommand())
                    {
                        using (SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter())
                        {
                            using (DataTable _newDataTable = new DataTable())
                            {
                                _cmdcon.Connection = _conn;
                                _cmdcon.CommandText = txtQuery;
                                dataAdapter.SelectCommand = _cmdcon;
                                dataAdapter.Fill(_newDataTable);
                                return _newDataTable;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine("Database return DataTable error! " + exception.Message);
                File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { "Database returnDataTable error! " + txtQuery + " exception " + exception.Message });
                return new DataTable();
            }            
        }

        #endregion
    }
}
