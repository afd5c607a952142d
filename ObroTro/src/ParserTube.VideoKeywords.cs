/*
 * Fetches one video's snippet from the YouTube Data API videos endpoint with RestSharp and returns
 * its tags as strings, using the class's base URL and API key constants.
 */
using System.Collections.Generic;
using System.Web;
using Google.GData.Client;
using Google.GData.YouTube;
using System.Dynamic;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace ObroTro
{
    public partial class ParserTube
    {
        public static List<string> GetVideoKeywords(string videoId)
        {
            List<string> resultado = new List<string>();

            var client = new RestClient(YT_BASE_URL + "videos");
            var request = new RestRequest();
            request.AddParameter("id", videoId);
            request.AddParameter("key", APIKEY_YOUTUBE);
            request.AddParameter("part", "snippet");
            request.Method = Method.GET;
            IRestResponse response = client.Execute(request);

            // JObject.Parse throws on a body that is not JSON, so such a response ends in an
            // exception rather than an empty list.
            dynamic result = JObject.Parse(response.Content);

            if (result != null && result.items != null && result.items.Count > 0)
            {
                foreach (var item in result.items)
                {
                    // Items without a tags array are skipped and add nothing.
                    if (item.snippet.tags != null)
                    {
                        for (int i = 0; i < item.snippet.tags.Count; i++)
                        {
                            resultado.Add(item.snippet.tags[i].ToString());
                        }
                    }
                }
            }


            // An unknown id gives an empty items array, so the list comes back empty.
            return resultado;
        }
    }
}
