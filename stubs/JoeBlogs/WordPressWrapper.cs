/*
 * Stand-in for the JoeBlogs WordPress library, which no package registry serves. It holds the
 * members the project calls, each an XML-RPC call to the blog's xmlrpc.php with the login. A
 * fault from the blog, such as a refused login, is thrown as an exception with its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace JoeBlogs
{
    public interface IWordPressWrapper
    {
        IEnumerable<Author> GetAuthors();
        IEnumerable<Category> GetCategories();
        int NewCategory(string description, int parentCategoryId, string name, string slug);
        int NewPost(Post post, bool publish);
    }

    public class Author
    {
        public string DisplayName { get; set; }
    }

    public class Category
    {
        public string Name { get; set; }
    }

    public class Post
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public string[] Categories { get; set; }
        public string[] Tags { get; set; }
        public DateTime DateCreated { get; set; }
    }

    public class WordPressWrapper : IWordPressWrapper
    {
        private const int BLOG_ID = 0;
        private readonly string url;
        private readonly string username;
        private readonly string password;

        public WordPressWrapper(string url, string username, string password)
        {
            this.url = url;
            this.username = username;
            this.password = password;
        }

        public IEnumerable<Author> GetAuthors()
        {
            return Items("wp.getAuthors").Select(a => new Author { DisplayName = (string)a["display_name"] });
        }

        public IEnumerable<Category> GetCategories()
        {
            return Items("wp.getCategories").Select(c => new Category { Name = (string)c["categoryName"] });
        }

        public int NewCategory(string description, int parentCategoryId, string name, string slug)
        {
            return Convert.ToInt32(Call("wp.newCategory", BLOG_ID, username, password, new Dictionary<string, object>
            {
                { "name", name }, { "slug", slug }, { "parent_id", parentCategoryId }, { "description", description }
            }));
        }

        public int NewPost(Post post, bool publish)
        {
            return Convert.ToInt32(Call("metaWeblog.newPost", BLOG_ID, username, password, new Dictionary<string, object>
            {
                { "title", post.Title }, { "description", post.Body }, { "categories", post.Categories },
                { "mt_keywords", string.Join(",", post.Tags) }, { "dateCreated", post.DateCreated }
            }, publish));
        }

        private IEnumerable<IDictionary<string, object>> Items(string method)
        {
            return ((List<object>)Call(method, BLOG_ID, username, password)).Cast<IDictionary<string, object>>();
        }

        private object Call(string method, params object[] args)
        {
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "text/xml";
                XElement reply = XElement.Parse(client.UploadString(url, XmlRpc.Request(method, args).ToString()));
                XElement fault = reply.Element("fault");
                if (fault != null)
                    throw new Exception((string)((IDictionary<string, object>)XmlRpc.Parse(fault.Element("value")))["faultString"]);
                return XmlRpc.Parse(reply.Element("params").Element("param").Element("value"));
            }
        }
    }
}
