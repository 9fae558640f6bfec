/*
 * Reads a pre-entitlement XML document, either from a file path or from an XML string, and copies
 * its book, user, subscription, print and copy values into the shared EntitlementModel singleton.
 * Most values are AES-decrypted with the key held in OfflineModel. A user name that cannot be
 * decrypted locally may be sent to the entitlement server instead. readFile does all the work and
 * ends by checking that the book's site ID matches the current publisher and that its format is
 * pdf or epub, then reports through notifyComplete or notifyError inherited from AbstractCommand.
 */
using System;
using System.Xml;
using System.Runtime.ExceptionServices;
using System.Windows;
using WinOfflineReader.Model;
using WinOfflineReader.Services;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Json;
using WinOfflineReader.Enum;
using System.Windows.Controls;
using System.Windows.Forms;
using static WinOfflineReader.Model.EntitlementModel;
using System.Text;
using System.Security.Cryptography;
using RectangleF = System.Drawing.RectangleF;
using Point = System.Drawing.Point;
using System.Linq;
using TaskAwaiter = System.Runtime.CompilerServices.TaskAwaiter;

namespace WinOfflineReader.Commands
{
    /// <summary>
    /// Command that fills EntitlementModel from pre-entitlement data. Callers must set
    /// EntitlementModel's path or XML string, OfflineModel's ZipKey and RoutedEventArgs before
    /// calling readFile.
    /// </summary>
    class ReadPreEntitlementCommand : AbstractCommand
    {
        /// <summary>
        /// Recreated on each readFile call that has a path or XML string to read.
        /// </summary>
        XmlDocument xmlDoc;
        /// <summary>
        /// Not used here except to be handed on to notifyComplete when the book is accepted.
        /// </summary>
        public RoutedEventArgs RoutedEventArgs { get; set; }

        /// <summary>
        /// Does nothing; the command's work is done by readFile.
        /// </summary>
        public override void execute()
        {

        }

