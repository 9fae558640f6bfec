/*
 * Reads and writes PDF notes and highlights in the SQLite table ioffline_pdf_notes through the
 * DBManager singleton, mostly scoped to the book currently open in ReaderViewModel by user_id,
 * dams_id and site_id. Rows with type 'H' become PDFHighlight objects and rows with type 'N'
 * become PDFNoteModel objects. The list readers turn text columns into model fields, use the start
 * page when no next page is stored, and split the underline marker kept in notewindowcolor into a
 * white color plus an underline value. Writes either bind SQLite parameters or build SQL text from
 * numeric ids and EscapeSqlLiteral output. The insert and the color and delete-marking updates set
 * a dataStatus value (OFF, UPDATE or DELETE), which together with servernoteid separates rows that
 * exist only locally from rows that have a server id.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Commands;
using System.Windows;
using Newtonsoft.Json.Linq;

namespace WinOfflineReader.Managers
{
    public partial class DBQueryManager
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal: O'Neil
        /// becomes O''Neil. Null goes in and null comes out, and string concatenation then renders
        /// it as nothing.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Loads one highlight by its local noteid. Each matching row overwrites the same object,
        /// so with duplicate ids the last row wins, and with no match the newly constructed
        /// PDFHighlight comes back with its default field values. Unlike the list readers, this
        /// does not copy page-two coordinates, and an empty color stays empty.
        /// </summary>
        public PDFHighlight pdfGetHighlight(string id)
        {
            string query1 = "SELECT * from ioffline_pdf_notes where noteid='" + EscapeSqlLiteral(id) + "';";
            DataTable results = new DataTable();
            results = DBManager.Instance.returnDataTable(query1);
            PDFHighlight note = new PDFHighlight();
            for (int no_data = 0; no_data < results.Rows.Count; no_data++)
            {
                // The epoch origin for createddate, which the readers treat as whole seconds after
                // midnight on 1 January 1970 in local time.
                DateTime date_time = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);
                note.highlightid = Convert.ToInt32(results.Rows[no_data]["noteid"].ToString());
                note.PageNo = Convert.ToInt64(results.Rows[no_data]["notepagenumber"].ToString());
                // A row with no next page is a single-page highlight, so the end page is set to
                // the start page.
                if (string.IsNullOrEmpty(results.Rows[no_data]["notenextpagenumber"].ToString()))
                    note.NextPageNo = note.PageNo;
                else
                    note.NextPageNo = Convert.ToInt64(results.Rows[no_data]["notenextpagenumber"].ToString());
                note.selectedtext = results.Rows[no_data]["selectedtext"].ToString();
                note.serverhighlighttitle = results.Rows[no_data]["servernotetitle"].ToString();
                note.deleteflag = results.Rows[no_data]["deleteflag"].ToString();
                note.flag = results.Rows[no_data]["flag"].ToString();
                string dt = results.Rows[no_data]["createddate"].ToString();
                // Example: createddate "86400" adds one day and gives 2 January 1970, which the
                // next line formats as "02-01-1970".
                date_time = date_time.AddSeconds(Convert.ToDouble(dt.ToString()));
                note.Date = date_time.ToString("dd-MM-yyyy");
                string color = "";
                string underline = "";
                // The underline marker is stored in the color column. It is split into a white
                // fill plus the underline value so the view gets an underline instead of a colored
                // band.
                if (results.Rows[no_data]["notewindowcolor"].ToString() == ColorCode.underline.Value)
                {
                    color = ColorCode.white.Value;
                    underline = ColorCode.underline.Value;
                }
                else
                {
                    color = results.Rows[no_data]["notewindowcolor"].ToString();
                    underline = "";
                }

                note.color_code = color;
                note.underline = underline;
                // Zero here is the value pdfAddNote stores for rows created locally. The server
                // checks below read any non-zero value as a server copy.
                note.serverhighlightid = Convert.ToInt32(results.Rows[no_data]["servernoteid"].ToString());
                // Privacy visibility is not stored per row. It follows the current global setting
                // in OfflineModel.
                if (OfflineModel.Instance.privacyEnabled)
                    note.privacy = Visibility.Visible;
                else
                    note.privacy = Visibility.Collapsed;
                // Coordinates are kept as the stored text and are not parsed here.
                note.X1 = results.Rows[no_data]["notexcoordinate"].ToString();
                note.X2 = results.Rows[no_data]["notex2coordinate"].ToString();
                note.Y1 = results.Rows[no_data]["noteycoordinate"].ToString();
                note.Y2 = results.Rows[no_data]["notey2coordinate"].ToString();
            }
            results.Dispose();
            return note;
        }
        /// <summary>
        /// Returns every highlight of the open book whose dataStatus is not the DELETE value. Rows
        /// that pdfEditNote has only marked deleted are therefore hidden, even though they are
        /// still in the table.
        /// </summary>
        public ObservableCollection<PDFHighlight> pdfGetAllHighlights()
        {

            string query1 = "SELECT * from ioffline_pdf_notes where type='H' and userid='" + ReaderViewModel.Instance.Book.user_id + "' and damsid='" + ReaderViewModel.Instance.Book.dams_id + "' and site_id='" + ReaderViewModel.Instance.Book.site_id.ToString() + "' and dataStatus!='" + SyncdataStatus.DELETE.Value + "';";
            DataTable results = new DataTable();
            results = DBManager.Instance.returnDataTable(query1);
            ObservableCollection<PDFHighlight> results_note = new ObservableCollection<PDFHighlight>();

            for (int no_data = 0; no_data < results.Rows.Count; no_data++)
            {
                DateTime date_time = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);
                int highlightid = Convert.ToInt32(results.Rows[no_data]["noteid"].ToString());
                string PageNo = results.Rows[no_data]["notepagenumber"].ToString();
                string NextPageNo = results.Rows[no_data]["notenextpagenumber"].ToString();
                // Same single-page rule as in pdfGetHighlight. An empty next page becomes the
                // start page so the Convert.ToInt64 below gets a number.
                if (NextPageNo == "")
                    NextPageNo = PageNo;
                string selectedtext = results.Rows[no_data]["selectedtext"].ToString();
                string serverhighlighttitle = results.Rows[no_data]["servernotetitle"].ToString();
                string deleteflag = results.Rows[no_data]["deleteflag"].ToString();
                string flag = results.Rows[no_data]["flag"].ToString();
                string createddate = results.Rows[no_data]["createddate"].ToString();
                string modifieddate = results.Rows[no_data]["modifieddate"].ToString();
                string X1 = results.Rows[no_data]["notexcoordinate"].ToString();
                string X2 = results.Rows[no_data]["notex2coordinate"].ToString();
                string Y1 = results.Rows[no_data]["noteycoordinate"].ToString();
                string Y2 = results.Rows[no_data]["notey2coordinate"].ToString();
                // The page-two coordinates describe the part of a highlight that continues onto
                // NextPageNo. pdfEditNoteRange writes them together with that page.
                string Page2_X1 = results.Rows[no_data]["notepage2xcoordinate"].ToString();
                string Page2_X2 = results.Rows[no_data]["notepage2x2coordinate"].ToString();
                string Page2_Y1 = results.Rows[no_data]["notepage2ycoordinate"].ToString();
                string Page2_Y2 = results.Rows[no_data]["notepage2y2coordinate"].ToString();

                string color_code = "";
                string underline = "";
                if (results.Rows[no_data]["notewindowcolor"].ToString() == ColorCode.underline.Value)
                {
                    color_code = ColorCode.white.Value;
                    underline = ColorCode.underline.Value;
                }
                else
                {
                    // Here and in pdfGetAllNotes an empty color falls back to yellow.
                    // pdfGetHighlightList and pdfGetHighlight leave it empty.
                    if (results.Rows[no_data]["notewindowcolor"].ToString() == "")
                        color_code = ColorCode.yellow.Value;
                    else
                        color_code = results.Rows[no_data]["notewindowcolor"].ToString();
                    underline = "";
                }
                int serverhighlightid = Convert.ToInt32(results.Rows[no_data]["servernoteid"].ToString());

                // Converts the same seconds-since-1970 value as in pdfGetHighlight.
                date_time = date_time.AddSeconds(Convert.ToDouble(createddate.ToString()));
                Visibility privacy = Visibility.Collapsed;
                if (OfflineModel.Instance.privacyEnabled)
                    privacy = Visibility.Visible;
                else
                    privacy = Visibility.Collapsed;

                // The page numbers are converted inside this try, so a row whose page text is not
                // a number is left out of the list and the remaining rows still load.
                try
                {
                    // The owner identifiers come from the open book, not from the row, and they
                    // match the filter used in the query.
                    results_note.Add(new PDFHighlight()
                    {
                        highlightid = highlightid,
                        color_code = color_code,
                        selectedtext = selectedtext,
                        PageNo = Convert.ToInt64(PageNo),
                        Date = date_time.ToString("dd-MM-yyyy"),

                        deleteflag = deleteflag,
                        flag = flag,
                        serverhighlightid = serverhighlightid,
                        serverhighlighttitle = serverhighlighttitle,
                        privacy = privacy,
                        underline = underline,
                       user_id=ReaderViewModel.Instance.Book.user_id,
                       dams_id=ReaderViewModel.Instance.Book.dams_id,
                       site_id=ReaderViewModel.Instance.Book.site_id.ToString(),
                        X1 = X1,
                        X2 = X2,
                        Y1 = Y1,
                        Y2 = Y2,
                        Page2_X1 = Page2_X1,
                        Page2_X2 = Page2_X2,
                        Page2_Y1 = Page2_Y1,
                        Page2_Y2 = Page2_Y2,
                        NextPageNo = Convert.ToInt64(NextPageNo)
                    });

                }
                catch (Exception)
                {
                }
            }
            results.Dispose();

            return results_note;

        }


        /// <summary>
        /// Returns the open book's highlights for the list view, optionally filtered by exact color
        /// and by a substring of the selected text, and ordered by sortValue. sortValue is appended
        /// unquoted after "order by", so it must be a column expression such as "notepagenumber" or
        /// "createddate desc".
        /// </summary>
        public ObservableCollection<PDFHighlight> pdfGetHighlightList(string sortValue, string color_code, string search)
        {
            string query1 = "";
            // The four branches cover each combination of empty and non-empty color and search. A
            // null argument is not equal to "", so it counts as a filter; EscapeSqlLiteral returns
            // null for it, and concatenation turns that into an empty literal such as
            // notewindowcolor=''.
            if (color_code == "" && search == "") // all highlight
                query1 = "SELECT * from ioffline_pdf_notes where type='H' and  userid='" + ReaderViewModel.Instance.Book.user_id + "' and damsid='" + ReaderViewModel.Instance.Book.dams_id + "' and site_id='" + ReaderViewModel.Instance.Book.site_id.ToString() + "' and dataStatus!='" + SyncdataStatus.DELETE.Value + "' order by " + sortValue + ";";
            else if (color_code != "" && search == "")// particular color higlight
                query1 = "SELECT * from ioffline_pdf_notes where type='H' and  userid='" + ReaderViewModel.Instance.Book.user_id + "' and damsid='" + ReaderViewModel.Instance.Book.dams_id + "' and site_id='" + ReaderViewModel.Instance.Book.site_id.ToString() + "' and notewindowcolor='" + EscapeSqlLiteral(color_code) + "' and dataStatus!='" + SyncdataStatus.DELETE.Value + "' order by " + sortValue + ";";
            else if (color_code == "" && search != "")// with search in highlight
                query1 = "SELECT * from ioffline_pdf_notes where type='H' and  userid='" + ReaderViewModel.Instance.Book.user_id + "' and damsid='" + ReaderViewModel.Instance.Book.dams_id + "' and site_id='" + ReaderViewModel.Instance.Book.site_id.ToString() + "' and selectedtext like '%" + EscapeSqlLiteral(search) + "%'  and dataStatus!='" + SyncdataStatus.DELETE.Value + "' order by " + sortValue + ";";
            else if (color_code != "" && search != "")// pariucular color with search in highlight
                query1 = "SELECT * from ioffline_pdf_notes where type='H' and  userid='" + ReaderViewModel.Instance.Book.user_id + "' and damsid='" + ReaderViewModel.Instance.Book.dams_id + "' and site_id='" + ReaderViewModel.Instance.Book.site_id.ToString() + "' and notewindowcolor='" + EscapeSqlLiteral(color_code) + "' and selectedtext like '%" + EscapeSqlLiteral(search) + "%' and dataStatus!='" + SyncdataStatus.DELETE.Value + "' order by " + sortValue + ";";

            DataTable results = new DataTable();
            results = DBManager.Instance.returnDataTable(query1);
            ObservableCollection<PDFHighlight> results_note = new ObservableCollection<PDFHighlight>();

            // Builds the lighter PDFHighlight used by the list. No coordinates, page-two range or
            // owner identifiers are copied.
            for (int no_data = 0; no_data < results.Rows.Count; no_data++)
            {
                DateTime date_time = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);
                int highlightid = Convert.ToInt32(results.Rows[no_data]["noteid"].ToString());
                string PageNo = results.Rows[no_data]["notepagenumber"].ToString();
                string NextPageNo = results.Rows[no_data]["notenextpagenumber"].ToString();
                if (NextPageNo == "")
                    NextPageNo = PageNo;
                string selectedtext = results.Rows[no_data]["selectedtext"].ToString();
                string serverhighlighttitle = results.Rows[no_data]["servernotetitle"].ToString();
                string deleteflag = results.Rows[no_data]["deleteflag"].ToString();
                string flag = results.Rows[no_data]["flag"].ToString();
                string createddate = results.Rows[no_data]["createddate"].ToString();
                string modifieddate = results.Rows[no_data]["modifieddate"].ToString();

                string color = "";
                string underline = "";
                // Underline rows are split into white plus underline. Any other value, including
                // an empty one, is passed through unchanged.
                if (results.Rows[no_data]["notewindowcolor"].ToString() == ColorCode.underline.Value)
                {
                    color = ColorCode.white.Value;
                    underline = ColorCode.underline.Value;
                }
                else
                {
                    color = results.Rows[no_data]["notewindowcolor"].ToString();
                    underline = "";
                }

                int serverhighlightid = Convert.ToInt32(results.Rows[no_data]["servernoteid"].ToString());

                // The same epoch conversion as the other readers: seconds are added to 1 January
                // 1970 local time and formatted as dd-MM-yyyy.
                date_time = date_time.AddSeconds(Convert.ToDouble(createddate.ToString()));
                Visibility privacy = Visibility.Collapsed;
                if (OfflineModel.Instance.privacyEnabled)
                    privacy = Visibility.Visible;
                else
                    privacy = Visibility.Collapsed;
                results_note.Add(new PDFHighlight()
                {
                    highlightid = highlightid,
                    color_code = color,
                    selectedtext = selectedtext,
                    PageNo = Convert.ToInt64(PageNo),
                    Date = date_time.ToString("dd-MM-yyyy"),
                    deleteflag = deleteflag,
                    flag = flag,
                    serverhighlightid = serverhighlightid,
                    serverhighlighttitle = serverhighlighttitle,
                    privacy = privacy,
                    underline = underline,
                    NextPageNo = Convert.ToInt64(NextPageNo)
                });
            }
            results.Dispose();
            return results_note;
        }
        /// <summary>
        /// Reports whether a note has a server id. It returns true only when a row exists and its
        /// servernoteid converts to a non-zero number, and false when no row matches or the id is
        /// 0.
        /// </summary>
        public bool pdfCheckServerdetails(long noteid)
        {
            string query1 = "SELECT servernoteid from ioffline_pdf_notes where noteid='" + noteid.ToString() + "';";
            DataTable results = new DataTable();
            results = DBManager.Instance.returnDataTable(query1);
            bool notServerNote = false;
            if (results.Rows.Count > 0)
            {
                if (Convert.ToInt32(results.Rows[0]["servernoteid"]) == 0)
                    notServerNote = false;
                else
                    notServerNote = true;
            }
            results.Dispose();

            return notServerNote;
        }

        /// <summary>
        /// Inserts one row through a parameterized command. isServerData chooses the owner: when
        /// true it uses uid, productId, the publisher site id from OfflineModel and the given
        /// serverId; when false it uses the open book's identifiers and servernoteid "0", which the
        /// server checks read as local-only.
        /// </summary>
        public void pdfAddNote(string page_no, string nextpage_no, string Note, string Highlight_text, string color_code, string x1, string y1, string x2, string y2, string page2_x1, string page2_y1, string page2_x2, string page2_y2,
            string productId = null, string uid = null, string serverId = null, bool isServerData = false, string annotationId = null, string xfdf = null)
        {
            try
            {
                // One timestamp is reused for both the created and the modified columns, so a new
                // row starts with equal values.
                long dateTimeModifiedCreated = DateConversion.Instance.convertDate(DateTime.Now.ToString());

                SyncCommand sync = new SyncCommand();
                SQLiteCommand command = new SQLiteCommand();

                // The thirty columns line up with @p1 to @p30 by position in the VALUES list. The
                // parameters are bound by name, so the order of the Add calls below does not
                // matter.
                command.CommandText = "INSERT INTO ioffline_pdf_Notes(userid,damsid,site_id,notepagenumber,notenextpagenumber,notedescription,selectedtext,notewindowcolor,notetitle,notenumber,notexcoordinate,noteycoordinate,notex2coordinate,notey2coordinate,notepage2xcoordinate,notepage2ycoordinate,notepage2x2coordinate,notepage2y2coordinate,notepagewidth,createddate,modifieddate,servernoteid,servernotetitle,servernotedescription,flag,action_code,deleteflag,dataStatus,type,xfdfcoordinate)" +
                    "VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16,@p17,@p18,@p19,@p20,@p21,@p22,@p23,@p24,@p25,@p26,@p27,@p28,@p29,@p30)";

                if (isServerData)
                {
                    command.Parameters.Add(new SQLiteParameter("@p1", uid));
                    command.Parameters.Add(new SQLiteParameter("@p2", productId));
                    // In the server case the site id comes from OfflineModel, not from the open
                    // book.
                    command.Parameters.Add(new SQLiteParameter("@p3", OfflineModel.Instance.pub_SiteId));
                    command.Parameters.Add(new SQLiteParameter("@p22", serverId));
                }
                else
                {
                    command.Parameters.Add(new SQLiteParameter("@p1", ReaderViewModel.Instance.Book.user_id));
                    command.Parameters.Add(new SQLiteParameter("@p2", ReaderViewModel.Instance.Book.dams_id));
                    command.Parameters.Add(new SQLiteParameter("@p3", ReaderViewModel.Instance.Book.site_id));
                    command.Parameters.Add(new SQLiteParameter("@p22", "0"));
                }
                command.Parameters.Add(new SQLiteParameter("@p4", page_no));//notepagenumber
                command.Parameters.Add(new SQLiteParameter("@p5", nextpage_no));//notenextpagenumber
                command.Parameters.Add(new SQLiteParameter("@p6", Note));
                command.Parameters.Add(new SQLiteParameter("@p7", Highlight_text));
                command.Parameters.Add(new SQLiteParameter("@p8", color_code));
                command.Parameters.Add(new SQLiteParameter("@p9", ""));
                command.Parameters.Add(new SQLiteParameter("@p10", "0"));
                command.Parameters.Add(new SQLiteParameter("@p11", x1));
                command.Parameters.Add(new SQLiteParameter("@p12", y1));
                command.Parameters.Add(new SQLiteParameter("@p13", x2));
                command.Parameters.Add(new SQLiteParameter("@p14", y2));
                command.Parameters.Add(new SQLiteParameter("@p15", page2_x1));
                command.Parameters.Add(new SQLiteParameter("@p16", page2_y1));
                command.Parameters.Add(new SQLiteParameter("@p17", page2_x2));
                command.Parameters.Add(new SQLiteParameter("@p18", page2_y2));
                // pdfGetAllNotes checks for this width "0", together with the origin column, when
                // it decides whether to flip Y1 for uncolored notes.
                command.Parameters.Add(new SQLiteParameter("@p19", "0"));       //indicates Width is set 0
                command.Parameters.Add(new SQLiteParameter("@p20", dateTimeModifiedCreated)); //set the created date time value
                command.Parameters.Add(new SQLiteParameter("@p21", dateTimeModifiedCreated)); //set the modified date time value
                // By column position, annotationId is stored in servernotetitle and xfdf in
                // servernotedescription. xfdfcoordinate (@p30) receives an empty string.
                command.Parameters.Add(new SQLiteParameter("@p23", annotationId));
                command.Parameters.Add(new SQLiteParameter("@p24", xfdf));
                command.Parameters.Add(new SQLiteParameter("@p25", ""));
                command.Parameters.Add(new SQLiteParameter("@p26", ""));
                command.Parameters.Add(new SQLiteParameter("@p27", ""));
                // New rows start with the OFF status. pdfEditNoteColor keeps OFF for rows without
                // a server id and switches to UPDATE once one exists.
                command.Parameters.Add(new SQLiteParameter("@p28", SyncdataStatus.OFF.Value));
                // Every row inserted here has type 'N', which is the type pdfGetNote and
                // pdfGetAllNotes select. The highlight readers select 'H'.
                command.Parameters.Add(new SQLiteParameter("@p29", "N"));
                command.Parameters.Add(new SQLiteParameter("@p30", ""));

                DBManager.Instance.ExecuteQueryCommand(command);
                command.Dispose();
            }
            catch (Exception e1)
            {
                // Any failure while building or executing the insert is written to the console and
                // is not rethrown.
                Console.WriteLine("Message :-57-: " + e1.ToString());
            }
        }

        /// <summary>
        /// Returns the highest noteid in the whole table, across all users and books, as text. On
        /// an empty table max() still returns one row holding NULL, and ToString turns that into
        /// "".
        /// </summary>
        public string pdfGetLastInsertedNoteID()
        {
            string clean_query = "SELECT max(noteid) as id from ioffline_pdf_Notes;";
            DataTable results = new DataTable();
            string id = "";
            results = DBManager.Instance.returnDataTable(clean_query);
            if (results.Rows.Count > 0)
                id = results.Rows[0]["id"].ToString();
            results.Dispose();

            return id;
        }

        /// <summary>
        /// Loads one note by noteid and returns null when nothing matches. With duplicate ids the
        /// last row wins. Empty page text becomes 0 instead of reaching Convert.ToInt64.
        /// </summary>
        public PDFNoteModel pdfGetSingleNote(string id)
        {
            PDFNoteModel results_not = null;
            string clean_query = "select * from ioffline_pdf_notes where noteid='" + EscapeSqlLiteral(id) + "'";
            DataTable results = new DataTable();
            results = DBManager.Instance.returnDataTable(clean_query);
            for (int no_data = 0; no_data < results.Rows.Count; no_data++)
            {
                results_not = new PDFNoteModel()
                {
                    selectedtext = string.IsNullOrEmpty(results.Rows[no_data]["selectedtext"].ToString()) ? "" : results.Rows[no_data]["selectedtext"].ToString(),
                    PageNo = string.IsNullOrEmpty(results.Rows[no_data]["notepagenumber"].ToString()) ? 0 : Convert.ToInt64(results.Rows[no_data]["notepagenumber"].ToString()),
                    NextPageNo = string.IsNullOrEmpty(results.Rows[no_data]["notenextpagenumber"].ToString()) ? string.IsNullOrEmpty(results.Rows[no_data]["notepagenumber"].ToString()) ? 0 : Convert.ToInt64(results.Rows[no_data]["notepagenumber"].ToString()) : Convert.ToInt64(results.Rows[no_data]["notenextpagenumber"].ToString()),
                    note_color = results.Rows[no_data]["notewindowcolor"].ToString(),
                    note_description = results.Rows[no_data]["notedescription"].ToString(),
                    note_id = results.Rows[no_data]["noteid"].ToString(),
                    x1 = results.Rows[no_data]["notexcoordinate"].ToString(),
                    x2 = results.Rows[no_data]["notex2coordinate"].ToString(),
                    y1 = results.Rows[no_data]["noteycoordinate"].ToString(),
                    y2 = results.Rows[no_data]["notey2coordinate"].ToString(),
                    Page2_X1 = results.Rows[no_data]["notepage2xcoordinate"].ToString(),
                    Page2_x2 = results.Rows[no_data]["notepage2x2coordinate"].ToString(),
                    Page2_y1 = results.Rows[no_data]["notepage2ycoordinate"].ToString(),
                    Page2_y2 = results.Rows[no_data]["notepage2y2coordinate"].ToString()
                };

            }
            results.Dispose();
            return results_not;

        }

        /// <summary>
        /// Lists the open book's type 'N' notes whose start page equals pageno, which is written
        /// into the query as a quoted literal ('5' for 5). Only the color, description, id and
        /// first-page coordinates are copied.
        /// </summary>
        public ObservableCollection<PDFNoteModel> pdfGetNote(int pageno)
        {
            ObservableCollection<PDFNoteModel> results_not = new ObservableCollection<PDFNoteModel>();
            string clean_query = "select * from ioffline_pdf_notes where type='N' and userid='" + ReaderViewModel.Instance.Book.user_id + "' and damsid='" + ReaderViewModel.Instance.Book.dams_id + "' and site_id='" + ReaderViewModel.Instance.Book.site_id.ToString() + "' and notepagenumber='" + pageno.ToString() + "'";
            DataTable results = new DataTable();
            results = DBManager.Instance.returnDataTable(clean_query);
            for (int no_data = 0; no_data < results.Rows.Count; no_data++)
            {

                results_not.Add(new PDFNoteModel()
                {
                    note_color = results.Rows[no_data]["notewindowcolor"].ToString(),
                    note_description = results.Rows[no_data]["notedescription"].ToString(),
                    note_id = results.Rows[no_data]["noteid"].ToString(),
                    x1 = results.Rows[no_data]["notexcoordinate"].ToString(),
                    x2 = results.Rows[no_data]["notex2coordinate"].ToString(),
                    y1 = results.Rows[no_data]["noteycoordinate"].ToString(),
                    y2 = results.Rows[no_data]["notey2coordinate"].ToString()
                });

            }
            results.Dispose();
            return results_not;
        }


        /// <summary>
        /// Marks a note deleted without removing it. It stamps modifieddate, sets deleteflag to
        /// "True" (the text of bool.ToString()), and sets dataStatus to DELETE, so pdfGetAllNotes
        /// and pdfGetAllHighlights skip the row while it stays in the table.
        /// </summary>
        public void pdfEditNote(long noteid)
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "update ioffline_pdf_notes set modifieddate='" + DateConversion.Instance.convertDate(DateTime.Now.ToString()).ToString() + "',deleteflag='" + true.ToString() + "', dataStatus='" + SyncdataStatus.DELETE.Value + "' where noteid='" + noteid.ToString() + "';";
            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }
        /// <summary>
        /// Stores where a note continues on a following page: notenextpagenumber and the page-two
        /// rectangle. Null arguments are stored as empty strings, which the readers treat as having
        /// no next page, so they fall back to the start page. dataStatus and modifieddate are left
        /// unchanged.
        /// </summary>
        public void pdfEditNoteRange(long noteid, string x1, string y1, string x2, string y2,string page_no)
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "update ioffline_pdf_notes set notenextpagenumber=@page_no,notepage2x2coordinate=@x2, notepage2y2coordinate =@y2,notepage2xcoordinate=@x1, notepage2ycoordinate =@y1 where noteid='" + noteid.ToString() + "';";
            command.Parameters.Add(new SQLiteParameter("@page_no", page_no ?? ""));
            command.Parameters.Add(new SQLiteParameter("@x2", x2 ?? ""));
            command.Parameters.Add(new SQLiteParameter("@y2", y2 ?? ""));
            command.Parameters.Add(new SQLiteParameter("@x1", x1 ?? ""));
            command.Parameters.Add(new SQLiteParameter("@y1", y1 ?? ""));
            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }
        /// <summary>
        /// Updates the description and color. The current row is read first to choose the status:
        /// an empty or zero servernoteid (pdfAddNote stores "0" for local rows) keeps OFF, and a
        /// non-zero id sets UPDATE. Both values are bound as parameters, and null becomes "".
        /// </summary>
        public void pdfEditNoteColor(string Note, string color_code, long noteid)
        {
            SQLiteCommand command = new SQLiteCommand();
            string clean_query = "select * from ioffline_pdf_notes where noteid='" + noteid.ToString() + "';";
            DataTable results = DBManager.Instance.returnDataTable(clean_query);
            // The short-circuit || catches empty text with its first test, so Convert.ToInt32
            // never runs on "".
            if (results.Rows[0]["servernoteid"].ToString() == "" || Convert.ToInt32(results.Rows[0]["servernoteid"]) == 0)
                command.CommandText = "update ioffline_pdf_notes set modifieddate='" + DateConversion.Instance.convertDate(DateTime.Now.ToString()).ToString() + "',notedescription=@note, notewindowcolor=@color , dataStatus='" + SyncdataStatus.OFF.Value + "'  where noteid='" + noteid.ToString() + "';";
            else
                command.CommandText = "update ioffline_pdf_notes set modifieddate='" + DateConversion.Instance.convertDate(DateTime.Now.ToString()).ToString() + "',notedescription=@note, notewindowcolor=@color , dataStatus='" + SyncdataStatus.UPDATE.Value + "'  where noteid='" + noteid.ToString() + "';";
            command.Parameters.Add(new SQLiteParameter("@note", Note ?? ""));
            command.Parameters.Add(new SQLiteParameter("@color", color_code ?? ""));
            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();

        }
        /// <summary>
        /// Removes the row outright. pdfEditNote, by contrast, only marks it with the DELETE
        /// status.
        /// </summary>
        public void pdfDeleteNote(long noteid)
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "Delete from ioffline_pdf_notes where noteid='" + noteid.ToString() + "';";
            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }
        /// <summary>
        /// Same rule as pdfCheckServerdetails: true only when the row exists and has a non-zero
        /// servernoteid.
        /// </summary>
        public bool pdfcheckNoteServerdetails(long noteid)
        {
            string query1 = "SELECT servernoteid from ioffline_pdf_notes where noteid='" + noteid.ToString() + "';";
            DataTable results = new DataTable();
            results = DBManager.Instance.returnDataTable(query1);
            bool notServerNote = false;
            if (results.Rows.Count > 0)
            {
                if (Convert.ToInt32(results.Rows[0]["servernoteid"]) == 0)
                    notServerNote = false;
                else
                    notServerNote = true;
            }
            results.Dispose();

            return notServerNote;
        }


        /// <summary>
        /// Loads the basic fields of one note by noteid from the first matching row. It copies the
        /// color, description, id and first-page coordinates only.
        /// </summary>
        public PDFNoteModel pdfgetNote(long noteid)
        {

            string query1 = "SELECT * from ioffline_pdf_notes where noteid='" + noteid.ToString() + "';";
            DataTable results = new DataTable();
            results = DBManager.Instance.returnDataTable(query1);
            string notedescription = "";
            if (results.Rows.Count > 0)
                notedescription = results.Rows[0]["notedescription"].ToString();

            PDFNoteModel note = new PDFNoteModel()
            {
                note_color = results.Rows[0]["notewindowcolor"].ToString(),
                note_description = results.Rows[0]["notedescription"].ToString(),
                note_id = results.Rows[0]["noteid"].ToString(),
                x1 = results.Rows[0]["notexcoordinate"].ToString(),
                x2 = results.Rows[0]["notex2coordinate"].ToString(),
                y1 = results.Rows[0]["noteycoordinate"].ToString(),
                y2 = results.Rows[0]["notey2coordinate"].ToString()
            };
            results.Dispose();
            return note;
        }
        /// <summary>
        /// Lists the open book's type 'N' notes that are not marked DELETE, with full page ranges,
        /// dates, server fields and owner identifiers. Each row is read inside a try, so a row that
        /// fails conversion is skipped and the rest still load.
        /// </summary>
        public ObservableCollection<PDFNoteModel> pdfGetAllNotes()
        {
            string query1 = "SELECT * from ioffline_pdf_notes where type='N' and userid='" + ReaderViewModel.Instance.Book.user_id + "' and damsid='" + ReaderViewModel.Instance.Book.dams_id + "' and site_id='" + ReaderViewModel.Instance.Book.site_id.ToString() + "' and dataStatus<>'" + SyncdataStatus.DELETE.Value + "';";
            DataTable results = new DataTable();
            results = DBManager.Instance.returnDataTable(query1);
            ObservableCollection<PDFNoteModel> results_note = new ObservableCollection<PDFNoteModel>();

            for (int no_data = 0; no_data < results.Rows.Count; no_data++)
            {
                try
                {
                    DateTime date_time = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);
                    string note_id = results.Rows[no_data]["noteid"].ToString();
                    string PageNo = results.Rows[no_data]["notepagenumber"].ToString();
                    string NextPageNo = results.Rows[no_data]["notenextpagenumber"].ToString();
                    // Single-page rule: an empty next page becomes the start page.
                    if (NextPageNo == "")
                        NextPageNo = PageNo;
                    string selectedtext = results.Rows[no_data]["selectedtext"].ToString();
                    string serverhighlighttitle = results.Rows[no_data]["servernotetitle"].ToString();
                    string notetitle = results.Rows[no_data]["notetitle"].ToString();
                    string description = results.Rows[no_data]["notedescription"].ToString();
                    string X1 = results.Rows[no_data]["notexcoordinate"].ToString();
                    string X2 = results.Rows[no_data]["notex2coordinate"].ToString();
                    string Y1 = results.Rows[no_data]["noteycoordinate"].ToString();
                    string Y2 = results.Rows[no_data]["notey2coordinate"].ToString();
                    string Page2_X1 = results.Rows[no_data]["notepage2xcoordinate"].ToString();
                    string Page2_X2 = results.Rows[no_data]["notepage2x2coordinate"].ToString();
                    string Page2_Y1 = results.Rows[no_data]["notepage2ycoordinate"].ToString();
                    string Page2_Y2 = results.Rows[no_data]["notepage2y2coordinate"].ToString();
                    string deleteflag = results.Rows[no_data]["deleteflag"].ToString();
                    string flag = results.Rows[no_data]["flag"].ToString();
                    string createddate = results.Rows[no_data]["createddate"].ToString();
                    string modifieddate = results.Rows[no_data]["modifieddate"].ToString();

                    string color_code = "";
                    string underline = "";
                    // notepagewidth and origin decide how an uncolored note's coordinates are
                    // handled further down.
                    string notewidth = results.Rows[no_data]["notepagewidth"].ToString();
                    string note_origin = results.Rows[no_data]["origin"].ToString();
                    if (results.Rows[no_data]["notewindowcolor"].ToString() == ColorCode.underline.Value)
                    {
                        color_code = ColorCode.white.Value;
                        underline = ColorCode.underline.Value;
                    }
                    else
                    {
                        // Empty color: a note with origin OFFLINE and width "0" keeps no color and
                        // has its Y1 measured from the opposite screen edge, and any other
                        // uncolored note gets yellow. The non-short-circuit & evaluates both plain
                        // string comparisons, so the result is the same as with &&.
                        if (results.Rows[no_data]["notewindowcolor"].ToString() == "")
                            if (note_origin == "OFFLINE" & notewidth== "0")
                            {
                                // Example: with a primary screen height of 1080 and a stored Y1 of
                                // "200", the new Y1 is "880". Only Y1 is flipped; Y2 and the
                                // page-two values stay as stored.
                                Y1 = Convert.ToString(SystemParameters.PrimaryScreenHeight - Convert.ToDouble(Y1));
                                color_code = "";
                            }
                            else
                            {
                                color_code = ColorCode.yellow.Value;
                            }
                        else
                            color_code = results.Rows[no_data]["notewindowcolor"].ToString();
                        underline = "";
                    }

                    // Zero is what pdfAddNote stores for local rows. A null or non-numeric value
                    // throws, and the outer catch then skips the row.
                    int serverhighlightid = Convert.ToInt32(results.Rows[no_data]["servernoteid"].ToString());

                    // createddate is converted outside the inner try, so an unparsable date is
                    // caught by the outer catch and the row is skipped silently.
                    date_time = date_time.AddSeconds(Convert.ToDouble(createddate.ToString()));
                    Visibility privacy = Visibility.Collapsed;
                    if (OfflineModel.Instance.privacyEnabled)
                        privacy = Visibility.Visible;
                    else
                        privacy = Visibility.Collapsed;
                    // Inner try: a page number that is not numeric is logged to the console, and
                    // that row is left out of the list.
                    try
                    {
                        results_note.Add(new PDFNoteModel()
                        {
                            note_id = note_id,
                            note_color = color_code,
                            selectedtext = selectedtext,
                            PageNo = Convert.ToInt64(PageNo),
                            NextPageNo = Convert.ToInt64(NextPageNo),
                            Date = date_time.ToString("dd-MM-yyyy"),
                            deleteflag = deleteflag,
                            flag = flag,
                            servernoteid = serverhighlightid,
                            servernotetitle = serverhighlighttitle,
                            privacy = privacy,
                            underline = underline,
                            note_description = description,
                            Origin = note_origin,
                            x1 = X1,
                            x2 = X2,
                            y1 = Y1,
                            y2 = Y2,
                            Page2_X1 = Page2_X1,
                            Page2_x2 = Page2_X2,
                            Page2_y1 = Page2_Y1,
                            Page2_y2 = Page2_Y2,
                            user_id = ReaderViewModel.Instance.Book.user_id,
                            dams_id= ReaderViewModel.Instance.Book.dams_id,
                            site_id= ReaderViewModel.Instance.Book.site_id.ToString()
                        });

                    }
                    catch (Exception e1)
                    {
                        Console.WriteLine("Message :-111-: " + e1.ToString());
                    }
                }
                catch (Exception)
                {
                }

            }
            results.Dispose();

            return results_note;

        }


    }

}
