/*
 * Sends reading-analytics events to an Amazon Kinesis stream, or stores them locally when no
 * connection is found. execute handles the single event in DataModel. When online it marks the
 * event ONLINE_SYNC and posts it; when offline it marks it OFFLINE_SYNC and saves it. ExecuteAll
 * replays the stored OFFLINE_SYNC rows through the same send path. The SeverSynced value on each
 * event decides what happens after a send: a new event that fails is saved for later, and a
 * replayed event is deleted once it is sent.
 */
using System;
using System.Text;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using WinOfflineReader.Services;
using WinOfflineReader.Utils;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;
using WinOfflineReader.Json;
using Amazon;
using Amazon.Kinesis;
using Amazon.Util;
using Amazon.Runtime.CredentialManagement;
using Amazon.Kinesis.Model;
using WinOfflineReader.Enum;

namespace WinOfflineReader.Commands
{
    class ScholarInsightCommand : AbstractCommand
    {
        public RoutedEventArgs RoutedEventArgs { get; set; }
        /// <summary>
        /// execute reads this field directly, so DataModel must be set before execute is called.
        /// </summary>
        ScholarInsightModel _dataModel;

        public ScholarInsightModel DataModel
        {
            get { return _dataModel; }
            set { _dataModel = value; }
        }
        public override void execute()
        {
            if (RESTService.Instance.IsInternetAvailable(""))
            {
                // Marking the event ONLINE_SYNC before sending lets OnlineInsight recognise it as
                // new and save it for later if the send fails.
                _dataModel.SeverSynced = ScholarInsightType.ONLINE_SYNC.Value;
                OnlineInsight(_dataModel);
            }
            else
            {
                SetOfflineInsight(_dataModel);
            }
        }

        /// <summary>
        /// SetOfflineInsight overwrites SeverSynced, stores the event and raises completion.
        /// OnlineInsight also calls it when a new event cannot be sent, so a failed send ends the
        /// same way as an offline one.
        /// </summary>
        public void SetOfflineInsight(ScholarInsightModel val)
        {
            val.SeverSynced = ScholarInsightType.OFFLINE_SYNC.Value;
            DBQueryManager.Instance.SetOfflineScholarInsightValue(val);
            notifyComplete(this, RoutedEventArgs);
        }

