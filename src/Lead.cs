/*
 * One group member collected as a lead. The picture is downloaded only when the session asks for
 * images, and is not saved with the lead.
 */
using System.Drawing;
using Newtonsoft.Json;

namespace Obsalin
{
    public class Lead
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Link { get; set; }
        public string PictureUrl { get; set; }
        public string Group { get; set; }

        [JsonIgnore]
        public Image Picture { get; set; }

        public bool SameData(Lead other)
        {
            return Name == other.Name && Link == other.Link && PictureUrl == other.PictureUrl && Group == other.Group;
        }
    }
}
