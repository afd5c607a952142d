/*
 * Searches YouTube for one keyword and turns each returned video into a VideoInfo, then passes the
 * list to GetVideosStats for further data. The request is built with RestSharp and the reply is
 * read as dynamic JSON, and any exception is swallowed, so the caller gets whatever list existed
 * when it was thrown.
 */
using System;
using System.Collections.Generic;
using HtmlAgilityPack;
using Google.GData.Client;
using Google.GData.YouTube;
using RestSharp;
using Newtonsoft.Json.Linq;
using System.Dynamic;

namespace ObroTro
{
    public partial class ParserTube
  {
    public List<VideoInfo> GetTopVideosForKeyword(string keyword, string vidorder= "relevance")
    {
        List<VideoInfo> lvideos = new List<VideoInfo>();

        var client = new RestClient(YT_BASE_URL + "search");

        var request = new RestRequest();

        request.AddParameter("key", APIKEY_YOUTUBE);
        request.AddParameter("part","snippet");        
        // Only one page is requested (no page token is sent), so PAGESIZE caps the result count.
        request.AddParameter("maxResults", PAGESIZE);
        request.AddParameter("type", "video");
        request.AddParameter("q", keyword);
        // The caller's ordering, "relevance" by default, is sent as-is.
        request.AddParameter("order", vidorder);

        var response = client.Execute(request);
        
        try 
        {
            // Content that is not JSON throws here, leaving the list empty.
            dynamic data = JObject.Parse(response.Content);
            if (data != null && data.items != null && data.items.Count > 0)
            {
                foreach (var vid in data.items)
                {
                    VideoInfo nvid = new VideoInfo();
                    if (vid.id.videoId != null)
                    {
                        nvid.VideoID = vid.id.videoId.ToString();
                    }
                    if (vid.snippet.publishedAt != null)
                    {
                        nvid.Published = vid.snippet.publishedAt.ToString();
                    }
                   
                    if (vid.snippet.title != null)
                    {
                        nvid.Title = vid.snippet.title.ToString();
                    }
                    // @ lets the JSON property "default", a C# keyword, be used as a member name.
                    if (vid.snippet.thumbnails.@default.url != null)
                    {
                        nvid.Thumbnail = vid.snippet.thumbnails.@default.url.ToString();
                    }


                    nvid.URL = "http://www.youtube.com/watch?v=" + nvid.VideoID;
                    // Items without a video id are dropped, so the list may hold fewer than
                    // PAGESIZE entries.
                    if (!string.IsNullOrEmpty(nvid.VideoID))
                    {
                        lvideos.Add(nvid);
                    }
                }
            }

            // If GetVideosStats throws, the catch returns the list built before this call.
            lvideos = GetVideosStats(lvideos);

        }
        catch (Exception)
        {
            
        }

        return lvideos;
    }
  }
}