        /// <summary>
        /// Parses the document, then runs the publisher and format check. The check runs even when
        /// both path and XML string are empty, and it then compares against whatever SiteID and
        /// BookFormat EntitlementModel already holds.
        /// </summary>
        internal void readFile()
        {
            if (EntitlementModel.Instance.preEntitlePath != "" || EntitlementModel.Instance.preEntitleXML != "")
            {
                // You can check the below path getting from download URL
                Console.WriteLine(EntitlementModel.Instance.preEntitlePath);
                xmlDoc = new XmlDocument();

                // The inline XML string is parsed only for the two publisher resources named here,
                // and only when no path is set; every other case loads from the path.
                if ((OfflineModel.Instance.pub_Name == Properties.Resources.CYLATIX_Reader 
                    || OfflineModel.Instance.publisher_branding == Properties.Resources.TALVOVEX_ValviRen) 
                    && EntitlementModel.Instance.preEntitlePath == "")
                {
                    xmlDoc.LoadXml(EntitlementModel.Instance.preEntitleXML);
                }
                else
                {
                    xmlDoc.Load(EntitlementModel.Instance.preEntitlePath);
                }

                // entitlementEndPoint is required: a missing node makes InnerText throw.
                EntitlementModel.Instance.entitlementEndPoint = xmlDoc.DocumentElement.SelectSingleNode("/ipcPreEntitlement/entitlementEndPoint").InnerText;
                // A non-blank secure portal endpoint wins over the plain one; both get a trailing
                // slash. If neither is present, portalEndPoint keeps its earlier value.
                if (xmlDoc.DocumentElement.SelectSingleNode("/ipcPreEntitlement/portalSecEndPoint") != null && 
                    !string.IsNullOrWhiteSpace(xmlDoc.DocumentElement.SelectSingleNode("/ipcPreEntitlement/portalSecEndPoint").InnerText))
                {
                    EntitlementModel.Instance.portalEndPoint = xmlDoc.DocumentElement.SelectSingleNode("/ipcPreEntitlement/portalSecEndPoint").InnerText + "/";
                }
                else if(xmlDoc.DocumentElement.SelectSingleNode("/ipcPreEntitlement/portalEndPoint") != null && 
                    !string.IsNullOrWhiteSpace(xmlDoc.DocumentElement.SelectSingleNode("/ipcPreEntitlement/portalEndPoint").InnerText))
                {
                    EntitlementModel.Instance.portalEndPoint = xmlDoc.DocumentElement.SelectSingleNode("/ipcPreEntitlement/portalEndPoint").InnerText + "/";
                }
                if (EntitlementModel.Instance.portalEndPoint.LastIndexOf("http") < 0 && EntitlementModel.Instance.portalEndPoint.LastIndexOf("https") < 0)
                {
                    EntitlementModel.Instance.portalEndPoint = "http://" + EntitlementModel.Instance.portalEndPoint + ("/");
                }
                XmlNodeList itemNode = xmlDoc.DocumentElement.SelectNodes("/ipcPreEntitlement/item");
                XmlNodeList infoNode = xmlDoc.DocumentElement.SelectNodes("/ipcPreEntitlement/entitlementInfo");
                Console.WriteLine("entitlementEndPoint :: " + EntitlementModel.Instance.entitlementEndPoint + " :: " + EntitlementModel.Instance.portalEndPoint);
                // Selects the root element itself, so the loop below that reads the insights IDs
                // runs once.
                XmlNodeList ssoLinkInsghtIDS = xmlDoc.DocumentElement.SelectNodes("/ipcPreEntitlement");

                //Read Node values for book
                foreach (XmlNode nodes in itemNode)
                {
                    // Each item overwrites the same singleton fields, so with several item nodes
                    // the last one wins.
                    EntitlementModel.Instance.BookName = nodes.SelectSingleNode("itemName").InnerText;
                    EntitlementModel.Instance.BookDescription = ConvertToPlainText.StripHTML(nodes.SelectSingleNode("itemDescription").InnerText);
                    EntitlementModel.Instance.BookIdentifier = nodes.SelectSingleNode("itemIdentifier").InnerText;
                    // The system ID is decrypted before conversion; a result that is not a number
                    // makes Convert.ToInt64 throw.
                    EntitlementModel.Instance.BookID = Convert.ToInt64(decryptEntitlementValues(nodes.SelectSingleNode("itemSystemID").InnerText));
                    EntitlementModel.Instance.SiteID = decryptEntitlementValues(nodes.SelectSingleNode("itemSiteID").InnerText);
                    if (nodes.SelectSingleNode("itemLmsIDDsk") != null)
                    {
                        // Unlike most item fields, this one is read as plain text, with no
                        // decryption.
                        EntitlementModel.Instance.LmSiteID = Convert.ToInt64(nodes.SelectSingleNode("itemLmsIDDsk").InnerText);
                    }
                    else
                    {
                        // Without a per-item value, the publisher's own site ID is used.
                        EntitlementModel.Instance.LmSiteID = Convert.ToInt64(OfflineModel.Instance.pub_SiteId);
                    }
                    EntitlementModel.Instance.BookFormat = decryptEntitlementValues(nodes.SelectSingleNode("itemFormat").InnerText);
                    // The cover art URL sits one level down, inside itemResource.
                    EntitlementModel.Instance.coverArtURL = nodes.SelectSingleNode("itemResource").SelectSingleNode("itemCoverArtURL").InnerText;

                }

                //Read Node values for other information
                foreach (XmlNode nodes in infoNode)
                {
                    // As with items, each entitlementInfo node overwrites the same fields, so the
                    // last one wins.
                    EntitlementModel.Instance.UserID = decryptEntitlementValues(nodes.SelectSingleNode("info1").InnerText);
                    if (nodes.SelectSingleNode("info2") != null)
                    {
                        EntitlementModel.Instance.InstitutionID = decryptEntitlementValues(nodes.SelectSingleNode("info2").InnerText);
                    }
                    if (nodes.SelectSingleNode("info3") != null)
                    {
                        // A failed decryption is logged and skipped, so userName keeps its earlier
                        // value, which the check below may find null.
                        try
                        {
                            EntitlementModel.Instance.userName = decryptEntitlementValues(nodes.SelectSingleNode("info3").InnerText);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e.ToString());
                        }

                        // A null userName means decryption did not set it, for example when it
                        // threw above. An empty name is sent for server decryption only for the
                        // zalleNor_Reader publisher.
                        if (EntitlementModel.Instance.userName == null || (EntitlementModel.Instance.userName == "" && OfflineModel.Instance.pub_Name == Properties.Resources.zalleNor_Reader))
                        {
                            StringBuilder strURI = new StringBuilder();
                            // The still-encrypted info3 text is sent as the request's only data
                            // value.
                            var dyData = new[] { nodes.SelectSingleNode("info3").InnerText };
                            strURI.Append(EntitlementModel.Instance.entitlementEndPoint);
                            strURI.Append("/api/2.0/entitlement/entitlementencryption");

                            // A null result leaves userName unchanged.
                            var jsonResult = RESTService.Instance.Usernamedecrytion(strURI.ToString(), APIsConstants.APIsUsernameDecryption, dyData);
                            if (jsonResult != null)
                            {
                                DecryptUsernameResultHandler(jsonResult);

                            }
                        }
                    }

                    if (nodes.SelectSingleNode("info6") != null)
                    {
                        EntitlementModel.Instance.itemType = decryptEntitlementValues(nodes.SelectSingleNode("info6").InnerText);
                    }
                    // For this publisher the item type is always forced, replacing any value read
                    // from info6.
                    if (OfflineModel.Instance.pub_Name == Properties.Resources.zalleNor_Reader)
                    {
                        EntitlementModel.Instance.itemType = "CP-USER";
                    }

                    //Below code is for Subscription info

                    if (nodes.SelectSingleNode("info8") != null)
                    {
                        DateTime endDate;
                        // A decryptable end date in info8b is used as is. Otherwise info8a is
                        // taken as a day count from today; for example, a decrypted "30" gives
                        // today plus 30 days.
                        if (decryptEntitlementValues(nodes.SelectSingleNode("info8").SelectSingleNode("info8b").InnerText) != null)
                        {
                            endDate = DateTime.Parse(decryptEntitlementValues(nodes.SelectSingleNode("info8").SelectSingleNode("info8b").InnerText));
                        }
                        else
                        {
                            endDate = DateTime.Today.AddDays(Convert.ToInt64(decryptEntitlementValues(nodes.SelectSingleNode("info8").SelectSingleNode("info8a").InnerText)));
                        }
                        // The date's string form is parsed again by getPReUnixTime, which stores
                        // it as Unix seconds.
                        EntitlementModel.Instance.subscriptionEndDate = getPReUnixTime(endDate.ToString());
                    }
                    else
                    {
                        // A missing subscription block means the book has expired, but only for
                        // zalleNor_Reader. Other publishers go on with the previous
                        // subscriptionEndDate.
                        if (OfflineModel.Instance.pub_Name == Properties.Resources.zalleNor_Reader)
                        {
                            string BookExpired = Properties.Resources.Book_Expired;
                            notifyError(BookExpired);
                        }
                    }

                    //print info
                    if (nodes.SelectSingleNode("info9") != null && nodes.SelectSingleNode("info9").InnerText != null)
                    {
                        if (nodes.SelectSingleNode("info9").SelectSingleNode("info9a").InnerText != null && nodes.SelectSingleNode("info9").SelectSingleNode("info9b").InnerText != null)
                        {
                            EntitlementModel.Instance.printType = decryptEntitlementValues(nodes.SelectSingleNode("info9").SelectSingleNode("info9a").InnerText).ToUpper();
                            EntitlementModel.Instance.printValue = decryptEntitlementValues(nodes.SelectSingleNode("info9").SelectSingleNode("info9b").InnerText);
                            EntitlementModel.Instance.printStatus = true;
                        }

                    }
                    else
                    {
                        EntitlementModel.Instance.printStatus = false;
                        EntitlementModel.Instance.printValue = "";
                    }

                    //copy info
                    if (nodes.SelectSingleNode("info10") != null)
                    {
                        // When info10 is present but decrypts to zero or less, copyStatus and
                        // copyLength keep their earlier values. They are reset only when the node
                        // is missing.
                        long info10 = Convert.ToInt64(decryptEntitlementValues(nodes.SelectSingleNode("info10").InnerText));

                        if (info10 > 0)
                        {
                            EntitlementModel.Instance.copyStatus = true;
                            EntitlementModel.Instance.copyLength = info10;
                        }
                    }
                    else
                    {
                        EntitlementModel.Instance.copyStatus = false;
                        EntitlementModel.Instance.copyLength = 0;
                    }


                    // nonce has no null check, so each entitlementInfo node must contain it.
                    EntitlementModel.Instance.nonce = decryptEntitlementValues(nodes.SelectSingleNode("nonce").InnerText);

                    if (nodes.SelectSingleNode("info11") != null)
                    {
                        EntitlementModel.Instance.InstitutionInfo = decryptEntitlementValues(nodes.SelectSingleNode("info11").InnerText);
                    }
                }

                foreach (XmlNode nodes in ssoLinkInsghtIDS)
                {
                    if (nodes.SelectSingleNode("insightsSiteId") != null)
                    {
                        EntitlementModel.Instance.insightsSiteId = nodes.SelectSingleNode("insightsSiteId").InnerText;
                    }
                    if (nodes.SelectSingleNode("insightsTenantId") != null)
                    {
                        EntitlementModel.Instance.insightsTenantId = nodes.SelectSingleNode("insightsTenantId").InnerText;
                    }
                }

                // Instancial UUIDModel entitlementEndPoint
                UUIDModel.Instance.serverPath = EntitlementModel.Instance.entitlementEndPoint + "/";


                if ((xmlDoc.DocumentElement.SelectSingleNode("/ipcPreEntitlement/citationurl")) != null)
                {
                    EntitlementModel.Instance.citation_url = xmlDoc.DocumentElement.SelectSingleNode("/ipcPreEntitlement/citationurl").InnerText;
                }

                // Debug dump of the parsed values. nonce and apiKey are shown only as asterisks
                // when set.
                if (Constants.localSetting)
                {
                    Console.WriteLine("ancillary: " + EntitlementModel.Instance.ancillary);
                    Console.WriteLine("BookName: " + EntitlementModel.Instance.BookName);
                    Console.WriteLine("BookDescription: " + EntitlementModel.Instance.BookDescription);
                    Console.WriteLine("BookIdentifier: " + EntitlementModel.Instance.BookIdentifier);
                    Console.WriteLine("BookID: " + EntitlementModel.Instance.BookID);
                    Console.WriteLine("SiteID: " + EntitlementModel.Instance.SiteID);
                    Console.WriteLine("LmSiteID: " + EntitlementModel.Instance.LmSiteID);
                    Console.WriteLine("BookFormat: " + EntitlementModel.Instance.BookFormat);
                    Console.WriteLine("coverArtURL: " + EntitlementModel.Instance.coverArtURL);

                    Console.WriteLine("UserID: " + EntitlementModel.Instance.UserID);
                    Console.WriteLine("InstitutionID: " + EntitlementModel.Instance.InstitutionID);
                    Console.WriteLine("UserName: " + EntitlementModel.Instance.userName);
                    Console.WriteLine("nonce: " + (EntitlementModel.Instance.nonce != null ? "****" : ""));
                    Console.WriteLine("entitlementEndPoint: " + EntitlementModel.Instance.entitlementEndPoint);
                    Console.WriteLine("portalEndPoint: " + EntitlementModel.Instance.portalEndPoint);
                    Console.WriteLine("Book Type: " + EntitlementModel.Instance.itemType);
                    Console.WriteLine("UUID: " + UUIDModel.Instance.uuid);
                    Console.WriteLine("ApiKey: " + (UUIDModel.Instance.apiKey != null ? "****" : ""));
                    Console.WriteLine("citation_url: " + EntitlementModel.Instance.citation_url);
                }
            }

