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
    /// <summary>
    /// Sends reading-analytics events to a Kinesis stream. When offline or when a send fails, the
    /// event is stored locally as OFFLINE_SYNC, and ExecuteAll replays the stored events later.
    /// </summary>
    class ScholarInsightCommand : AbstractCommand
    {
        public RoutedEventArgs RoutedEventArgs { get; set; }
        ScholarInsightModel _dataModel;

        public ScholarInsightModel DataModel
        {
            get { return _dataModel; }
            set { _dataModel = value; }
        }
        public override void execute()
        {
            // Only a new event is marked ONLINE_SYNC here. Events replayed by ExecuteAll keep
            // OFFLINE_SYNC, and OnlineInsight uses that flag to choose between queueing and
            // deleting.
            if (RESTService.Instance.IsInternetAvailable(""))
            {
                _dataModel.SeverSynced = ScholarInsightType.ONLINE_SYNC.Value;
                OnlineInsight(_dataModel);
            }
            else
            {
                SetOfflineInsight(_dataModel);
            }
        }

        public void SetOfflineInsight(ScholarInsightModel val)
        {
            val.SeverSynced = ScholarInsightType.OFFLINE_SYNC.Value;
            DBQueryManager.Instance.SetOfflineScholarInsightValue(val);
            notifyComplete(this, RoutedEventArgs);
        }

        /// <summary>
        /// Stored rows are keyed by EventTime, so two events with the same timestamp cannot be told
        /// apart when one is deleted.
        /// </summary>
        private void OnlineInsight(ScholarInsightModel obj)
        {
            string ipAddr = NetworkMonitor.Instance.GetPublicIpAddress();
            // Registers the shared "default" credential profile on every call, using the current
            // keys from OfflineModel.
            new NetSDKCredentialsFile().RegisterProfile(new CredentialProfile("default", new CredentialProfileOptions { AccessKey = OfflineModel.Instance.AccessKeyId, SecretKey = OfflineModel.Instance.InsightSecretKey }));
            char _cm = '"';
            // The JSON is built by string concatenation with no escaping. A quote or backslash in
            // a title, keyword or other field makes the record invalid JSON. chapterCount is the
            // only value written without quotes, so it must be numeric.
            string records = "{" + _cm + "event_type" + _cm + ":" + _cm + obj.Event_type + _cm + "," + _cm + "event_timestamp" + _cm + ":" + _cm + obj.EventTime + _cm + "," + _cm + "event_version" + _cm + ":" + _cm + "3.0" + _cm + "," + _cm + "session" + _cm + ": {" + _cm + "session_id" + _cm + ":" + _cm + obj.SessionID + _cm + "}, " + _cm + "application" + _cm + ": {" + _cm + "version_name" + _cm + ":" + _cm + "Windows Desktop" + _cm + "," + _cm + "title" + _cm + ":" + _cm + OfflineModel.Instance.pub_Name + _cm + "}, " + _cm + "device" + _cm + ": {" + _cm + "locale" + _cm + ": {" + _cm + "code" + _cm + ":" + _cm + OfflineModel.Instance.countryCode + _cm + "," + _cm + "country" + _cm + ":" + _cm + OfflineModel.Instance.country + _cm + "," + _cm + "language" + _cm + ":" + _cm + OfflineModel.Instance.language + _cm + "}, " + _cm + "model" + _cm + ":" + _cm + "Windows Desktop" + _cm + "," + _cm + "make" + _cm + ":" + _cm + OfflineModel.Instance.SystemManufacturer + _cm + "," + _cm + "platform" + _cm + ": {" + _cm + "name" + _cm + ":" + _cm + OfflineModel.Instance.systemOs + _cm + "," + _cm + "version" + _cm + ":" + _cm + OfflineModel.Instance.osVersion + _cm + "} }, " + _cm + "attributes" + _cm + ": {" + _cm + "tenantId" + _cm + ":" + _cm + obj.TenantId + _cm + "," + _cm + "siteId" + _cm + ":" + _cm + obj.SiteId + _cm + "," + _cm + "appUUID" + _cm + ":" + _cm + obj.AppUUID + _cm + "," + _cm + "profileId" + _cm + ":" + _cm + obj.UserId + _cm + "," + _cm + "institutionId" + _cm + ":" + _cm + obj.InstitutionId + _cm + "," + _cm + "institutionType" + _cm + ":" + _cm + "org" + _cm + "," + _cm + "bookId" + _cm + ":" + _cm + obj.DamsId + _cm + "," + _cm + "productId" + _cm + ":" + _cm + obj.DamsId + _cm + "," + _cm + "productType" + _cm + ":" + _cm + "ebook" + _cm + "," + _cm + "parentId" + _cm + ":" + _cm + _cm + "," + _cm + "chapterTitle" + _cm + ":" + _cm + obj.ChapterTitle + _cm + "," + _cm + "sectionTitle" + _cm + ":" + _cm + obj.SectitonTitle + _cm + "," + _cm + "yearOfPublication" + _cm + ":" + _cm + obj.PublishDate + _cm + "," + _cm + "publishingStatus" + _cm + ":" + _cm + "published" + _cm + "," + _cm + "ip" + _cm + ":" + _cm + ipAddr + _cm + "," + _cm + "proxyIp" + _cm + ":" + _cm + _cm + "," + _cm + "userAgent" + _cm + ":" + _cm + "windows" + _cm + "," + _cm + "referral" + _cm + ":" + _cm + _cm + "," + _cm + "type" + _cm + ":" + _cm + "windows" + _cm + "," + _cm + "eventCategory" + _cm + ":" + _cm + _cm + "," + _cm + "userId" + _cm + ":" + _cm + obj.UserId + _cm + "," + _cm + "userType" + _cm + ":" + _cm + obj.UserType + _cm + "," + _cm + "fileFormat" + _cm + ":" + _cm + obj.FileFormat + _cm + "," + _cm + "pageNumber" + _cm + ":" + _cm + obj.PageNumber + _cm + "," + _cm + "pageDisplayNumber" + _cm + ":" + _cm + obj.PageDiplayNumber + _cm + "," + _cm + "accessType" + _cm + ":" + _cm + "controlled" + _cm + "," + _cm + "searchKeyword" + _cm + ":" + _cm + obj.SearchKeyword + _cm + "," + _cm + "accessMethod" + _cm + ":" + _cm + "regular" + _cm + "," + _cm + "dataType" + _cm + ":" + _cm + "Book" + _cm + "," + _cm + "readerType" + _cm + ":" + _cm + "INTERNAL" + _cm + "," + _cm + "metricType" + _cm + ":" + _cm + obj.MetricType + _cm + "}, " + _cm + "metrics" + _cm + ": {" + _cm + "chapterCount" + _cm + ":" + obj.ChapterCount + "}}";
            System.Console.WriteLine("Insight Events ::" + records);
            AmazonKinesisConfig kinesisClientconfig = new AmazonKinesisConfig { RegionEndpoint = OfflineModel.Instance.KinesisRegionEndPoint };
            AmazonKinesisClient kinesisClient = new AmazonKinesisClient(kinesisClientconfig);
            string streamName = OfflineModel.Instance.KinesisStreamName;
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(records);
            using (var memoryStream = new System.IO.MemoryStream(bytes))
            {
                try
                {
                    var request = new PutRecordRequest
                    {
                        StreamName = streamName,
                        PartitionKey = "url-response-times",
                        Data = memoryStream
                    };

                    var response = kinesisClient.PutRecord(request);
                    // An empty sequence number counts as a failed send. A new event is queued, but
                    // a replayed event is left in storage because nothing is done for it.
                    if (response.SequenceNumber == "" && obj.SeverSynced == ScholarInsightType.ONLINE_SYNC.Value)
                    {
                        SetOfflineInsight(obj);
                    }
                    else
                    {
                        // A replayed event is removed from storage only after Kinesis accepts it.
                        if (obj.SeverSynced == ScholarInsightType.OFFLINE_SYNC.Value)
                        {
                            DBQueryManager.Instance.deleteScholarOfflineInsightRecord(obj.EventTime);
                        }
                    }
                    System.Console.WriteLine("Successfully sent record to Kinesis. Sequence number: {0}", response.SequenceNumber);
                    // A failure while writing the log is caught separately, so it cannot send an
                    // already accepted record into the outer catch, where it would be queued
                    // again.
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
                    if (obj.SeverSynced == ScholarInsightType.ONLINE_SYNC.Value)
                    {
                        // On an exception a new event is queued and a replayed event stays stored
                        // for the next replay. The log write below has no guard, so a failure
                        // there propagates to the caller.
                        SetOfflineInsight(obj);
                    }
                    System.Console.WriteLine("Failed to send record  to Kinesis. Exception: {0}", ex.Message);
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { "log function= Failed to send record  to Kinesis. AWSInsights ,message=" + ex.Message });
                    notifyComplete(this, RoutedEventArgs);
                }
            }
        }
        /// <summary>
        /// Replays only rows still marked OFFLINE_SYNC, sending them one at a time and
        /// synchronously. Completion is reported once after the loop, in addition to any per-event
        /// notifications raised inside OnlineInsight.
        /// </summary>
        internal void ExecuteAll()
        {
            DataTable dtInsight = DBQueryManager.Instance.getScholarInsightValues();
            for (int i = 0; i < dtInsight.Rows.Count; i++)
            {
                if (dtInsight.Rows[i]["server_synced"].ToString() == ScholarInsightType.OFFLINE_SYNC.Value)
                {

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

                    OnlineInsight(sm);
                }
            }
            notifyComplete(this, RoutedEventArgs);
        }
    }
}
