/*
 * Stand-in for the online services the program talks to (YouTube, Google, Yahoo and the others
 * its later parts name), none of which this machine can reach. One HTTP service on 127.0.0.1
 * answers the paths the project and the library stand-ins call, computing each answer from its
 * own State, which a run or a test fills. Register() joins it in with WebRequest.RegisterPrefix:
 * a request for https://host/path goes to http://127.0.0.1:port/host/path, so the project's code
 * reaches it unchanged. WordPress blogs are served at http://127.0.0.1:port/wordpress/name. Sign-in
 * is a plain stand-in: it issues and checks tokens, nothing more. Requests are answered one at a
 * time on the service's own thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace Services
{
    public partial class StandIn
    {
        private static readonly string[] Hosts =
        {
            "www.googleapis.com", "gdata.youtube.com", "www.youtube.com", "ads.youtube.com", "www.google.com",
            "siteexplorer.search.yahoo.com", "accounts.google.com", "www.blogger.com", "blogsearch.google.com", "api.bitly.com",
            "api.twitter.com", "graph.facebook.com"
        };

        private readonly HttpListener listener = new HttpListener();

        public State State { get; set; } = new State();
        public int Port { get; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

        public StandIn()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Sends every http and https request for the stand-in's hosts to this service.
        /// </summary>
        public void Register()
        {
            foreach (string host in Hosts)
            {
                WebRequest.RegisterPrefix("http://" + host + "/", new Redirect(this));
                WebRequest.RegisterPrefix("https://" + host + "/", new Redirect(this));
            }
        }

        private class Redirect : IWebRequestCreate
        {
            private readonly StandIn service;

            public Redirect(StandIn service)
            {
                this.service = service;
            }

            public WebRequest Create(Uri uri)
            {
                return WebRequest.CreateDefault(new Uri(service.BaseUrl + uri.Host + uri.PathAndQuery));
            }
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                Reply reply;
                try
                {
                    Call call = new Call(context.Request);
                    lock (State)
                        reply = Route(call);
                }
                catch (Exception ex)
                {
                    reply = Reply.Error(500, ex.Message);
                }
                byte[] body = Encoding.UTF8.GetBytes(reply.Body);
                context.Response.StatusCode = reply.Status;
                context.Response.ContentType = reply.Type + "; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private Reply Route(Call call)
        {
            switch (call.Host)
            {
                case "www.googleapis.com": return GoogleApis(call);
                case "gdata.youtube.com": return GData(call);
                case "www.youtube.com": return YouTube(call);
                case "ads.youtube.com": return KeywordTool(call);
                case "www.google.com": return call.Path == "/accounts/ClientLogin" ? ClientLogin(call) : GoogleSearch(call);
                case "siteexplorer.search.yahoo.com": return SiteExplorer(call);
                case "accounts.google.com": return OAuthToken(call);
                case "www.blogger.com": return BloggerFeed(call);
                case "blogsearch.google.com": return Ping(call);
                case "api.bitly.com": return Shorten(call);
                case "api.twitter.com": return Twitter(call);
                case "graph.facebook.com": return Graph(call);
                case "wordpress": return WordPress(call);
            }
            return Reply.Error(404, "no such host");
        }

        /// <summary>
        /// One request as the service sees it: the host it was meant for, the path below it, the
        /// query and, for a form post, the form.
        /// </summary>
        public class Call
        {
            public Call(HttpListenerRequest request)
            {
                string raw = request.RawUrl.Substring(1);
                int slash = raw.IndexOf('/');
                Host = slash < 0 ? raw : raw.Substring(0, slash);
                raw = slash < 0 ? "/" : raw.Substring(slash);
                int question = raw.IndexOf('?');
                Path = HttpUtility.UrlDecode(question < 0 ? raw : raw.Substring(0, question));
                Query = HttpUtility.ParseQueryString(question < 0 ? "" : raw.Substring(question + 1));
                Method = request.HttpMethod;
                Headers = request.Headers;
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    Body = reader.ReadToEnd();
                Form = (request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded")
                    ? HttpUtility.ParseQueryString(Body) : new NameValueCollection();
            }

            public string Host { get; }
            public string Path { get; }
            public string Method { get; }
            public string Body { get; }
            public NameValueCollection Query { get; }
            public NameValueCollection Form { get; }
            public NameValueCollection Headers { get; }

            /// <summary>
            /// A value from the query or, failing that, from the form.
            /// </summary>
            public string this[string name]
            {
                get { return Query[name] ?? Form[name]; }
            }
        }

        public class Reply
        {
            public int Status = 200;
            public string Type;
            public string Body;

            public static Reply Json(object data)
            {
                return new Reply { Type = "application/json", Body = JsonConvert.SerializeObject(data) };
            }

            public static Reply Xml(XElement root, string type = "application/atom+xml")
            {
                return new Reply { Type = type, Body = root.ToString() };
            }

            public static Reply Html(string html)
            {
                return new Reply { Type = "text/html", Body = "<html><body>" + html + "</body></html>" };
            }

            public static Reply Text(string text)
            {
                return new Reply { Type = "text/plain", Body = text };
            }

            public static Reply Error(int status, string message)
            {
                return new Reply { Status = status, Type = "application/json", Body = JsonConvert.SerializeObject(new { error = message }) };
            }
        }
    }
}
