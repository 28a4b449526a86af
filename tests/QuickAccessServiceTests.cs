using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

namespace QuickAccessRepairTool.Tests
{
    public class QuickAccessServiceTests : TempProfile
    {
        private readonly List<string> log = new List<string>();

        [Fact]
        public void Restore_FailsBeforeStoppingExplorer()
        {
            Assert.Throws<InvalidOperationException>(() => Service.RestoreLatestBackup(log.Add));

            Directory.CreateDirectory(Path.Combine(Service.BackupRoot, "20260101_000000"));
            Assert.Throws<FileNotFoundException>(() => Service.RestoreLatestBackup(log.Add));

            Assert.Empty(log);
        }

        [Fact]
        public void FileStepFailure_StillRestartsExplorer()
        {
            string latest = Path.Combine(Service.BackupRoot, "20260101_000000");
            Directory.CreateDirectory(latest);
            File.WriteAllBytes(Path.Combine(latest, QuickAccessService.QuickAccessFileName), new byte[] { 1 });
            Assert.Throws<DirectoryNotFoundException>(() => Service.RestoreLatestBackup(log.Add));
            Assert.Equal("Explorer を起動しています...", log[log.Count - 1]);

            WriteLiveFile(1, 2, 3);
            for (int i = 0; i < 10; i++)
                Directory.CreateDirectory(LiveFile + ".repair_" + DateTime.Now.AddSeconds(i).ToString("yyyyMMdd_HHmmss"));
            log.Clear();
            Assert.ThrowsAny<IOException>(() => Service.RepairPreservingPins(log.Add));
            Assert.Equal("Explorer を起動しています...", log[log.Count - 1]);
            Thread.Sleep(1500); // lets the restarted Explorer stand-in finish before the profile is deleted
        }

        [Fact]
        public void Pin_RejectsEmptyOrMissingFolder()
        {
            Assert.Throws<ArgumentException>(() => Service.PinToQuickAccess(" ", log.Add));
            Assert.Throws<DirectoryNotFoundException>(() => Service.PinToQuickAccess(Path.Combine(Root, "missing"), log.Add));
        }

        [Fact]
        public void Repair_FailsWithoutLiveFile()
        {
            Directory.CreateDirectory(Service.AutomaticDestinationsPath);

            Assert.Throws<FileNotFoundException>(() => Service.RepairPreservingPins(log.Add));
            Assert.DoesNotContain("Explorer を停止しています...", log);
        }

        [Fact]
        public void RepairAndPin_RepairsThenRejectsEmptyFolder()
        {
            WriteLiveFile(1, 2, 3);

            Assert.Throws<ArgumentException>(() => Service.RepairAndPin("", log.Add));
            Assert.Equal("元のピン留め情報を復元しました。", log[log.Count - 2]);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(LiveFile));
        }
    }
}
