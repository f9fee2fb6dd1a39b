/*
 * One line of a process's log.
 */
using System;

namespace Obsalin
{
    public class Log
    {
        public DateTime Time { get; set; } = DateTime.Now;
        public string Message { get; set; }
    }
}
