/*
 * Shows a fixed "about" dialog. The constructor builds the controls, takes the window icon from
 * the running executable, and rewrites the title label from assembly attributes, replacing the
 * placeholder text that InitializeComponent sets. The link label opens a mail draft through the
 * shell, and the OK button closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace QuickAccessRepairTool
{
    public class AboutForm : Form
    {
        private IContainer components;
        private PictureBox picIcon;
        private Label lblTitle;
        private Label lblCopyright;
        private LinkLabel lnkAuthorMail;
        private Button btnOK;

        public AboutForm()
        {
            InitializeComponent();

            ShowIcon = true;
            ControlBox = true;

            // If icon extraction or bitmap conversion throws, the picture box is left empty and
            // the dialog still opens.
            try
            {
                Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
                picIcon.Image = Icon?.ToBitmap();
            }
            catch
            {
                picIcon.Image = null;
            }

            LoadVersionInfo();
        }

        private void LoadVersionInfo()
        {
            AssemblyTitleAttribute title =
                Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyTitleAttribute>();

            string displayVersion = GetDisplayVersion();
            string fileVersion = GetFileVersion();

            lblTitle.Text = $"{title?.Title} Ver{displayVersion} ({fileVersion})";
        }

        private string GetDisplayVersion()
        {
            Version v = Assembly.GetExecutingAssembly().GetName().Version;
            // Minor and Build are joined with no separator, so assembly version 1.0.5.x yields
            // "1.05".
            return $"{v.Major}.{v.Minor}{v.Build}";
        }

        private string GetFileVersion()
        {
            AssemblyFileVersionAttribute fileVersion =
                Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyFileVersionAttribute>();

            return fileVersion?.Version ?? "1.0.0.0";
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void lnkAuthorMail_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            lnkAuthorMail.LinkVisited = true;

            string to = "support@sampleworks.example";
            // The subject is percent-encoded so its non-ASCII text survives inside the mailto URI.
            string subject = Uri.EscapeDataString("お問い合わせ（QuickAccessRepairToolについて）");
            string body = Uri.EscapeDataString("");

            OpenByShellExecute($"mailto:{to}?subject={subject}&body={body}");
        }

        private static void OpenByShellExecute(string target)
        {
            try
            {
                // UseShellExecute hands the mailto URI to the system's registered handler. Any
                // exception, such as having no handler, is shown in an error box instead of
                // propagating.
                Process.Start(new ProcessStartInfo
                {
                    FileName = target,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "リンクを開けませんでした。\n" + ex.Message,
                    "エラー",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            picIcon = new PictureBox();
            lblTitle = new Label();
            lblCopyright = new Label();
            lnkAuthorMail = new LinkLabel();
            btnOK = new Button();
            ((ISupportInitialize)picIcon).BeginInit();
            SuspendLayout();

            picIcon.BorderStyle = BorderStyle.Fixed3D;
            picIcon.Location = new Point(29, 20);
            picIcon.Name = "picIcon";
            picIcon.Size = new Size(48, 48);
            picIcon.SizeMode = PictureBoxSizeMode.Zoom;
            picIcon.TabIndex = 0;
            picIcon.TabStop = false;

            lblTitle.AutoSize = true;
            lblTitle.Font = new Font("ＭＳ ゴシック", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 128);
            lblTitle.Location = new Point(93, 20);
            lblTitle.Name = "lblTitle";
            lblTitle.Size = new Size(319, 13);
            lblTitle.TabIndex = 1;
            lblTitle.Text = "QuickAccessRepairTool Ver1.05 (1.0.5.1)";

            lblCopyright.Font = new Font("ＭＳ ゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            lblCopyright.Location = new Point(93, 47);
            lblCopyright.Name = "lblCopyright";
            lblCopyright.Size = new Size(287, 36);
            lblCopyright.TabIndex = 2;
            lblCopyright.Text = "Copyright © 2026 Sample Works.  All rights reserved.";

            lnkAuthorMail.AutoSize = true;
            lnkAuthorMail.Location = new Point(180, 95);
            lnkAuthorMail.Name = "lnkAuthorMail";
            lnkAuthorMail.Size = new Size(67, 15);
            lnkAuthorMail.TabIndex = 3;
            lnkAuthorMail.TabStop = true;
            lnkAuthorMail.Text = "作者へメール";
            lnkAuthorMail.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkAuthorMail_LinkClicked);

            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(176, 141);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(75, 28);
            btnOK.TabIndex = 4;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += new EventHandler(btnOK_Click);

            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(433, 184);
            Controls.Add(btnOK);
            Controls.Add(lnkAuthorMail);
            Controls.Add(lblCopyright);
            Controls.Add(lblTitle);
            Controls.Add(picIcon);
            Font = new Font("Yu Gothic UI", 9F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AboutForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "バージョン情報";
            ((ISupportInitialize)picIcon).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
