/*
 * Keeps the lead lists on disk in the data folder: lists.json holds the lists, and
 * leads-{listId}.json the leads of each list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Obsalin
{
    public class LeadStore
    {
        private readonly string folder;

        public LeadStore(string folder)
        {
            this.folder = folder;
        }

        public List<LeadTarget> LoadTargets()
        {
            return Read<List<LeadTarget>>("lists.json") ?? new List<LeadTarget>();
        }

        public void AddTarget(string name)
        {
            var targets = LoadTargets();
            targets.Add(new LeadTarget { Id = Guid.NewGuid().ToString("N"), Name = name });
            Write("lists.json", targets);
        }

        /// <summary>
        /// Inserts the leads whose ID the list lacks, updates those whose data changed and ignores
        /// the rest, counting each in the session.
        /// </summary>
        public void SaveLeads(string listId, List<Lead> leads, AppSession session)
        {
            var file = "leads-" + listId + ".json";
            var saved = Read<List<Lead>>(file) ?? new List<Lead>();
            foreach (var lead in leads)
            {
                var index = saved.FindIndex(x => x.Id == lead.Id);
                if (index < 0)
                {
                    saved.Add(lead);
                    session.JmlInsert++;
                }
                else if (!saved[index].SameData(lead))
                {
                    saved[index] = lead;
                    session.JmlUpdate++;
                }
                else
                {
                    session.JmlIgnored++;
                }
            }
            Write(file, saved);
        }

        private T Read<T>(string file)
        {
            var path = Path.Combine(folder, file);
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : default(T);
        }

        private void Write(string file, object value)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, file), JsonConvert.SerializeObject(value, Formatting.Indented));
        }
    }
}