        private void OnlineInsight(ScholarInsightModel insight)
        {
            // The public IP address fetched here is written into the payload's "ip" attribute.
            string ipAddr = NetworkMonitor.Instance.GetPublicIpAddress();
            // A credential profile named "default" is registered from OfflineModel's keys on every
            // send. The Kinesis client built below is given only a region endpoint.
            new NetSDKCredentialsFile().RegisterProfile(new CredentialProfile("default", new CredentialProfileOptions { AccessKey = OfflineModel.Instance.AccessKeyId, SecretKey = OfflineModel.Instance.InsightSecretKey }));
            char quote = '"';
            // The JSON is built by string concatenation. The chapter and section titles and the
            // search keyword are escaped, as they hold book or user text. chapterCount is the
            // only value written without quotes, so it must be numeric.
            string records = "{" + quote + "event_type" + quote + ":" + quote + insight.Event_type + quote + "," + quote + "event_timestamp" + quote + ":" + quote + insight.EventTime + quote + "," + quote + "event_version" + quote + ":" + quote + "3.0" + quote + "," + quote + "session" + quote + ": {" + quote + "session_id" + quote + ":" + quote + insight.SessionID + quote + "}, " + quote + "application" + quote + ": {" + quote + "version_name" + quote + ":" + quote + "Windows Desktop" + quote + "," + quote + "title" + quote + ":" + quote + OfflineModel.Instance.pub_Name + quote + "}, " + quote + "device" + quote + ": {" + quote + "locale" + quote + ": {" + quote + "code" + quote + ":" + quote + OfflineModel.Instance.countryCode + quote + "," + quote + "country" + quote + ":" + quote + OfflineModel.Instance.country + quote + "," + quote + "language" + quote + ":" + quote + OfflineModel.Instance.language + quote + "}, " + quote + "model" + quote + ":" + quote + "Windows Desktop" + quote + "," + quote + "make" + quote + ":" + quote + OfflineModel.Instance.SystemManufacturer + quote + "," + quote + "platform" + quote + ": {" + quote + "name" + quote + ":" + quote + OfflineModel.Instance.systemOs + quote + "," + quote + "version" + quote + ":" + quote + OfflineModel.Instance.osVersion + quote + "} }, " + quote + "attributes" + quote + ": {" + quote + "tenantId" + quote + ":" + quote + insight.TenantId + quote + "," + quote + "siteId" + quote + ":" + quote + insight.SiteId + quote + "," + quote + "appUUID" + quote + ":" + quote + insight.AppUUID + quote + "," + quote + "profileId" + quote + ":" + quote + insight.UserId + quote + "," + quote + "institutionId" + quote + ":" + quote + insight.InstitutionId + quote + "," + quote + "institutionType" + quote + ":" + quote + "org" + quote + "," + quote + "bookId" + quote + ":" + quote + insight.DamsId + quote + "," + quote + "productId" + quote + ":" + quote + insight.DamsId + quote + "," + quote + "productType" + quote + ":" + quote + "ebook" + quote + "," + quote + "parentId" + quote + ":" + quote + quote + "," + quote + "chapterTitle" + quote + ":" + Newtonsoft.Json.JsonConvert.ToString(insight.ChapterTitle) + "," + quote + "sectionTitle" + quote + ":" + Newtonsoft.Json.JsonConvert.ToString(insight.SectitonTitle) + "," + quote + "yearOfPublication" + quote + ":" + quote + insight.PublishDate + quote + "," + quote + "publishingStatus" + quote + ":" + quote + "published" + quote + "," + quote + "ip" + quote + ":" + quote + ipAddr + quote + "," + quote + "proxyIp" + quote + ":" + quote + quote + "," + quote + "userAgent" + quote + ":" + quote + "windows" + quote + "," + quote + "referral" + quote + ":" + quote + quote + "," + quote + "type" + quote + ":" + quote + "windows" + quote + "," + quote + "eventCategory" + quote + ":" + quote + quote + "," + quote + "userId" + quote + ":" + quote + insight.UserId + quote + "," + quote + "userType" + quote + ":" + quote + insight.UserType + quote + "," + quote + "fileFormat" + quote + ":" + quote + insight.FileFormat + quote + "," + quote + "pageNumber" + quote + ":" + quote + insight.PageNumber + quote + "," + quote + "pageDisplayNumber" + quote + ":" + quote + insight.PageDiplayNumber + quote + "," + quote + "accessType" + quote + ":" + quote + "controlled" + quote + "," + quote + "searchKeyword" + quote + ":" + Newtonsoft.Json.JsonConvert.ToString(insight.SearchKeyword) + "," + quote + "accessMethod" + quote + ":" + quote + "regular" + quote + "," + quote + "dataType" + quote + ":" + quote + "Book" + quote + "," + quote + "readerType" + quote + ":" + quote + "INTERNAL" + quote + "," + quote + "metricType" + quote + ":" + quote + insight.MetricType + quote + "}, " + quote + "metrics" + quote + ": {" + quote + "chapterCount" + quote + ":" + insight.ChapterCount + "}}";
            // The full payload is written to the console before it is sent.
            System.Console.WriteLine("Insight Events ::" + records);
            AmazonKinesisConfig kinesisClientconfig = new AmazonKinesisConfig { RegionEndpoint = OfflineModel.Instance.KinesisRegionEndPoint };
            AmazonKinesisClient kinesisClient = new AmazonKinesisClient(kinesisClientconfig);
            string streamName = OfflineModel.Instance.KinesisStreamName;
            // The payload is sent as UTF-8 bytes wrapped in a MemoryStream. The using block keeps
            // that stream open until PutRecord has returned.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(records);
            using (var memoryStream = new System.IO.MemoryStream(bytes))
            {
                try
                {
                    // Every record uses the same fixed partition key, so Kinesis routes all of
                    // these events to the same shard.
                    var request = new PutRecordRequest
                    {
                        StreamName = streamName,
                        PartitionKey = "url-response-times",
                        Data = memoryStream
                    };

                    var response = kinesisClient.PutRecord(request);
                    // An empty sequence number leads to a save only for a new (ONLINE_SYNC) event.
                    // For a replayed event this condition is false, so the else branch runs.
                    if (response.SequenceNumber == "" && insight.SeverSynced == ScholarInsightType.ONLINE_SYNC.Value)
                    {
                        SetOfflineInsight(insight);
                    }
                    else
                    {
                        // A replayed event is removed from storage only after Kinesis accepts it;
                        // a new event completes here.
                        if (insight.SeverSynced == ScholarInsightType.OFFLINE_SYNC.Value)
                        {
                            // Stored events are identified by their EventTime. A replayed event
                            // raises no completion of its own; ExecuteAll raises it once after its
                            // loop.
                            DBQueryManager.Instance.deleteScholarOfflineInsightRecord(insight.EventTime);
                        }
                        else
                        {
                            notifyComplete(this, RoutedEventArgs);
                        }
                    }
                    System.Console.WriteLine("Successfully sent record to Kinesis. Sequence number: {0}", response.SequenceNumber);
                    // Log-file errors are caught here so they cannot reach the outer catch, which
                    // would save an event that was already sent.
                    try
                    {
                        System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { "log function= Successfully sent record to Kinesis. AWSInsights ,message=" + response.SequenceNumber });
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine("--::-" + ex.ToString());
                    }
                }
                catch (Exception ex)
                {
                    // Only a new event is saved here. A replayed event keeps its OFFLINE_SYNC row
                    // and is tried again on the next ExecuteAll.
                    if (insight.SeverSynced == ScholarInsightType.ONLINE_SYNC.Value)
                    {
                        SetOfflineInsight(insight);
                    }
                    System.Console.WriteLine("Failed to send record  to Kinesis. Exception: {0}", ex.Message);
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { "log function= Failed to send record  to Kinesis. AWSInsights ,message=" + ex.Message });
                    notifyComplete(this, RoutedEventArgs);
                }
            }
        }
        /// <summary>
        /// ExecuteAll reads every stored insight row and rebuilds a model for each OFFLINE_SYNC
        /// row. It sends them one after another on the calling thread, because OnlineInsight blocks
        /// on PutRecord.
        /// </summary>
        internal void ExecuteAll()
        {
            DataTable dtInsight = DBQueryManager.Instance.getScholarInsightValues();
            for (int i = 0; i < dtInsight.Rows.Count; i++)
            {
                // Rows with any other server_synced value are left untouched.
                if (dtInsight.Rows[i]["server_synced"].ToString() == ScholarInsightType.OFFLINE_SYNC.Value)
                {

                    // SiteId and EventTime go through Convert.ToInt64, so a non-numeric value in
                    // those columns throws and ends the loop.
                    ScholarInsightModel sm = new ScholarInsightModel()
                    {
                        DamsId = dtInsight.Rows[i]["dams_id"].ToString(),
                        SiteId = Convert.ToInt64(dtInsight.Rows[i]["site_id"]),
                        Event_type = dtInsight.Rows[i]["event_name"].ToString(),
                        EventTime = Convert.ToInt64(dtInsight.Rows[i]["event_timestamp"]),
                        SeverSynced = dtInsight.Rows[i]["server_synced"].ToString(),
                        Insight_SiteId = dtInsight.Rows[i]["insightsSite_id"].ToString(),
                        TenantId = dtInsight.Rows[i]["insightTenant_id"].ToString(),
                        FileFormat = dtInsight.Rows[i]["fileFormat"].ToString(),
                        Isbn = dtInsight.Rows[i]["ISBN"].ToString(),
                        ChapterTitle = dtInsight.Rows[i]["chaptertitle"].ToString(),
                        MetricType = dtInsight.Rows[i]["metrictype"].ToString(),
                        PageDiplayNumber = dtInsight.Rows[i]["pagedisplaynumber"].ToString(),
                        PageNumber = dtInsight.Rows[i]["pagenumber"].ToString(),
                        PublishDate = dtInsight.Rows[i]["yearofpublication"].ToString(),
                        SectitonTitle = dtInsight.Rows[i]["sectiontitle"].ToString(),
                        UserId = dtInsight.Rows[i]["user_id"].ToString(),
                        UserType = dtInsight.Rows[i]["usertype"].ToString(),
                        InstitutionId = dtInsight.Rows[i]["institutionid"].ToString(),
                        SearchKeyword = dtInsight.Rows[i]["searchkeyword"].ToString(),
                        AppUUID = dtInsight.Rows[i]["appUUID"].ToString(),
                        SessionID = dtInsight.Rows[i]["sessionid"].ToString(),
                        ChapterCount = dtInsight.Rows[i]["chaptercount"].ToString()
                    };

                    // The model keeps the stored OFFLINE_SYNC value, so a successful send deletes
                    // its row instead of raising completion.
                    OnlineInsight(sm);
                }
            }
            // Completion is raised even when the table has no rows or no OFFLINE_SYNC rows.
            notifyComplete(this, RoutedEventArgs);
        }
    }
}
