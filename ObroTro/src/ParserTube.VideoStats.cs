/*
 * Fills in the details of videos whose IDs are already known, using one request per call to the
 * YouTube Data API "videos" endpoint. It asks for the snippet and statistics parts of every ID and
 * copies the description, counts, category name and channel fields back onto the matching
 * VideoInfo objects. The list is changed in place and then returned. It relies on the class's
 * YT_BASE_URL, APIKEY_YOUTUBE and YT_CATEGORIES members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using HtmlAgilityPack;
using RestSharp;

using Google.YouTube;
using Google.GData.YouTube;
using Google.GData.Client;
using Newtonsoft.Json;
using System.Web;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json.Linq;
using System.Web.Script.Serialization;
using Newtonsoft.Json.Serialization;
using System.Runtime.CompilerServices;


namespace ObroTro
{
    public partial class ParserTube
    {
                /// <summary>
                /// Changes the passed objects rather than copies and returns the same list. An
                /// entry keeps its earlier values if its ID is absent from the response or if its
                /// item lacks a snippet or statistics.
                /// </summary>
                private List<VideoInfo> GetVideosStats(List<VideoInfo> videos)
        {
            // Now, just fill out the other information
            var ids = "";
            // Builds a comma-separated ID string with a trailing comma; for example, IDs "a" and
            // "b" give "a,b," before it is trimmed.
            foreach (VideoInfo video in videos)
                ids += video.VideoID + ",";

            // An empty list leaves ids empty, so no request is sent and the list comes back
            // unchanged.
            if (!string.IsNullOrEmpty(ids))
            {
                ids = ids.Substring(0, ids.Length - 1); // trim trailing comma

                var client = new RestClient(YT_BASE_URL + "videos");
                var request = new RestRequest();
                request.AddParameter("key", APIKEY_YOUTUBE);
                request.AddParameter("part", "snippet,statistics");
                // maxResults is set to the number of IDs sent, so a single page of results can
                // hold them all.
                request.AddParameter("maxResults", videos.Count);
                request.AddParameter("id", ids);
                request.Method = Method.GET;

                IRestResponse response = client.Execute(request);
                // The JSON is read through dynamic, so a missing property comes back as null
                // rather than throwing; the null checks below depend on this.
                dynamic json = JObject.Parse(response.Content);
                if (json != null && json.items != null && json.items.Count > 0)
                {
                    foreach (var item in json.items)
                    {
                        // Video description
                        var snippet = item.snippet;
                        if (item.statistics != null && snippet != null)
                        {
                            // Each returned item is matched back to the list by its id, so the
                            // code does not depend on the order of the response.
                            var vid = (string)item.id;

                            var curVidIndex = videos.FindIndex(x => x.VideoID == vid);
                            // Every field of a matched entry is overwritten. Missing text falls
                            // back to "" and missing counts to "0" or 0; likes and dislikes are
                            // parsed to int, while the other counts stay strings.
                            if (snippet.description != null)
                                videos[curVidIndex].Description = snippet.description.ToString(); // full description
                            else
                                videos[curVidIndex].Description = "";

                            // Video viewCount
                            if (item.statistics.viewCount != null)
                                videos[curVidIndex].ViewCount = item.statistics.viewCount.ToString();
                            else
                                videos[curVidIndex].ViewCount = "0";

                            // Video numLikes
                            if (item.statistics.likeCount != null)
                                videos[curVidIndex].NumLikes = Convert.ToInt32(item.statistics.likeCount.ToString());
                            else
                                videos[curVidIndex].NumLikes = 0;

                            // Video numDislikes
                            if (item.statistics.dislikeCount != null)
                                videos[curVidIndex].NumDislikes = Convert.ToInt32(item.statistics.dislikeCount.ToString());
                            else
                                videos[curVidIndex].NumDislikes = 0;

                            // Video numFavorites
                            if (item.statistics.favoriteCount != null)
                                videos[curVidIndex].FavoriteCount = item.statistics.favoriteCount.ToString();
                            else
                                videos[curVidIndex].FavoriteCount = "0";

                            // Video number of comments
                            if (item.statistics.commentCount != null)
                                videos[curVidIndex].CommentCount = item.statistics.commentCount.ToString();
                            else
                                videos[curVidIndex].CommentCount = "0";

                            // Video category, as string
                            if (snippet.categoryId != null && snippet.categoryId.Value != null)
                                videos[curVidIndex].Category = YT_CATEGORIES[Convert.ToInt32(snippet.categoryId.Value)];
                            else
                                videos[curVidIndex].Category = "";

                            // ChannelID
                            if (snippet.channelId != null)
                                videos[curVidIndex].ChannelID = snippet.channelId.ToString();
                            else
                                videos[curVidIndex].ChannelID = "";

                            // ChannelTitle
                            if (snippet.channelTitle != null)
                                videos[curVidIndex].ChannelTitle = snippet.channelTitle.ToString();
                            else
                                videos[curVidIndex].ChannelTitle = "";
                        }
                    }
                }
            }

            // Returns the same list instance that was passed in, now carrying the updated entries.
            return videos;
        }

        
        
    }
}
