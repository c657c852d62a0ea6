/*
 * Shows a fixed-size marquee dialog whose text is chosen by a mode number, for a worker thread to
 * close. A close that arrives while the form is not yet visible is recorded in OnFormClosing and
 * repeated in OnShown, so a worker that finishes before ShowDialog displays the form does not
 * leave the dialog open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelsaNor
{
    // The modal "please wait" shown while a worker thread runs; the worker closes it through Invoke.
    public class WaitForm : Form
    {
        private Label labelWait;
        private ProgressBar progressBarWait;
        private bool m_closeAsked;

        public WaitForm(int mode)
        {
            InitializeComponent();
            // Mode numbers without a case, such as 3, 4 or 9, get the plain default text.
            switch (mode)
            {
                case 1: labelWait.Text = "Loading Outlook profile, please wait..."; break;
                case 2: labelWait.Text = "Loading folder, please wait..."; break;
                case 5: labelWait.Text = "Opening item, please wait..."; break;
                case 6: labelWait.Text = "Loading previous items, please wait..."; break;
                case 7: labelWait.Text = "Loading next items, please wait..."; break;
                case 8: labelWait.Text = "Applying filter, please wait..."; break;
                case 10: labelWait.Text = "Removing filter, please wait..."; break;
                default: labelWait.Text = "Please wait..."; break;
            }
            // The handle is made now, so that the worker can Invoke before ShowDialog has run.
            IntPtr handle = Handle;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!Visible)
            {
                m_closeAsked = true;
            }
            base.OnFormClosing(e);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (m_closeAsked)
            {
                Close();
            }
        }

        private void InitializeComponent()
        {
            this.labelWait = new Label();
            this.progressBarWait = new ProgressBar();
            this.SuspendLayout();
            this.labelWait.Location = new Point(12, 12);
            this.labelWait.Size = new Size(296, 24);
            this.progressBarWait.Location = new Point(12, 42);
            this.progressBarWait.Size = new Size(296, 18);
            this.progressBarWait.Style = ProgressBarStyle.Marquee;
            this.ClientSize = new Size(320, 72);
            this.Controls.Add(this.labelWait);
            this.Controls.Add(this.progressBarWait);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Please Wait";
            this.ResumeLayout(false);
        }
    }
}
