using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace QuickAccessRepairTool.Tests
{
    public class MainFormTests : TempProfile
    {
        private string StatusShown()
        {
            using (MainForm form = new MainForm())
            {
                form.Show();
                return Find<TextBox>(form, "txtStatus").Text;
            }
        }

        private string Click(string button)
        {
            using (MainForm form = new MainForm())
            {
                form.Show();
                Find<Button>(form, button).PerformClick();
                return Find<TextBox>(form, "txtLog").Text;
            }
        }

        private string[] LiveFolderFiles(string pattern)
        {
            return Directory.GetFiles(Service.AutomaticDestinationsPath, pattern);
        }

        [Fact]
        public void Status_ShowsEachState()
        {
            Assert.Equal("AutomaticDestinations フォルダーが見つかりません。", StatusShown());

            Directory.CreateDirectory(Service.AutomaticDestinationsPath);
            Assert.Equal("クイックアクセス管理ファイルが見つかりません。", StatusShown());

            WriteLiveFile(1, 2, 3);
            string status = StatusShown();
            Assert.StartsWith("管理ファイル: " + QuickAccessService.QuickAccessFileName + "\r\nサイズ: 3 bytes", status);
            Assert.Contains("更新日時: " + File.GetLastWriteTime(LiveFile), status);
        }

        [Fact]
        public void Backup_CopiesEveryFileIntoNewDatedFolder()
        {
            WriteLiveFile(1, 2, 3);
            File.WriteAllText(Path.Combine(Service.AutomaticDestinationsPath, "other.automaticDestinations-ms"), "x");

            string log = Click("btnBackup");

            string dir = Directory.GetDirectories(Service.BackupRoot).Single();
            Assert.Matches(@"^\d{8}_\d{6}$", Path.GetFileName(dir));
            Assert.Equal("バックアップ完了: " + dir + "\r\n", log);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(dir, QuickAccessService.QuickAccessFileName)));
            Assert.Equal("x", File.ReadAllText(Path.Combine(dir, "other.automaticDestinations-ms")));
        }

        [Fact]
        public void Restore_PutsLatestBackupBackAndKeepsCurrentFile()
        {
            WriteLiveFile(1, 2, 3);
            Service.BackupAll();
            File.WriteAllBytes(LiveFile, new byte[] { 9 });

            string log = Click("btnRestore");

            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(LiveFile));
            Assert.Equal(new byte[] { 9 }, File.ReadAllBytes(LiveFolderFiles("*.before_restore_*").Single()));
            Assert.Contains("バックアップから復元しました: ", log);
        }

        [Fact]
        public void RestartExplorer_LogsStopThenStart()
        {
            string log = Click("btnRestartExplorer");

            Assert.Equal("Explorer を停止しています...\r\nExplorer を起動しています...\r\n", log);
        }

        [Fact]
        public void Repair_KeepsOriginalFileAndSavesGeneratedOne()
        {
            WriteLiveFile(1, 2, 3);

            string log = Click("btnRepair");

            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(LiveFile));
            Assert.Empty(File.ReadAllBytes(LiveFolderFiles("*.generated_*").Single()));
            Assert.Single(Directory.GetDirectories(Service.BackupRoot));
            Assert.EndsWith("元のピン留め情報を復元しました。\r\nExplorer を起動しています...\r\n", log);
        }
    }
}
