/*
 * Shows a citation for the open book in MLA, APA or Chicago style, along with a link to the book,
 * and lets the user copy either one. loadCitation builds both texts from ReaderViewModel's current
 * book and the style stored in citation. The style tabs and the visibility handler call it again,
 * so the text is refreshed each time the view appears or the style changes. Copy_Click puts the
 * chosen text on the clipboard and then records an insight event for the current style through
 * ScholarInsightCommand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for citationView.xaml
    /// </summary>
    public partial class citationView : UserControl
    {
        /// <summary>
        /// The style to render. MLA is the default, and the constructor highlights the MLA tab to
        /// match.
        /// </summary>
        private string citation = "MLA";
        private string citation_url = string.Empty;

        public citationView()
        {
            InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // The designer check keeps the singletons from being used while the control is
                // shown in a design tool.
                MLA.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
                if(ReaderViewModel.Instance.Book.fileformat==BookType.EPUB.Value)
                {
                    // For EPUB books, all merged dictionaries are replaced with the one from
                    // ePubResourceChecking.
                    ResourceDictionary rd = ePubResourceChecking.Instance.getResource();
                    this.Resources.MergedDictionaries.Clear();
                    this.Resources.MergedDictionaries.Add(rd);
                }
            }
            // When the highlight feature is disabled, both copy buttons get a 40-unit right
            // margin.
            if (!OfflineModel.Instance.highlightFeautureEnabled)
            {
                citeCopyBtn.Margin = new Thickness(0, 0, 40, 0);
                LinkCopyBtn.Margin = new Thickness(0, 0, 40, 0);
            }
        }

        /// <summary>
        /// Does nothing if no book is open.
        /// </summary>
        public void loadCitation()
        {
                BSBookModel BK = ReaderViewModel.Instance.Book;
                if (BK != null)
                {
                    // published_date is treated as seconds since 1 January 1970 in local time. For
                    // example, 86400 becomes 02-01-1970 in the MLA format.
                    System.DateTime convertedToDate = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local).AddSeconds(Convert.ToDouble(BK.published_date.ToString()));
                    // This local variable shadows the field of the same name, and only the local
                    // value is used below.
                    string citation_url = string.Empty;
                    string product_url = BK.product_url;
                    // The reader link comes from product_url with every "product" replaced, so
                    // ".../product/42" becomes ".../epubreader/42" for EPUB. For any other format
                    // the link stays empty.
                    if (BK.fileformat == "epub")
                        citation_url = product_url.Replace("product", "epubreader");
                    else if (BK.fileformat == "pdf")
                        citation_url = product_url.Replace("product", "pdfreader");

                    switch (citation)
                    {
                        case "APA":
                            // APA joins the parts that are present with "." and no space, then
                            // appends the link after a space. For example, author A, date 2020,
                            // title T and publisher P give "A.(2020).T.P link".
                            List<String> APACitationIList=new List<string>();

                            if(!String.IsNullOrEmpty(BK.author_name))
                            {
                                APACitationIList.Add(BK.author_name.ToString());
                            }
                            if (!String.IsNullOrEmpty(BK.published_date_str))
                            {
                                APACitationIList.Add("(" + BK.published_date_str + ")");
                            }
                            if(!String.IsNullOrEmpty(BK.title))
                            {
                                APACitationIList.Add(BK.title.ToString());
                            }
                            // The publisher name comes from the first entry in Accounts with the
                            // book's site_id, not from the book itself.
                            APACitationIList.Add(BookShelfViewModel.Instance.Accounts.Where(X => X.site_id == BK.site_id).Select(X => X.publishername.ToString()).FirstOrDefault());
                            Console.WriteLine("Publisher name ::" + BookShelfViewModel.Instance.AccountsNor.Where(X => X.site_id == BK.site_id).Select(X => X.publishername.ToString()).FirstOrDefault());
                            StringBuilder builder = new StringBuilder();
                            for (int i = 0; i < APACitationIList.Count; i++)
                            {
                                builder.Append(APACitationIList[i].ToString());
                                if(!(i==(APACitationIList.Count-1)))
                                {
                                    builder.Append(".");
                                }
                            }

                                txtContent.Text = builder.ToString() + " "+ citation_url; 

                            break;
                        case "MLA":

                            // A published_date of 0 means no date is known, so the date part is
                            // left out.
                            if (BK.published_date != 0)
                                txtContent.Text = BK.author_name + ". " + BK.title + ". " + BK.publishername + ". " + "1. " + BK.fileformat + ". " + convertedToDate.ToString("dd-MM-yyyy") + ". " + citation_url;
                            else
                                txtContent.Text = BK.author_name + ". " + BK.title + ". " + BK.publishername + ". " + "1. " + BK.fileformat + ". " + citation_url;

                            break;
                        case "Chicago":
                            // Chicago uses only the year of the converted date, and with no date
                            // it keeps an empty slot after the comma.
                            if (BK.published_date != 0)
                                txtContent.Text = BK.author_name + ", " + BK.title + ". "+"(" + BK.publishername + "," + convertedToDate.Year.ToString() + ")." + "1." + citation_url;
                            else
                                txtContent.Text = BK.author_name + ", " + BK.title + ". " + "(" + BK.publishername + ",)." + "1." + citation_url;
                            break;
                    }
                    // In Scholar mode, the link box shows a fixed resource string and no page
                    // number is added. Otherwise it shows the reader link.
                    if (OfflineModel.Instance.Scholar)
                        txtLink.Text =  Properties.Resources.Ixbetor_Site.ToString();
                    else
                    {
                        txtLink.Text = citation_url;
                        addPageNumber();
                    }
                }
        }

        /// <summary>
        /// The style is reloaded before the tab colours change. The selected tab is always #0F5DD5,
        /// and the other tabs are grey, orange or white for the Normal, Sepia or Night mode. Any
        /// other mode leaves the colours as they were.
        /// </summary>
        private void MLA_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            citation = "MLA";
            loadCitation();
            if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
            {
                MLA.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
                APA.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
                Chicago.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
                
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
            {
                MLA.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
                APA.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
                Chicago.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
                
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
            {
                MLA.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
                APA.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                Chicago.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
            }
        }

        /// <summary>
        /// Same pattern as the MLA handler, with APA selected.
        /// </summary>
        private void APA_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            citation = "APA";
            loadCitation();
            if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
            {
                APA.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
                MLA.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
                Chicago.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
                
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
            {
                APA.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
                MLA.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
                Chicago.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
            {
                APA.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
                MLA.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                Chicago.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));


            }

        }

        /// <summary>
        /// Same pattern as the MLA handler, with Chicago selected.
        /// </summary>
        private void Chicago_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            citation = "Chicago";
            loadCitation();
            if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
            {
                Chicago.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
                MLA.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
                APA.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
            {
                Chicago.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
                MLA.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
                APA.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
            {
                Chicago.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
                MLA.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                APA.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
            }
        }

        /// <summary>
        /// Tag "1" copies the citation and tag "2" copies the link. Either way, the insight
        /// recorded is for the current style.
        /// </summary>
        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn.Tag.ToString() == "1")
                Clipboard.SetText(txtContent.Text);
            else if (btn.Tag.ToString() == "2")
                Clipboard.SetText(txtLink.Text);
            if(citation=="APA")
            {
                CitiationCopiedInsight(ScholarInsightType.APACITATION);
            }
            else if(citation=="MLA")
            {
                CitiationCopiedInsight(ScholarInsightType.MLACITATION);
            }
            else if(citation=="Chicago")
            {
                CitiationCopiedInsight(ScholarInsightType.CHICAGOCITATION);

            }
                 
        }

        /// <summary>
        /// Fills a ScholarInsightModel from the open book, the matching entry in BooksViewModel and
        /// global settings, then passes it to SetOfflineInsight.
        /// </summary>
        private void CitiationCopiedInsight(ScholarInsightType scholarInsightType)
        {
            Console.WriteLine("Ixbetor CCR5 Events :::" + scholarInsightType.Value.ToString());
            var ScholarInsightDataModel = new ScholarInsightModel();
            ScholarInsightDataModel.DamsId = ReaderViewModel.Instance.Book.dams_id;
            ScholarInsightDataModel.UserId = ReaderViewModel.Instance.Book.user_id;
            ScholarInsightDataModel.SiteId = ReaderViewModel.Instance.Book.site_id;
            ScholarInsightDataModel.FileFormat = ReaderViewModel.Instance.Book.fileformat;
            ScholarInsightDataModel.Event_type = scholarInsightType.Value;
            ScholarInsightDataModel.EventTime = DateConversion.Instance.Millis;
            // The shelf entry is matched on dams_id, compared as a string, and on site_id. Its
            // ISBN13, publish date string and institution come from that entry.
            var bookModel = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
            string isbn = "";
            // isbn starts empty, so this branch always runs and the ISBN13 from the shelf entry is
            // used.
            if (isbn == "0" || string.IsNullOrEmpty(isbn))
                isbn = bookModel.ISBN13.ToString();
            ScholarInsightDataModel.Isbn = isbn;
            ScholarInsightDataModel.TenantId = OfflineModel.Instance.TenantId;
            ScholarInsightDataModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            ScholarInsightDataModel.PublishDate = bookModel.published_date_str;
            ScholarInsightDataModel.InstitutionId = bookModel.institution_id;
            // The user type always comes from the first account in Accounts.
            ScholarInsightDataModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
            ScholarInsightDataModel.ChapterTitle = ReaderViewModel.Instance.Book.title;
            ScholarInsightDataModel.SectitonTitle = ReaderViewModel.Instance.Book.title;
            ScholarInsightDataModel.PageNumber = "0";
            ScholarInsightDataModel.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            ScholarInsightDataModel.SearchKeyword = "";
            ScholarInsightDataModel.AppUUID = ReaderViewModel.Instance.encryptKey;
            ScholarInsightDataModel.SessionID = OfflineModel.Instance.SessionId;
            ScholarInsightDataModel.ChapterCount = "0";
            var scholarInsightCommand = new ScholarInsightCommand();
            scholarInsightCommand.DataModel = ScholarInsightDataModel;
            scholarInsightCommand.SetOfflineInsight(ScholarInsightDataModel);
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reloading on show keeps the text in step with the current book and page.
            if (this.IsVisible)
            {
                loadCitation();
            }
        }

        /// <summary>
        /// For PDF books only, appends "/?pno=" and the current page to both texts. For example,
        /// page 12 turns "link" into "link/?pno=12".
        /// </summary>
        private void addPageNumber()
        {
            if(ReaderViewModel.Instance.Book.fileformat=="pdf")
            {
                string txtcont = txtContent.Text;
                string txtli=txtLink.Text;
                txtContent.Text = "";
                txtLink.Text = "";
                txtContent.Text = txtContent.Text + txtcont + "/?pno="+ReaderViewModel.Instance.currentPageNumber;
                txtLink.Text = txtLink.Text + txtli + "/?pno=" + ReaderViewModel.Instance.currentPageNumber;
            }
        }
    }
}
