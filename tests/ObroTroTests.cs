/*
 * Tests ParserTube's YouTube lookups against the services that Online.Start builds from
 * Online.Catalogue, so every expected ID, title and count comes from that catalogue. Some tests
 * call a method and check its return value. Others use With to preset Parameters and hook
 * Finished, call a method that takes no arguments, and then read Result. Those checks run straight
 * after the call, so they expect Finished to have fired and Result to be set by the time the call
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.GData.Client;
using Google.YouTube;
using ObroTro;
using Services;
using Xunit;

namespace Tests
{
    public class ObroTroTests
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so every test starts the online
        /// services again from a fresh Online.Catalogue() call.
        /// </summary>
        private readonly StandIn online = Online.Start(Online.Catalogue());

        /// <summary>
        /// The parser takes its inputs from the Parameters dictionary by key: keyword, videoid,
        /// maxLimit or keywords. The handler is wrapped in a lambda, so a test can pass a closure
        /// that sets a flag or records Result each time Finished fires.
        /// </summary>
        private static ParserTube With(Dictionary<string, object> parameters, Action finished)
        {
            ParserTube parser = new ParserTube { Parameters = parameters };
            parser.Finished += () => finished();
            return parser;
        }

        [Fact]
        public void KeywordSearchFillsStatsInBothOrders()
        {
            ParserTube parser = new ParserTube();
            List<ParserTube.VideoInfo> relevance = parser.GetTopVideosForKeyword("piano");
            // The second argument sets the order. With "date" the expected order turns into p2,
            // p1, while the default relevance order gives p1, p2.
            List<ParserTube.VideoInfo> date = parser.GetTopVideosForKeyword("piano", "date");

            Assert.Equal(new[] { "p1", "p2" }, relevance.Select(v => v.VideoID));
            Assert.Equal(new[] { "p2", "p1" }, date.Select(v => v.VideoID));
            ParserTube.VideoInfo scales = date[0];
            Assert.Equal("piano scales", scales.Title);
            Assert.Equal("http://www.youtube.com/watch?v=p2", scales.URL);
            Assert.Equal("50", scales.ViewCount);
            // NumLikes is an int, while ViewCount stays the string the stats reply gave.
            Assert.Equal(5, scales.NumLikes);
            Assert.Equal("Education", scales.Category);
            Assert.Equal("keys", scales.ChannelID);
            // p1 is private: the stats reply lacks it, so it keeps its search fields only.
            Assert.Equal("piano basics", date[1].Title);
            Assert.Null(date[1].ViewCount);
        }

        [Fact]
        public void VideoKeywordsAreTheTags()
        {
            // The keywords are expected to be the video's tags, in tag order.
            Assert.Equal(new[] { "guitar", "guitar lesson" }, ParserTube.GetVideoKeywords("g03"));
        }

        [Fact]
        public void KeywordFeedsPagePastOnePage()
        {
            bool finished = false;
            ParserTube parser = With(new Dictionary<string, object> { { "keyword", "guitar lesson" } }, () => finished = true);
            parser.GetVideosForKeyword();

            Assert.True(finished);
            // All sixty matching lessons come back, more than one page of ParserTube.PAGESIZE
            // entries, so the keyword feed has to follow its later pages.
            Assert.Equal(60, ((Feed<Video>)parser.Result).Entries.Count());
            // The NoThread variant returns the feed directly. Its first entry is the newest, g60.
            Video newest = new ParserTube().GetVideosForKeywordNoThread("guitar lesson").Entries.First();
            Assert.Equal("g60", newest.VideoId);
            Assert.Equal("guitar lesson 60", newest.Title.Text);
        }

        [Fact]
        public void ChannelInfoCountsAndFirstPageOfUploads()
        {
            ParserTube.UserChannelInfo info = new ParserTube().GetUserInfo("teacher");

            Assert.Equal(1200, info.SubscriberCount);
            Assert.Equal(3400, info.ViewCount);
            // The total covers every upload, not just the page held in Videos. Worked example: the
            // sum of 1 to 60 is 1830, times 10 gives 18300.
            Assert.Equal(Enumerable.Range(1, 60).Sum(n => n * 10), info.TotalVidViews);
            List<Video> uploads = info.Videos.Entries.ToList();
            Assert.Equal(ParserTube.PAGESIZE, uploads.Count);
            Assert.Equal("g60", uploads[0].VideoId);
        }

        [Fact]
        public void VideoDetailsFeedHoldsTheVideo()
        {
            bool finished = false;
            ParserTube parser = With(new Dictionary<string, object> { { "videoid", "g05" } }, () => finished = true);
            parser.GetVideoDetails();

            Assert.True(finished);
            Video video = ((Feed<Video>)parser.Result).Entries.Single();
            Assert.Equal("guitar lesson 5", video.Title.Text);
            // WatchPage keeps the feed's feature=youtube_gdata suffix, unlike the plain watch URL
            // that VideoInfo builds.
            Assert.Equal("http://www.youtube.com/watch?v=g05&feature=youtube_gdata", video.WatchPage.OriginalString);
        }

        [Fact]
        public void RankByFeedStopsAtMaxLimit()
        {
            // Each call builds a fresh parser. maxLimit 10 bounds how far down the newest-first
            // feed the rank search looks.
            int Rank(string id)
            {
                ParserTube parser = With(new Dictionary<string, object> { { "keyword", "guitar lesson" }, { "videoid", id }, { "maxLimit", 10 } }, () => { });
                parser.GetVideoRank();
                return (int)parser.Result;
            }

            // With newest first, g60 is rank 1, so g55 is rank 6. g40 would be rank 21, past the
            // limit of 10, so it is reported as 0.
            Assert.Equal(6, Rank("g55"));
            Assert.Equal(0, Rank("g40"));
        }

        [Fact]
        public void RankByResultsPageCountsAcrossPages()
        {
            ParserTube parser = With(new Dictionary<string, object> { { "keyword", "guitar lesson" }, { "videoid", "g35" } }, () => { });
            parser.GetVideoRankParse();
            // Counting newest first, g35 sits at 60 − 35 + 1 = 26.
            Assert.Equal(26, parser.Result);

            // The same parser is reused with only videoid changed. An ID with no match yields 0,
            // and no rank is left over from the earlier call.
            parser.Parameters["videoid"] = "zz";
            parser.GetVideoRankParse();
            Assert.Equal(0, parser.Result);
        }

        [Fact]
        public void SimilarKeywordsCarryTheirVolumes()
        {
            ParserTube parser = With(new Dictionary<string, object> { { "keyword", "lesson" } }, () => { });
            parser.GetSimilarKeywords();

            // Only one related keyword comes back for "lesson". All three of its volumes equal the
            // sixty guitar-lesson matches.
            ParserTube.KeywordSimilar keyword = ((List<ParserTube.KeywordSimilar>)parser.Result).Single();
            Assert.Equal("guitar lesson", keyword.Keyword);
            Assert.Equal(60, keyword.Volume_Exact);
            Assert.Equal(60, keyword.Volume_Phrase);
            Assert.Equal(60, keyword.Volume_Broad);
        }

        [Fact]
        public void PageOneCheckReportsEachKeyword()
        {
            List<ParserTube.Keyword> keywords = new List<ParserTube.Keyword>
            {
                new ParserTube.Keyword { Title = "guitar lesson" }, new ParserTube.Keyword { Title = "violin" }
            };
            List<object> finished = new List<object>();
            ParserTube parser = null;
            // parser starts as null so the lambda can capture the variable and read Result each
            // time Finished fires. Finished fires once per keyword, and Result has the form
            // "index-Yes" or "index-No".
            parser = With(new Dictionary<string, object> { { "keywords", keywords } }, () => finished.Add(parser.Result));
            parser.CheckVidOnPage1();
            Assert.Equal(new object[] { "0-Yes", "1-No" }, finished);

            List<object> updates = new List<object>();
            // In the NoThread variant, Updated fires with the index of each keyword as it is
            // checked. Afterwards Result holds one bool per keyword, in list order.
            parser.Updated += () => updates.Add(parser.Result);
            parser.CheckVidOnPage1NoThread();
            Assert.Equal(new object[] { 0, 1 }, updates);
            Assert.Equal(new[] { true, false }, (List<bool>)parser.Result);
        }

        [Fact]
        public void BacklinksAreCountedAndDecoded()
        {
            // The first backlink URL has a query string with &, so the test can check that
            // GetBacklinks returns it in literal form.
            online.State.Links.Add(new PageLink { Url = "http://blog.example/a?x=1&y=2", Title = "A", Target = "http://www.youtube.com/watch?v=g01" });
            online.State.Links.Add(new PageLink { Url = "http://blog.example/b", Title = "B", Target = "http://www.youtube.com/watch?v=g01" });
            ParserTube parser = new ParserTube();

            List<ParserTube.Backlinks> links = parser.GetBacklinks("http://www.youtube.com/watch?v=g01", out int total);
            Assert.Equal(2, total);
            Assert.Equal(new[] { "http://blog.example/a?x=1&y=2", "http://blog.example/b" }, links.Select(l => l.URL));

            // No added link points at g02, so the list is empty and the out count is reset to 0.
            Assert.Empty(parser.GetBacklinks("http://www.youtube.com/watch?v=g02", out total));
            Assert.Equal(0, total);
        }

        [Fact]
        public void VideoIdIsTheLastVParameter()
        {
            // v is found even when it comes after other query parameters.
            Assert.Equal("abc", ParserTube.GetVideoIDFromUrl("http://www.youtube.com/watch?feature=x&v=abc"));
            // A URL without v gives an empty string, not null.
            Assert.Equal("", ParserTube.GetVideoIDFromUrl("http://www.youtube.com/watch?feature=x"));
        }

        [Fact]
        public void ConvertToVidInfoFormatsForDisplay()
        {
            ParserTube.VideoInfo video = ParserTube.ConvertToVidInfo(new List<ParserTube.VideoInfoInt>
            {
                new ParserTube.VideoInfoInt
                {
                    Rank = 1, Title = "t", URL = "u", ViewCount = 1234567, CommentCount = 0, FavoriteCount = 12, Rating = 4.567,
                    Published = DateTime.Now.AddDays(-3).AddHours(-1), Keywords = "k", Category = "c", Description = "d", Uploader = "up"
                }
            }).Single();

            // Worked example: 1234567 is shown with group separators, 4.567 is rounded to two
            // decimals as 4.57, and a date 3 days and 1 hour back becomes "3 days ago". A zero
            // count still shows as "0", and the int Rank becomes the string "1".
            Assert.Equal("1,234,567", video.ViewCount);
            Assert.Equal("0", video.CommentCount);
            Assert.Equal("4.57", video.Rating);
            Assert.Equal("3 days ago", video.Published);
            Assert.Equal("1", video.Rank);
        }
    }
}
