/*
 * Stands in for the part of Facebook's Graph API that the program calls, on 127.0.0.1 only:
 * GET /{group}/members pages a group's members with cursors and a next URL, GET /{member}/picture
 * answers the picture's bytes, and errors answer like Graph API (unknown group 404 code 100,
 * missing or wrong token 400 code 190). Groups, members and pictures come from a JSON data file:
 * {"groups":[{"id":"..","members":[{"id":"..","name":"..","link":"..","picture":"file.png"}]}]},
 * read again on each request, with the pictures beside it.
 * Start: mono Facebook.exe --port P --token T --data FILE [--page-size N]
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Facebook
{
    public class FacebookServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string dataFile;
        private readonly string token;
        private readonly int pageSize;

        public FacebookServer(int port, string token, string dataFile, int pageSize = 25)
        {
            this.token = token;
            this.dataFile = dataFile;
            this.pageSize = pageSize;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public static void Main(string[] args)
        {
            string Arg(string name, string fallback) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault() ?? fallback;
            var port = int.Parse(Arg("--port", "8025"));
            new FacebookServer(port, Arg("--token", ""), Arg("--data", "sample/group.json"), int.Parse(Arg("--page-size", "25"))).Start();
            Console.WriteLine("Facebook stand-in on http://127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        Answer(listener.GetContext());
                    }
                    catch (Exception) when (!listener.IsListening)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var parts = request.Url.AbsolutePath.Trim('/').Split('/');
            var groups = (JArray)JObject.Parse(File.ReadAllText(dataFile))["groups"];
            var status = 404;
            var body = Error("Unsupported get request. Object with ID '" + parts[0] + "' does not exist", 100);
            if (parts.Length == 2 && parts[1] == "picture")
            {
                var member = groups.SelectMany(g => g["members"]).FirstOrDefault(m => (string)m["id"] == parts[0]);
                if (member != null)
                {
                    // This stub answers the picture route with the image bytes and status 200,
                    // whereas Graph API's picture edge by default answers with a redirect to the
                    // image.
                    Send(context, 200, "image/png", File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(dataFile)), (string)member["picture"])));
                    return;
                }
            }
            else if (request.QueryString["access_token"] != token)
            {
                status = 400;
                body = Error("Invalid OAuth access token.", 190);
            }
            else
            {
                var group = groups.FirstOrDefault(g => (string)g["id"] == parts[0]);
                if (parts.Length == 2 && parts[1] == "members" && group != null)
                {
                    status = 200;
                    body = Members(request, (JArray)group["members"]);
                }
            }
            Send(context, status, "application/json", Encoding.UTF8.GetBytes(body.ToString()));
        }

        /// <summary>
        /// One page from the cursor in "after", of at most the asked limit and the page size.
        /// </summary>
        private JObject Members(HttpListenerRequest request, JArray members)
        {
            var start = int.TryParse(request.QueryString["after"], out var after) ? after : 0;
            var limit = Math.Min(int.TryParse(request.QueryString["limit"], out var asked) && asked > 0 ? asked : pageSize, pageSize);
            var baseUrl = request.Url.GetLeftPart(UriPartial.Authority);
            // Every member carries id, name, link and picture whatever fields asks for, unlike
            // Graph API, which returns only the requested fields.
            var data = members.Skip(start).Take(limit).Select(m => new JObject
            {
                ["id"] = m["id"],
                ["name"] = m["name"],
                ["link"] = m["link"],
                ["picture"] = new JObject { ["data"] = new JObject { ["url"] = baseUrl + "/" + m["id"] + "/picture" } }
            });
            var end = Math.Min(start + limit, members.Count);
            // Cursors here are plain member offsets (after=25 starts at the 26th member), unlike
            // Graph API's opaque cursor strings.
            var paging = new JObject { ["cursors"] = new JObject { ["before"] = start.ToString(), ["after"] = end.ToString() } };
            if (end < members.Count)
                paging["next"] = baseUrl + request.Url.AbsolutePath + "?fields=" + request.QueryString["fields"] + "&limit=" + limit
                    + "&access_token=" + Uri.EscapeDataString(token) + "&after=" + end;
            return new JObject { ["data"] = new JArray(data), ["paging"] = paging };
        }

        private static JObject Error(string message, int code)
        {
            return new JObject { ["error"] = new JObject { ["message"] = message, ["type"] = "OAuthException", ["code"] = code } };
        }

        private static void Send(HttpListenerContext context, int status, string type, byte[] bytes)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
