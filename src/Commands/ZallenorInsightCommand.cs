/*
 * Sends one reading-analytics event to a Kinesis stream, or keeps it in the local database when it
 * cannot be sent. execute needs DataModel set first. With no internet the event is marked offline,
 * stored and completion raised; otherwise it is marked online and sent by onlineInsight. A send
 * that fails or returns an empty sequence number stores an online event for later. executeAll
 * replays each stored offline row through the same sender, and a successful send deletes that row
 * by its event timestamp.
 */
using System;
using System.Text;
using System.Windows;
using Amazon.Kinesis;
using Amazon.Kinesis.Model;
using Amazon.Util;
using Amazon.Runtime.CredentialManagement;
using Amazon;
using WinOfflineReader.Model;
using WinOfflineReader.Services;
using WinOfflineReader.Enum;
using WinOfflineReader.Managers;
using System.Data;
using System.IO;

namespace WinOfflineReader.Commands
{
    class ZallenorInsightCommand:AbstractCommand
    {
        private ZallenorInsightModel _dataModel;
        public ZallenorInsightModel DataModel
        {
            get { return _dataModel; }
            set { _dataModel = value; }
        }

        public RoutedEventArgs RoutedEventArgs { get; set; }

        public override void execute()
        {
            if (!RESTService.Instance.IsInternetAvailable(""))
            {
                setOfflineInsight(_dataModel);
            }
            else
            {
                // Marking the event online before sending tells onlineInsight that a failed send
                // should store it; rows replayed by executeAll keep the offline mark and are
                // deleted instead.
                _dataModel.severSynced = ZallenorInsightsType.ONLINE_SYNC.Value;
                onlineInsight(_dataModel);
            }
        }

        /// <summary>
        /// Stamps the offline value, writes the row and raises completion, so the fallback paths in
        /// onlineInsight also end the command through here.
        /// </summary>
        public void setOfflineInsight(ZallenorInsightModel val) {
            val.severSynced = ZallenorInsightsType.OFFLINE_SYNC.Value;
            DBQueryManager.Instance.setOfflineInsightValue(val);
            notifyComplete(this, RoutedEventArgs);
        }

