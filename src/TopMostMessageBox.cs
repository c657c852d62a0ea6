using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelsaNor
{
    public static class TopMostMessageBox
    {
        public static DialogResult Show(string message, string title, MessageBoxIcon type)
        {
            return Show(message, title, MessageBoxButtons.OK, type);
        }

        public static DialogResult Show(string message, string title, MessageBoxButtons buttons, MessageBoxIcon type)
        {
            try
            {
                // Create a top most form only to pass as a parent for
                // the message box.
                Form f = new Form();
                f.ShowInTaskbar = false;
                // Make it the smallest possible and move it off screen
                f.Size = new Size(1, 1);
                f.StartPosition = FormStartPosition.Manual;
                Rectangle r = SystemInformation.VirtualScreen;
                f.Location = new Point(r.Bottom + 10, r.Right + 10);
                // Show the form
                f.Show();
                f.Focus();
                f.BringToFront();
                f.TopMost = true;
                // Show the message box
                DialogResult result = MessageBox.Show(f, message, title, buttons, type);
                // Close the form
                f.Dispose();

                return result;
            }
            catch (Exception ex)
            {
                return DialogResult.Cancel;
            }
        }

    }
}
