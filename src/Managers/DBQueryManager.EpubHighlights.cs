/*
 * Reads and writes the local SQLite store for EPUB highlights and notes, and also clears
 * bookmarks, reads book keys and sync times, removes a site at logout, and rebuilds shelf counts.
 * Parameterized reads go through the private QueryTable, which opens a fresh connection per call
 * and returns an empty table rather than throwing; writes go through
 * DBManager.Instance.ExecuteQueryCommand. Most methods return nothing and instead publish their
 * result into singleton view models such as SaveHighlightViewModel, BookShelfViewModel and
 * OfflineModel. Highlight rows are scoped by user id, site id and often dams id, and rows whose
 * deleteflag is 'DOFF' are left out of every reader list. Whether serverhighlightid is zero
 * decides between a hard delete and a 'DOFF' flag, and between the OFF and UPDATE sync status on
 * edits.
 */
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Linq;
using System.Windows;

namespace WinOfflineReader.Managers
{
    public partial class DBQueryManager
    {

        /// <summary>
        /// Removes every EPUB highlight row for the given user, but only for the site in
        /// OfflineModel.Instance.pub_SiteId, so the same user's rows under other sites stay.
        /// </summary>
        public void DeleteAllEpubAnnotations(string uid)
        {
            string selquery2 = "DELETE FROM ioffline_epub_highlight where userid=@userid and site_id=@site_id;";

            System.Data.DataTable EpubHL = new System.Data.DataTable();
            // QueryTable runs the DELETE through a data adapter, so the statement executes but no
            // rows come back. Any SQLite error is swallowed there, so the caller cannot tell a
            // failed delete from one that matched nothing.
            EpubHL = QueryTable(selquery2,
                new SQLiteParameter("@userid", uid),
                new SQLiteParameter("@site_id", OfflineModel.Instance.pub_SiteId));

            EpubHL.Dispose();
        }

        /// <summary>
        /// Same pattern as DeleteAllEpubAnnotations, applied to the PDF bookmark table for this
        /// user and the current pub_SiteId.
        /// </summary>
        public void DeleteAllPdfBookmarks(string uid)
        {
            string selquery2 = "DELETE FROM ioffline_pdf_bookmark where userid=@userid and site_id=@site_id;";

            System.Data.DataTable EpubHL = new System.Data.DataTable();
            EpubHL = QueryTable(selquery2,
                new SQLiteParameter("@userid", uid),
                new SQLiteParameter("@site_id", OfflineModel.Instance.pub_SiteId));

            EpubHL.Dispose();
        }

        /// <summary>
        /// Same pattern again, for the EPUB bookmark table, scoped to the user and the current
        /// pub_SiteId.
        /// </summary>
        public void DeleteAllEpubBookmarks(string uid)
        {
            string selquery2 = "DELETE FROM ioffline_epub_bookmark where userid=@userid and site_id=@site_id;";

            System.Data.DataTable EpubHL = new System.Data.DataTable();
            EpubHL = QueryTable(selquery2,
                new SQLiteParameter("@userid", uid),
                new SQLiteParameter("@site_id", OfflineModel.Instance.pub_SiteId));

            EpubHL.Dispose();
        }

