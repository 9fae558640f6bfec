/*
 * Subclasses WebClient so that, while HeadOnly is true, each GET request it builds is sent as
 * HEAD; other methods pass through unchanged.
 */
using System;
using System.Net;
using System.Windows;

namespace WinOfflineReader.View
{
	class SocialClient : WebClient
	{
		public bool HeadOnly { get; set; }

		protected override WebRequest GetWebRequest(Uri address)
		{
			WebRequest req = base.GetWebRequest(address);
			if (HeadOnly && req.Method == "GET")
			{
				req.Method = "HEAD";
			}
			return req;
		}
	}
}
