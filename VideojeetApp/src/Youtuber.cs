using System;
using System.Net.Sockets;
using System.Net;
using System.IO;

namespace VideojeetApp
{
	public class Youtuber
	{
		public string GetWebPageData (string strURL)
		{
			// Create a request for the URL.

			var request = (HttpWebRequest)WebRequest.Create (strURL);
			request.Method = "GET";

			// Get the response.

			using (var response = (HttpWebResponse)request.GetResponse ()) {

				// Get the stream containing content returned by the server.

				var dataStream = response.GetResponseStream ();

				// Open the stream using a StreamReader for easy access.

				using (var reader = new StreamReader (dataStream)) {

					// Read the content.

					return reader.ReadToEnd ().Trim ();
				}
			}
		}
	}
}