            //Check whether the user belongs to the particular Publisher or not.
            if (((OfflineModel.Instance.publisherSiteCode == "") && (OfflineModel.Instance.publisher_branding == ApplicationName.IPCReader.Value))
                || OfflineModel.Instance.publisherSiteCode == EntitlementModel.Instance.SiteID)
            {
                //Check whether the file format is PDF
                if (EntitlementModel.Instance.BookFormat == "pdf")
                {

                    notifyComplete(this, RoutedEventArgs);

                }
                else if (EntitlementModel.Instance.BookFormat == "epub")
                {
                    notifyComplete(this, RoutedEventArgs);
                }
                else
                {
                    string FormatNotSupported = Properties.Resources.format_not_support;
                    notifyError(FormatNotSupported);
                }
            } 
            else
            {
                string DoesNotBelongPublisher = Properties.Resources.Ebook_Doesnot_Belong_Publisher;
                notifyError(DoesNotBelongPublisher);
            }
        }

        /// <summary>
        /// Turns a date string into Unix seconds at the last second of that day. Only the text
        /// before the first '|' is used; without a '|' this is the whole string.
        /// </summary>
        private long getPReUnixTime(String val)
        {
            string endDate = val;

            string[] info8d = endDate.Split(new Char[] { '|' });
            // The date is parsed with the current culture and rewritten as day, month and
            // two-digit year, so the split below always gives three parts.
            info8d[0] = DateTime.Parse(info8d[0].ToString()).ToString("dd-MM-yy");
            string[] info8f = info8d[0].Split(new Char[] { '-' });
            string year = "";

            // Turns the year part back into a full year: two digits get "20" in front and three
            // digits get "2" in front.
            if (info8f[2].Length == 2)
            {
                year = "20" + info8f[2];
            }
            else if (info8f[2].Length == 3)
            {
                year = "2" + info8f[2];
            }
            else
            {
                year = info8f[2];
            }

            string month = info8f[1];
            string date = info8f[0];

            // Kind is Unspecified, and subtracting the UTC epoch ignores Kind, so this wall-clock
            // time is counted as if it were UTC.
            DateTime info8e = new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(date));//UTC timings for subscription

