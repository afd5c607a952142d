/*
 * Small helpers shared by ObroTro, VideoJeeter and VideojeetApp: number and date formatting for
 * display, joining a post link to its blog, a plain page download, and string extensions for
 * query strings, length limits and HTML paragraphs.
 */
using System;
using System.Net;
using System.Text;
using System.Web;

namespace Functions
{
    public static class Functions
    {
        /// <summary>
        /// Groups thousands, so 1234567 gives "1,234,567".
        /// </summary>
        public static string FormatNum(int num)
        {
            return num.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Describes how long ago a date was, in its largest whole unit, such as "3 days ago".
        /// </summary>
        public static string GetRelativeTime(DateTime date)
        {
            TimeSpan span = DateTime.Now - date;
            if (span.TotalDays >= 365) return Ago((int)(span.TotalDays / 365), "year");
            if (span.TotalDays >= 30) return Ago((int)(span.TotalDays / 30), "month");
            if (span.TotalDays >= 1) return Ago((int)span.TotalDays, "day");
            if (span.TotalHours >= 1) return Ago((int)span.TotalHours, "hour");
            if (span.TotalMinutes >= 1) return Ago((int)span.TotalMinutes, "minute");
            return "just now";
        }

        private static string Ago(int count, string unit)
        {
            return count + " " + unit + (count == 1 ? "" : "s") + " ago";
        }

        /// <summary>
        /// Joins a relative link such as "?p=42" or "/?p=42" to the blog's URL with one slash
        /// between them. An absolute link, or an empty one, comes back as it is.
        /// </summary>
        public static string CombineUrl(string baseUrl, string link)
        {
            if (string.IsNullOrEmpty(link) || Uri.IsWellFormedUriString(link, UriKind.Absolute))
                return link;
            return baseUrl.TrimEnd('/') + "/" + link.TrimStart('/');
        }

        /// <summary>
        /// Returns the reply's body as text. With data empty it is a GET; otherwise data is
        /// posted as a form. Network errors reach the caller.
        /// </summary>
        public static string GetWebPageData(string url, string data)
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                if (string.IsNullOrEmpty(data))
                    return client.DownloadString(url);
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                return client.UploadString(url, data);
            }
        }
    }

    public static class Extensions
    {
        /// <summary>
        /// Encodes the text for a query string value, so "a b&amp;c" gives "a+b%26c".
        /// </summary>
        public static string URLEncode(this string text)
        {
            return HttpUtility.UrlEncode(text);
        }

        /// <summary>
        /// Keeps the whole words that fit in limit characters. A null gives "", and a first word
        /// longer than the limit is cut at the limit.
        /// </summary>
        public static string GetWordInLimit(this string text, int limit)
        {
            if (text == null)
                return "";
            if (text.Length <= limit)
                return text;
            int cut = text.LastIndexOf(' ', limit);
            return (cut > 0 ? text.Substring(0, cut) : text.Substring(0, limit)).TrimEnd();
        }

        /// <summary>
        /// Turns each non-empty line into an HTML-encoded paragraph. A null or empty text gives "".
        /// </summary>
        public static string ToHtmlParagraphs(this string text)
        {
            StringBuilder html = new StringBuilder();
            if (text != null)
            {
                foreach (string line in text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
                    html.Append("<p>" + HttpUtility.HtmlEncode(line.Trim()) + "</p>");
            }
            return html.ToString();
        }
    }
}
