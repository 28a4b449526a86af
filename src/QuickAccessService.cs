/*
 * Manages the Quick Access list file in the user's AutomaticDestinations folder. It copies that
 * folder to timestamped backups on the desktop and restores the list file from the newest backup.
 * It repairs the list by moving the file aside while Explorer writes a fresh one, then putting the
 * original back, and it pins folders through the Shell.Application COM object. Every file swap is
 * bracketed by killing Explorer with taskkill and relaunching it. Progress is reported through a
 * log callback supplied by the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace QuickAccessRepairTool
{
    internal sealed class QuickAccessService
    {
        /// <summary>
        /// Each backup check, restore and repair step below acts on this single file name inside
        /// AutomaticDestinations.
        /// </summary>
        public const string QuickAccessFileName = "f01b4d95cf55d32a.automaticDestinations-ms";

        public string AutomaticDestinationsPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "Microsoft", "Windows", "Recent", "AutomaticDestinations");

        public string QuickAccessFilePath => Path.Combine(AutomaticDestinationsPath, QuickAccessFileName);

        /// <summary>
        /// Each backup run gets its own subfolder under this desktop folder.
        /// </summary>
        public string BackupRoot => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "QuickAccess_Backup");

        public string GetStatusText()
        {
            if (!Directory.Exists(AutomaticDestinationsPath)) return "AutomaticDestinations フォルダーが見つかりません。";

            if (!File.Exists(QuickAccessFilePath)) return "クイックアクセス管理ファイルが見つかりません。";

            FileInfo file = new FileInfo(QuickAccessFilePath);
            return $"管理ファイル: {file.Name}\r\nサイズ: {file.Length:N0} bytes    更新日時: {file.LastWriteTime}";
        }

        /// <summary>
        /// Copies only the top-level files, overwriting existing ones, into a folder named by local
        /// time to the second, so two calls in the same second share one folder. Returns that
        /// folder's path.
        /// </summary>
        public string BackupAll()
        {
            Directory.CreateDirectory(BackupRoot);

            string dir = Path.Combine(BackupRoot, DateTime.Now.ToString("yyyyMMdd_HHmmss"));
            Directory.CreateDirectory(dir);

            foreach (string file in Directory.GetFiles(AutomaticDestinationsPath))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)), true);

            return dir;
        }

        public string GetLatestBackupDirectory()
        {
            if (!Directory.Exists(BackupRoot)) return null;

            DirectoryInfo root = new DirectoryInfo(BackupRoot);

            // The newest backup is picked by creation time, not by folder name. The result is null
            // when the root has no subfolders.
            return root.GetDirectories()
                .OrderByDescending(x => x.CreationTime)
                .FirstOrDefault()?.FullName;

        }

        /// <summary>
        /// The backup is located and checked before Explorer is stopped, so a missing backup throws
        /// without touching the running shell.
        /// </summary>
        public void RestoreLatestBackup(Action<string> log)
        {
            string latest = GetLatestBackupDirectory();

            if (latest == null) throw new InvalidOperationException("バックアップがありません。");

            string backup = Path.Combine(latest, QuickAccessFileName);

            if (!File.Exists(backup)) throw new FileNotFoundException("最新バックアップに管理ファイルがありません。", backup);

            StopExplorer(log);

            try
            {
                if (File.Exists(QuickAccessFilePath))
                {
                    // The current file is renamed with a timestamp suffix rather than overwritten,
                    // so it stays recoverable by hand.
                    string before = QuickAccessFilePath + ".before_restore_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
                    File.Move(QuickAccessFilePath, before);
                    log("現在の管理ファイルを退避: " + Path.GetFileName(before));
                }

                File.Copy(backup, QuickAccessFilePath, true);

                log("バックアップから復元しました: " + latest);
            }
            finally
            {
                // Explorer is started again even when a file step fails.
                StartExplorer(log);
            }
        }

        public void RestartExplorer(Action<string> log)
        {
            StopExplorer(log);
            StartExplorer(log);
        }

        /// <summary>
        /// Always takes a full backup first. If the list file is then missing, this throws before
        /// Explorer is stopped, but the backup folder has already been created.
        /// </summary>
        public void RepairPreservingPins(Action<string> log)
        {
            string backup = BackupAll();
            log("バックアップ完了: " + backup);

            if (!File.Exists(QuickAccessFilePath)) throw new FileNotFoundException("クイックアクセス管理ファイルが見つかりません。", QuickAccessFilePath);

            string moved = QuickAccessFilePath + ".repair_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");

            StopExplorer(log);

            try
            {
                File.Move(QuickAccessFilePath, moved);
                log("管理ファイルを一時退避: " + Path.GetFileName(moved));
            }
            finally
            {
                StartExplorer(log);
            }
            // Gives the restarted Explorer time to create a replacement file, which the next step
            // looks for.
            Thread.Sleep(1800);

            StopExplorer(log);

            try
            {
                // File.Move throws if the target exists, so any file Explorer generated is first
                // moved to a .generated_ name to clear the way for the original.
                if (File.Exists(QuickAccessFilePath))
                {
                    string generated = QuickAccessFilePath + ".generated_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
                    File.Move(QuickAccessFilePath, generated);
                    log("自動生成された管理ファイルを保存: " + Path.GetFileName(generated));
                }

                File.Move(moved, QuickAccessFilePath);
                log("元のピン留め情報を復元しました。");
            }
            finally
            {
                StartExplorer(log);
            }
            // Lets Explorer come up before returning, for example before RepairAndPin goes on to
            // pin a folder.
            Thread.Sleep(1200);
        }

        public void RepairAndPin(string folderPath, Action<string> log)
        {
            RepairPreservingPins(log);
            PinToQuickAccess(folderPath, log);
        }

        /// <summary>
        /// Validates the path, then gets the folder from Shell.Application and invokes its
        /// "pintohome" verb through late-bound dynamic calls. The log line records only the
        /// request; whether the pin took effect is not checked.
        /// </summary>
        public void PinToQuickAccess(string folderPath, Action<string> log)
        {
            if (string.IsNullOrWhiteSpace(folderPath)) throw new ArgumentException("フォルダーを選択してください。");

            if (!Directory.Exists(folderPath)) throw new DirectoryNotFoundException(folderPath);

            object shell = null;
            object folder = null;

            try
            {
                Type shellType = Type.GetTypeFromProgID("Shell.Application");

                if (shellType == null) throw new InvalidOperationException("Shell.Application を取得できません。");

                shell = Activator.CreateInstance(shellType);
                dynamic appShell = shell;

                folder = appShell.NameSpace(folderPath);
                if (folder == null) throw new InvalidOperationException("対象フォルダーを Shell から開けません。");

                dynamic shellFolder = folder;
                shellFolder.Self.InvokeVerb("pintohome");

                log("ピン留め要求を実行: " + folderPath);
            }
            finally
            {
                // The folder is released before the shell that produced it, and both are released
                // even when a step throws.
                ReleaseCom(folder);
                ReleaseCom(shell);
            }
        }

        /// <summary>
        /// Force-kills every explorer.exe by image name, waits up to 10 seconds for taskkill, then
        /// pauses another 700 ms.
        /// </summary>
        private static void StopExplorer(Action<string> log)
        {
            log("Explorer を停止しています...");

            using (Process p = new Process())
            {
                p.StartInfo.FileName = "taskkill.exe";
                p.StartInfo.Arguments = "/f /im explorer.exe";
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.UseShellExecute = false;
                p.Start();
                p.WaitForExit(10000);
            }

            Thread.Sleep(700);
        }

        private static void StartExplorer(Action<string> log)
        {
            log("Explorer を起動しています...");

            // Launched through the shell and not waited for, so this returns as soon as the
            // process starts.
            Process.Start(new ProcessStartInfo
            {
                FileName = "explorer.exe",
                UseShellExecute = true
            });
        }

        private static void ReleaseCom(object obj)
        {
            if (obj == null) return;
            // Non-COM objects are skipped, and release errors are swallowed so this cleanup in
            // finally blocks cannot replace an exception already in flight.
            if (Marshal.IsComObject(obj))
            {
                try { Marshal.FinalReleaseComObject(obj); } catch { }
            }
        }
    }
}
