/*
 * The calls the page makes to Facebook's Graph API at the address the settings give: a group's
 * members page by page, and a member's picture. Facebook's errors are thrown with its message.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Obsalin
{
    public class FacebookClient
    {
        private readonly AppSettings cfg;

        public FacebookClient(AppSettings cfg)
        {
            this.cfg = cfg;
        }

        /// <summary>
        /// Takes the ID from a group URL such as https://www.facebook.com/groups/{id}/members, or
        /// gives the input back as the ID.
        /// </summary>
        public static string GroupId(string input)
        {
            var match = Regex.Match(input, @"/groups/([^/?#]+)");
            return match.Success ? match.Groups[1].Value : input.Trim();
        }

        public string MembersUrl(string groupId, int limit)
        {
            return cfg.FacebookUrl.TrimEnd('/') + "/" + Uri.EscapeDataString(groupId) + "/members?fields=id,name,link,picture&limit=" + limit
                + "&access_token=" + Uri.EscapeDataString(cfg.AccessToken);
        }

        public JObject Get(string url)
        {
            using (var web = new WebClient { Encoding = Encoding.UTF8 })
            {
                try
                {
                    return JObject.Parse(web.DownloadString(url));
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                        throw new Exception((string)JObject.Parse(reader.ReadToEnd())["error"]["message"], ex);
                }
            }
        }

        public Image GetImage(string url)
        {
            using (var web = new WebClient())
                return Image.FromStream(new MemoryStream(web.DownloadData(url)));
        }
    }
}
