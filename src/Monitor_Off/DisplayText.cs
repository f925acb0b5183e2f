/*
 * A read-only, scrollable text dialog whose Accept and Decline buttons end it with DialogResult.OK
 * and DialogResult.Cancel. Escape also declines, because Decline is the CancelButton.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Monitor_Off
{
    /// <summary>
    /// Shows a long text read-only. As BOXTYPE.EULA it is the licence agreement: Accept closes it
    /// with DialogResult.OK, Decline with DialogResult.Cancel.
    /// </summary>
    class DisplayText : Form
    {
        public enum BOXTYPE
        {
            EULA
        };

        private TextBox txtText;
        private Button btnAccept;
        private Button btnDecline;

        public DisplayText(string text, string title, Color backcolor, Color forecolor, int width, int height, BOXTYPE boxtype)
        {
            InitializeComponent();
            this.Text = title;
            // Setting ClientSize here replaces the 550x400 from InitializeComponent. The anchored
            // text box and buttons then stretch or move with the new size.
            this.ClientSize = new Size(width, height);
            this.txtText.Text = text;
            this.txtText.BackColor = backcolor;
            this.txtText.ForeColor = forecolor;
        }

        private void InitializeComponent()
        {
            this.txtText = new TextBox();
            this.btnAccept = new Button();
            this.btnDecline = new Button();
            this.SuspendLayout();
            this.txtText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtText.Location = new Point(12, 12);
            this.txtText.Multiline = true;
            this.txtText.Name = "txtText";
            this.txtText.ReadOnly = true;
            this.txtText.ScrollBars = ScrollBars.Vertical;
            this.txtText.Size = new Size(526, 341);

            this.btnAccept.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnAccept.DialogResult = DialogResult.OK;
            this.btnAccept.Location = new Point(382, 365);
            this.btnAccept.Name = "btnAccept";
            this.btnAccept.Size = new Size(75, 23);
            this.btnAccept.Text = "Accept";

            this.btnDecline.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnDecline.DialogResult = DialogResult.Cancel;
            this.btnDecline.Location = new Point(463, 365);
            this.btnDecline.Name = "btnDecline";
            this.btnDecline.Size = new Size(75, 23);
            this.btnDecline.Text = "Decline";

            this.CancelButton = this.btnDecline;
            this.ClientSize = new Size(550, 400);
            this.Controls.Add(this.txtText);
            this.Controls.Add(this.btnAccept);
            this.Controls.Add(this.btnDecline);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DisplayText";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
