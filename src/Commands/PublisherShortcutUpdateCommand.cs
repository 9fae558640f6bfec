/*
 * Adds a new publisher portal locally. It rejects a URL that is already stored and picks a random
 * numeric account ID that is not yet in use. It then inserts the row and appends a matching model
 * to the shared publisher list. Finally it reloads the books and reports completion only after
 * that reload finishes. Callers set publisherName, publisherURL and RoutedEventArgs before calling
 * execute.
 */
using System;
using System.Data;
using System.Windows;
using WinOfflineReader.Utils;
using WinOfflineReader.Managers;
using WinOfflineReader.Services;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.ViewModel;
using System.Data.SQLite;
using WinOfflineReader.Json;
using Amazon;
using Amazon.Kinesis;
using Amazon.Util;
using Amazon.Kinesis.Model;

namespace WinOfflineReader.Commands
{
    class PublisherShortcutUpdateCommand : AbstractCommand
    {

        public string publisherName;
        public string publisherURL;
        private string publisherID;
        /// <summary>
        /// These three values go both into the database row and into the in-memory PublisherModel,
        /// so the two records match.
        /// </summary>
        private string publisherCatergoryID = "210";
        private string publisherEnabled = "1";
        private string publiserDesc = "Beta/Staging Publisher";
        private Boolean portalIDExists = false;
        /// <summary>
        /// Random.Next excludes its upper bound, so generated IDs run from 10000 to 99998 and
        /// always have five digits.
        /// </summary>
        private int rndMin = 10000;
        private int rndMax = 99999;

        Random rndNo = new Random();

        public RoutedEventArgs RoutedEventArgs { get; set; }

        public override void execute()
        {

            DataTable dtResults = DBQueryManager.Instance.BSGetGetPublisher();


            for (int i = 0; i < dtResults.Rows.Count; i++)
            {
                // The match is exact string equality, so a URL that differs only in case or a
                // trailing slash is not treated as a duplicate.
                if (publisherURL == dtResults.Rows[i]["portalUrl"].ToString())
                {
                    notifyError(Properties.Resources.site_portal_exists);
                    return;
                }
            }

            bool idExists;
            // The loop draws again until the ID matches no accountId in the table read at the
            // start of execute.
            do
            {
                idExists = false;
                publisherID = rndNo.Next(rndMin, rndMax).ToString();
                for (int i = 0; i < dtResults.Rows.Count; i++)
                {
                    if (publisherID == dtResults.Rows[i]["accountId"].ToString())
                    {
                        idExists = true;
                        break;
                    }
                }
            } while (idExists);

            // The ID is passed to the insert as an int, while the model below keeps its string
            // form.
            DBQueryManager.Instance.BSGetGetPublisherInsert(Convert.ToInt32(publisherID), publisherName, publisherURL, publisherCatergoryID, publisherEnabled, publiserDesc);

            GetBooksViewModel.Instance.PublisherList.Add(new PublisherModel()
            {

                accountId = publisherID,
                accountName = publisherName,
                categoryId = publisherCatergoryID,
                description = publiserDesc,
                portalUrl = publisherURL,
                logoUrl = "",
                enable = publisherEnabled


            });

            GetBooksCommand getBooksCmd = new GetBooksCommand();
            getBooksCmd.ListCompletedEvent += ListCompleted;
            // Completion is not raised here but in ListCompleted, once GetBooksCommand reports
            // that its list is done.
            getBooksCmd.execute(false);

        }
        private void ListCompleted()
        {
            notifyComplete(this, RoutedEventArgs);
        }
    }
}
