/*
 * Loads a list of publisher accounts. getPublisherListXml runs a PublisherListCommand, and when
 * the command completes, parseXML reads publisherList.xml from the application base directory. It
 * turns each account element into a SiteDetails and appends it to sitePubDetails, then raises
 * LoadDynamicButtonEvent so listeners can read the list through siteDetailsData or the public
 * field. The command's error path only logs, and a failed file load returns early, so listeners
 * get no signal on failure. The list is never cleared, so each parse adds to what earlier parses
 * left.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml;

using WinOfflineReader.Commands;
using WinOfflineReader.View;

namespace WinOfflineReader.Model
{
    class BSGetBooksPublisherDetailsModel
    {
        private XmlDocument xmlDoc;
        public List<SiteDetails> sitePubDetails = new List<SiteDetails>();
        private string publisterListXmlPath = AppDomain.CurrentDomain.BaseDirectory + "publisherList.xml";
        public BSGetBooksPublisherDetailsModel()
        {
        }
        public void getPublisherListXml()
        {
            PublisherListCommand publicherListCom = new PublisherListCommand();
            publicherListCom.CompleteEvent += new AbstractCommand.Complete(publicherListCom_CompleteEvent);
            publicherListCom.ErrorEvent += new AbstractCommand.Error(publicherListCom_ErrorEvent);
            publicherListCom.execute();
        }
        private void publicherListCom_ErrorEvent(string msg)
        {
            Console.WriteLine("publicherListCom_ErrorEvent");
        }
        void publicherListCom_CompleteEvent(object sender, EventArgs e)
        {
            Console.WriteLine("publicherListCom_CompleteEvent");
            // An empty search string means no filtering, so the completion path keeps every
            // account that passes the name and portal check.
            parseXML("");
        }
        public void parseXML(string Search)
        {
            xmlDoc = new XmlDocument();
            try
            {
                Console.WriteLine(publisterListXmlPath);
                xmlDoc.Load(publisterListXmlPath);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error Loading XML file" + e.Message);
                return;
            }
            // The absolute path reads only account elements directly under a root element named
            // accounts.
            XmlNodeList nodes = xmlDoc.DocumentElement.SelectNodes("/accounts/account");
            Console.WriteLine("Nodes: " + nodes?.ToString());
            foreach (XmlNode node in nodes)
            {
                SiteDetails siteDetailsData = new SiteDetails();
                siteDetailsData.accountId = nodeExist(node.SelectSingleNode("accountId"));
                siteDetailsData.accountName = nodeExist(node.SelectSingleNode("accountName"));
                siteDetailsData.description = nodeExist(node.SelectSingleNode("description"));
                // A missing logoUrl element, or one whose text is exactly no_value, falls back to
                // the packaged e-pub icon, so logoUrl never keeps the no_value marker.
                if (node.SelectSingleNode("logoUrl") == null || nodeExist(node.SelectSingleNode("logoUrl")) == "no_value")
                {
                    siteDetailsData.logoUrl = "pack://application:,,,/Images/e-pub_icon.png";
                }
                else
                {
                    siteDetailsData.logoUrl = nodeExist(node.SelectSingleNode("logoUrl"));
                }
                siteDetailsData.portalUrl = nodeExist(node.SelectSingleNode("portalUrl"));
                siteDetailsData.enable = nodeExist(node.SelectSingleNode("enable"));
                // nodeExist never returns null, so the null tests always pass. A missing
                // accountName or portalUrl arrives as no_value and is kept; only an element that
                // is present with empty text is rejected.
                if ((siteDetailsData.accountName != null & siteDetailsData.accountName != "") &
                    (siteDetailsData.portalUrl != null & siteDetailsData.portalUrl != ""))
                {
					// The filter is a case-insensitive prefix match on accountName under the
					// current culture; for example, Search "ax" keeps "Axle" but not "Taxi".
					if (Search != null && Search != "")
					{
						Console.WriteLine(siteDetailsData.accountName.StartsWith(Search, StringComparison.CurrentCultureIgnoreCase));
						Console.WriteLine(siteDetailsData.accountName);
						if (siteDetailsData.accountName.StartsWith(Search, StringComparison.CurrentCultureIgnoreCase))
							sitePubDetails.Add(siteDetailsData);
					}

					else
						sitePubDetails.Add(siteDetailsData);
                }
            }
            // The event is raised even when no account matched, so listeners see an empty list
            // rather than no call.
            if (LoadDynamicButtonEvent != null)
            {
                LoadDynamicButtonEvent();
            }
        }
        /// <summary>
        /// Maps a missing node to the marker string no_value and otherwise returns its InnerText,
        /// which is empty for an empty element; callers compare against no_value to detect absence.
        /// </summary>
        private string nodeExist(XmlNode nodeValue)
        {
            if (nodeValue == null)
            {
                return "no_value";
            }
            else
            {
                return nodeValue.InnerText;
            }
        }
        public List<SiteDetails> siteDetailsData()
        {
            return sitePubDetails;
        }
        public event LoadDynamicButtonEventHandler LoadDynamicButtonEvent;
        public delegate void LoadDynamicButtonEventHandler();

    }
    /// <summary>
    /// Holds one parsed account. Every field except isLogin is copied from element text; parseXML
    /// never sets isLogin, so it stays false there.
    /// </summary>
    class SiteDetails
    {
        public string accountId;
        public string accountName;
        public string description;
        public string logoUrl;
        public string portalUrl;
        public string enable;
        public bool isLogin;
    }
}
