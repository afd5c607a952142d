/*
 * Declares a nested delegate type inside the partial ParserTube class, grouped under a Delegates &
 * Events region.
 */
#region Using Directives

using HttpWebRequest = System.Net.HttpWebRequest;
using RestSharp;
using RestSharp.Deserializers;
using HtmlAgilityPack;
using System.Web.Script.Serialization;
using RestSharp.Extensions;
using Google.GData.YouTube;
using Google.GData.Client;
using System.Net;

#endregion

namespace ObroTro
{
    public partial class ParserTube
    {
        #region Delegates & Events

        /// <summary>
        /// Matches any method with no parameters and a void return, so an invocation passes no data
        /// to its targets.
        /// </summary>
        public delegate void FinishedDelegate();
        #endregion
    }
}
