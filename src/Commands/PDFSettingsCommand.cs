/*
 * Reads and writes the PDF reader's stored settings through DBQueryManager. A caller sets action
 * to one PDFSettingsEvent value plus the field that event uses (brightness, pdfView, coverView or
 * pageview) and calls execute; an unmatched action does nothing, and for GETSETTINGS the result is
 * left in settingsItems.
 */
using System;
using System.Collections.ObjectModel;
using WinOfflineReader.Model;
using WinOfflineReader.Managers;

namespace WinOfflineReader.Commands
{
    class PDFSettingsCommand
    {
        public string userid, damsid;
        public long site_id;
        /// <summary>
        /// Starts at the BrightnessLevel default, so UPDATEBRIGHTNESS without setting it stores
        /// that default.
        /// </summary>
        public int brightness = Enum.BrightnessLevel.DefaultBrigthtness.Value;
        public string pageview;
        public string pdfView="";
        public string coverView;
        public string action = "";
        public ObservableCollection<PdfSettings> settingsItems = new ObservableCollection<PdfSettings>();
        public PDFSettingsCommand()
        {

        }
        public void execute()
        {
            if (action == Enum.PDFSettingsEvent.GETSETTINGS.Value)
            {
                getSettings();
            }
            else if (action == Enum.PDFSettingsEvent.ADDSETTINGS.Value)
            {
                addCommand();
            }
            else if (action == Enum.PDFSettingsEvent.UPDATEBRIGHTNESS.Value)
            {
                updateBrightness();
            }
            else if (action == Enum.PDFSettingsEvent.UPDATEVIEW.Value)
            {
                updateViewPage();
            }
            else if (action == Enum.PDFSettingsEvent.UPDATECOVER.Value)
            {
                updateCoverView();
            }
            else if (action == Enum.PDFSettingsEvent.UPDATEPAGEVIEW.Value)
            {
                updatePageView();
            }
        }
        private void addCommand()
        {
            DBQueryManager.Instance.pdfAddSettings();
        }
        private void updateBrightness()
        {
              DBQueryManager.Instance.pdfUpdateBrightness(brightness);
        }
        private void updateViewPage()
        {
            DBQueryManager.Instance.pdfUpdateViewPage(pdfView);

        }
        private void updateCoverView()
        {
            DBQueryManager.Instance.pdfUpdateCoverView(coverView);
        }
        private void updatePageView()
        {
            DBQueryManager.Instance.pdfupdatePageView(pageview);
        }
        private void getSettings()
        {
            // Clear empties the collection the field held before, which any caller still holding
            // it will see; the field is then replaced by the collection the query returns, so read
            // settingsItems again after execute.
            settingsItems.Clear();
            settingsItems= DBQueryManager.Instance.pdfGetSettings();
        }
    }
}