        /// <summary>
        /// Builds highlight models for one user on the current pub_SiteId, skipping 'DOFF' rows.
        /// With isUpdate false it selects rows whose serverhighlightid is '0'. With isUpdate true
        /// it selects rows with a non-zero serverhighlightid whose dataStatus is 'update'. The two
        /// modes therefore never return the same row.
        /// </summary>
        public ObservableCollection<EpubHighlightModel> GetOfflineEpubAnnotations(string userId, bool isUpdate=false)
        {
            string selquery2=null;

            if (!isUpdate)
            {

                 selquery2 = "SELECT * from ioffline_epub_highlight where userid=@userid" +
                      " and site_id=@site_id" +
                      " and serverhighlightid= '0' and deleteflag!= 'DOFF';";
            }
            else
            {
                
                selquery2 = "SELECT * from ioffline_epub_highlight WHERE userid=@userid"
                    +" AND site_id=@site_id"
                    +" AND serverhighlightid!= '0' AND dataStatus = 'update' AND deleteflag!= 'DOFF';";
            }
            System.Data.DataTable EpubHL = new System.Data.DataTable();
            // If the query fails, QueryTable yields an empty table, and the method then returns an
            // empty collection rather than null.
            EpubHL = QueryTable(selquery2,
                new SQLiteParameter("@userid", userId),
                new SQLiteParameter("@site_id", OfflineModel.Instance.pub_SiteId));

            ObservableCollection<EpubHighlightModel> arreyEpubHL = new ObservableCollection<EpubHighlightModel>();

            // Each row is converted inside its own try, so one malformed row is logged and skipped
            // while the rest are still returned.
            for (int i = 0; i < EpubHL.Rows.Count; i++)
            {
                try
                {
                    // Going through ToString means a NULL column becomes "" and Convert.ToInt32
                    // throws FormatException, which drops the row.
                    int hlId = Convert.ToInt32(EpubHL.Rows[i]["highlightId"].ToString());
                    int serverHLId = Convert.ToInt32(EpubHL.Rows[i]["serverhighlightid"].ToString());
                    // These two columns are converted from the raw object, so a DBNull here throws
                    // InvalidCastException and likewise drops the row.
                    int SiteID = Convert.ToInt32(EpubHL.Rows[i]["site_id"]);
                    int hlWordCount = Convert.ToInt32(EpubHL.Rows[i]["highlightwordcount"]);
                    string userID = EpubHL.Rows[i]["userid"].ToString();
                    string dams_id = EpubHL.Rows[i]["damsid"].ToString();
                    string opfId = EpubHL.Rows[i]["opf_id"].ToString();
                    long chapter_number = Convert.ToInt64(EpubHL.Rows[i]["chapter_number"].ToString());
                    // A stored chapter_number of 0 is replaced by asking ePubChapterTitle for the
                    // chapter that owns this opf_id.
                    if (chapter_number == 0)
                        chapter_number = ePubChapterTitle.Instance.getChapterNumber(EpubHL.Rows[i]["opf_id"].ToString());
                    string flag = EpubHL.Rows[i]["flag"].ToString();
                    string typeCl = EpubHL.Rows[i]["type"].ToString();
                    string actHighlight = EpubHL.Rows[i]["act_highlight"].ToString();
                    string hilighttext = EpubHL.Rows[i]["highlightText"].ToString();
                    string hivalue = EpubHL.Rows[i]["highlight_value"].ToString();
                    string created_date = EpubHL.Rows[i]["createddate"].ToString();
                    string noteText = EpubHL.Rows[i]["note_text"].ToString();
                    string modified_date = "";
                    string selectionTitle = EpubHL.Rows[i]["selectionTitle"].ToString();
                    string annotationId = EpubHL.Rows[i]["annotationId"].ToString();
                    // createddate is read as seconds after local midnight on 1 January 1970. For
                    // example, "86400" gives a displaydate of 02-01-1970.
                    DateTime createdOn = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);

                    try
                    {
                        createdOn = createdOn.AddSeconds(Convert.ToDouble(created_date.ToString()));
                    }
                    catch (Exception)
                    {
                        createdOn = createdOn.AddSeconds(Double.Parse("0"));
                    }
                    if (EpubHL.Rows[i]["modifieddate"].ToString() != "")
                    {
                        modified_date = EpubHL.Rows[i]["modifieddate"].ToString();
                    }
                    else
                    {
                        modified_date = "0";
                    }
                    string highlight_color = "";

                    // An empty colour column leaves highlight_color as "". No default colour is
                    // applied at this point.
                    if (EpubHL.Rows[i]["highlight_color"].ToString() != "")
                    {
                        highlight_color = EpubHL.Rows[i]["highlight_color"].ToString();
                    }
                    else
                    {
                        highlight_color = "";
                    }
                    Visibility priacy_vis;
                    // Privacy visibility comes from one global flag, so every model in the list
                    // gets the same value.
                    if (OfflineModel.Instance.privacyEnabled)
                        priacy_vis = Visibility.Visible;
                    else
                        priacy_vis = Visibility.Collapsed;

                    // pageNum receives the opf id, not a number. siteid is parsed from pub_SiteId
                    // with Int64.Parse, so a non-numeric site id throws inside the row try and
                    // every row is dropped.
                    EpubHighlightModel highModel = new EpubHighlightModel()
                    {
                        annotationId = annotationId,
                        acthighlight = actHighlight,
                        createddate = created_date,
                        damsid = dams_id,
                        flag = flag,
                        highlight_color = highlight_color,
                        highlightId = hlId,
                        highlightText = hilighttext,
                        highlightvalue = hivalue,
                        highlightWordCount = hlWordCount,
                        noteDescription = noteText,
                        opfid = opfId,
                        pageNum = opfId,
                        chapter_number = chapter_number,
                        serverSaveHighlightId = serverHLId,
                        siteid = Int64.Parse(OfflineModel.Instance.pub_SiteId),
                        type = typeCl,
                        userid = userID,
                        privacy_visible = priacy_vis,
                        displaydate = createdOn.ToString("dd-MM-yyyy"),
                        selectionTitle= selectionTitle
                    };
                    arreyEpubHL.Add(highModel);
                }
                catch (Exception ex)
                {
                    // The failure is only written to the console. The loop continues with the next
                    // row.
                    Console.WriteLine("Message :-55-: " + ex.ToString());
                }

            }
            return arreyEpubHL;
        }

