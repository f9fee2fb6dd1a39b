/*
 * Keeps one session's changeable state as public properties that callers read and set directly.
 * The constructor fills in empty defaults, and SetData swaps the result and log lists together
 * while refreshing the timestamp.
 */
using System;
using System.Collections.Generic;

namespace Obsalin
{
    public class AppSession
    {
        public string Code { get; set; }
        public string Name { get; set; }

        public string LastProcess { get; set; }

        public string SearchKeyword { get; set; }
        
        public string Category { get; set; }

        public int TargetLimit { get; set; } = 10;
        
        public bool IsDebug { get; set; } = false;
        public bool IsLoadImage { get; set; } = false;
        public int Page { get; set; } = 1;
        public int ScrollKe { get; set; } = 1;
        //proses
        public bool IsProcessing { get; set; } = false;
        public bool IsStopScroll { get; set; } = false;
        public AppSettings Cfg { get; set; }
        public List<LeadTarget> Targets { get; set; }
        public List<Lead> Results { get; set; }
        public List<Log> Logs { get; set; }
        public List<string> ListIds { get; set; }
        public List<string> ListIdsStr { get; set; }

        public int JmlInsert { get; set; } = 0;
        public int JmlUpdate { get; set; } = 0;
        public int JmlIgnored { get; set; } = 0;
        
        
        public DateTime LastUpdate { get; set; }
       


        /// <summary>
        /// Strings start empty and every list starts new, so nothing is null until a setter or
        /// SetData replaces it. Cfg is kept exactly as passed.
        /// </summary>
        public AppSession(string code, string name, AppSettings cfg)
        {
            Code = code;
            Name = name;
            LastProcess = "";
            SearchKeyword = "";
            Category = "";
            
            Cfg = cfg;
            Targets = new List<LeadTarget>();
            Results = new List<Lead>();
            Logs = new List<Log>();
            ListIds = new List<string>();
            ListIdsStr = new List<string>();
            
            LastUpdate = DateTime.UtcNow;
        }

        

        /// <summary>
        /// Stores the given list references, not copies, so later changes the caller makes to those
        /// lists show here. Targets, ListIds and the counters are left as they were.
        /// </summary>
        public void SetData(List<Lead> results, List<Log> logs)
        {
            Results = results;
            Logs = logs;

            LastUpdate = DateTime.UtcNow;
        }
    }
}
