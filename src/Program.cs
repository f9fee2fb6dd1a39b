/*
 * Starts the page with the settings kept beside the program.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Obsalin
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            var cfg = AppSettings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.json"));
            Application.Run(new FrmFacebookGroupMember(cfg));
        }
    }
}