        /// <summary>
        /// Loads every non-'DOFF' highlight of the book open in ReaderViewModel for that book's
        /// user, dams id and site, and does nothing when no book is open. It publishes the list to
        /// SaveHighlightViewModel.SavehighlightArrColl and then refreshes the current page's list.
        /// An exception anywhere before the assignment leaves both lists untouched, because the
        /// outer catch is empty.
        /// </summary>
        public void epubGetHighlights()
        {
            try
            {
                if (ReaderViewModel.Instance.Book != null)
                {
                    string selquery2 = "SELECT * from ioffline_epub_highlight where userid=@userid" +
                        " and damsid=@damsid" +
                        " and site_id=@site_id" +
                        " and deleteflag!= 'DOFF';";
                    System.Data.DataTable EpubHL = new System.Data.DataTable();
                    EpubHL = QueryTable(selquery2,
                        new SQLiteParameter("@userid", Convert.ToString(ReaderViewModel.Instance.Book.user_id)),
                        new SQLiteParameter("@damsid", Convert.ToString(ReaderViewModel.Instance.Book.dams_id)),
                        new SQLiteParameter("@site_id", ReaderViewModel.Instance.Book.site_id.ToString()));

                    ObservableCollection<EpubHighlightModel> arreyEpubHL = new ObservableCollection<EpubHighlightModel>();

                    for (int i = 0; i < EpubHL.Rows.Count; i++)
                    {
                        try
                        {
                            int hlId = Convert.ToInt32(EpubHL.Rows[i]["highlightId"].ToString());
                            int serverHLId = Convert.ToInt32(EpubHL.Rows[i]["serverhighlightid"].ToString());
                            int SiteID = Convert.ToInt32(EpubHL.Rows[i]["site_id"]);
                            int hlWordCount = Convert.ToInt32(EpubHL.Rows[i]["highlightwordcount"]);
                            string userID = EpubHL.Rows[i]["userid"].ToString();
                            string dams_id = EpubHL.Rows[i]["damsid"].ToString();
                            string opfId = EpubHL.Rows[i]["opf_id"].ToString();
                            long pageNumber = Convert.ToInt64(EpubHL.Rows[i]["chapter_number"].ToString());
                            // Same chapter fallback as in GetOfflineEpubAnnotations: a zero
                            // chapter is looked up from the opf id.
                            if (pageNumber == 0)
                                pageNumber = ePubChapterTitle.Instance.getChapterNumber(EpubHL.Rows[i]["opf_id"].ToString());
                            string flag = EpubHL.Rows[i]["flag"].ToString();
                            string typeCl = EpubHL.Rows[i]["type"].ToString();
                            string actHighlight = EpubHL.Rows[i]["act_highlight"].ToString();
                            string hilighttext = EpubHL.Rows[i]["highlightText"].ToString();
                            string hivalue = EpubHL.Rows[i]["highlight_value"].ToString();
                            string created_date = EpubHL.Rows[i]["createddate"].ToString();
                            string noteText = EpubHL.Rows[i]["note_text"].ToString();
                            string modified_date = "";
                            string selectionTitle = EpubHL.Rows[i]["selectionTitle"].ToString();
                            DateTime createdOn = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);

                            // In Scholar mode createddate is held as date text and parsed as such.
                            // When TryParse fails it sets createdOn to DateTime.MinValue, so
                            // displaydate becomes 01-01-0001.
                            if (OfflineModel.Instance.Scholar)
                            {
                                DateTime.TryParse(created_date, out createdOn);
                            }
                            else
                            {
                                // Outside Scholar mode createddate is epoch seconds, with the same
                                // fall back to 01-01-1970 on bad text.
                                try
                                {
                                    createdOn = createdOn.AddSeconds(Convert.ToDouble(created_date.ToString()));
                                }
                                catch (Exception)
                                {
                                    createdOn = createdOn.AddSeconds(Double.Parse("0"));
                                }
                            }

                            if (EpubHL.Rows[i]["modifieddate"].ToString() != "")
                            {
                                modified_date = EpubHL.Rows[i]["modifieddate"].ToString();
                            }
                            else
                            {
                                modified_date = "0";
                            }
                            string highlight_color = "";

                            if (EpubHL.Rows[i]["highlight_color"].ToString() != "")
                            {
                                highlight_color = EpubHL.Rows[i]["highlight_color"].ToString();
                            }
                            else
                            {
                                highlight_color = "";
                            }
                            Visibility priacy_vis;
                            if (OfflineModel.Instance.privacyEnabled)
                                priacy_vis = Visibility.Visible;
                            else
                                priacy_vis = Visibility.Collapsed;

                            // Unlike GetOfflineEpubAnnotations, siteid comes from the open book
                            // rather than pub_SiteId, and annotationId is not filled.
                            arreyEpubHL.Add(new EpubHighlightModel()
                            {
                                acthighlight = actHighlight,
                                createddate = created_date,
                                damsid = dams_id,
                                flag = flag,
                                highlight_color = highlight_color,
                                highlightId = hlId,
                                highlightText = hilighttext,
                                highlightvalue = hivalue,
                                highlightWordCount = hlWordCount,
                                noteDescription = noteText,
                                opfid = opfId,
                                pageNum = opfId,
                                chapter_number = pageNumber,
                                serverSaveHighlightId = serverHLId,
                                siteid = ReaderViewModel.Instance.Book.site_id,
                                type = typeCl,
                                userid = userID,
                                privacy_visible = priacy_vis,
                                displaydate = createdOn.ToString("dd-MM-yyyy"),
                                selectionTitle= selectionTitle
                            });
                        }
                        catch (Exception)
                        {

                        }

                    }
                    // The whole collection is replaced, not merged, so anything bound to
                    // SavehighlightArrColl sees a new instance.
                    SaveHighlightViewModel.Instance.SavehighlightArrColl = arreyEpubHL;
                    EpubHL.Dispose();
                    // Runs after the full list is published, so the page-level list is always
                    // refreshed from the same database state.
                    epubRetrieveHighlight();
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Publishes into SaveHighlightViewModel.CurrentPageHLArray the highlights on the spine
        /// item at ReaderViewModel.currPageIndex, for the open book's user, dams id and site,
        /// excluding 'DOFF' rows.
        /// </summary>
        public void epubRetrieveHighlight()
        {
            try
            {
                // ElementAt walks the spine in order to the current index. An index past its end
                // throws, and the outer catch then leaves CurrentPageHLArray as it was.
                var opfid = EPUBModel.Instance.Spine.ElementAt(ReaderViewModel.Instance.currPageIndex).Value.ID;
                // The opf_id filter is what narrows the book-wide query of epubGetHighlights down
                // to a single spine item.
                string selquer1 = "SELECT * from ioffline_epub_highlight where opf_id = @opf_id AND userid=@userid and damsid=@damsid and site_id=@site_id AND deleteflag!= 'DOFF' ;";
                System.Data.DataTable retEpubHL = new System.Data.DataTable();
                retEpubHL = QueryTable(selquer1,
                    new SQLiteParameter("@opf_id", Convert.ToString(opfid)),
                    new SQLiteParameter("@userid", Convert.ToString(ReaderViewModel.Instance.Book.user_id)),
                    new SQLiteParameter("@damsid", Convert.ToString(ReaderViewModel.Instance.Book.dams_id)),
                    new SQLiteParameter("@site_id", ReaderViewModel.Instance.Book.site_id.ToString()));


                ObservableCollection<EpubHighlightModel> arrayEpubHL = new ObservableCollection<EpubHighlightModel>();
                if (retEpubHL != null)
                {
                    // No chapter fallback, privacy visibility or displaydate is applied in this
                    // loop. Those properties are not set on these models.
                    for (int i = 0; i < retEpubHL.Rows.Count; i++)
                    {
                        try
                        {

                            int hlId = Convert.ToInt32(retEpubHL.Rows[i]["highlightId"].ToString());
                            int serverHLId = Convert.ToInt32(retEpubHL.Rows[i]["serverhighlightid"].ToString());
                            int SiteID = Convert.ToInt32(retEpubHL.Rows[i]["site_id"]);
                            int hlWordCount = Convert.ToInt32(retEpubHL.Rows[i]["highlightwordcount"]);
                            string userID = retEpubHL.Rows[i]["userid"].ToString();
                            string dams_id = retEpubHL.Rows[i]["damsid"].ToString();
                            string opfId = retEpubHL.Rows[i]["opf_id"].ToString();
                            long pageNumber = Convert.ToInt64(retEpubHL.Rows[i]["chapter_number"].ToString());
                            string flag = retEpubHL.Rows[i]["flag"].ToString();
                            string typeCl = retEpubHL.Rows[i]["type"].ToString();
                            string actHighlight = retEpubHL.Rows[i]["act_highlight"].ToString();
                            string hilighttext = retEpubHL.Rows[i]["highlightText"].ToString();
                            string hivalue = retEpubHL.Rows[i]["highlight_value"].ToString();
                            string created_date = retEpubHL.Rows[i]["createddate"].ToString();
                            string noteText = retEpubHL.Rows[i]["note_text"].ToString();
                            string selectionTitle = retEpubHL.Rows[i]["selectionTitle"].ToString();
                            string modified_date = "";
                            if (retEpubHL.Rows[i]["modifieddate"].ToString() != "")
                            {
                                modified_date = retEpubHL.Rows[i]["modifieddate"].ToString();
                            }
                            else
                            {
                                modified_date = "0";
                            }
                            string highlight_color = "";


                            if (retEpubHL.Rows[i]["highlight_color"].ToString() != "")
                            {
                                highlight_color = retEpubHL.Rows[i]["highlight_color"].ToString();
                            }
                            else
                            {
                                highlight_color = "";
                            }

                            arrayEpubHL.Add(new EpubHighlightModel()
                            {
                                acthighlight = actHighlight,
                                createddate = created_date,
                                damsid = dams_id,
                                flag = flag,
                                highlight_color = highlight_color,
                                highlightId = hlId,
                                highlightText = hilighttext,
                                highlightvalue = hivalue,
                                highlightWordCount = hlWordCount,
                                noteDescription = noteText,
                                opfid = opfId,
                                pageNum = opfId,
                                chapter_number = pageNumber,
                                serverSaveHighlightId = serverHLId,
                                siteid = ReaderViewModel.Instance.Book.site_id,
                                type = typeCl,
                                userid = userID,
                                selectionTitle= selectionTitle
                            });
                        }
                        catch (Exception)
                        {

                        }

                    }
                    retEpubHL.Dispose();
                }

                // Assigned even when no row matched, which clears the page's highlight list.
                SaveHighlightViewModel.Instance.CurrentPageHLArray = arrayEpubHL;
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Loads one highlight by its local highlightid, scoped to the open book's dams id, site
        /// and user, and publishes it as SaveHighlightViewModel.SelectedHLObj. The id is an int, so
        /// it is appended straight into the SQL text.
        /// </summary>
        public void epubRetrieveSelHighlight(int selectedHighlightId)
        {
            string selquer = "SELECT * FROM ioffline_epub_highlight WHERE highlightid="
                + selectedHighlightId.ToString()
                + " AND damsid=@damsid"
                + " AND site_id=@site_id"
                + " AND userid=@userid"
                + ";";
            System.Data.DataTable retEpubHL = new System.Data.DataTable();

            retEpubHL = QueryTable(selquer,
                new SQLiteParameter("@damsid", Convert.ToString(ReaderViewModel.Instance.Book.dams_id)),
                new SQLiteParameter("@site_id", ReaderViewModel.Instance.Book.site_id),
                new SQLiteParameter("@userid", Convert.ToString(ReaderViewModel.Instance.Book.user_id)));


            // Starts from an empty model, so when no row matches, SelectedHLObj becomes a blank
            // model rather than null.
            EpubHighlightModel highlight = new EpubHighlightModel();
            for (int i = 0; i < retEpubHL.Rows.Count; i++)
            {

                // These conversions have no try around them. A NULL or non-numeric id throws out
                // to the caller, and SelectedHLObj is not updated.
                highlight.highlightId = Convert.ToInt32(retEpubHL.Rows[i]["highlightId"].ToString());
                highlight.serverSaveHighlightId = Convert.ToInt32(retEpubHL.Rows[i]["serverhighlightid"].ToString());
                highlight.siteid = Convert.ToInt32(retEpubHL.Rows[i]["site_id"]);
                highlight.highlightWordCount = Convert.ToInt32(retEpubHL.Rows[i]["highlightwordcount"]);
                highlight.userid = retEpubHL.Rows[i]["userid"].ToString();
                highlight.damsid = retEpubHL.Rows[i]["damsid"].ToString();
                highlight.opfid = retEpubHL.Rows[i]["opf_id"].ToString();
                // chapter_number is taken as stored here, with no lookup when it is 0.
                highlight.chapter_number = Convert.ToInt64(retEpubHL.Rows[i]["chapter_number"].ToString());
                highlight.selectionTitle = retEpubHL.Rows[i]["selectionTitle"].ToString();
                highlight.flag = retEpubHL.Rows[i]["flag"].ToString();
                highlight.type = retEpubHL.Rows[i]["type"].ToString();
                highlight.acthighlight = retEpubHL.Rows[i]["act_highlight"].ToString();
                highlight.highlightText = retEpubHL.Rows[i]["highlightText"].ToString();
                highlight.highlightvalue = retEpubHL.Rows[i]["highlight_value"].ToString();
                highlight.createddate = retEpubHL.Rows[i]["createddate"].ToString();
                highlight.noteDescription = retEpubHL.Rows[i]["note_text"].ToString();

                string modified_date = "";
                if (retEpubHL.Rows[i]["modifieddate"].ToString() != "")
                {
                    modified_date = retEpubHL.Rows[i]["modifieddate"].ToString();
                }
                else
                {
                    modified_date = "0";
                }
                string highlight_color = "";


                if (retEpubHL.Rows[i]["highlight_color"].ToString() != "")
                {
                    highlight_color = retEpubHL.Rows[i]["highlight_color"].ToString();
                }
                else
                {
                    highlight_color = "";
                }
                highlight.highlight_color = highlight_color;



                retEpubHL.Dispose();
            }
      

            SaveHighlightViewModel.Instance.SelectedHLObj = highlight;

        }

        /// <summary>
        /// Finds the stored row whose highlight_value, dams id, site and user match the given item,
        /// and publishes a model built from it as SaveHighlightViewModel.SaveHighlightObj. The
        /// item's own highlightId is not consulted. If several rows share the value, the last one
        /// read overwrites the earlier ones in the single model.
        /// </summary>
        public void epubAddNote(EpubHighlightModel item)
        {
            string selquer = "SELECT * FROM ioffline_epub_highlight WHERE highlight_value=@highlight_value"
                + " AND damsid=@damsid"
                + " AND site_id=@site_id"
                + " AND userid=@userid;";
            System.Data.DataTable retEpubHL = new System.Data.DataTable();

            retEpubHL = QueryTable(selquer,
                new SQLiteParameter("@highlight_value", Convert.ToString(item.highlightvalue)),
                new SQLiteParameter("@damsid", Convert.ToString(item.damsid)),
                new SQLiteParameter("@site_id", item.siteid),
                new SQLiteParameter("@userid", Convert.ToString(item.userid)));

            // No match leaves SaveHighlightObj as a fresh, empty model.
            EpubHighlightModel highlight = new EpubHighlightModel();
            for (int i = 0; i < retEpubHL.Rows.Count; i++)
            {

                highlight.highlightId = Convert.ToInt32(retEpubHL.Rows[i]["highlightId"].ToString());
                highlight.serverSaveHighlightId = Convert.ToInt32(retEpubHL.Rows[i]["serverhighlightid"].ToString());
                highlight.siteid = Convert.ToInt32(retEpubHL.Rows[i]["site_id"]);
                highlight.highlightWordCount = Convert.ToInt32(retEpubHL.Rows[i]["highlightwordcount"]);
                highlight.userid = retEpubHL.Rows[i]["userid"].ToString();
                highlight.damsid = retEpubHL.Rows[i]["damsid"].ToString();
                highlight.opfid = retEpubHL.Rows[i]["opf_id"].ToString();
                highlight.chapter_number = Convert.ToInt64(retEpubHL.Rows[i]["chapter_number"].ToString());
                highlight.selectionTitle = retEpubHL.Rows[i]["selectionTitle"].ToString();
                highlight.flag = retEpubHL.Rows[i]["flag"].ToString();
                highlight.type = retEpubHL.Rows[i]["type"].ToString();
                highlight.acthighlight = retEpubHL.Rows[i]["act_highlight"].ToString();
                highlight.highlightText = retEpubHL.Rows[i]["highlightText"].ToString();
                highlight.highlightvalue = retEpubHL.Rows[i]["highlight_value"].ToString();
                highlight.createddate = retEpubHL.Rows[i]["createddate"].ToString();
                highlight.noteDescription = retEpubHL.Rows[i]["note_text"].ToString();

                string modified_date = "";
                if (retEpubHL.Rows[i]["modifieddate"].ToString() != "")
                {
                    modified_date = retEpubHL.Rows[i]["modifieddate"].ToString();
                }
                else
                {
                    modified_date = "0";
                }
                string highlight_color = "";


                // Only a non-empty stored colour is copied. Otherwise the published model carries
                // "".
                if (retEpubHL.Rows[i]["highlight_color"].ToString() != "")
                {
                    highlight_color = retEpubHL.Rows[i]["highlight_color"].ToString();
                }
                else
                {
                    highlight_color = "";
                }
                highlight.highlight_color = highlight_color;
            }

            SaveHighlightViewModel.Instance.SaveHighlightObj = highlight;
            retEpubHL.Dispose();
        }

        /// <summary>
        /// Rewrites the colour and note of one row by highlightId and sets its sync status. A row
        /// with a server id above 0 gets SyncdataStatus.UPDATE and keeps its type. A row without
        /// one also takes the item's type and gets SyncdataStatus.OFF. Any exception is logged and
        /// the row is left unchanged.
        /// </summary>
        public void epubEditNote(EpubHighlightModel item)
        {
            try
            {
                if (OfflineModel.Instance.Scholar)
                {
                    // In Scholar mode modifieddate is not taken from the item; it is the Unix time
                    // of item.createddate parsed as a date. Unparsable createddate text throws
                    // here, so nothing is written.
                    long createdDate = DateConversion.Instance.ConvertToUnixTime(DateTime.Parse(item.createddate));
                    SQLiteCommand command = new SQLiteCommand();
                    if (item.serverSaveHighlightId > 0)
                        command.CommandText = "UPDATE ioffline_epub_highlight SET highlight_color=@highlight_color, note_text=@note_text, modifieddate=" + createdDate.ToString() + ", dataStatus='" + SyncdataStatus.UPDATE.Value + "'  WHERE highlightid =" + item.highlightId.ToString();
                    else
                        command.CommandText = "UPDATE ioffline_epub_highlight SET type=@type,  highlight_color=@highlight_color, note_text=@note_text, modifieddate=" + createdDate.ToString() + ", dataStatus='" + SyncdataStatus.OFF.Value + "'  WHERE highlightid =" + item.highlightId.ToString();
                    // Null type, colour or note are stored as empty strings, never as NULL.
                    command.Parameters.AddWithValue("@type", item.type ?? "");
                    command.Parameters.AddWithValue("@highlight_color", item.highlight_color ?? "");
                    command.Parameters.AddWithValue("@note_text", item.noteDescription ?? "");
                    DBManager.Instance.ExecuteQueryCommand(command);
                    command.Dispose();
                }
                else
                {
                    SQLiteCommand command = new SQLiteCommand();
                    if (item.serverSaveHighlightId > 0)
                        command.CommandText = "UPDATE ioffline_epub_highlight SET highlight_color=@highlight_color, note_text=@note_text, modifieddate=@modifieddate, dataStatus='" + SyncdataStatus.UPDATE.Value + "'  WHERE highlightid =" + item.highlightId.ToString();
                    else
                        command.CommandText = "UPDATE ioffline_epub_highlight SET type=@type,  highlight_color=@highlight_color, note_text=@note_text, modifieddate=@modifieddate, dataStatus='" + SyncdataStatus.OFF.Value + "'  WHERE highlightid =" + item.highlightId.ToString();
                    // Outside Scholar mode the item's own modifieddate is bound as given.
                    command.Parameters.AddWithValue("@modifieddate", item.modifieddate);
                    command.Parameters.AddWithValue("@type", item.type ?? "");
                    command.Parameters.AddWithValue("@highlight_color", item.highlight_color ?? "");
                    command.Parameters.AddWithValue("@note_text", item.noteDescription ?? "");

                    DBManager.Instance.ExecuteQueryCommand(command);
                    command.Dispose();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Message  ::--306--::  " + ex.ToString());
            }
        }

        /// <summary>
        /// Removes one highlight by local id. A row whose serverhighlightid is 0 is deleted
        /// outright. Any other row is kept and flagged 'DOFF', which hides it from every reader
        /// query in this class. If the id matches no row, no command runs.
        /// </summary>
        public void epubDeleteHighlight(int selectedHighlightId)
        {
            SQLiteCommand command = new SQLiteCommand();

            string selHL = "SELECT serverhighlightid FROM ioffline_epub_highlight WHERE highlightid="
                          + selectedHighlightId.ToString();
            System.Data.DataTable retEpubHL = new System.Data.DataTable();

            retEpubHL = DBManager.Instance.returnDataTable(selHL);

            for (int i = 0; i < retEpubHL.Rows.Count; i++)
            {
                // The server id goes through ToString, so a NULL value throws FormatException out
                // of this method before any delete.
                if (Convert.ToInt32(retEpubHL.Rows[i]["serverhighlightid"].ToString()) == 0)
                {
                    Console.WriteLine(retEpubHL.Rows[i]["serverhighlightid"].ToString());
                    command.CommandText = "DELETE FROM ioffline_epub_highlight WHERE highlightid=" + selectedHighlightId.ToString();
                }
                else
                {
                    command.CommandText = "UPDATE ioffline_epub_highlight SET deleteflag='DOFF' WHERE highlightid =" + selectedHighlightId.ToString();
                }

                // The command is executed once per row read. Since highlightid is the lookup key,
                // that is normally a single execution.
                DBManager.Instance.ExecuteQueryCommand(command);
            }

            command.Dispose();
            retEpubHL.Dispose();
        }

        /// <summary>
        /// Changes only the colour and modifieddate of one row by highlightId, using the same rule
        /// as epubEditNote: a server id above 0 marks the row UPDATE, otherwise OFF.
        /// </summary>
        public void epubEditHighlightColor(EpubHighlightModel item)
        {
            SQLiteCommand command = new SQLiteCommand();
            if (item.serverSaveHighlightId > 0)
                command.CommandText = "UPDATE ioffline_epub_highlight SET highlight_color=@highlight_color, modifieddate=@modifieddate,datastatus='" + SyncdataStatus.UPDATE.Value + "' WHERE highlightid =" + item.highlightId.ToString();
            else
                command.CommandText = "UPDATE ioffline_epub_highlight SET highlight_color=@highlight_color, modifieddate=@modifieddate,datastatus='" + SyncdataStatus.OFF.Value + "' WHERE highlightid =" + item.highlightId.ToString();
            command.Parameters.AddWithValue("@highlight_color", Convert.ToString(item.highlight_color));
            command.Parameters.AddWithValue("@modifieddate", item.modifieddate);

            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }

        /// <summary>
        /// idList is pasted verbatim after IN, so it must already be a parenthesised,
        /// comma-separated list such as "(3,7,9)". These rows are always hard-deleted, whatever
        /// their serverhighlightid, unlike epubDeleteHighlight.
        /// </summary>
        public void epubDeleteMultipleHighlights(string idList)
        {
            SQLiteCommand command = new SQLiteCommand();

            command.CommandText = "DELETE FROM ioffline_epub_highlight WHERE highlightid IN " + idList;

            DBManager.Instance.ExecuteQueryCommand(command);

            command.Dispose();

        }


        /// <summary>
        /// Sets OfflineModel.epubhilightColor to the colour of the most recently touched highlight
        /// across the whole table, ignoring user and site.
        /// </summary>
        internal void retrieveEpubHighlightColor()
        {
            SQLiteCommand command = new SQLiteCommand();
            // Two-argument max is SQLite's scalar max, so each row sorts by the later of its
            // created and modified times, with NULLs counted as 0. For example, createddate 100
            // and modifieddate 250 sort as 250. LIMIT 1 means the loop below runs at most once.
            string selHL = "select highlight_color from ioffline_epub_highlight order by max(ifnull(createddate, 0), ifnull(modifieddate, 0)) desc limit 1";
            System.Data.DataTable retEpubHL = new System.Data.DataTable();
            retEpubHL = DBManager.Instance.returnDataTable(selHL);
            if (retEpubHL != null && retEpubHL.Rows.Count > 0)
            {
                for (int i = 0; i < retEpubHL.Rows.Count; i++)
                {
                    // If the newest row's colour is empty, the empty string is stored. The default
                    // colour is not used in that case.
                    OfflineModel.Instance.epubhilightColor = retEpubHL.Rows[i]["highlight_color"].ToString();


                }
                command.Dispose();
                retEpubHL.Dispose();

            }
            else
            {
                // Used only when the table has no rows or the query returned null.
                OfflineModel.Instance.epubhilightColor = "#FFFF55";
            }
        }

        /// <summary>
        /// Returns decryption_key from the first row for the given book, site and user, or "" when
        /// there is no row or the query failed.
        /// </summary>
        public string bsGetBookKey(string dams_id, string site_id, string user_id)
        {
            string selquer = "SELECT decryption_key from ioffline_site_user_book  WHERE dams_id="
                + "@dams_id AND site_id=@site_id AND user_id=@user_id;";
            System.Data.DataTable retKey = new System.Data.DataTable();
            retKey = QueryTable(selquer,
                new SQLiteParameter("@dams_id", dams_id),
                new SQLiteParameter("@site_id", site_id),
                new SQLiteParameter("@user_id", user_id));
            string key = "";
            if (retKey.Rows.Count > 0)
                key = retKey.Rows[0]["decryption_key"].ToString();
            retKey.Dispose();


            return key;

        }

        /// <summary>
        /// Removes a site and its user's local data, driven by the user_id recorded for that site
        /// in ioffline_sites_master. If the site is not found, nothing is deleted.
        /// </summary>
        public void bsLogout(string site_id, string user_type)
        {
            // Spins until OfflineModel.databaseLock is false before any table is touched.
            while (OfflineModel.Instance.databaseLock) { }

            SQLiteCommand command = new SQLiteCommand();

            string selquer = "SELECT user_id FROM ioffline_sites_master where site_id=@site_id";
            System.Data.DataTable retUserId = new System.Data.DataTable();
            retUserId = QueryTable(selquer, new SQLiteParameter("@site_id", site_id));
            if (retUserId.Rows.Count > 0)
            {
                // The parameters are bound once and shared by every statement below. Only
                // CommandText changes between executions.
                command.Parameters.AddWithValue("@site_id", site_id);
                // Only the first matching row's user_id is used, even if several rows exist for
                // the site.
                command.Parameters.AddWithValue("@user_id", retUserId.Rows[0]["user_id"].ToString());

                command.CommandText = "delete from ioffline_sites_master where site_id = @site_id;";
                DBManager.Instance.ExecuteQueryCommand(command);

                command.CommandText = "delete from ioffline_site_user_book where site_id = @site_id and user_id = @user_id;";
                DBManager.Instance.ExecuteQueryCommand(command);

                command.CommandText = "delete from ioffline_book where site_id = @site_id;";
                DBManager.Instance.ExecuteQueryCommand(command);

                // The ioffline_user, addshelf_books and ePubMedia deletes are keyed by user_id
                // alone, so they clear that user's rows for every site, not just this one.
                command.CommandText = "delete from ioffline_user where user_id = @user_id;";
                DBManager.Instance.ExecuteQueryCommand(command);

                command.CommandText = "delete from addshelf_books where user_id = @user_id;";
                DBManager.Instance.ExecuteQueryCommand(command);

                command.CommandText = "delete from ePubMedia where user_id = @user_id;";
                DBManager.Instance.ExecuteQueryCommand(command);

                command.CommandText = "delete from ioffline_CopyStatus where site_id = @site_id and user_id = @user_id;";
                DBManager.Instance.ExecuteQueryCommand(command);

                command.Dispose();

            }
        }

        /// <summary>
        /// Rebuilds BookShelfViewModel.AddShelfColl from the addshelf table. For each shelf it runs
        /// two count queries, one on duplicateShelf and one on addshelf_books.
        /// </summary>
        public void bsShelfUpdate()
        {
            string selquer = "SELECT shelf_id, shelf_title from addshelf;";
            System.Data.DataTable retShlf = new System.Data.DataTable();

            retShlf = DBManager.Instance.returnDataTable(selquer);

            ObservableCollection<AddShlefModel> objShelf = new ObservableCollection<AddShlefModel>();

            for (int i = 0; i < retShlf.Rows.Count; i++)
            {
                int AddShelfId = Convert.ToInt32(retShlf.Rows[i]["shelf_id"]);
                string AddShelfTitle = retShlf.Rows[i]["shelf_title"].ToString();
                // The shelf id is an int converted from the row, so it is quoted into the SQL as
                // text.
                selquer = "select count(*) as DCount from duplicateShelf where shelf_id='" + AddShelfId.ToString() + "'";
                System.Data.DataTable retDCount = new System.Data.DataTable();

                retDCount = DBManager.Instance.returnDataTable(selquer);
                int dcount = 0;
                if (retDCount.Rows.Count > 0)
                    dcount = Convert.ToInt32(retDCount.Rows[0]["DCount"]);
                retDCount.Clear();

                selquer = "select count(*) as BCount from addshelf_books where shelf_id='" + AddShelfId.ToString() + "'";
                retDCount = DBManager.Instance.returnDataTable(selquer);
                int bcount = 0;
                if (retDCount.Rows.Count > 0)
                    bcount = Convert.ToInt32(retDCount.Rows[0]["BCount"]);

                // The book count is pre-formatted for display. For example, 4 rows in
                // addshelf_books give "(4)", and no rows give "(0)".
                objShelf.Add(new AddShlefModel()
                {
                    AddShelfTitle = AddShelfTitle,
                    AddShelfBookCount = "(" + bcount.ToString() + ")",
                    AddShelfId = AddShelfId,
                    DuplicateCount = dcount
                });

                retDCount.Dispose();
            }

            retShlf.Dispose();

            // The collection is replaced wholesale once every shelf has been counted.
            BookShelfViewModel.Instance.AddShelfColl = objShelf;
        }

        /// <summary>
        /// Adds one to read_count for a book. It reads the first row for the dams id and writes the
        /// new value to every row with that dams id. For example, a stored 2 becomes 3.
        /// </summary>
        public void bsReadCount(string dams_id)
        {
            try
            {
                SQLiteCommand command = new SQLiteCommand();

                string sqry = "SELECT read_count FROM ioffline_site_user_book where dams_id=@dams_id;";
                System.Data.DataTable Read_Count = QueryTable(sqry, new SQLiteParameter("@dams_id", dams_id));
                // A NULL column arrives as DBNull, not null, so it becomes "" and Convert.ToInt16
                // throws. A missing row makes Rows[0] throw as well. In both cases the empty catch
                // leaves the count unchanged.
                int readcount = Convert.ToInt16(Read_Count.Rows[0]["read_count"] == null ? "0" : Read_Count.Rows[0]["read_count"].ToString()) + 1;
                command.CommandText = "update ioffline_site_user_book set read_count=" + readcount.ToString()
                    + " where dams_id=@dams_id";
                command.Parameters.AddWithValue("@dams_id", dams_id);

                DBManager.Instance.ExecuteQueryCommand(command);

                command.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns server_sync_time of the first row for the user and site, or "" when no row is
        /// found or the query fails. It opens and closes its own connection rather than using
        /// QueryTable.
        /// </summary>
        public string getLastServerSynctime(string user_id, string site_id)
        {
            DBManager dBManager = new DBManager();
            SQLiteConnection conn = dBManager.Openconn();
            System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand();
            cmd.Connection = conn;
            string SqlString = "SELECT server_sync_time from ioffline_sites_master where user_id=@user_id and site_id=@site_id;";
            cmd.Parameters.AddWithValue("@user_id", user_id);
            cmd.Parameters.AddWithValue("@site_id", site_id);


            System.Data.DataTable serverSyntime = new System.Data.DataTable();
            try
            {
                cmd.CommandText = SqlString;
                SQLiteDataAdapter theAdapter = new SQLiteDataAdapter(cmd);
                // Fill errors are swallowed, which leaves the table empty, so the method falls
                // through to returning "".
                theAdapter.Fill(serverSyntime);
            }
            catch (Exception) { }
            string lastServerSynctime;
            if (serverSyntime.Rows.Count == 0)
                lastServerSynctime = "";
            else
                lastServerSynctime = serverSyntime.Rows[0]["server_sync_time"].ToString();

            // Clean up.
            serverSyntime.Dispose();
            cmd.Dispose();
            conn.Close();
            conn.Dispose();

            return lastServerSynctime;
        }

        /// <summary>
        /// Shared read helper. Each call creates a DBManager, opens a new connection, binds the
        /// given parameters by name, and fills a DataTable through a data adapter. All exceptions
        /// are swallowed, so callers always get a non-null table, which is empty on failure, and
        /// cannot tell an error from a query that matched nothing.
        /// </summary>
        private System.Data.DataTable QueryTable(string sql, params SQLiteParameter[] parameters)
        {
            System.Data.DataTable table = new System.Data.DataTable();
            DBManager dBManager = new DBManager();
            SQLiteConnection conn = dBManager.Openconn();
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddRange(parameters);
                    using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
                    {
                        adapter.Fill(table);
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                // The connection is closed in finally, so it is released even when the query
                // fails. The filled table does not depend on it afterwards.
                conn.Close();
                conn.Dispose();
            }
            return table;
        }
    }
}
