/*
 * Prepares the reader for the book being opened. execute marks it as last read, turns the site's
 * configuration row into the feature flags held by OfflineModel, and then either loads the stored
 * copy configuration, when the publisher name matches the zalleNor_Reader resource, or updates
 * copy status. Both copy steps read flags that getSiteConfig has just written, so that call has to
 * come first. No completion or error event is raised.
 */
using System;
using System.Data;
using System.Windows;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Managers;
using System.Windows.Forms.Design;
using WinOfflineReader.Model;
using WinOfflineReader.Services;
using WinOfflineReader.Utils;
using Newtonsoft.Json;
using WinOfflineReader.Json;
using Newtonsoft.Json.Linq;
using WinOfflineReader.Enum;
using WinOfflineReader.Properties;

namespace WinOfflineReader.Commands
{
    class ReadingNowCommand : AbstractCommand
    {
        public long site_ID;
        public long dams_id;
        public string user_id = "";
        public ReadingNowCommand()
        {
        }
        public override void execute()
        {

            DBQueryManager.Instance.bsUpdateLastRead(dams_id, site_ID);

            getSiteConfig();
            if(OfflineModel.Instance.pub_Name == Resources.zalleNor_Reader)
            {
                geteLibroCopyConfig();
            } else
            {
                GetCopyStatus();
            }             
        }
        public void geteLibroCopyConfig()
        {
            // Only the first row is read; copyEnabled is parsed with Convert.ToBoolean, so it must
            // be "True" or "False" text, unlike the "on" values read by convertVal.
            DataTable dt = DBQueryManager.Instance.getCopyConfiguration( site_ID,  user_id,  dams_id);
            if (dt != null && dt.Rows.Count > 0)
            {
                OfflineModel.Instance.copyFeautureEnabled = Convert.ToBoolean(dt.Rows[0]["copyEnabled"].ToString());
                OfflineModel.Instance.copyLimit = Convert.ToInt64(dt.Rows[0]["copyLimit"].ToString());
                // The stored currentCopy is used only when copying is on with a positive limit;
                // enabled with a limit of 0 gives a copy length of 0.
                if (OfflineModel.Instance.copyFeautureEnabled && OfflineModel.Instance.copyLimit > 0)
                {
                    OfflineModel.Instance.copyTextLength = Convert.ToInt64(dt.Rows[0]["currentCopy"].ToString());
                }
                else
                {
                    OfflineModel.Instance.copyTextLength = 0;
                }
            }
        }
        private void getSiteConfig()
        {
            DataTable dt = DBQueryManager.Instance.getSiteConfiguration(site_ID,user_id);
            if (dt != null && dt.Rows.Count > 0)
            {
                // Normal and institutional-user accounts take each flag from its column;
                // copyTextLength must be integer text for Convert.ToInt64.
                if(dt.Rows[0]["usertype"].ToString() == AccountType.NORMAL.Value || dt.Rows[0]["usertype"].ToString() == AccountType.INSTITUTIONAL_USER.Value)
                {
                    Console.WriteLine("Note ::" + dt.Rows[0]["note_enabled"].ToString());
                    OfflineModel.Instance.bookmarkFeautureEnabled = convertVal(dt.Rows[0]["bookmarks_enabled"].ToString());
                    OfflineModel.Instance.highlightFeautureEnabled = convertVal(dt.Rows[0]["highlight_enabled"].ToString());
                    OfflineModel.Instance.noteFeautureEnabled = convertVal(dt.Rows[0]["note_enabled"].ToString());
                    OfflineModel.Instance.copyFeautureEnabled =convertVal(dt.Rows[0]["copyText_enabled"].ToString());
                    OfflineModel.Instance.printFeautureEnabled = convertVal(dt.Rows[0]["print_enabled"].ToString());
                    OfflineModel.Instance.copyLimit = Convert.ToInt64(dt.Rows[0]["copyTextLength"].ToString());
                }
                else if(dt.Rows[0]["usertype"].ToString() == AccountType.INSTITUTIONAL.Value)
                {
                    // Institutional accounts get every feature off and a copy limit of 0.
                    OfflineModel.Instance.bookmarkFeautureEnabled = false;
                    OfflineModel.Instance.highlightFeautureEnabled = false;
                    OfflineModel.Instance.noteFeautureEnabled = false;
                    OfflineModel.Instance.printFeautureEnabled = false;
                    OfflineModel.Instance.copyFeautureEnabled = false;
                    OfflineModel.Instance.copyLimit = 0;
                }
                else
                {
                    // Any other user type turns every feature off but leaves copyLimit as it was.
                    OfflineModel.Instance.bookmarkFeautureEnabled = false;
                    OfflineModel.Instance.highlightFeautureEnabled = false;
                    OfflineModel.Instance.noteFeautureEnabled = false;
                    OfflineModel.Instance.copyFeautureEnabled =false;
                    OfflineModel.Instance.printFeautureEnabled = false;
                }
            }
            else if (((OfflineModel.Instance.publisher_branding == Resources.CYLATIX_Reader) || (OfflineModel.Instance.publisher_branding == Resources.TALVOVEX_ValviRen)) && BookShelfViewModel.Instance.Accounts[0].usertype == AccountType.INSTITUTIONAL_USER.Value )
            {
                // Reached only when there is no configuration row: for the CYLATIX or TALVOVEX
                // brandings with the first account an institutional user, bookmarks, highlights
                // and notes are on and printing is off. Accounts must hold at least one entry for
                // this check.
                OfflineModel.Instance.bookmarkFeautureEnabled = true;
                OfflineModel.Instance.highlightFeautureEnabled = true;
                OfflineModel.Instance.noteFeautureEnabled = true;
                if(dt !=null && dt.Rows.Count > 0)
                {
                    OfflineModel.Instance.copyFeautureEnabled = convertVal(dt.Rows[0]["copyText_enabled"].ToString());
                }
                else
                {
                    OfflineModel.Instance.copyFeautureEnabled = false;
                }
                OfflineModel.Instance.printFeautureEnabled = false;
            }
            else
            {
                // With no row and any other branding or account type, every feature is off.
                OfflineModel.Instance.bookmarkFeautureEnabled = false;
                OfflineModel.Instance.highlightFeautureEnabled = false;
                OfflineModel.Instance.noteFeautureEnabled = false;
                OfflineModel.Instance.copyFeautureEnabled = false;
                OfflineModel.Instance.printFeautureEnabled = false;
            }
        }
        /// <summary>
        /// Only the exact strings "on" and "ON" give true; "On", "off" or empty text give false.
        /// </summary>
        internal bool convertVal(string str)
        {
            bool flag = false;
            if (str == "on" || str == "ON")
            {
                flag = true;
            }
            return flag;
        }
        private void GetCopyStatus()
        {
            // Nothing is written unless copying was enabled by the steps above.
            if (OfflineModel.Instance.copyFeautureEnabled)
            {
                DBQueryManager.Instance.UpdateCopyStatus(dams_id, site_ID, user_id);
            }
        }
       }
}
