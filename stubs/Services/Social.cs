/*
 * The services stand-in's social hosts: Twitter's OAuth PIN sign-in and status updates, and the
 * Facebook Graph API (apps, the user's pages with their tokens, page posts and the short-to-long
 * token exchange).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Services
{
    public partial class StandIn
    {
        private const int TWEET_LENGTH = 140;
        private const int LONG_TOKEN_SECONDS = 5183999;

        private Reply Twitter(Call call)
        {
            // Only oauth_token and oauth_verifier are read from the Authorization header, and the
            // OAuth signature, timestamp and nonce are never checked, whereas Twitter refuses a
            // request whose signature does not verify.
            Dictionary<string, string> oauth = Regex.Matches(call.Headers["Authorization"] ?? "", @"(\w+)=""([^""]*)""").Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value, m => Uri.UnescapeDataString(m.Groups[2].Value));
            oauth.TryGetValue("oauth_token", out string tokenValue);
            switch (call.Path)
            {
                case "/oauth/request_token":
                    Token request = State.Issue("twitter-request", null, TOKEN_SECONDS);
                    request.Verifier = new Random().Next(1000000, 9999999).ToString();
                    return Reply.Text("oauth_token=" + request.Value + "&oauth_token_secret=" + request.Secret + "&oauth_callback_confirmed=true");

                case "/oauth/authorize":
                    // The page the signed-in user sees: it approves the request token and shows the PIN.
                    Token pending = State.Valid("twitter-request", call["oauth_token"]);
                    // The request token is approved at once for the first Twitter account, with no
                    // sign-in and no Authorize button, unlike Twitter's page, which waits for the
                    // user to approve the application.
                    Account user = State.TwitterAccounts.FirstOrDefault();
                    if (pending == null || user == null)
                        return Reply.Html("<p>This page is no longer valid.</p>");
                    pending.Owner = user.Name;
                    return Reply.Html("<p>Enter this PIN in the application:</p><code id=\"oauth_pin\">" + pending.Verifier + "</code>");

                case "/oauth/access_token":
                    Token approved = State.Valid("twitter-request", tokenValue);
                    if (approved == null || approved.Owner == null || !oauth.TryGetValue("oauth_verifier", out string pin) || pin != approved.Verifier)
                        return Reply.Error(401, "Invalid request token or PIN");
                    State.Tokens.Remove(approved);
                    Account account = State.TwitterAccounts.First(a => a.Name == approved.Owner);
                    Token access = State.Issue("twitter-access", account.Name);
                    return Reply.Text("oauth_token=" + access.Value + "&oauth_token_secret=" + access.Secret + "&user_id=" + account.Id + "&screen_name=" + account.Name);

                case "/1.1/statuses/update.json":
                    Token tweeter = State.Valid("twitter-access", tokenValue);
                    if (tweeter == null)
                        return Reply.Error(401, "Could not authenticate you.");
                    string status = call.Form["status"] ?? "";
                    if (status.Length > TWEET_LENGTH || State.Posts.Any(p => p.Site == "twitter:" + tweeter.Owner && p.Text == status))
                        return Reply.Error(403, "Status is over 140 characters or a duplicate.");
                    Post tweet = new Post { Site = "twitter:" + tweeter.Owner, Id = (State.Posts.Count + 1).ToString(), Text = status };
                    State.Posts.Add(tweet);
                    return Reply.Json(new { id_str = tweet.Id, text = status, user = new { screen_name = tweeter.Owner } });
            }
            return Reply.Error(404, "not found");
        }

        private Reply Graph(Call call)
        {
            string[] parts = call.Path.Trim('/').Split('/');
            if (call.Path == "/oauth/access_token")
            {
                Account app = State.FacebookApps.FirstOrDefault(a => a.Id == call["client_id"] && a.Password == call["client_secret"]);
                Token shortToken = State.Valid("facebook-user", call["fb_exchange_token"]);
                if (app == null || shortToken == null)
                    return Reply.Error(400, "Error validating access token.");
                return Reply.Text("access_token=" + State.Issue("facebook-user", shortToken.Owner, LONG_TOKEN_SECONDS).Value + "&expires=" + LONG_TOKEN_SECONDS);
            }
            if (call.Path == "/me/accounts")
            {
                Token user = State.Valid("facebook-user", call["access_token"]);
                if (user == null)
                    return Reply.Error(400, "Invalid OAuth access token.");
                return Reply.Json(new
                {
                    data = State.FacebookPages.Where(p => p.Owner == user.Owner).ToList()
                        .Select(p => new { name = p.Name, id = p.Id, category = "Website", access_token = State.Issue("facebook-page", p.Id).Value })
                });
            }
            if (parts.Length == 2 && parts[1] == "feed" && call.Method == "POST")
            {
                Token page = State.Valid("facebook-page", call["access_token"]);
                if (page == null || page.Owner != parts[0])
                    return Reply.Error(400, "(#200) The user hasn't authorized the application to perform this action");
                Post post = new Post { Site = "facebook:" + parts[0], Id = parts[0] + "_" + (State.Posts.Count + 1), Text = call.Form["message"] };
                State.Posts.Add(post);
                return Reply.Json(new { id = post.Id });
            }
            // Only an app id is looked up here, so any other single id, such as a page or a user,
            // gives 404, whereas the Graph API returns those objects too.
            Account found = parts.Length == 1 ? State.FacebookApps.FirstOrDefault(a => a.Id == parts[0]) : null;
            if (found == null)
                return Reply.Error(404, "Unsupported get request.");
            return Reply.Json(new { id = found.Id, name = found.Name });
        }
    }
}
