/*
 * Network helpers reached through a lazily created singleton: a local connectivity test, local and
 * public IP lookups, and a URL reachability probe. The methods work on their own and share no
 * fields, so they can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace WinOfflineReader.Utils
{
    class NetworkMonitor
    {
        private static NetworkMonitor instance;

        public bool netAvailable()
        {
            bool status = false;
            // The cheap availability check runs first, so interface statistics are only gathered
            // when some interface reports as connected.
            if (System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
            {
                System.Net.NetworkInformation.NetworkInterface[] _interfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();

                // True only if at least one interface that is Up, not Tunnel and not Loopback has
                // both sent and received IPv4 bytes; an adapter that is up but has had no traffic
                // does not count.
                status = (from face in _interfaces where face.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up where face.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Tunnel && face.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback select face.GetIPv4Statistics() into statistics where statistics.BytesReceived > 0 && statistics.BytesSent > 0 select statistics).Any();
            }
            return status;
        }

        public static NetworkMonitor Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new NetworkMonitor();
                }
                return instance;
            }
        }

        public string GetIPAddress()
        {
           
            String strHostName = Dns.GetHostName();
            Console.WriteLine(strHostName);

            // Takes the first address resolved for the local host name; a resolution failure or an
            // empty address list throws to the caller.
            String strIPAddress = Dns.GetHostByName(strHostName).AddressList[0].ToString();
            Console.WriteLine("My IP Address is :" + strIPAddress);
            return strIPAddress;
        }


        /// <summary>
        /// Returns the response after Close has been called on it; any exception, including a
        /// WebException for an error status or timeout, is logged and turned into null.
        /// </summary>
        public WebResponse publisherUrlCheck(string url)
        {
            WebRequest req = null;
            try
            {
                req = System.Net.WebRequest.Create(url);
                WebResponse resp = req.GetResponse();
                resp.Close();
                req = null;
                return resp;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Message  ::--309--::  " +  ex.ToString());
                req = null;
                
                return null;
            }
        }

        public string GetPublicIpAddress()
        {
            // Services are tried in list order, and the first whose body parses as an IP address
            // wins.
            var ipSites = new List<string>
            {
                "https://ip.readerservice.example/reader/ip/",
                "https://ipv4.icanhazip.com",
                "https://api.ipify.org",
                "https://ipinfo.io/ip",
                "https://checkip.amazonaws.com",
                 "https://wtfismyip.com/text",
                "http://icanhazip.com"
            };

            using (var webClient = new WebClient())
            {
                foreach (var site in ipSites)
                {
                    try
                    {
                        // Any download or parse failure is swallowed and the next site is tried;
                        // the method returns null only after every site has failed.
                        return IPAddress.Parse(webClient.DownloadString(site)).ToString();
                    }
                    catch
                    {
                    }

                    
                }
            }

            return null;
        }
    }
}
