using System.Windows.Forms;
using Xunit;

namespace QuickAccessRepairTool.Tests
{
    public class AboutFormTests
    {
        [Fact]
        public void ShowsTitleWithVersions_AndOkCloses()
        {
            AboutForm form = new AboutForm();
            form.Show();

            Label title = (Label)form.Controls.Find("lblTitle", true)[0];
            Assert.Equal("QuickAccessRepairTool Ver1.05 (1.0.5.1)", title.Text);

            ((Button)form.Controls.Find("btnOK", true)[0]).PerformClick();
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.True(form.IsDisposed);
        }
    }
}
