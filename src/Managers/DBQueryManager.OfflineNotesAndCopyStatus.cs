/*
 * Reads a user's offline PDF notes from the local SQLite tables and turns each row into a
 * PDFNoteModel. It also creates a per-book copy-status row with the current copy settings when
 * none exists. Note queries are built as strings with quoted user text. The copy-status insert
 * uses bound parameters instead. All reads go through DBManager.Instance.returnDataTable and the
 * insert goes through ExecuteQueryCommand.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Windows;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.View;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Managers
{
    public partial class DBQueryManager
    {
        /// <summary>
        /// Set from the entry assembly's name each time a DBQueryManager is constructed.
        /// </summary>
        private Version version = Assembly.GetEntryAssembly().GetName().Version;

        /// <summary>
        /// Doubles every single quote so the value stays inside its quoted SQL literal, for example
        /// O'Neil becomes O''Neil. A null input comes back as null.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// With isUpdate false, returns type 'N' notes for the user and current site that were
        /// never sent to the server (servernoteid '0') and are not marked deleted. With isUpdate
        /// true, returns the notes that already have a server id and whose dataStatus is 'update'.
        /// Rows that cannot be converted are left out, so the collection can be shorter than the
        /// table.
        /// </summary>
        public ObservableCollection<PDFNoteModel> GetPdfOfflineNotes(string uid, Boolean isUpdate)
        {
            string note_query = null;
            if (!isUpdate)
            {
                note_query = "SELECT * from ioffline_pdf_notes where type='N' and userid='" + EscapeSqlText(uid) + "' and site_id='" + OfflineModel.Instance.pub_SiteId + "' and dataStatus!='" + SyncdataStatus.DELETE.Value + "' and servernoteid= '0';";
            }
            else
            {
              note_query = "SELECT * from ioffline_pdf_notes where type='N' and userid='" + EscapeSqlText(uid) + "' and site_id='" + OfflineModel.Instance.pub_SiteId + "' and dataStatus = 'update' and servernoteid!= '0';";
            }
            DataTable data_note = new DataTable();
            // The empty table from the line above is replaced by the one returned here.
            data_note = DBManager.Instance.returnDataTable(note_query);

            ObservableCollection<PDFNoteModel> noteCollection = new ObservableCollection<PDFNoteModel>();
            for (int i = 0; i < data_note.Rows.Count; i++)
            {
                try
                {
                    // createddate holds seconds counted from this local-time base, for example
                    // 86400 gives the date string 02-01-1970.
                    DateTime date_time =
                 new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);
                    string note_id = data_note.Rows[i]["noteid"].ToString();
                    string dams_id = data_note.Rows[i]["damsid"].ToString();
                    string page_no = data_note.Rows[i]["notepagenumber"].ToString();
                    string nextPageNumber = data_note.Rows[i]["notenextpagenumber"].ToString();
                    // A note on a single page has an empty next page, so NextPageNo falls back to
                    // PageNo.
                    if (nextPageNumber == "")
                        nextPageNumber = page_no;
                    string selectText = data_note.Rows[i]["selectedtext"].ToString();
                    string serverNoteTitle = data_note.Rows[i]["servernotetitle"].ToString();
                    string serverNoteDescription = data_note.Rows[i]["servernotedescription"].ToString();
                    string note_title = data_note.Rows[i]["notetitle"].ToString();
                    string note_description = data_note.Rows[i]["notedescription"].ToString();
                    string note_x1 = data_note.Rows[i]["notexcoordinate"].ToString();
                    string note_x2 = data_note.Rows[i]["notex2coordinate"].ToString();
                    string note_y1 = data_note.Rows[i]["noteycoordinate"].ToString();
                    string note_y2 = data_note.Rows[i]["notey2coordinate"].ToString();
                    string page2_x1 = data_note.Rows[i]["notepage2xcoordinate"].ToString();
                    string page2_x2 = data_note.Rows[i]["notepage2x2coordinate"].ToString();
                    string page2_y1 = data_note.Rows[i]["notepage2ycoordinate"].ToString();
                    string page2_y2 = data_note.Rows[i]["notepage2y2coordinate"].ToString();
                    string deleteflag = data_note.Rows[i]["deleteflag"].ToString();
                    string flag = data_note.Rows[i]["flag"].ToString();
                    string cdate = data_note.Rows[i]["createddate"].ToString();
                    string mtedate = data_note.Rows[i]["modifieddate"].ToString();
                    string color = "";
                    string underline = "";
                    string width = data_note.Rows[i]["notepagewidth"].ToString();
                    string origin = data_note.Rows[i]["origin"].ToString();
                    // A stored color equal to the underline code marks an underline, which is
                    // drawn as white with the underline marker set.
                    if (data_note.Rows[i]["notewindowcolor"].ToString() == ColorCode.underline.Value)
                    {
                        color = ColorCode.white.Value;
                        underline = ColorCode.underline.Value;
                    }
                    else
                    {
                        if (data_note.Rows[i]["notewindowcolor"].ToString() == "")
                        {
                           
                            // An uncolored OFFLINE note with width "0" has its top y measured from
                            // the other edge of the primary screen. With a height of 1080 and y1
                            // "200", y1 becomes "880", and the color stays empty. Every other
                            // uncolored note gets yellow.
                            if (origin == "OFFLINE" && width == "0")
                            {
                                note_y1 = Convert.ToString(SystemParameters.PrimaryScreenHeight - Convert.ToDouble(note_y1));
                                color = "";
                            }
                            else
                            {
                                color = ColorCode.yellow.Value;
                            } 
                        }
                        else color = data_note.Rows[i]["notewindowcolor"].ToString();
                        underline = "";
                    }
                    // A non-numeric servernoteid or createddate throws here, and the outer catch
                    // drops the row without adding it.
                    int serverNoteID = Convert.ToInt32(data_note.Rows[i]["servernoteid"].ToString());
                    date_time = date_time.AddSeconds(Convert.ToDouble(cdate.ToString()));

                    // Privacy visibility comes from one global flag, so every note in the
                    // collection gets the same value.
                    Visibility privacy_val = Visibility.Collapsed;
                    if (OfflineModel.Instance.privacyEnabled)
                        privacy_val = Visibility.Visible;
                    else privacy_val = Visibility.Collapsed;
                    // Convert.ToInt64 on the page numbers can throw inside the initializer. The
                    // row is then logged and skipped, and the loop goes on.
                    try
                    {
                        noteCollection.Add(new PDFNoteModel()
                        {
                            note_id = note_id,
                            note_color = color,
                            selectedtext = selectText,
                            PageNo = Convert.ToInt64(page_no),
                            NextPageNo = Convert.ToInt64(nextPageNumber),
                            Date = date_time.ToString("dd-MM-yyyy"),
                            deleteflag = deleteflag,
                            flag = flag,
                            servernoteid = serverNoteID,
                            servernotetitle = serverNoteTitle,
                            servernoteDescription = serverNoteDescription,
                            privacy = privacy_val,
                            underline = underline,
                            note_description = note_description,
                            x1 = note_x1,
                            x2 = note_x2,
                            y1 = note_y1,
                            y2 = note_y2,
                            Page2_X1 = page2_x1,
                            Page2_x2 = page2_x2,
                            Page2_y1 = page2_y1,
                            Page2_y2 = page2_y2,
                            user_id = uid,
                            dams_id = dams_id,
                            site_id = OfflineModel.Instance.pub_SiteId


                        });
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Message :-95-: " + ex.ToString());
                    }
                }
                catch (Exception)
                {
                }
            }
            data_note.Dispose();
            return noteCollection;
        }

        /// <summary>
        /// Only inserts, and only when no row exists for this site, book and user. An existing row
        /// keeps its old copyEnabled and copyLimit. Site and book are numbers written unquoted; the
        /// user id is quoted and escaped.
        /// </summary>
        internal void UpdateCopyStatus(long dams_id, long site_ID, string user_id)
        {
            string query_1 = "SELECT * FROM ioffline_CopyStatus where site_id = " + site_ID + " AND book_id = " + dams_id + " AND user_id = " + "'" + EscapeSqlText(user_id) + "';";
            DataTable data_1 = new DataTable();
            data_1 = DBManager.Instance.returnDataTable(query_1);

            if (data_1.Rows.Count == 0)
            {
                // CopystatusInsert takes user_id before site_ID, which is the reverse of this
                // method's parameter order.
                CopystatusInsert(dams_id,user_id,site_ID);
            }
        }

        /// <summary>
        /// Stores the copy feature flag and copy limit currently held by OfflineModel.Instance, as
        /// they are when the row is first created.
        /// </summary>
        private void CopystatusInsert(long dams_id, string user_id, long site_ID)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.CommandText = "INSERT INTO ioffline_Copystatus(book_id,site_id,user_id,copyEnabled,copyLimit)VALUES(@p1,@p2,@p3,@p4,@p5)";
            cmd.Parameters.Add(new SQLiteParameter("@p1", dams_id));
            cmd.Parameters.Add(new SQLiteParameter("@p2", site_ID));
            cmd.Parameters.Add(new SQLiteParameter("@p3", user_id));
            cmd.Parameters.Add(new SQLiteParameter("@p4", OfflineModel.Instance.copyFeautureEnabled));
            cmd.Parameters.Add(new SQLiteParameter("@p5", OfflineModel.Instance.copyLimit));
            DBManager.Instance.ExecuteQueryCommand(cmd);
            // The command is disposed only after ExecuteQueryCommand returns.
            cmd.Dispose();
        }
    }
}
