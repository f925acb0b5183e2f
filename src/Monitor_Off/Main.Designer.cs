using System.Drawing;
using System.Windows.Forms;

namespace Monitor_Off
{
    partial class Main
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblDelay = new Label();
            this.numDelay = new NumericUpDown();
            this.chkLockWorkstation = new CheckBox();
            this.chkRunInTray = new CheckBox();
            this.chkMinimizeOnStartup = new CheckBox();
            this.chkCloseToTray = new CheckBox();
            this.chkRunConfigOnTrayClick = new CheckBox();
            this.chkHotKey = new CheckBox();
            this.chkSSHotKey = new CheckBox();
            this.chkAutoUpdate = new CheckBox();
            this.chkSaveInProgramFolder = new CheckBox();
            this.cmbHotKeyMod1 = new ComboBox();
            this.cmbHotKeyMod2 = new ComboBox();
            this.cmbHotKeyLetter = new ComboBox();
            this.cmbSSHotKeyMod1 = new ComboBox();
            this.cmbSSHotKeyMod2 = new ComboBox();
            this.cmbSSHotKeyLetter = new ComboBox();
            this.lblStats = new Label();
            this.btnCheckUpdates = new Button();
            this.progressUpdate = new ProgressBar();
            this.btnSave = new Button();
            this.notifyIcon = new NotifyIcon(this.components);
            this.trayMenu = new ContextMenuStrip(this.components);
            this.mnuTurnOff = new ToolStripMenuItem();
            this.mnuScreenSaver = new ToolStripMenuItem();
            this.mnuConfiguration = new ToolStripMenuItem();
            this.mnuExit = new ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.numDelay)).BeginInit();
            this.trayMenu.SuspendLayout();
            this.SuspendLayout();

            this.lblDelay.AutoSize = true;
            this.lblDelay.Location = new Point(12, 14);
            this.lblDelay.Name = "lblDelay";
            this.lblDelay.Text = "Delay before the monitors turn off (seconds):";

            this.numDelay.Location = new Point(322, 12);
            this.numDelay.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numDelay.Name = "numDelay";
            this.numDelay.Size = new Size(45, 20);

            this.chkLockWorkstation.AutoSize = true;
            this.chkLockWorkstation.Location = new Point(12, 40);
            this.chkLockWorkstation.Name = "chkLockWorkstation";
            this.chkLockWorkstation.Text = "Lock the workstation before turning the monitors off";

            this.chkRunInTray.AutoSize = true;
            this.chkRunInTray.Location = new Point(12, 63);
            this.chkRunInTray.Name = "chkRunInTray";
            this.chkRunInTray.Text = "Run in the system tray";

            this.chkMinimizeOnStartup.AutoSize = true;
            this.chkMinimizeOnStartup.Location = new Point(12, 86);
            this.chkMinimizeOnStartup.Name = "chkMinimizeOnStartup";
            this.chkMinimizeOnStartup.Text = "Minimize on startup";

            this.chkCloseToTray.AutoSize = true;
            this.chkCloseToTray.Location = new Point(12, 109);
            this.chkCloseToTray.Name = "chkCloseToTray";
            this.chkCloseToTray.Text = "Close to the tray";

            this.chkRunConfigOnTrayClick.AutoSize = true;
            this.chkRunConfigOnTrayClick.Location = new Point(12, 132);
            this.chkRunConfigOnTrayClick.Name = "chkRunConfigOnTrayClick";
            this.chkRunConfigOnTrayClick.Text = "A click on the tray icon opens the configuration";

            this.chkHotKey.AutoSize = true;
            this.chkHotKey.Location = new Point(12, 162);
            this.chkHotKey.Name = "chkHotKey";
            this.chkHotKey.Text = "Monitors off hotkey:";

            this.chkSSHotKey.AutoSize = true;
            this.chkSSHotKey.Location = new Point(12, 189);
            this.chkSSHotKey.Name = "chkSSHotKey";
            this.chkSSHotKey.Text = "Screen saver hotkey:";

            this.chkAutoUpdate.AutoSize = true;
            this.chkAutoUpdate.Location = new Point(12, 216);
            this.chkAutoUpdate.Name = "chkAutoUpdate";
            this.chkAutoUpdate.Text = "Check for updates automatically";

            this.chkSaveInProgramFolder.AutoSize = true;
            this.chkSaveInProgramFolder.Location = new Point(12, 239);
            this.chkSaveInProgramFolder.Name = "chkSaveInProgramFolder";
            this.chkSaveInProgramFolder.Text = "Save the settings in the program folder";
            this.chkSaveInProgramFolder.Click += new System.EventHandler(this.chkSaveInProgramFolder_Click);

            this.cmbHotKeyMod1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbHotKeyMod1.Location = new Point(170, 160);
            this.cmbHotKeyMod1.Name = "cmbHotKeyMod1";
            this.cmbHotKeyMod1.Size = new Size(70, 21);

            this.cmbHotKeyMod2.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbHotKeyMod2.Location = new Point(246, 160);
            this.cmbHotKeyMod2.Name = "cmbHotKeyMod2";
            this.cmbHotKeyMod2.Size = new Size(70, 21);

            this.cmbHotKeyLetter.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbHotKeyLetter.Location = new Point(322, 160);
            this.cmbHotKeyLetter.Name = "cmbHotKeyLetter";
            this.cmbHotKeyLetter.Size = new Size(45, 21);

            this.cmbSSHotKeyMod1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbSSHotKeyMod1.Location = new Point(170, 187);
            this.cmbSSHotKeyMod1.Name = "cmbSSHotKeyMod1";
            this.cmbSSHotKeyMod1.Size = new Size(70, 21);

            this.cmbSSHotKeyMod2.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbSSHotKeyMod2.Location = new Point(246, 187);
            this.cmbSSHotKeyMod2.Name = "cmbSSHotKeyMod2";
            this.cmbSSHotKeyMod2.Size = new Size(70, 21);

            this.cmbSSHotKeyLetter.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbSSHotKeyLetter.Location = new Point(322, 187);
            this.cmbSSHotKeyLetter.Name = "cmbSSHotKeyLetter";
            this.cmbSSHotKeyLetter.Size = new Size(45, 21);

            this.lblStats.AutoSize = true;
            this.lblStats.Location = new Point(12, 266);
            this.lblStats.Name = "lblStats";

            this.btnCheckUpdates.Location = new Point(12, 292);
            this.btnCheckUpdates.Name = "btnCheckUpdates";
            this.btnCheckUpdates.Size = new Size(120, 23);
            this.btnCheckUpdates.Text = "Check for updates";
            this.btnCheckUpdates.Click += new System.EventHandler(this.btnCheckUpdates_Click);

            this.progressUpdate.Location = new Point(140, 292);
            this.progressUpdate.Name = "progressUpdate";
            this.progressUpdate.Size = new Size(146, 23);

            this.btnSave.Location = new Point(292, 292);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(75, 23);
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);

            this.notifyIcon.ContextMenuStrip = this.trayMenu;
            this.notifyIcon.Text = "Monitor Off Utility";
            this.notifyIcon.MouseClick += new MouseEventHandler(this.notifyIcon_MouseClick);

            this.trayMenu.Items.AddRange(new ToolStripItem[] {
            this.mnuTurnOff,
            this.mnuScreenSaver,
            this.mnuConfiguration,
            this.mnuExit});
            this.trayMenu.Name = "trayMenu";
            this.trayMenu.Size = new Size(175, 92);

            this.mnuTurnOff.Name = "mnuTurnOff";
            this.mnuTurnOff.Size = new Size(174, 22);
            this.mnuTurnOff.Text = "Turn monitors off";
            this.mnuTurnOff.Click += new System.EventHandler(this.mnuTurnOff_Click);

            this.mnuScreenSaver.Name = "mnuScreenSaver";
            this.mnuScreenSaver.Size = new Size(174, 22);
            this.mnuScreenSaver.Text = "Start screen saver";
            this.mnuScreenSaver.Click += new System.EventHandler(this.mnuScreenSaver_Click);

            this.mnuConfiguration.Name = "mnuConfiguration";
            this.mnuConfiguration.Size = new Size(174, 22);
            this.mnuConfiguration.Text = "Configuration";
            this.mnuConfiguration.Click += new System.EventHandler(this.mnuConfiguration_Click);

            this.mnuExit.Name = "mnuExit";
            this.mnuExit.Size = new Size(174, 22);
            this.mnuExit.Text = "Exit";
            this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(379, 327);
            this.Controls.Add(this.lblDelay);
            this.Controls.Add(this.numDelay);
            this.Controls.Add(this.chkLockWorkstation);
            this.Controls.Add(this.chkRunInTray);
            this.Controls.Add(this.chkMinimizeOnStartup);
            this.Controls.Add(this.chkCloseToTray);
            this.Controls.Add(this.chkRunConfigOnTrayClick);
            this.Controls.Add(this.chkHotKey);
            this.Controls.Add(this.chkSSHotKey);
            this.Controls.Add(this.chkAutoUpdate);
            this.Controls.Add(this.chkSaveInProgramFolder);
            this.Controls.Add(this.cmbHotKeyMod1);
            this.Controls.Add(this.cmbHotKeyMod2);
            this.Controls.Add(this.cmbHotKeyLetter);
            this.Controls.Add(this.cmbSSHotKeyMod1);
            this.Controls.Add(this.cmbSSHotKeyMod2);
            this.Controls.Add(this.cmbSSHotKeyLetter);
            this.Controls.Add(this.lblStats);
            this.Controls.Add(this.btnCheckUpdates);
            this.Controls.Add(this.progressUpdate);
            this.Controls.Add(this.btnSave);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Main";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Monitor Off Utility - Configuration";
            this.FormClosing += new FormClosingEventHandler(this.Main_FormClosing);
            this.FormClosed += new FormClosedEventHandler(this.Main_FormClosed);
            this.Load += new System.EventHandler(this.Main_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numDelay)).EndInit();
            this.trayMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Label lblDelay;
        private NumericUpDown numDelay;
        private CheckBox chkLockWorkstation;
        private CheckBox chkRunInTray;
        private CheckBox chkMinimizeOnStartup;
        private CheckBox chkCloseToTray;
        private CheckBox chkRunConfigOnTrayClick;
        private CheckBox chkHotKey;
        private CheckBox chkSSHotKey;
        private CheckBox chkAutoUpdate;
        private CheckBox chkSaveInProgramFolder;
        private ComboBox cmbHotKeyMod1;
        private ComboBox cmbHotKeyMod2;
        private ComboBox cmbHotKeyLetter;
        private ComboBox cmbSSHotKeyMod1;
        private ComboBox cmbSSHotKeyMod2;
        private ComboBox cmbSSHotKeyLetter;
        private Label lblStats;
        private Button btnCheckUpdates;
        private ProgressBar progressUpdate;
        private Button btnSave;
        private NotifyIcon notifyIcon;
        private ContextMenuStrip trayMenu;
        private ToolStripMenuItem mnuTurnOff;
        private ToolStripMenuItem mnuScreenSaver;
        private ToolStripMenuItem mnuConfiguration;
        private ToolStripMenuItem mnuExit;
    }
}
