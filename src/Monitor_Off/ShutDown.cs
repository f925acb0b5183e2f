/*
 * A countdown dialog that ticks once a second from the given number of seconds. At zero it calls
 * TurnOffMonitors.ShutDown with the lock flag and closes with OK. Cancel or Escape stops the timer
 * and closes with Cancel. Configure stops the timer, sets the flag that GetConfigStatus reports,
 * and closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Monitor_Off
{
    /// <summary>
    /// Counts the seconds down and turns the monitors off at zero (DialogResult.OK). Cancel closes
    /// it with DialogResult.Cancel; Configure closes it without turning anything off and makes
    /// GetConfigStatus() true.
    /// </summary>
    class ShutDown : Form
    {
        private int iSecondsLeft;
        private bool bLockWorkstation;
        private bool bConfig = false;

        private System.ComponentModel.IContainer components;
        private Label lblInfo;
        private Label lblSeconds;
        private Button btnCancel;
        private Button btnConfigure;
        private Timer tmrCountdown;

        /// <summary>
        /// seconds is also the first number shown. The timer starts only on Load, so the count
        /// begins when the window appears.
        /// </summary>
        public ShutDown(int seconds, bool showconfigure, bool lockworkstation)
        {
            InitializeComponent();
            iSecondsLeft = seconds;
            bLockWorkstation = lockworkstation;
            lblSeconds.Text = seconds.ToString();
            btnConfigure.Visible = showconfigure;
        }

        public bool GetConfigStatus()
        {
            return bConfig;
        }

        private void ShutDown_Load(object sender, EventArgs e)
        {
            tmrCountdown.Start();
        }

        private void tmrCountdown_Tick(object sender, EventArgs e)
        {
            // The number drops before the check. Starting from 3, the display shows 2, then 1, and
            // the monitors go off on the third tick; a start of 0 or less turns them off on the
            // first tick, one second in.
            iSecondsLeft--;
            if (iSecondsLeft > 0)
            {
                lblSeconds.Text = iSecondsLeft.ToString();
                return;
            }
            // The timer stops before the call, so no further tick can run it a second time.
            tmrCountdown.Stop();
            lblSeconds.Text = "0";
            TurnOffMonitors instance = new TurnOffMonitors();
            instance.ShutDown(Handle.ToInt32(), bLockWorkstation);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            tmrCountdown.Stop();
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btnConfigure_Click(object sender, EventArgs e)
        {
            tmrCountdown.Stop();
            bConfig = true;
            Close();
        }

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
            this.lblInfo = new Label();
            this.lblSeconds = new Label();
            this.btnCancel = new Button();
            this.btnConfigure = new Button();
            this.tmrCountdown = new Timer(this.components);
            this.SuspendLayout();
            this.lblInfo.AutoSize = true;
            this.lblInfo.Location = new Point(12, 9);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new Size(160, 13);
            this.lblInfo.Text = "The monitors turn off in (seconds):";

            this.lblSeconds.Font = new Font("Microsoft Sans Serif", 24F, FontStyle.Bold);
            this.lblSeconds.Location = new Point(12, 28);
            this.lblSeconds.Name = "lblSeconds";
            this.lblSeconds.Size = new Size(230, 40);
            this.lblSeconds.TextAlign = ContentAlignment.MiddleCenter;

            this.btnCancel.Location = new Point(167, 76);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);

            this.btnConfigure.Location = new Point(12, 76);
            this.btnConfigure.Name = "btnConfigure";
            this.btnConfigure.Size = new Size(75, 23);
            this.btnConfigure.Text = "Configure";
            this.btnConfigure.Click += new EventHandler(this.btnConfigure_Click);

            this.tmrCountdown.Interval = 1000;
            this.tmrCountdown.Tick += new EventHandler(this.tmrCountdown_Tick);

            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(254, 111);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.lblSeconds);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnConfigure);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShutDown";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Monitor Off Utility";
            this.Load += new EventHandler(this.ShutDown_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