            // Adding 23 h, 59 min and 59 s (86399 seconds) moves the time to one second before the
            // next midnight, so the subscription lasts through its whole last day.
            info8e = info8e.AddHours(23);
            info8e = info8e.AddMinutes(59);
            info8e = info8e.AddSeconds(59);

            DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            long unixTime = (long)(info8e - Jan1st1970).TotalSeconds;

            return unixTime;
        }

        /// <summary>
        /// Status "1" stores the decoded user name and "0" shows a toast. Any other status changes
        /// nothing.
        /// </summary>
        private void DecryptUsernameResultHandler(DecryptionResponse result)
        {
            if (result.Status == "1")
            {
               // The server returns the name as Base64; it is decoded as UTF-8 bytes.
               EntitlementModel.Instance.userName = Base64Decode(result.UsernameDecrypted);

            }
            else if (result.Status == "0")
            {
                Toast.Show("Invalid Username");
            }
        }

        private string decryptEntitlementValues(String val)
        {
            // Every encrypted entitlement field goes through this helper: AES in CBC mode, keyed
            // with OfflineModel's ZipKey.
            return AESEncryption.Instance.Decrypt(val, OfflineModel.Instance.ZipKey, "CBC", true);
        }
        private string Base64Decode(string base64EncodedData)
        {
             // Input that is not valid Base64 makes FromBase64String throw a FormatException.
             var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
             return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }

    }
}
