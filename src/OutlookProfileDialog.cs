/*
 * Lists the names in RDOSession.Profiles and lets the user pick one. OK, Enter or a double-click
 * copies the chosen name into MainFormCustom.m_ChoosedProfile and sets the static flag; Cancel
 * only closes the dialog.
 */
using System;
using System.Windows.Forms;
using Redemption;

namespace BelsaNor
{
    /// <summary>
    /// Outlook profile chooser: lists the profiles and hands the chosen one to the main window.
    /// </summary>
    public partial class OutlookProfileDialog : Form
    {
        /// <summary>
        /// Static, so it outlives the dialog; reset to false by each new instance, so only the
        /// latest dialog's outcome shows.
        /// </summary>
        public static bool m_choosedProfile = false;

        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private Label labelFolder;
        private ListBox listBoxProfiles;
        private Button buttonOK;
        private Button buttonCancel;

        public OutlookProfileDialog()
        {
            InitializeComponent();
            m_choosedProfile = false;
            listBoxProfiles.Items.AddRange(RDOSession.Profiles);
            if (listBoxProfiles.Items.Count > 0)
                listBoxProfiles.SelectedIndex = 0;
            else
                labelFolder.Text = "No profile found in " + RDOSession.ProfilesFolder + ". Make a sub-folder there holding .pst files.";
            // With no profiles, OK stays disabled and the folder label explains what is missing.
            buttonOK.Enabled = listBoxProfiles.Items.Count > 0;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The double-click handler reaches here too, possibly with nothing selected.
            if (listBoxProfiles.SelectedItem == null)
                return;
            MainFormCustom.m_ChoosedProfile = listBoxProfiles.SelectedItem.ToString();
            m_choosedProfile = true;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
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
            label1 = new System.Windows.Forms.Label();
            labelFolder = new System.Windows.Forms.Label();
            listBoxProfiles = new System.Windows.Forms.ListBox();
            buttonOK = new System.Windows.Forms.Button();
            buttonCancel = new System.Windows.Forms.Button();
            SuspendLayout();
            label1.Location = new System.Drawing.Point(12, 9);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(330, 18);
            label1.TabIndex = 0;
            label1.Text = "Select the Outlook profile to load:";
            listBoxProfiles.Location = new System.Drawing.Point(12, 30);
            listBoxProfiles.Name = "listBoxProfiles";
            listBoxProfiles.Size = new System.Drawing.Size(330, 121);
            listBoxProfiles.TabIndex = 1;
            listBoxProfiles.DoubleClick += new System.EventHandler(buttonOK_Click);
            labelFolder.Location = new System.Drawing.Point(12, 156);
            labelFolder.Name = "labelFolder";
            labelFolder.Size = new System.Drawing.Size(330, 32);
            labelFolder.TabIndex = 2;
            labelFolder.Text = "Profiles folder: " + RDOSession.ProfilesFolder;
            buttonOK.Location = new System.Drawing.Point(186, 194);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size(75, 23);
            buttonOK.TabIndex = 3;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += new System.EventHandler(buttonOK_Click);
            buttonCancel.Location = new System.Drawing.Point(267, 194);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 4;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += new System.EventHandler(buttonCancel_Click);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(354, 229);
            Controls.Add(label1);
            Controls.Add(listBoxProfiles);
            Controls.Add(labelFolder);
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "OutlookProfileDialog";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Outlook Profile";
            ResumeLayout(false);
        }
    }
}
