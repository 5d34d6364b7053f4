/*
 * Shows a borderless splash window with the build number over a background image and closes it on
 * a click, on Escape or when a timer fires. ShowBanner creates and shows the form without
 * blocking. Every close path goes through KillBanner, which stops the timer before closing.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Galapagos.GUI
{
    public class GP_Banner : Form
    {
        private IContainer components = null;
        private Label lblVersion;
        private Timer tmrBanner;

        public GP_Banner()
        {
            InitializeComponent();
        }

        // Form events

        private void GP_Banner_Load(object sender, EventArgs e)
        {
            lblVersion.Text = string.Format("Build {0} ({1})", GP_Galapagos.Build, GP_Galapagos.BuildDate);
        }

        private void GP_Banner_MouseClick(object sender, MouseEventArgs e)
        {
            KillBanner();
        }

        private void tmrBanner_Tick(object sender, EventArgs e)
        {
            KillBanner();
        }

        private void GP_Banner_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // KeyPreview lets the form see Escape before any child control does.
            if (e.KeyCode == Keys.Escape)
                KillBanner();
        }


        // Banner

        public void KillBanner()
        {
            // The timer is stopped before closing so it does not tick again.
            tmrBanner.Stop();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        public static void ShowBanner()
        {
            ShowBanner(null, 0);
        }
        public static void ShowBanner(IWin32Window parent)
        {
            ShowBanner(parent, 0);
        }
        public static void ShowBanner(int milliseconds)
        {
            ShowBanner(null, milliseconds);
        }
        public static void ShowBanner(IWin32Window parent, int milliseconds)
        {
            GP_Banner banner = new GP_Banner();
            // Without an owner the banner is made topmost; with one it is shown as an owned
            // window.
            if (parent == null)
            {
                banner.TopMost = true;
                banner.Show();
            }
            else
                banner.Show(parent);

            // A timeout of 0 or less leaves the timer off, so the banner stays until it is clicked
            // or Escape is pressed; otherwise the given value replaces the designer's 2000 ms
            // interval.
            if (milliseconds > 0)
            {
                banner.tmrBanner.Interval = milliseconds;
                banner.tmrBanner.Start();
            }
        }


        // Designer support

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GP_Banner));
            this.lblVersion = new System.Windows.Forms.Label();
            this.tmrBanner = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.BackColor = System.Drawing.Color.Transparent;
            this.lblVersion.ForeColor = System.Drawing.Color.Gray;
            this.lblVersion.Location = new System.Drawing.Point(8, 8);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(53, 13);
            this.lblVersion.TabIndex = 0;
            this.lblVersion.Text = "<version>";
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tmrBanner
            // 
            this.tmrBanner.Interval = 2000;
            this.tmrBanner.Tick += new System.EventHandler(this.tmrBanner_Tick);
            // 
            // GP_Banner
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClientSize = new System.Drawing.Size(500, 200);
            this.ControlBox = false;
            this.Controls.Add(this.lblVersion);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GP_Banner";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Galapagos";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.GP_Banner_Load);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.GP_Banner_MouseClick);
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.GP_Banner_PreviewKeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
