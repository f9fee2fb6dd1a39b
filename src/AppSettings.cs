/*
 * The program's settings: where Facebook is, the access token and the folder that holds the lead
 * lists. Read from a JSON file (defaults when it is missing) and saved back to the same file.
 */
using System.IO;
using Newtonsoft.Json;

namespace Obsalin
{
    public class AppSettings
    {
        public string FacebookUrl { get; set; } = "https://graph.facebook.com";
        public string AccessToken { get; set; } = "";
        public string DataFolder { get; set; }

        [JsonIgnore]
        public string Path { get; set; }

        /// <summary>
        /// The data folder defaults to "data" beside the settings file.
        /// </summary>
        public static AppSettings Load(string path)
        {
            var cfg = File.Exists(path) ? JsonConvert.DeserializeObject<AppSettings>(File.ReadAllText(path)) : new AppSettings();
            cfg.Path = path;
            cfg.DataFolder = cfg.DataFolder ?? System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path), "data");
            return cfg;
        }

        public void Save()
        {
            File.WriteAllText(Path, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }
}
