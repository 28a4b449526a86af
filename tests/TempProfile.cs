using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuickAccessRepairTool.Tests
{
    /// <summary>
    /// Points the Quick Access folder and the desktop at a new temp folder for each test.
    /// </summary>
    public abstract class TempProfile : IDisposable
    {
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "qart_" + Guid.NewGuid().ToString("N"));
        internal readonly QuickAccessService Service = new QuickAccessService();

        protected TempProfile()
        {
            string config = Path.Combine(Root, "config");
            Directory.CreateDirectory(config);
            File.WriteAllText(Path.Combine(config, "user-dirs.dirs"),
                "XDG_DESKTOP_DIR=\"" + Path.Combine(Root, "Desktop") + "\"\n");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        }

        protected string LiveFile => Service.QuickAccessFilePath;

        protected void WriteLiveFile(params byte[] bytes)
        {
            Directory.CreateDirectory(Service.AutomaticDestinationsPath);
            File.WriteAllBytes(LiveFile, bytes);
        }

        protected static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
