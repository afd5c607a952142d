/*
 * Wraps Facebook Graph API access around one app id, app secret and access token, creating a
 * FacebookClient from the token when constructed. The URL constants are templates whose bracketed
 * placeholders are filled by string replacement before a request is made. Two static helpers need
 * no instance: one checks an app id by querying the Graph API without a token, and one swaps a
 * token for a long-term token. The nested data classes pair a list of leads with Previous and Next
 * paging values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Facebook;

namespace VideojeetApp
{
	public class FBChap
	{
		public class GroupData
		{
			public string Previous;
			public string Next;
			public List<LeadElem> Groups;
		}
		
		public class EventData
		{
			public string Previous;
			public string Next;
			public List<LeadElem> Events;
		}
		
		public class SearchData
		{
			public string Previous;
			public string Next;
			public List<LeadElem> Searches;
		}

		public class LeadElem
		{
			public string Name;
			public string ID;
		}

		public const string FB_LOGIN_URL = "https://www.facebook.com/dialog/oauth?client_id=[appid]&redirect_uri=https://www.facebook.com/connect/login_success.html&scope=publish_actions,publish_stream,manage_pages&response_type=token";
		public const string TOKEN_EXCHANGE = "https://graph.facebook.com/oauth/access_token?grant_type=fb_exchange_token&client_id=[appid]&client_secret=[appsecret]&fb_exchange_token=[accesstoken]";
		public const string SEARCH_URL = "https://graph.facebook.com/search?q=[query]&type=[type]&access_token=[accesstoken]&limit=100";
		public const string URL_HARV_LEAD_GROUP = "https://graph.facebook.com/[groupcode]/members?access_token=[accesstoken]";
		public const string URL_HARV_LEAD_EVENT = "https://graph.facebook.com/[eventcode]/invited?access_token=[accesstoken]";

		string _appid;
		string _appsecret;
		string _accesstoken;
		FacebookClient _client;

		public FBChap (string appid, string appsecret, string accesstoken)
		{
			_appid = appid;
			_appsecret = appsecret;
			_accesstoken = accesstoken;
			_client = new FacebookClient (_accesstoken);
		}

		/// <summary>
		/// Compares by ID rather than by reference, so a second lead with an existing ID is
		/// dropped. Mutates and returns the same list so calls can be chained; each call scans the
		/// whole list.
		/// </summary>
		private List<LeadElem> AddLead (LeadElem lead, List<LeadElem> leads)
		{
			if (!leads.Any (x => x.ID == lead.ID)) {
				leads.Add (lead);
			}
			return leads;
		}

		public static bool IsAppIDValid (string appid)
		{
			var fb = new FacebookClient ();

			try {
				// Any exception from the request or from the dictionary cast is caught, so an
				// unknown id and a network failure both give false.
				var result = (IDictionary<string, object>)fb.Get (appid);
			} catch (Exception) {
				return false;
			}

			return true;
		}

		public static string GetLongTermToken (string appid, string appsecret, string accesstoken)
		{
			// Replace substitutes every occurrence of each placeholder, and the values are
			// inserted as given.
			var tokenURL = TOKEN_EXCHANGE.Replace (@"[appid]", appid).Replace (@"[appsecret]", appsecret).Replace (@"[accesstoken]", accesstoken);
			// Returns the raw response body unparsed.
			return Functions.Functions.GetWebPageData (tokenURL, "");
		}
	}
}
