/*
 * Stores blog accounts, their keyword and channel lists and their collected videos in an Access
 * database through OleDb, and tells the scheduler which blogs are due for a search or a post.
 * Reads run on a connection from DBManager.GetConnection that is disposed when each method ends.
 * Writes go through DBManager.ExecuteNonQuery or ExecuteScalar with a dictionary of parameter
 * values. When saving, a blog is found by its URL; everywhere else it is found by its numeric ID,
 * which also ties keyword, channel and video rows to it. Rows become objects only through
 * GetBlog(reader) and GetVideo(reader), which read every column by name, so UpgradeDB must bring
 * an older database up to version 4 before any blog is loaded.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using Functions;
using static VideoJeeter.VideoFenvarexLib;

namespace VideoJeeter
{
    /// <summary>
    /// Holds no state except lockobj, which only SaveBlog uses; every other method works only
    /// through the database.
    /// </summary>
    public static class VideoDB
    {
        /// <summary>
        /// DEFAULT VALUE (Daily Post Count)
        /// </summary>
        private const int POST_COUNT_DEFAULT = 15;

        /// <summary>
        /// Constant variable for DataGridView recordsPerPage
        /// </summary>
        public const int PAGE_SIZE = 20;

        /// <summary>
        /// Used to add or update a blog
        /// </summary>
        /// <param name="blog">The target blog info</param>
        /// <param name="lockit">lock or not</param>
        public static void SaveBlog(Blog blog, bool lockit)
        {
            // The URL decides between insert and update. A stored URL rewrites that row, so two
            // Blog objects with the same URL end up as one row, and changing Url on a saved blog
            // makes the next save insert a second row.
            string qry;

            if (!IsBlogExisting(blog.Url))
            {
                 // Lists 38 columns, matched one for one and in the same order by the 38
                 // dictionary entries below. The text column blogid holds Blog.BlogID and is
                 // separate from the numeric ID used as blogid in the keyword, channel and video
                 // tables.
                 qry = @"INSERT INTO blog (blogurl, loginid, pword, title, lastUpdated, nextUpdateOn, maxPostCountDaily, autoupdate, poststate, pingSearch, postnote, postgap, newPostFeedUrl, 
                    lastSearchOn, nextSearchOn, isdraft, type, twscreenname, twtoken, twtokensecret, twuserid, embedcode,dontautosearch, category, hascaptchaerror, twittererror, fbaccesstoken, 
                    fberror, disqualify, fbappid, fbappsecret, fbpgacctok, fbpageid, refresh_token, success_code, access_token, blogid, selflink) 
                    VALUES(@blogurl, @loginid, @pword, @title, @lastUpdated, @nextUpdateOn, @maxPostCountDaily, @autoupdate, @poststate, @pingSearch, 
                    @postnote, @postgap, @newPostFeedUrl, @lastSearchOn, @nextSearchOn, @isdraft, @type, @twscreenname, @twtoken, @twtokensecret, @twuserid, @embedcode, 
                    @dontautosearch, @category, @hascaptchaerror, @twittererror, @fbaccesstoken, @fberror, @disqualify, @fbappid, @fbappsecret, @fbpgacctok, @fbpageid, 
                    @refresh_token, @success_code, @access_token, @blogid, @selflink)";
            }
            else
            {
                // The URL goes into the WHERE clause as a literal with every single quote doubled,
                // so a URL a'b is written as 'a''b'. The statement therefore keeps exactly the 38
                // placeholders of the INSERT and can be bound from the same dictionary.
                qry = @"UPDATE blog SET blogurl=@blogurl, loginid=@loginid, pword=@pword, title=@title, lastUpdated=@lastUpdated, nextUpdateOn=@nextUpdateOn, 
                    maxPostCountDaily=@maxPostCountDaily, autoupdate=@autoupdate, poststate=@poststate, pingSearch=@pingsearch, postnote=@postnote, postgap=@postgap, 
                    newPostFeedUrl=@newPostFeedUrl, lastSearchOn=@lastSearchOn, nextSearchOn=@nextSearchOn, isdraft=@isdraft, type=@type, twscreenname=@twscreenname,
                    twtoken=@twtoken, twtokensecret=@twtokensecret, twuserid=@twuserid,embedcode=@embedcode,dontautosearch=@dontautosearch, category=@category, 
                    hascaptchaerror=@hascaptchaerror, twittererror = @twittererror, fbaccesstoken = @fbaccesstoken, fberror = @fberror, disqualify=@disqualify, 
                    fbappid=@fbappid, fbappsecret=@fbappsecret, fbpgacctok=@fbpgacctok, fbpageid=@fbpageid, refresh_token=@refresh_token, 
                    success_code=@success_code, access_token=@access_token, blogid=@blogid, selflink=@selflink WHERE blog.blogurl='" + blog.Url.Replace("'", "''") + "'";
            }

            // Access through OleDb matches placeholders by position, not by name, so @pingsearch
            // in the UPDATE still takes the pingSearch entry; keep these entries in the same order
            // as the columns in both statements. A null Note is stored as an empty string, and
            // State and Type are stored by name so that GetBlog can read them back with
            // Enum.Parse.
            DBManager.ExecuteNonQuery(qry, new Dictionary<string, object>() { 
                {"blogurl", blog.Url},{"loginid", blog.LoginID},{"pword", blog.Password},{"title", blog.Title},{"lastUpdated", blog.LastUpdatedOn},
                {"nextUpdateOn",blog.NextUpdateOn},{"maxPostCountDaily", blog.MaxPostCountDaily},{"autoupdate", blog.AutoUpdate},{"poststate", blog.State.ToString()},
                {"pingSearch", blog.PingSearch},{"postnote", blog.Note != null ? blog.Note : ""},{"postgap", blog.PostGap},{"newPostFeedUrl", blog.NewPostFeedUrl},
                {"lastSearchOn", blog.LastSearchOn},{"nextSearchOn", blog.NextSearchOn},{"isdraft", blog.IsDraft},{"type", blog.Type.ToString()},
                {"twscreenname", blog.TwScreenName},{"twtoken", blog.TwToken},{"twtokensecret", blog.TwTokenSecret},{"twuserid", blog.TwUserID},{"embedcode", blog.EmbedCode},
                {"dontautosearch", blog.DontAutoSearch},{"category", blog.Category},{"hascaptchaerror", blog.HasCaptchaError},{"twittererror", blog.TwitterError},
                {"fbaccesstoken", blog.FacebookAccessToken},{"fberror", blog.FacebookError},{"disqualify", blog.Disqualify},{"fbappid", blog.FBAppID},{"fbappsecret", blog.FBAppSecret},
                {"fbpgacctok", blog.FBPageAccessToken},{"fbpageid", blog.FBPageID}, {"refresh_token", blog.Refresh_Token}, {"success_code", blog.Success_Code},
                {"access_token", blog.Access_Token}, {"blogid", blog.BlogID}, {"selflink", blog.SelfLink}
            });

            // Null lists are replaced on the caller's object itself, so the saves below delete the
            // blog's stored keywords and channels and insert none.
            if (blog.Keywords == null) blog.Keywords = new List<string>();
            if (blog.Channels == null) blog.Channels = new List<string>();

            #region Lock the thread
            // With lockit true, the delete-and-reinsert of keywords and channels runs under
            // lockobj, so two such calls can't interleave their deletes and inserts. The blog row
            // above is written outside the lock, and a call with lockit false is not held back by
            // the lock.
            if (lockit)
            {
                lock (lockobj)
                {
                    // Both lists are stored under blog.ID, not the URL, so the object must already
                    // carry the row's numeric ID when it is saved.
                    SaveBlogKeywords(blog.Keywords, blog.ID);
                    SaveBlogChannels(blog.Channels, blog.ID);
                }
            }
            else
            {
                SaveBlogKeywords(blog.Keywords, blog.ID);
                SaveBlogChannels(blog.Channels, blog.ID);
            }
            #endregion
        }

        #region LockObject
        /// <summary>
        /// Taken only by SaveBlog calls that pass lockit true.
        /// </summary>
        private static object lockobj = new object();
        #endregion

        /// <summary>
        /// Changes the NextUpdateDate of a blog
        /// </summary>
        /// <param name="blogid">The blog's id</param>
        /// <param name="nextupdatedate">The new nextupdate date</param>
        public static void ChangeBlogNextUpdateDate(int blogid, DateTime nextupdatedate)
        {
            // Updates one column by numeric ID, and an unknown ID changes no rows without an
            // error. nextUpdateOn is the value GetBlogsToPostOn compares with the current time, so
            // a future date keeps the blog out of the posting list until then.
            string qry = "UPDATE blog SET nextUpdateOn=@newdate WHERE ID=@blogid";
            DBManager.ExecuteNonQuery(qry, new Dictionary<string, object>() { { "newdate", nextupdatedate }, { "blogid", blogid } });
        }

        /// <summary>
        /// Changes the LastUpdateDate of a blog
        /// </summary>
        /// <param name="blogid">The blog's id</param>
        /// <param name="lasteupdatedate">The new lastupdate date</param>
        public static void ChangeBlogLastUpdateDate(int blogid, DateTime lasteupdatedate)
        {
            // lastUpdated is read back by GetBlog into LastUpdatedOn; a null there would come back
            // as Blog.BEGIN_DATE.
            string qry = "UPDATE blog SET lastUpdated=@lastdate WHERE ID=@blogid";
            DBManager.ExecuteNonQuery(qry, new Dictionary<string, object>() { { "lastdate", lasteupdatedate }, { "blogid", blogid } });
        }

        /// <summary>
        /// Changes the LastSearchDate of a blog
        /// </summary>
        /// <param name="blogid">The blog's id</param>
        /// <param name="lastsearchdate">The new lastsearh date</param>
        public static void ChangeBlogLastSearchDate(int blogid, DateTime lastsearchdate)
        {
            // lastSearchOn is only stored and read back here; the search schedule itself depends
            // on nextSearchOn.
            string qry = "UPDATE blog SET lastSearchOn=@lastsearchdate WHERE ID=@blogid";
            DBManager.ExecuteNonQuery(qry, new Dictionary<string, object>() { { "lastsearchdate", lastsearchdate }, { "blogid", blogid } });
        }

        /// <summary>
        /// Changes the NextSearch date of a blog
        /// </summary>
        /// <param name="blogid">The blog's id</param>
        /// <param name="nextSearchOn">The new nextsearch date</param>
        public static void ChangeBlogNextSearchDate(int blogid, DateTime nextSearchOn)
        {
            // nextSearchOn is what GetBlogsToSearchYoutube compares with the current time, so a
            // future date removes the blog from the search list until that time passes.
            string qry = "UPDATE blog SET nextSearchOn=@nextSearchOn WHERE ID=@blogid";
            DBManager.ExecuteNonQuery(qry, new Dictionary<string, object>() { { "nextSearchOn", nextSearchOn }, { "blogid", blogid } });
        }

        /// <summary>
        /// Saves the channels of a particular blog
        /// </summary>
        /// <param name="channels">The channels</param>
        /// <param name="blogid">The target blog id</param>
        public static void SaveBlogChannels(List<string> channels, int blogid)
        {
            // Replaces the blog's whole channel set: all its rows are deleted first, then one row
            // is inserted for each list entry, each as its own statement. An empty list leaves the
            // blog with no channels, and duplicates in the list become duplicate rows. A failure
            // partway leaves only the channels inserted so far, and a null list throws at the
            // foreach after the delete has already run.
            string qry = "DELETE FROM channel WHERE blogid=@blogid";
            DBManager.ExecuteNonQuery(qry, new Dictionary<string, object>() { { "blogid", blogid } });

            qry = "INSERT INTO channel (blogid, channelurl) VALUES(@blogid, @channel)";
            foreach (string channel in channels)
            {
                DBManager.ExecuteNonQuery(qry, new Dictionary<string, object>() { { "blogid", blogid }, { "channel", channel } });
            }
        }

        /// <summary>
        /// Gets a specific blog's channels
        /// </summary>
        /// <param name="blogid">The target blog's id</param>
        /// <returns></returns>
        public static List<string> GetBlogChannels(int blogid)
        {
            // The query has no ORDER BY, so the list order may differ from the order passed to
            // SaveBlogChannels.
            string qry = @"SELECT channelurl FROM channel WHERE blogid=@blogid";

            List<string> retval = new List<string>();
            // ExecuteReader needs an open connection, so GetConnection has to return one already
            // open; disposing it at the end of the using block closes it.
            using (OleDbConnection conn = DBManager.GetConnection())
            {
                OleDbCommand cmd = new OleDbCommand(qry, conn);
                cmd.Parameters.AddWithValue("blogid", blogid);

                using (OleDbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            retval.Add(reader["channelurl"].ToString());
                        }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Saves a blog's keywords
        /// </summary>
        /// <param name="keywords">The keywords</param>
        /// <param name="blogid">Target blog id</param>
        public static void SaveBlogKeywords(List<string> keywords, int blogid)
        {
            // Uses the same replace-all pattern as SaveBlogChannels, so the same empty, duplicate,
            // null and partial-failure behaviour applies to keywords.
            string qry = "DELETE FROM keyword WHERE blogid=@blogid";
            DBManager.ExecuteNonQuery(qry, new Dictionary<string, object>() { { "blogid", blogid } });

            qry = "INSERT INTO keyword (blogid, keyword) VALUES(@blogid, @keyword)";
            foreach (string keyword in keywords)
            {
                DBManager.ExecuteNonQuery(qry, new Dictionary<string, object>() { { "blogid", blogid }, { "keyword", keyword } });
            }
        }

        /// <summary>
        /// Checks if a blog is already registered
        /// </summary>
        /// <param name="url">The target blog's url</param>
        /// <returns></returns>
        public static bool IsBlogExisting(string url)
        {
            // Compares the stored text exactly as given, so URLs that differ only by a trailing
            // slash count as two blogs. SaveBlog's choice between insert and update rests on this
            // count.
            string qry = "SELECT COUNT(ID) FROM blog WHERE blogurl=@blogurl";
            return Convert.ToInt32(DBManager.ExecuteScalar(qry, new Dictionary<string, object>() { { "blogurl", url } })) > 0;
        }

        /// <summary>
        /// Gets the count of all blogs
        /// </summary>
        /// <returns></returns>
        public static int GetBlogCount()
        {
            string qry = "SELECT COUNT(ID) FROM Blog";
            // COUNT always yields a number, so an empty table gives 0 rather than DBNull.
            return Convert.ToInt32(DBManager.ExecuteScalar(qry));
        }

        /// <summary>
        /// Gets all blogs
        /// </summary>
        /// <returns></returns>
        public static List<Blog> GetBlogs()
        {
            // Every row is mapped by GetBlog(reader), so a database that hasn't been upgraded and
            // lacks a column makes this method throw.
            string qry = "SELECT * FROM Blog";

            List<Blog> retval = new List<Blog>();

            using (OleDbConnection conn = DBManager.GetConnection())
            {
                OleDbCommand cmd = new OleDbCommand(qry, conn);
                using (OleDbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            Blog blog = GetBlog(reader);
                            retval.Add(blog);
                        }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Converts the reader as a blog data
        /// </summary>
        /// <param name="reader">The data reader</param>
        /// <returns></returns>
        private static Blog GetBlog(OleDbDataReader reader)
        {
            // Maps one row to a Blog. Text columns use ToString, so a DBNull becomes an empty
            // string. The boolean, ID and type columns go through Convert or Enum.Parse and need a
            // real value in the row.
            Blog blog = new Blog();
            blog.LoginID = reader["loginid"].ToString();
            blog.Password = reader["pword"].ToString();
            blog.Url = reader["blogurl"].ToString();
            blog.AutoUpdate = Convert.ToBoolean(reader["autoupdate"]);
            // A null date becomes Blog.BEGIN_DATE, so callers always get a date value; the same
            // rule applies to the other three schedule dates below.
            blog.LastUpdatedOn = reader["lastUpdated"] != DBNull.Value ? Convert.ToDateTime(reader["lastUpdated"]) : Blog.BEGIN_DATE;
            // A null daily count falls back to POST_COUNT_DEFAULT, which is 15.
            blog.MaxPostCountDaily = reader["maxPostCountDaily"] != DBNull.Value ? Convert.ToInt32(reader["maxPostCountDaily"]) : POST_COUNT_DEFAULT;
            blog.NewPostFeedUrl = reader["newPostFeedUrl"].ToString();
            blog.NextUpdateOn = reader["nextUpdateOn"] != DBNull.Value ? Convert.ToDateTime(reader["nextUpdateOn"]) : Blog.BEGIN_DATE;
            blog.Note = reader["postnote"].ToString();
            blog.PingSearch = Convert.ToBoolean(reader["pingSearch"]);
            // postgap falls back to POST_COUNT_DEFAULT as well, so a null gap also reads as 15.
            blog.PostGap = reader["postgap"] != DBNull.Value ? Convert.ToInt32(reader["postgap"]) : POST_COUNT_DEFAULT;
            // The column holds the member name that SaveBlog wrote with ToString. A null means
            // PostState.Continuous, and a name that matches no member makes Enum.Parse throw.
            blog.State = reader["poststate"] != DBNull.Value ? (PostState)Enum.Parse(typeof(PostState), reader["poststate"].ToString()) : PostState.Continuous;
            blog.Title = reader["title"].ToString();
            blog.LastSearchOn = reader["lastSearchOn"] != DBNull.Value ? Convert.ToDateTime(reader["lastSearchOn"]) : Blog.BEGIN_DATE;
            blog.NextSearchOn = reader["nextSearchOn"] != DBNull.Value ? Convert.ToDateTime(reader["nextSearchOn"]) : Blog.BEGIN_DATE;
            // This numeric key is the value the keyword, channel and video tables store as blogid.
            blog.ID = Convert.ToInt32(reader["ID"]);
            blog.IsDraft = Convert.ToBoolean(reader["isdraft"]);
            // Unlike poststate, type has no null fallback: a null reads as an empty string, and
            // Enum.Parse throws on it.
            blog.Type = (Blogtype)Enum.Parse(typeof(Blogtype), reader["type"].ToString());
            blog.TwScreenName = reader["twscreenname"].ToString();
            blog.TwToken = reader["twtoken"].ToString();
            blog.TwTokenSecret = reader["twtokensecret"].ToString();
            blog.TwUserID = reader["twuserid"].ToString();
            blog.EmbedCode = reader["embedcode"].ToString();
            blog.DontAutoSearch = Convert.ToBoolean(reader["dontautosearch"]);
            blog.Category = reader["category"].ToString();
            blog.HasCaptchaError = Convert.ToBoolean(reader["hascaptchaerror"]);
            blog.TwitterError = Convert.ToBoolean(reader["twittererror"]);
            blog.FacebookAccessToken = reader["fbaccesstoken"].ToString();
            blog.FacebookError = Convert.ToBoolean(reader["fberror"]);
            blog.Disqualify = Convert.ToBoolean(reader["disqualify"]);
            blog.FBAppID = reader["fbappid"].ToString();
            blog.FBAppSecret = reader["fbappsecret"].ToString();
            blog.FBPageAccessToken = reader["fbpgacctok"].ToString();
            blog.FBPageID = reader["fbpageid"].ToString();
            blog.Refresh_Token = reader["refresh_token"].ToString();
            blog.Success_Code = reader["success_code"].ToString();
            blog.Access_Token = reader["access_token"].ToString();
            // blogid here is a text column mapped to BlogID, not the numeric ID read above.
            blog.BlogID = reader["blogid"].ToString();
            blog.SelfLink = reader["selflink"].ToString();
            return blog;
        }

        /// <summary>
        /// Gets a specific blog by its url
        /// </summary>
        /// <param name="url">The target url</param>
        /// <returns></returns>
        public static Blog GetBlog(string url)
        {
            // Returns null when no row has this URL; if several rows match, only the first is
            // mapped.
            string qry = "SELECT * FROM blog WHERE blogurl=@blogurl";

            Blog retval = null;

            using (OleDbConnection conn = DBManager.GetConnection())
            {
                OleDbCommand cmd = new OleDbCommand(qry, conn);
                cmd.Parameters.AddWithValue("blogurl", url);

                using (OleDbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        // Read is called once after HasRows, so only the first row is mapped.
                        reader.Read();
                        retval = GetBlog(reader);
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Gets a blog by id
        /// </summary>
        /// <param name="blogid">The target blog id</param>
        /// <returns></returns>
        public static Blog GetBlog(int blogid)
        {
            // Returns null when no blog has this ID.
            string qry = "SELECT * FROM blog WHERE ID=@blogid";

            Blog retval = null;

            using (OleDbConnection conn = DBManager.GetConnection())
            {
                OleDbCommand cmd = new OleDbCommand(qry, conn);
                cmd.Parameters.AddWithValue("blogid", blogid);

                using (OleDbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        reader.Read();
                        retval = GetBlog(reader);
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Gets all blogs which are ready to be searched for new videos
        /// </summary>
        /// <returns></returns>
        public static List<Blog> GetBlogsToSearchYoutube()
        {
            // nextSearchOn must be strictly earlier than now. A null nextSearchOn never compares
            // true in SQL, so such a blog is left out here even though GetBlog would report its
            // date as BEGIN_DATE.
            string qry = "SELECT * FROM blog WHERE nextSearchOn < @datenow AND dontautosearch = false";

            List<Blog> retval = new List<Blog>();

            using (OleDbConnection conn = DBManager.GetConnection())
            {
                OleDbCommand cmd = new OleDbCommand(qry, conn);
                // The parameter is declared as OleDbType.Date before its value is set, so Access
                // gets its own date type. The comparison uses local time from DateTime.Now.
                cmd.Parameters.Add("datenow", OleDbType.Date);
                cmd.Parameters["datenow"].Value = DateTime.Now;
                using (OleDbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            Blog blog = GetBlog(reader);
                            retval.Add(blog);
                        }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Gets all blogs which are ready to be posted on
        /// </summary>
        /// <returns></returns>
        public static List<Blog> GetBlogsToPostOn()
        {
            // Uses the same due check as GetBlogsToSearchYoutube, but on nextUpdateOn, and a blog
            // with autoupdate off never appears here, whatever its date.
            string qry = "SELECT * FROM blog WHERE nextUpdateOn < @datenow AND autoupdate = true";

            List<Blog> retval = new List<Blog>();

            using (OleDbConnection conn = DBManager.GetConnection())
            {
                OleDbCommand cmd = new OleDbCommand(qry, conn);
                cmd.Parameters.Add("datenow", OleDbType.Date);
                cmd.Parameters["datenow"].Value = DateTime.Now;
                using (OleDbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            Blog blog = GetBlog(reader);
                            retval.Add(blog);
                        }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Returns the keywords of a specific blog
        /// </summary>
        /// <param name="blogid">Target blog id</param>
        /// <returns></returns>
        public static List<string> GetBlogKeywords(int blogid)
        {
            // The query has no ORDER BY, so keywords need not come back in the order
            // SaveBlogKeywords inserted them.
            string qry = @"SELECT keyword FROM keyword WHERE blogid=@blogid";

            List<string> retval = new List<string>();

            using (OleDbConnection conn = DBManager.GetConnection())
            {
                OleDbCommand cmd = new OleDbCommand(qry, conn);
                cmd.Parameters.AddWithValue("blogid", blogid);

                using (OleDbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            retval.Add(reader["keyword"].ToString());
                        }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Saves a Youtube Video
        /// </summary>
        /// <param name="video">The video to save</param>
        public static void SaveVideo(Video video)
        {
            string qry;
            // A video is matched by its YouTube code together with the blog ID, so the same video
            // can be stored once for each blog.
            if (!IsVideoExisting(video.YoutubeCode, video.BlogID))
            {
                qry = @"INSERT INTO video (blogid, keywords, categories, description, title, thumbnail, author, collectedOn, rating, posted, postedon, youtubecode, url) 
                      VALUES(@blogid, @keywords, @categories, @description, @title, @thumbnail, @author, @collectedOn, @rating, @posted, @postedon, @youtubecode, @url)";
            }
            else
            {
                qry = @"UPDATE video SET blogid=@blogid, keywords=@keywords, categories=@categories, description=@description, title=@title, thumbnail=@thumbnail, author=@author, collectedon=@collectedon,
                        rating=@rating, posted=@posted, postedon=@postedon, youtubecode=@youtubecode, url=@url WHERE youtubecode=@youtubecode AND blogid=@blogid";
            }

            // postedon gets the current time on every save, whatever Posted holds. Keywords pass
            // through GetWordInLimit with 250 before being stored, and the entries follow the
            // placeholder order of the INSERT.
            DBManager.ExecuteNonQuery(qry, new Dictionary<string, object>() { 
                {"blogid", video.BlogID}, {"keywords", video.Keywords.GetWordInLimit(250)}, {"categories", video.Categories},
                {"description",video.Description},{"title", video.Title},{"thumbnail", video.Thumbnail},{"author", video.Author},
                {"collectedOn", video.CollectedOn},{"rating", video.Rating},{"posted", video.Posted},{"postedon", DateTime.Now},
                {"youtubecode", video.YoutubeCode},{"url", video.Url}
            });
        }

        /// <summary>
        /// Checks if a video is already exsiting
        /// </summary>
        /// <param name="youtubevideoid">The youtube video code</param>
        /// <param name="blogid">The target blog id</param>
        /// <returns></returns>
        public static bool IsVideoExisting(string youtubevideoid, int blogid)
        {
            // Counts rows that match both the code and the blog; any count above zero means the
            // video is already stored for that blog.
            string qry = "SELECT COUNT(ID) FROM video WHERE youtubecode=@utubecode AND blogid=@blogid";
            return Convert.ToInt32(DBManager.ExecuteScalar(qry, new Dictionary<string, object>() { { "utubecode", youtubevideoid }, { "blogid", blogid } })) > 0;
        }

        /// <summary>
        /// Gets an unpposted video
        /// </summary>
        /// <param name="blogid">The target blog id</param>
        /// <returns></returns>
        public static Video GetUnpostedVid(int blogid)
        {
            // TOP 1 with ascending ID picks the unposted row with the lowest ID, so videos come
            // out in the order they were inserted. Returns null when the blog has none left.
            string qry = @"SELECT TOP 1 * FROM video WHERE blogid=@blogid AND posted = false ORDER BY ID";
            Video retval = null;

            using (OleDbConnection conn = DBManager.GetConnection())
            {
                OleDbCommand cmd = new OleDbCommand(qry, conn);
                cmd.Parameters.AddWithValue("blogid", blogid);

                using (OleDbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        reader.Read();
                        retval = GetVideo(reader);
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Gets a video based on the video id
        /// </summary>
        /// <param name="videoid">Target video id</param>
        public static Video GetVideoFromID(int videoid)
        {
            // Returns null when no video has this ID.
            string qry = @"SELECT * FROM video WHERE ID=@videoid";
            Video retval = null;

            using (OleDbConnection conn = DBManager.GetConnection())
            {
                OleDbCommand cmd = new OleDbCommand(qry, conn);
                cmd.Parameters.AddWithValue("videoid", videoid);

                using (OleDbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        reader.Read();
                        retval = GetVideo(reader);
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Converts the data of a data reader to a video info
        /// </summary>
        /// <param name="reader">The data reader to convert</param>
        /// <returns></returns>
        private static Video GetVideo(OleDbDataReader reader)
        {
            // collectedOn, postedon, rating and posted are converted without a DBNull check, so
            // those columns must hold values; SaveVideo always writes postedon.
            Video video = new Video();
            video.Author = reader["author"].ToString();
            video.BlogID = Convert.ToInt32(reader["blogid"]);
            video.Categories = reader["categories"].ToString();
            video.CollectedOn = Convert.ToDateTime(reader["collectedOn"]);
            video.Description = reader["description"].ToString();
            video.ID = Convert.ToInt32(reader["ID"]);
            video.Keywords = reader["keywords"].ToString();
            video.Posted = Convert.ToBoolean(reader["posted"]);
            video.PostedOn = Convert.ToDateTime(reader["postedon"]);
            video.Rating = Convert.ToInt32(reader["rating"]);
            video.Thumbnail = reader["thumbnail"].ToString();
            video.Title = reader["title"].ToString();
            video.Url = reader["url"].ToString();
            video.YoutubeCode = reader["youtubecode"].ToString();
            return video;
        }

        /// <summary>
        /// Gets a video's maximum id of a particular blog
        /// </summary>
        /// <param name="blogid">The target blog id</param>
        /// <returns></returns>
        public static int GetVidMaxID(int blogid)
        {
            // MAX covers posted and unposted rows alike. A blog with no videos yields DBNull,
            // which is returned as 0.
            string qry = "SELECT MAX(ID) FROM video WHERE blogid=@blogid";
            object val = DBManager.ExecuteScalar(qry, new Dictionary<string, object>() { { "blogid", blogid } });
            if (val != DBNull.Value)
                return Convert.ToInt32(val);
            else return 0;
        }

        /// <summary>
        /// Gets unposted videos
        /// </summary>
        /// <param name="blogid">The blog id</param>
        /// <param name="page">The page of the list</param>
        /// <param name="pagesize">The number of videos per page</param>
        /// <returns></returns>
        public static List<Video> GetUnpostedVideos(int blogid, int page, int pagesize)
        {
            // Pages run newest first by walking ID boundaries, not by an offset. startid begins one
            // past the blog's highest video ID, and each page before the one requested moves it lower.
            int startid = GetVidMaxID(blogid) + 1;

            // A startid of 1 means the blog has no video rows at all, and null is returned.
            if (startid > 1)
            {
                // Page 1 needs no skipping and reads from the highest ID itself; a page of 0 or
                // less does the same, because neither the if nor the loop runs.
                if (page > 1)
                {
                    // Each pass skips one page: it takes the next pagesize unposted IDs strictly
                    // below startid and moves startid to the smallest of them. With unposted IDs 1
                    // to 50, pagesize 20 and page 3, the first pass reads 50..31 and sets 31. The
                    // second pass reads 30..11 and sets 11, and the final query returns 10 down to
                    // 1.
                    for (int i = 1; i < page; i++)
                    {
                        string qry1 = "SELECT MIN(ID) FROM (SELECT TOP " + pagesize + " ID FROM video WHERE blogid=@blogid AND posted = false AND ID < @startid ORDER BY ID DESC) AS tb";
                        object val1 = DBManager.ExecuteScalar(qry1, new Dictionary<string, object>() { { "blogid", blogid }, { "startid", startid } });
                        if (val1 != DBNull.Value)
                            startid = Convert.ToInt32(val1);
                        else
                        {
                            // A page past the end returns null, not an empty list, so callers must
                            // check for null.
                            return null;
                        }
                    }
                }

                // ID<startid leaves out the row that closed the page before, so the pages do not
                // overlap. For page 1 from 51, this returns 50 down to 31.
                string qry = @"SELECT TOP " + pagesize + " * FROM video WHERE blogid=@blogid AND posted = false AND ID<@startid ORDER BY ID DESC";
                Video video = null;
                // Filled from newest to oldest, matching the ORDER BY ID DESC.
                List<Video> retval = new List<Video>();

                using (OleDbConnection conn = DBManager.GetConnection())
                {
                    OleDbCommand cmd = new OleDbCommand(qry, conn);
                    cmd.Parameters.AddWithValue("blogid", blogid);
                    cmd.Parameters.AddWithValue("startid", startid);

                    using (OleDbDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                video = GetVideo(reader);
                                retval.Add(video);
                            }
                        }
                    }
                }

                // When the blog has videos but none on this page are unposted, this is an empty
                // list rather than null.
                return retval;
            }

            return null;
        }

        /// <summary>
        /// Gets the blog to where a video belongs to
        /// </summary>
        /// <param name="videoid">The video's id</param>
        public static Blog GetBlogFromVideoID(int videoid)
        {
            // The subquery finds the video's numeric blogid. An unknown video ID, or a video whose
            // blog is gone, gives null.
            string qry = "SELECT * FROM blog WHERE ID = (SELECT blogid FROM video WHERE ID=@videoid)";
            Blog retval = null;

            using (OleDbConnection conn = DBManager.GetConnection())
            {
                OleDbCommand cmd = new OleDbCommand(qry, conn);
                cmd.Parameters.AddWithValue("videoid", videoid);

                using (OleDbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        reader.Read();
                        retval = GetBlog(reader);
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Gets the count of all unposted videos of a specific blog
        /// </summary>
        /// <param name="blogid">Target blog id</param>
        /// <returns></returns>
        public static int GetUnpostedVideoCount(int blogid)
        {
            // posted=0 is the same test as posted = false in the other queries, since Access
            // stores No as 0.
            string qry = "SELECT COUNT(ID) FROM video WHERE blogid=@blogid AND posted=0";
            return Convert.ToInt32(DBManager.ExecuteScalar(qry, new Dictionary<string, object>() { { "blogid", blogid } }));
        }

        /// <summary>
        /// Gets the newest blog id (Maximum id)
        /// </summary>
        /// <returns></returns>
        public static int GetNewestBlogID()
        {
            // Returns 0 when the blog table is empty, because MAX then yields DBNull.
            string qry = "SELECT MAX(ID) FROM blog";
            object val = DBManager.ExecuteScalar(qry);
            if (val != DBNull.Value)
                return Convert.ToInt32(val);
            else return 0;
        }

        /// <summary>
        /// Deletes the specific blog
        /// </summary>
        /// <param name="blogid">The target blog id to be deleted</param>
        public static void DeleteBlog(int blogid)
        {
            // Deletes the blog row first, then its videos, keywords and channels by numeric
            // blogid, as four separate statements with no transaction. A failure between them
            // leaves child rows whose blog is already gone. The ID is part of the SQL text, so the
            // parameter dictionary is empty.
            DBManager.ExecuteNonQuery("DELETE FROM blog WHERE ID=" + blogid, new Dictionary<string, object>());

            DBManager.ExecuteNonQuery("DELETE FROM video WHERE blogid=" + blogid, new Dictionary<string, object>());

            DBManager.ExecuteNonQuery("DELETE FROM keyword WHERE blogid=" + blogid, new Dictionary<string, object>());

            DBManager.ExecuteNonQuery("DELETE FROM channel WHERE blogid=" + blogid, new Dictionary<string, object>());
        }

        #region Upgrader

        /// <summary>
        /// Creates the version-1 database from the schema under DATA_PATH beside the program when
        /// there is none at DB_CONNSTRING's place, then upgrades it to the current version.
        /// </summary>
        public static void CreateDB()
        {
            string dbfile = Globals.DB_CONNSTRING.Substring(Globals.DB_CONNSTRING.IndexOf("Data Source=") + "Data Source=".Length);
            if (!File.Exists(dbfile))
            {
                Directory.CreateDirectory(dbfile.Substring(0, dbfile.LastIndexOf('\\')));
                string schema = File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + Globals.DATA_PATH + "videojeet.sql");
                foreach (string qry in schema.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (qry.Trim().Length > 0)
                        DBManager.ExecuteNonQuery(qry, null);
                }
            }

            UpgradeDB();
        }

        /// <summary>
        /// Gets the database version
        /// </summary>
        /// <returns></returns>
        public static double GetDatabaseVersion()
        {
            // ExecuteScalar returns the first column of the first row, so the version table is
            // expected to hold a single row with a single numeric column.
            string qry = "SELECT * FROM VERSION";

            double retval = 0;

            try
            {
                retval = Convert.ToDouble(DBManager.ExecuteScalar(qry));
            }
            catch (OleDbException ex)
            {
                if (ex.ErrorCode == -2147217865)
                    retval = 1;
                //A missing version table means the database predates versioning,
                //and Access/JET only reports that through this error code
                else throw ex;
            }

            return retval;
        }

        /// <summary>
        /// Upgrades the Database
        /// </summary>
        public static void UpgradeDB()
        {
            // The steps chain within one pass of the loop because each if sees the ver set by the
            // one before it. For example, version 2 runs Upg2To3 and then Upg3To4, and the loop
            // ends at 4. A database at 4 or higher runs nothing. ver is advanced locally rather
            // than read again, so a step that swallows its own errors still counts as done.
            double ver = GetDatabaseVersion();

            while (ver < Globals.DATABASE_VERSION)
            {
                if (ver == 1)
                {
                    DBUpgrader.Upg1To2();
                    ver = 2;
                }

                if (ver == 2)
                {
                    DBUpgrader.Upg2To3();
                    ver = 3;
                }

                if (ver == 3)
                {
                    DBUpgrader.Upg3To4();
                    ver = 4;
                }
            }
        }

        /// <summary>
        /// Each method moves the schema up by one version and ends with the version table holding
        /// the new number. UpgradeDB calls them only in order from 1 to 4.
        /// </summary>
        public static class DBUpgrader
        {
            /// <summary>
            /// Has no error handling, so any failure here, such as a version table that already
            /// exists, propagates out of UpgradeDB. The version table is created and set to 2
            /// before the three columns are added.
            /// </summary>
            public static void Upg1To2()
            {
                string qry = "CREATE TABLE version (version Number);";
                DBManager.ExecuteNonQuery(qry, null);

                qry = "INSERT INTO version (version) VALUES(2)";
                DBManager.ExecuteNonQuery(qry, null);

                // GetBlog reads category, hascaptchaerror and twittererror, so these must exist
                // before any blog is loaded.
                qry = "ALTER TABLE blog ADD COLUMN category Text[255]";
                DBManager.ExecuteNonQuery(qry, null);

                qry = "ALTER TABLE blog ADD COLUMN hascaptchaerror YesNo";
                DBManager.ExecuteNonQuery(qry, null);

                qry = "ALTER TABLE blog ADD COLUMN twittererror YesNo";
                DBManager.ExecuteNonQuery(qry, null);
            }

            /// <summary>
            /// Each statement sits in its own empty catch, so a column that already exists, or any
            /// other failure, is ignored and the remaining columns are still tried. Running this
            /// step twice leaves the schema as it was after the first run.
            /// </summary>
            public static void Upg2To3()
            {
                string qry;
                try
                {
                    qry = "ALTER TABLE blog ADD COLUMN disqualify YesNo";
                    DBManager.ExecuteNonQuery(qry, null);
                }
                catch
                {

                }

                try
                {
                    qry = "ALTER TABLE blog ADD COLUMN fbappid Text[255]";
                    DBManager.ExecuteNonQuery(qry, null);
                }
                catch
                {

                }

                try
                {
                    qry = "ALTER TABLE blog ADD COLUMN fbappsecret Text[255]";
                    DBManager.ExecuteNonQuery(qry, null);
                }
                catch
                {

                }
                try
                {
                    qry = "ALTER TABLE blog ADD COLUMN fbpgacctok Text[255]";
                    DBManager.ExecuteNonQuery(qry, null);
                }
                catch
                {

                }

                try
                {
                    qry = "ALTER TABLE blog ADD COLUMN fbpageid Text[255]";
                    DBManager.ExecuteNonQuery(qry, null);
                }
                catch
                {

                }

                try
                {
                    // The version row is updated last, after all column attempts, and a failure
                    // here is ignored too; UpgradeDB sets its local ver to 3 either way.
                    qry = "UPDATE version SET version = 3";
                    DBManager.ExecuteNonQuery(qry, null);
                }
                catch
                {

                }
            }

            /// <summary>
            /// Follows the same pattern as Upg2To3 and adds the five columns that GetBlog reads
            /// last: refresh_token, success_code, access_token, blogid and selflink.
            /// </summary>
            public static void Upg3To4()
            {
                string qry;
                try
                {
                    qry = "ALTER TABLE blog ADD COLUMN refresh_token Text[255]";
                    DBManager.ExecuteNonQuery(qry, null);
                }
                catch
                {

                }

                try
                {
                    qry = "ALTER TABLE blog ADD COLUMN success_code Text[255]";
                    DBManager.ExecuteNonQuery(qry, null);
                }
                catch
                {

                }

                try
                {
                    qry = "ALTER TABLE blog ADD COLUMN access_token Text[255]";
                    DBManager.ExecuteNonQuery(qry, null);
                }
                catch
                {

                }

                try
                {
                    qry = "ALTER TABLE blog ADD COLUMN blogid Text[255]";
                    DBManager.ExecuteNonQuery(qry, null);
                }
                catch
                {

                }

                try
                {
                    qry = "ALTER TABLE blog ADD COLUMN selflink Text[255]";
                    DBManager.ExecuteNonQuery(qry, null);
                }
                catch
                {

                }

                try
                {
                    // Writes 4, the value at which UpgradeDB's loop stops.
                    qry = "UPDATE version SET version = 4";
                    DBManager.ExecuteNonQuery(qry, null);
                }
                catch
                {

                }
            }
        }
        #endregion
    }
}