        private void onlineInsight(ZallenorInsightModel insight)
        {
            // The credentials are registered as the SDK's default profile; the client below is
            // given only a config, so it resolves credentials through the SDK's lookup, which
            // reads that profile.
            new NetSDKCredentialsFile().RegisterProfile(new CredentialProfile("default", new CredentialProfileOptions { AccessKey = OfflineModel.Instance.AccessKeyId, SecretKey = OfflineModel.Instance.InsightSecretKey }));
            char c = '\u0022';
            // The body is built by string concatenation, with most attributes left as empty
            // strings. Values come from OfflineModel and the insight. fileSize alone is inserted
            // unquoted, so it must hold numeric text for the JSON to parse; for example, 2048
            // gives "fileSize": 2048.
            string jsonString = "{" + c + "device" + c + ": {" + c + "locale" + c + ": {" + c + "country" + c + ":" + c + OfflineModel.Instance.country + c + "," + c + "language" + c + ":" + c + OfflineModel.Instance.language + c + "," + c + "code" + c + ":" + c + OfflineModel.Instance.countryCode + c + "}, " + c + "model" + c + ":" + c + "Windows Desktop" + c + "," + c + "make" + c + ":" + c + OfflineModel.Instance.SystemManufacturer + c + "," + c + "platform" + c + ": {" + c + "name" + c + ":" + c + OfflineModel.Instance.systemOs + c + "," + c + "version" + c + ":" + c + OfflineModel.Instance.osVersion + c + "} }, " + c + "client" + c +
                ":" + c + "YOUR_CLIENT_ID" + c + "," + c + "event_version" + c + ":" + c + "3.0" + c + "," + c + "event_type" + c + ":" + c + insight.event_type + c + "," + c + "event_timestamp" + c + ":" + c + insight.eventTime.ToString() + c + "," + c + "session" + c +
                ": {" + c + "session_id" + c + ":" + c + c + "}, " + c + "attributes" + c + ": {" + c + "contentCompletionPercent" + c + ":" + c + c + "," + c + "publishingStatus" + c + ":" + c + c + "," + c + "linkURL" + c + ":" + c + c + "," + c + "tocUrl" + c + ":" + c + c + "," + c + "contentUrl" + c + ":" + c + c + "," + c + "contentSectionName" + c + ":" + c + c + "," + c + "displayOrientation" + c + ":" + c + c + "," + c + "fontSize" + c + ":" + c + c + "," + c + "sortOrder" + c + ":" + c + c + "," + c + "proxyIp" + c + ":" + c + c + "," + c + "publisherName" + c + ":" + c + c + "," + c + "tenantId" + c + ":" + c + insight.tenantId + c + "," + c + "userAgent" + c + ":" + c + "windows" + c + "," + c +
                "collectionName" + c + ":" + c + c + "," + c + "searchType" + c + ":" + c + c + "," + c + "contentUrlFragment" + c + ":" + c + c + "," + c + "chapterName" + c + ":" + c + c + "," + c + "type" + c + ":" + c + c + "," + c + "tocName" + c + ":" + c + c + "," + c + "screenWidth" + c + ":" + c + c + "," + c + "institutionId" + c + ":" + c + c + "," + c + "mediaFormatId" + c + ":" + c + c + "," + c + "highlights" + c + ":" + c + c + "," + c + "displayPageNumber" + c + ":" + c + c + "," + c + "readerType" + c + ":" + c + "INTERNAL" + c + "," + c + "institutionType" + c + ":" + c + c + "," + c + "contentProtection" + c + ":" + c + c + "," + c +
                "fileFormat" + c + ":" + c + insight.fileFormat + c + "," + c + "screenName" + c + ":" + c + c + "," + c + "eventCategory" + c + ":" + c + c + "," + c + "totalSearchResults" + c + ":" + c + c + "," + c + "pageNumber" + c + ":" + c + c + "," + c + "themeName" + c + ":" + c + c + "," + c + "bookId" + c + ":" + c + insight.damsId + c + "," + c + "appUUID" + c + ":" + c + "YOUR_APP_UUID" + c + "," + c + "screenHeight" + c + ":" + c + c + "," + c + "pageCountFlag" + c + ":" + c + c + "," + c + "touchY" + c + ":" + c + c + "," + c + "yearOfPublication" + c + ":" + c + c + "," + c + "userType" + c + ":" + c + "Regular" + c + "," + c + "searchKeyword" + c + ":" + c + c + "," + c + "siteId" + c + ":" + c + insight.insight_SiteId + c + "," + c + "touchX" + c + ":" + c + c + "," + c + "isbn" + c + ":" + c + insight.isbn + c + "," + c + "bookType" + c +
                ":" + c + c + "," + c + "parentId" + c + ":" + c + c + "," + c + "ip" + c + ":" + c + c + "," + c + "referral" + c + ":" + c + c + "," + c + "notes" + c + ":" + c + c + "," + c + "fontType" + c + ":" + c + c + "," + c + "userId" + c + ":" + c + insight.userId + c + "," + c + "brightness" + c + ":" + c + c + "}, " + c + "metrics" + c + ": {" + c + "bookOpenTime" + c + ": 0," + c + "fullSyncTime" + c + ": 0," + c + "fileSize" + c + ": " + insight.fileSize + "," + c + "battery" + c + ": 0," + c + "bookDownloadTime" + c + ": 0}}";
            AmazonKinesisConfig config = new AmazonKinesisConfig();
            // The region is fixed, so the stream named by OfflineModel must exist in that region.
            config.RegionEndpoint = RegionEndpoint.USEast1;
            AmazonKinesisClient kClient = new AmazonKinesisClient(config);

            var streamName = OfflineModel.Instance.KinesisStreamName;
            byte[] encodedJson = Encoding.UTF8.GetBytes(jsonString);
            //Sending data to Kinesis Stream 
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(encodedJson))
            {
                try
                {
                    PutRecordRequest requestRecord = new PutRecordRequest();
                    requestRecord.StreamName = streamName;
                    // A constant partition key sends every record to the same shard, since Kinesis
                    // picks the shard from the key's hash.
                    requestRecord.PartitionKey = "url-response-times";
                    requestRecord.Data = ms;
                    PutRecordResponse responseRecord = kClient.PutRecord(requestRecord);
                    // An empty sequence number on a fresh online event stores it offline, which
                    // also raises completion. Any replayed offline event is deleted without
                    // raising completion here, leaving that to executeAll. Any other case
                    // completes directly.
                    if (responseRecord.SequenceNumber == "" && insight.severSynced == ZallenorInsightsType.ONLINE_SYNC.Value)
                    {                       
                        setOfflineInsight(insight);
                    }else if(insight.severSynced == ZallenorInsightsType.OFFLINE_SYNC.Value)
                    {
                        // The stored row is identified by its event timestamp.
                        DBQueryManager.Instance.deleteOfflineInsightRecord(insight.eventTime);
                    }
                    else
                    {
                        notifyComplete(this, RoutedEventArgs);
                    }
                    Console.WriteLine("Successfully sent record to Kinesis. Sequence number: {0}", responseRecord.SequenceNumber);
                    try
                    {
                    // Log-file errors are caught separately, so a failed write does not fall into
                    // the outer catch and store an event that was already sent.
                    File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { "log function= Successfully sent record to Kinesis. AWSInsights ,message=" + responseRecord.SequenceNumber });
                    }
                    catch (Exception e)
                    {
                        System.Console.WriteLine("MCG::-----" + e.ToString());
                    }
                }
                catch (Exception e)
                {
                    // Only a fresh online event is stored on failure; a replayed offline row stays
                    // in the database for the next executeAll.
                    bool queued = insight.severSynced == ZallenorInsightsType.ONLINE_SYNC.Value;
                    if (queued)
                    {
                        setOfflineInsight(insight);
                    }
                    Console.WriteLine("Failed to send record  to Kinesis. Exception: {0}", e.Message);
                    File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { "log function= Failed to send record  to Kinesis. AWSInsights ,message=" + e.Message });
                    // On failure, completion is reported here unless the event was queued, which
                    // already reported it.
                    if (!queued)
                    {
                        notifyComplete(this, RoutedEventArgs);
                    }
                }
            }
        }

        /// <summary>
        /// Replays stored events one by one on the calling thread, since each PutRecord call blocks
        /// until Kinesis answers.
        /// </summary>
        internal void executeAll() {
            DataTable offlineEInstight = DBQueryManager.Instance.getOfflineInsightValues();
            for (int i = 0; i < offlineEInstight.Rows.Count; i++) {
                // Only rows still flagged as offline are sent; the row's own flag is copied into
                // the model, so onlineInsight deletes the row on success.
                if (offlineEInstight.Rows[i]["server_synced"].ToString() == ZallenorInsightsType.OFFLINE_SYNC.Value) {
                    ZallenorInsightModel dataModel = new WinOfflineReader.Model.ZallenorInsightModel();
                    dataModel.damsId = offlineEInstight.Rows[i]["dams_id"].ToString();
                    dataModel.siteId = Convert.ToInt64(offlineEInstight.Rows[i]["site_id"]);
                    dataModel.event_type = offlineEInstight.Rows[i]["event_name"].ToString();
                    dataModel.eventTime = Convert.ToInt64(offlineEInstight.Rows[i]["event_timestamp"]);
                    dataModel.severSynced = offlineEInstight.Rows[i]["server_synced"].ToString();
                    dataModel.insight_SiteId = offlineEInstight.Rows[i]["insightsSite_id"].ToString();
                    dataModel.tenantId = offlineEInstight.Rows[i]["insightTenant_id"].ToString();
                    dataModel.fileFormat = offlineEInstight.Rows[i]["fileFormat"].ToString();
                    dataModel.isbn = offlineEInstight.Rows[i]["ISBN"].ToString();
                    dataModel.fileSize = offlineEInstight.Rows[i]["filesize"].ToString();
                    onlineInsight(dataModel);
                }
            }
            // After the loop has tried every stored row, completion is raised for the batch.
            notifyComplete(this, RoutedEventArgs);
        }
    }
}
