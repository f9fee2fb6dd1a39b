/*
 * The page that collects a Facebook group's members as leads into the checked lead lists. The
 * worker fills the session; the timer shows its progress and fills the result and log grids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ClosedXML.Excel;
using Sunny.UI;

namespace Obsalin
{
    public partial class FrmFacebookGroupMember : UIPage
    {
        /// <summary>
        /// Prompt shared by the process and test dialogs; both start from the last searched group
        /// or URL.
        /// </summary>
        private const string AskGroup = "ID atau URL grup Facebook:";

        private System.ComponentModel.IContainer components = null;
        internal UISplitContainer MainContainer;
        internal UITabControl TabMain;
        internal TabPage TabProcess;
        internal UIPanel PanelProcess;
        internal UISymbolButton BtnRefreshList;
        internal UISymbolButton BtnAddList;
        internal UILabel LblSaveToList;
        internal UIComboTreeView SaveToList;
        internal UIButton BtnContinue;
        internal UILabel LblLimitResults;
        internal UIProgressIndicator Waiting;
        internal UIButton BtnProses;
        internal UIButton BtnOtherOptions;
        internal UICheckBox IsLoadImages;
        internal UILabel LblOptions;
        internal UIButton BtnExportToExcel;
        internal UIButton BtnActions;
        internal UITextBox LimitResults;
        internal UICheckBox IsDebug;
        internal UILabel LblData;
        internal UIProcessBar Progres;
        internal TabPage TabResult;
        internal TabPage TabLogs;
        internal Timer TimerWaiting;
        internal UIContextMenuStrip MnActions;
        internal ToolStripMenuItem MnClearCache;
        internal ToolStripMenuItem MnTest;
        /// <summary>
        /// Both grids are created in the constructor by NewGrid, each filling its own tab.
        /// </summary>
        internal UIDataGridView GridResults;
        internal UIDataGridView GridLogs;

        /// <summary>
        /// Shared between the UI thread and the Collect task: the task writes Results, Logs, the
        /// counters and IsProcessing, and the timer and button handlers read them.
        /// </summary>
        public AppSession Session { get; }

        public FrmFacebookGroupMember(AppSettings cfg)
        {
            InitializeComponent();
            Session = new AppSession("FacebookGroupMember", "Facebook Group Member", cfg);
            GridResults = NewGrid(TabResult);
            GridLogs = NewGrid(TabLogs);
            // Binds to Lead.Picture, which stays null unless images were loaded during the run, so
            // the cells are empty otherwise.
            GridResults.Columns.Add(new DataGridViewImageColumn { DataPropertyName = "Picture", HeaderText = "Picture" });
            // Shows the session's starting limit; LimitResults_TextChanged copies later edits back
            // into the session.
            LimitResults.IntValue = Session.TargetLimit;
            // Runs before anything is checked, so every list starts unchecked.
            RefreshList();
            BtnProses.Enabled = BtnAddList.Enabled = BtnRefreshList.Enabled = BtnActions.Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private static UIDataGridView NewGrid(TabPage tab)
        {
            var grid = new UIDataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            tab.Controls.Add(grid);
            return grid;
        }

        private void AddLog(string message)
        {
            // Also called from the Collect task; each entry gets its Time when it is created.
            Session.Logs.Add(new Log { Message = message });
        }

        internal List<string> CheckedListIds()
        {
            // RefreshList stores each list's Id in the node's Name and its display name in Text,
            // so this gives list IDs.
            return SaveToList.Nodes.Cast<TreeNode>().Where(n => n.Checked).Select(n => n.Name).ToList();
        }

        /// <summary>
        /// Reads the saved lists into the session and the drop-down; checked lists stay checked.
        /// </summary>
        internal void RefreshList()
        {
            // Read before the nodes are cleared so checks survive a refresh; a list that is no
            // longer on disk simply drops out.
            var checkedIds = CheckedListIds();
            // A new store on the current DataFolder each time, so after the folder changes in
            // settings the lists come from the new folder.
            Session.Targets = new LeadStore(Session.Cfg.DataFolder).LoadTargets();
            SaveToList.Nodes.Clear();
            foreach (var target in Session.Targets)
                SaveToList.Nodes.Add(new TreeNode(target.Name) { Name = target.Id, Checked = checkedIds.Contains(target.Id) });
            // Redraws the combo so its shown text follows the rebuilt nodes.
            SaveToList.Invalidate();
        }

        internal bool AddList(string name)
        {
            // Empty or blank names give false, which BtnAddList_Click turns into a warning.
            if (string.IsNullOrWhiteSpace(name)) return false;
            // Duplicate names are allowed, since AddTarget gives every list a new Guid ID.
            new LeadStore(Session.Cfg.DataFolder).AddTarget(name.Trim());
            RefreshList();
            return true;
        }

        /// <summary>
        /// Gives the warning that keeps the process from starting, or null when it may start.
        /// </summary>
        internal string CheckProcess()
        {
            // Side effect: Collect later saves into exactly this list of IDs, so checks changed
            // during a run have no effect on it.
            Session.ListIds = CheckedListIds();
            if (Session.ListIds.Count == 0) return "Centang minimal satu daftar di Simpan Ke Daftar.";
            if (Session.TargetLimit <= 0) return "Hasil Maksimum harus lebih dari 0.";
            return null;
        }

        internal Task StartProcess(string group)
        {
            Session.SearchKeyword = group;
            // Set before the task starts so the first timer tick cannot see a finished run and
            // stop the timer at once.
            Session.IsProcessing = true;
            // Clears a stop request left over from the previous run.
            Session.IsStopScroll = false;
            Session.ScrollKe = 0;
            Session.JmlInsert = Session.JmlUpdate = Session.JmlIgnored = 0;
            // Fresh lists, so the previous run's results neither count toward the limit nor show
            // in the grids.
            Session.SetData(new List<Lead>(), new List<Log>());
            BtnExportToExcel.Visible = false;
            Waiting.Visible = Progres.Visible = true;
            // The timer polls the session and stops itself once IsProcessing turns false.
            TimerWaiting.Start();
            // Collect runs on a pool thread and logs its own errors; the button handler ignores
            // the returned task.
            return Task.Run(Collect);
        }

        /// <summary>
        /// Fetches page after page until the limit, the last page or a stop, then saves the leads
        /// into every checked list.
        /// </summary>
        private void Collect()
        {
            var facebook = new FacebookClient(Session.Cfg);
            var groupId = FacebookClient.GroupId(Session.SearchKeyword);
            // IDs already collected in this run; a repeated member is skipped and does not count
            // toward the limit.
            var seen = new HashSet<string>();
            try
            {
                AddLog("Mengambil anggota grup " + groupId + ", maksimum " + Session.TargetLimit + ".");
                // Only the first URL is built here; later pages follow the paging.next URL that
                // Facebook returns.
                var url = facebook.MembersUrl(groupId, Session.TargetLimit);
                do
                {
                    // Counts pages fetched, 1 on the first, and is shown in the page log lines.
                    Session.ScrollKe++;
                    if (Session.IsDebug) AddLog("GET " + url);
                    // Facebook's error message is thrown as an exception and ends the run in the
                    // catch below.
                    var page = facebook.Get(url);
                    // Stops reading a page once the limit is reached; for example, with a limit of
                    // 30 and pages of 25, the first page adds 25 and the second stops after 5.
                    foreach (var member in page["data"].TakeWhile(m => Session.Results.Count < Session.TargetLimit))
                    {
                        var lead = new Lead
                        {
                            Id = (string)member["id"],
                            Name = (string)member["name"],
                            Link = (string)member["link"],
                            PictureUrl = (string)member.SelectToken("picture.data.url"),
                            Group = groupId
                        };
                        // Checked before the picture download, so a duplicate costs no image
                        // request.
                        if (!seen.Add(lead.Id)) continue;
                        // Each picture is downloaded one by one on this thread, so loading images
                        // slows every page.
                        if (Session.IsLoadImage && lead.PictureUrl != null) lead.Picture = facebook.GetImage(lead.PictureUrl);
                        Session.Results.Add(lead);
                        if (Session.IsDebug) AddLog("Anggota " + lead.Id + ": " + lead.Name);
                    }
                    AddLog("Halaman " + Session.ScrollKe + ": " + Session.Results.Count + " anggota terkumpul.");
                    // Null on the last page, which ends the loop.
                    url = (string)page.SelectToken("paging.next");
                }
                while (url != null && Session.Results.Count < Session.TargetLimit && !Session.IsStopScroll);
                // A stop takes effect only after the current page finishes, and the leads gathered
                // so far are still saved.
                if (Session.IsStopScroll) AddLog("Dihentikan oleh pengguna.");
                var store = new LeadStore(Session.Cfg.DataFolder);
                // Every checked list receives the same leads and the counters add up across lists,
                // so 10 new leads saved into 2 lists give 20 inserts.
                foreach (var listId in Session.ListIds) store.SaveLeads(listId, Session.Results, Session);
                AddLog("Disimpan ke " + Session.ListIds.Count + " daftar: " + Session.JmlInsert + " baru, " + Session.JmlUpdate + " diperbarui, "
                    + Session.JmlIgnored + " diabaikan.");
            }
            catch (Exception ex)
            {
                // An error while fetching skips the saving, so the leads gathered before it stay
                // only in the session and grid.
                AddLog("Error: " + ex.Message);
            }
            // Outside the try so the timer always sees the end and stops, even after an error.
            Session.IsProcessing = false;
        }

        internal void FillGrids()
        {
            // Each grid binds to a copy taken now; later additions show only after the next
            // FillGrids.
            GridResults.DataSource = Session.Results.ToList();
            GridLogs.DataSource = Session.Logs.ToList();
        }

        internal int TestGroup(string group)
        {
            var facebook = new FacebookClient(Session.Cfg);
            // Counts only the first page, so the answer is at most the page size or limit, and
            // Facebook errors reach MnTest_Click as exceptions.
            return facebook.Get(facebook.MembersUrl(FacebookClient.GroupId(group), Session.TargetLimit))["data"].Count();
        }

        internal void ExportToExcel(string file)
        {
            using (var book = new XLWorkbook())
            {
                // Only the picture URL is exported; downloaded images are left out.
                var rows = Session.Results.Select(x => new object[] { x.Id, x.Name, x.Link, x.PictureUrl, x.Group });
                // The header row comes first, then one row per lead, starting at A1.
                book.AddWorksheet("Leads").Cell(1, 1).InsertData(new[] { new object[] { "ID", "Nama", "Link", "Foto", "Grup" } }.Concat(rows));
                book.SaveAs(file);
            }
        }

        internal void SaveSettings(string facebookUrl, string accessToken, string dataFolder)
        {
            Session.Cfg.FacebookUrl = facebookUrl;
            Session.Cfg.AccessToken = accessToken;
            Session.Cfg.DataFolder = dataFolder;
            // Writes the settings file first, then reloads the lists from the possibly new data
            // folder.
            Session.Cfg.Save();
            RefreshList();
        }

        private void BtnRefreshList_Click(object sender, EventArgs e)
        {
            RefreshList();
        }

        private void BtnAddList_Click(object sender, EventArgs e)
        {
            var name = "";
            if (this.InputStringDialog(ref name, false, "Nama daftar baru:") && !AddList(name))
                this.ShowWarningDialog("Nama daftar tidak boleh kosong.");
        }

        private void BtnProses_Click(object sender, EventArgs e)
        {
            // While running, the same button asks for a stop, which Collect checks after each
            // page.
            if (Session.IsProcessing)
            {
                Session.IsStopScroll = true;
                return;
            }
            var warning = CheckProcess();
            if (warning != null)
            {
                this.ShowWarningDialog(warning);
                return;
            }
            // Prefilled with the last searched group.
            var group = Session.SearchKeyword;
            if (this.InputStringDialog(ref group, true, AskGroup)) StartProcess(group);
        }

        private void LimitResults_TextChanged(object sender, EventArgs e)
        {
            Session.TargetLimit = LimitResults.IntValue;
        }

        private void LimitResults_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter) return;
            // Stops the Enter keystroke from reaching the text box as a key press.
            e.SuppressKeyPress = true;
            // Enter acts as the Process button, so while a run is going it asks for a stop.
            BtnProses_Click(sender, e);
        }

        private void IsDebug_CheckedChanged(object sender, EventArgs e)
        {
            Session.IsDebug = IsDebug.Checked;
        }

        private void IsLoadImages_CheckedChanged(object sender, EventArgs e)
        {
            Session.IsLoadImage = IsLoadImages.Checked;
        }

        internal void TimerWaiting_Tick(object sender, EventArgs e)
        {
            // Reset every tick because the limit can change mid-run; Min keeps Value within
            // Maximum, e.g. a limit lowered to 10 with 15 collected gives 10.
            Progres.Maximum = Session.TargetLimit;
            Progres.Value = Math.Min(Session.Results.Count, Session.TargetLimit);
            // While running only the bar moves; the grids fill once, when the run ends.
            if (Session.IsProcessing) return;
            TimerWaiting.Stop();
            Waiting.Visible = Progres.Visible = false;
            FillGrids();
            // Export is offered only when the run collected leads.
            BtnExportToExcel.Visible = Session.Results.Count > 0;
        }

        private void BtnExportToExcel_Click(object sender, EventArgs e)
        {
            using (var dialog = new SaveFileDialog { Filter = "Excel (*.xlsx)|*.xlsx", FileName = "leads.xlsx" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                ExportToExcel(dialog.FileName);
                this.ShowInfoDialog("Data diekspor ke " + dialog.FileName);
            }
        }

        private void BtnActions_Click(object sender, EventArgs e)
        {
            MnActions.Show(BtnActions, 0, BtnActions.Height);
        }

        private void MnClearCache_Click(object sender, EventArgs e)
        {
            // Clears only the session's results and logs; the lists on disk are untouched.
            Session.SetData(new List<Lead>(), new List<Log>());
            FillGrids();
            BtnExportToExcel.Visible = false;
        }

        private void MnTest_Click(object sender, EventArgs e)
        {
            var group = Session.SearchKeyword;
            if (!this.InputStringDialog(ref group, true, AskGroup)) return;
            try
            {
                // TestGroup runs on the UI thread, so the page waits for Facebook's answer.
                this.ShowInfoDialog("Grup " + FacebookClient.GroupId(group) + ": " + TestGroup(group) + " anggota di halaman pertama.");
            }
            catch (Exception ex)
            {
                this.ShowErrorDialog(ex.Message);
            }
        }

        private void BtnOtherOptions_Click(object sender, EventArgs e)
        {
            var cfg = Session.Cfg;
            string url = cfg.FacebookUrl, token = cfg.AccessToken, folder = cfg.DataFolder;
            // Three prompts in a row; cancelling any one stops the rest and saves nothing.
            if (this.InputStringDialog(ref url, true, "Alamat Facebook (FacebookUrl):") && this.InputStringDialog(ref token, false, "Access token:")
                && this.InputStringDialog(ref folder, true, "Folder data:"))
                SaveSettings(url, token, folder);
        }
    }
}
