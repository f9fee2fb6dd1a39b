/*
 * Drives the page as the program builds it, against the Facebook stand-in started in process on a
 * free port, with the stand-in's sample group of 40 members copied into a new folder for each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using ClosedXML.Excel;
using Facebook;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obsalin.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own folder, server and
    /// page, and Dispose tears them down; the assembly attribute makes the tests run one at a time.
    /// </summary>
    public class PageTests : IDisposable
    {
        /// <summary>
        /// The group id the tests fetch; "999" is used as an id that the server reports as not
        /// existing.
        /// </summary>
        private const string Group = "123456789";
        /// <summary>
        /// A folder unique to this test, deleted with all its contents in Dispose.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "obsalin-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Holds every page built by NewPage, including the extra ones made to read back saved
        /// state, so Dispose can dispose them all.
        /// </summary>
        private readonly List<FrmFacebookGroupMember> pages = new List<FrmFacebookGroupMember>();
        private readonly FacebookServer server;
        private readonly FrmFacebookGroupMember page;

        public PageTests()
        {
            Directory.CreateDirectory(dir);
            // Copies the sample files, group.json among them, so a test can edit the served
            // members without touching the build output.
            foreach (var file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample"))) File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            // Binding to port 0 lets the system pick a free port; the listener is stopped again so
            // the server can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            server = new FacebookServer(port, "token", Path.Combine(dir, "group.json"));
            server.Start();
            // The settings point the page at the local server with the token it accepts, and are
            // written to disk so each page loads them through AppSettings.Load.
            var cfg = new AppSettings { FacebookUrl = "http://127.0.0.1:" + port, AccessToken = "token" };
            File.WriteAllText(Path.Combine(dir, "settings.json"), JsonConvert.SerializeObject(cfg));
            page = NewPage();
        }

        public void Dispose()
        {
            pages.ForEach(p => p.Dispose());
            server.Stop();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Each page reads settings.json afresh, so a second page shows what an earlier one saved.
        /// </summary>
        private FrmFacebookGroupMember NewPage()
        {
            var newPage = new FrmFacebookGroupMember(AppSettings.Load(Path.Combine(dir, "settings.json")));
            newPage.Show();
            pages.Add(newPage);
            return newPage;
        }

        /// <summary>
        /// A checked list is one of the conditions CheckProcess asks for before a run may start.
        /// </summary>
        private void CheckNewList()
        {
            page.AddList("Prospek");
            page.SaveToList.Nodes[0].Checked = true;
        }

        /// <summary>
        /// The waiting timer's Tick handler is called by hand rather than waiting for the timer;
        /// the checks after Run expect the results grid filled and the progress controls hidden by
        /// then.
        /// </summary>
        private void Run(string group, int limit)
        {
            page.LimitResults.Text = limit.ToString();
            Assert.Null(page.CheckProcess());
            page.StartProcess(group).Wait();
            page.TimerWaiting_Tick(null, EventArgs.Empty);
        }

        [Fact]
        public void StartOpensThePageWithItsControls()
        {
            Assert.True(page.BtnProses.Enabled && page.BtnAddList.Enabled && page.BtnRefreshList.Enabled && page.BtnActions.Enabled);
            Assert.Equal(3, page.TabMain.TabCount);
            // The default limit of targets is 10.
            Assert.Equal(10, page.Session.TargetLimit);
            page.Close();
            Assert.True(page.IsDisposed);
        }

        [Fact]
        public void ListsAddedAreSavedAndShownAgainChecked()
        {
            // A name made only of spaces is refused.
            Assert.False(page.AddList(" "));
            Assert.True(page.AddList("Prospek A"));
            Assert.True(page.AddList("Prospek B"));
            // Checking the second list and then refreshing must keep it checked: its text is
            // expected as the tree's Text afterwards.
            page.SaveToList.Nodes[1].Checked = true;
            page.BtnRefreshList.PerformClick();
            Assert.Equal(new[] { "Prospek A", "Prospek B" }, page.SaveToList.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal("Prospek B", page.SaveToList.Text);
            Assert.Equal(new[] { "Prospek A", "Prospek B" }, NewPage().Session.Targets.Select(t => t.Name));
        }

        [Fact]
        public void ProcessNeedsACheckedListAndALimit()
        {
            // With no list checked CheckProcess gives a message; with a list checked but a limit
            // of 0 it still does.
            Assert.NotNull(page.CheckProcess());
            CheckNewList();
            page.LimitResults.Text = "0";
            Assert.NotNull(page.CheckProcess());
        }

        [Fact]
        public void ProcessCollectsTheLimitAcrossPagesThenInsertsIgnoresAndUpdates()
        {
            CheckNewList();
            // The server gives 25 members per page, so a limit of 30 takes two pages and keeps ids
            // 100001 to 100030.
            Run(Group, 30);
            Assert.Equal(2, page.Session.ScrollKe);
            Assert.Equal(Enumerable.Range(100001, 30).Select(i => i.ToString()), page.Session.Results.Select(x => x.Id));
            Assert.Equal(30, page.Session.JmlInsert);
            Assert.Equal(30, page.GridResults.Rows.Count);
            Assert.True(page.BtnExportToExcel.Visible && !page.Waiting.Visible && !page.Progres.Visible);

            // Running again on the same data inserts and updates nothing and counts all 30 as
            // ignored.
            Run(Group, 30);
            Assert.Equal((0, 0, 30), (page.Session.JmlInsert, page.Session.JmlUpdate, page.Session.JmlIgnored));

            var data = Path.Combine(dir, "group.json");
            // Renaming one served member makes the third run update that one lead and ignore the
            // other 29; the saved file leads-{list id}.json still holds 30 leads, the first
            // carrying the new name.
            File.WriteAllText(data, File.ReadAllText(data).Replace("Andi Saputra", "Andi S."));
            Run(Group, 30);
            Assert.Equal((0, 1, 29), (page.Session.JmlInsert, page.Session.JmlUpdate, page.Session.JmlIgnored));
            var saved = JsonConvert.DeserializeObject<List<Lead>>(File.ReadAllText(Path.Combine(page.Session.Cfg.DataFolder, "leads-" + page.Session.ListIds[0] + ".json")));
            Assert.Equal(30, saved.Count);
            Assert.Equal("Andi S.", saved[0].Name);
        }

        [Fact]
        public void FacebookErrorsEndTheProcessInTheLogs()
        {
            CheckNewList();
            // An unknown group and a wrong token both end the run with no results, and the
            // server's error text lands in the logs; the token is changed on the session's
            // settings in memory only.
            Run("999", 10);
            Assert.Empty(page.Session.Results);
            Assert.Contains(page.Session.Logs, l => l.Message.Contains("does not exist"));

            page.Session.Cfg.AccessToken = "wrong";
            Run(Group, 10);
            Assert.Empty(page.Session.Results);
            Assert.Contains(page.Session.Logs, l => l.Message.Contains("Invalid OAuth access token"));
        }

        [Fact]
        public void SecondClickStopsAfterThePageInHand()
        {
            // A limit of 40 would take two pages, but clicking the button while the run is going
            // stops it after the first page, leaving 25 results.
            CheckNewList();
            page.LimitResults.Text = "40";
            Assert.Null(page.CheckProcess());
            var work = page.StartProcess(Group);
            page.BtnProses.PerformClick();
            work.Wait();
            Assert.Equal(25, page.Session.Results.Count);
            Assert.Equal(25, page.Session.JmlInsert);
        }

        [Fact]
        public void OptionsLogEachRequestAndLoadThePictures()
        {
            CheckNewList();
            // With debug on, each request is logged as a line starting "GET "; with images on,
            // each of the 3 results gets a Picture. The group is given as a full group URL here.
            page.IsDebug.Checked = true;
            page.IsLoadImages.Checked = true;
            Run("https://www.facebook.com/groups/" + Group + "/members", 3);
            Assert.Equal(3, page.Session.Results.Count(x => x.Picture != null));
            Assert.Contains(page.Session.Logs, l => l.Message.StartsWith("GET "));
        }

        [Fact]
        public void GroupIdIsTakenFromAGroupUrl()
        {
            // The id is taken from after /groups/ in a URL, and a bare id has its spaces trimmed.
            Assert.Equal("42", FacebookClient.GroupId("https://www.facebook.com/groups/42/members"));
            Assert.Equal("42", FacebookClient.GroupId(" 42 "));
        }

        [Fact]
        public void ExportReadsBackWithTheSameRows()
        {
            CheckNewList();
            Run(Group, 3);
            var file = Path.Combine(dir, "leads.xlsx");
            page.ExportToExcel(file);
            using (var book = new XLWorkbook(file))
            {
                // Cells 1 to 5 of every used row are read as strings: the header row first, then
                // one row per result in the same order as Session.Results.
                var rows = book.Worksheet(1).RowsUsed().Select(r => r.Cells(1, 5).Select(c => c.GetString()).ToArray());
                var expected = page.Session.Results.Select(x => new[] { x.Id, x.Name, x.Link, x.PictureUrl, x.Group });
                Assert.Equal(new[] { new[] { "ID", "Nama", "Link", "Foto", "Grup" } }.Concat(expected), rows);
            }
        }

        [Fact]
        public void ClearCacheEmptiesResultsLogsAndGrids()
        {
            CheckNewList();
            Run(Group, 3);
            // Clearing the cache empties both lists and both grids and hides the export button
            // again.
            page.MnClearCache.PerformClick();
            Assert.Empty(page.Session.Results);
            Assert.Empty(page.Session.Logs);
            Assert.Equal(0, page.GridResults.Rows.Count + page.GridLogs.Rows.Count);
            Assert.False(page.BtnExportToExcel.Visible);
        }

        [Fact]
        public void TestFetchCountsOnePageOrGivesTheError()
        {
            page.LimitResults.Text = "40";
            // A test fetch reads one page only, so it gives 25 even with a limit of 40; for an
            // unknown group it throws with the server's error, and it creates no data folder.
            Assert.Equal(25, page.TestGroup(Group));
            Assert.Contains("does not exist", Assert.ThrowsAny<Exception>(() => page.TestGroup("999")).Message);
            Assert.False(Directory.Exists(page.Session.Cfg.DataFolder));
        }

        [Fact]
        public void SettingsSavedAreReadByANewStart()
        {
            var folder = Path.Combine(dir, "other");
            // The URL, token and data folder are saved to settings.json and read back by a new
            // page, though the folder does not exist.
            page.SaveSettings("http://127.0.0.1:1", "token2", folder);
            var cfg = NewPage().Session.Cfg;
            Assert.Equal(("http://127.0.0.1:1", "token2", folder), (cfg.FacebookUrl, cfg.AccessToken, cfg.DataFolder));
        }
    }
}
