/*
 * Gathers the output folder, which kinds of address to collect, the file layout and the save
 * format, and refuses to go on without a folder and at least one kind. The per-folder,
 * empty-folder and open-folder choices go to this class's statics. The path goes to
 * MainFormCustom.m_MainPath. The contact, calendar, task and journal kinds go to MigrationLevel
 * statics before any instance exists. From, To, Cc, Bcc and the format are set on the new
 * MigrationLevel instance just before it is shown modally, and this form closes after it returns.
 */
using System;
using System.Windows.Forms;

namespace BelsaNor
{
    /// <summary>
    /// Options for extracting e-mail addresses from the checked folders: output folder, which addresses, one file per folder
    /// or one for all, the save format, then the progress window.
    /// </summary>
    public partial class ExtractEmailAddresses : Form
    {
        /// <summary>
        /// Written only on a successful Extract; Cancel leaves the previous values in place.
        /// </summary>
        public static bool m_BoolFilePerFolder = false;
        public static bool m_BoolEmptyFolder = false;
        public static bool m_BoolFolderOpen = false;

        private System.ComponentModel.IContainer components = null;
        private Label labelPath;
        private TextBox textBoxPath;
        private Button buttonBrowse;
        private GroupBox groupBoxKinds;
        private CheckBox checkBoxFrom;
        private CheckBox checkBoxTo;
        private CheckBox checkBoxCC;
        private CheckBox checkBoxBCC;
        private CheckBox checkBoxContact;
        private CheckBox checkBoxCalendar;
        private CheckBox checkBoxTask;
        private CheckBox checkBoxJournal;
        private RadioButton radioButtonPerFolder;
        private RadioButton radioButtonOneFile;
        private Label labelFormat;
        private ComboBox comboBoxFormat;
        private CheckBox checkBoxEmptyFolder;
        private CheckBox checkBoxFolderOpen;
        private Button buttonOK;
        private Button buttonCancel;

        public ExtractEmailAddresses()
        {
            InitializeComponent();
            // The designer gives the list no selection, so index 0, the text file, becomes the
            // default; DropDownList keeps it at 0 or 1.
            comboBoxFormat.SelectedIndex = 0;
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                if (fbd.ShowDialog(this) == DialogResult.OK)
                {
                    textBoxPath.Text = fbd.SelectedPath;
                }
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (textBoxPath.Text.Trim() == "")
            {
                MessageBox.Show(this, "Please select the folder to save the e-mail addresses in.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // All eight boxes start checked, so this message appears only after the user clears
            // every one of them.
            if (!(checkBoxFrom.Checked || checkBoxTo.Checked || checkBoxCC.Checked || checkBoxBCC.Checked || checkBoxContact.Checked || checkBoxCalendar.Checked || checkBoxTask.Checked || checkBoxJournal.Checked))
            {
                MessageBox.Show(this, "Please select at least one kind of address.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            MainFormCustom.m_MainPath = textBoxPath.Text.Trim().TrimEnd('\\', '/');
            // One file for all folders is checked by default, so this stays false unless the user
            // picks one file per folder.
            m_BoolFilePerFolder = radioButtonPerFolder.Checked;
            m_BoolEmptyFolder = checkBoxEmptyFolder.Checked;
            m_BoolFolderOpen = checkBoxFolderOpen.Checked;
            // These four are static on MigrationLevel, while the four header kinds below are set
            // on the instance, so both kinds must be set before ShowDialog.
            MigrationLevel.m_BoolContact = checkBoxContact.Checked;
            MigrationLevel.m_BoolCalendar = checkBoxCalendar.Checked;
            MigrationLevel.m_BoolTask = checkBoxTask.Checked;
            MigrationLevel.m_BoolJournal = checkBoxJournal.Checked;
            // The using block disposes the dialog once it closes; Close then runs whatever the
            // dialog returned.
            using (MigrationLevel ml = new MigrationLevel())
            {
                ml.m_BoolFrom = checkBoxFrom.Checked;
                ml.m_BoolTo = checkBoxTo.Checked;
                ml.m_BoolCC = checkBoxCC.Checked;
                ml.m_BoolBCC = checkBoxBCC.Checked;
                // Index 1 gives "outlook"; any other index gives "text".
                ml.m_SaveFormat = comboBoxFormat.SelectedIndex == 1 ? "outlook" : "text";
                ml.ShowDialog(this);
            }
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
            labelPath = new System.Windows.Forms.Label();
            textBoxPath = new System.Windows.Forms.TextBox();
            buttonBrowse = new System.Windows.Forms.Button();
            groupBoxKinds = new System.Windows.Forms.GroupBox();
            checkBoxFrom = new System.Windows.Forms.CheckBox();
            checkBoxTo = new System.Windows.Forms.CheckBox();
            checkBoxCC = new System.Windows.Forms.CheckBox();
            checkBoxBCC = new System.Windows.Forms.CheckBox();
            checkBoxContact = new System.Windows.Forms.CheckBox();
            checkBoxCalendar = new System.Windows.Forms.CheckBox();
            checkBoxTask = new System.Windows.Forms.CheckBox();
            checkBoxJournal = new System.Windows.Forms.CheckBox();
            radioButtonPerFolder = new System.Windows.Forms.RadioButton();
            radioButtonOneFile = new System.Windows.Forms.RadioButton();
            labelFormat = new System.Windows.Forms.Label();
            comboBoxFormat = new System.Windows.Forms.ComboBox();
            checkBoxEmptyFolder = new System.Windows.Forms.CheckBox();
            checkBoxFolderOpen = new System.Windows.Forms.CheckBox();
            buttonOK = new System.Windows.Forms.Button();
            buttonCancel = new System.Windows.Forms.Button();
            groupBoxKinds.SuspendLayout();
            SuspendLayout();
            labelPath.Location = new System.Drawing.Point(12, 9);
            labelPath.Name = "labelPath";
            labelPath.Size = new System.Drawing.Size(400, 18);
            labelPath.TabIndex = 0;
            labelPath.Text = "Save the e-mail addresses in:";
            textBoxPath.Location = new System.Drawing.Point(12, 30);
            textBoxPath.Name = "textBoxPath";
            textBoxPath.Size = new System.Drawing.Size(319, 20);
            textBoxPath.TabIndex = 1;
            buttonBrowse.Location = new System.Drawing.Point(337, 28);
            buttonBrowse.Name = "buttonBrowse";
            buttonBrowse.Size = new System.Drawing.Size(75, 23);
            buttonBrowse.TabIndex = 2;
            buttonBrowse.Text = "Browse...";
            buttonBrowse.UseVisualStyleBackColor = true;
            buttonBrowse.Click += new System.EventHandler(buttonBrowse_Click);
            groupBoxKinds.Controls.Add(checkBoxFrom);
            groupBoxKinds.Controls.Add(checkBoxTo);
            groupBoxKinds.Controls.Add(checkBoxCC);
            groupBoxKinds.Controls.Add(checkBoxBCC);
            groupBoxKinds.Controls.Add(checkBoxContact);
            groupBoxKinds.Controls.Add(checkBoxCalendar);
            groupBoxKinds.Controls.Add(checkBoxTask);
            groupBoxKinds.Controls.Add(checkBoxJournal);
            groupBoxKinds.Location = new System.Drawing.Point(12, 60);
            groupBoxKinds.Name = "groupBoxKinds";
            groupBoxKinds.Size = new System.Drawing.Size(400, 72);
            groupBoxKinds.TabIndex = 3;
            groupBoxKinds.TabStop = false;
            groupBoxKinds.Text = "Addresses to extract";
            checkBoxFrom.Checked = true;
            checkBoxFrom.Location = new System.Drawing.Point(10, 20);
            checkBoxFrom.Name = "checkBoxFrom";
            checkBoxFrom.Size = new System.Drawing.Size(90, 20);
            checkBoxFrom.TabIndex = 0;
            checkBoxFrom.Text = "From";
            checkBoxTo.Checked = true;
            checkBoxTo.Location = new System.Drawing.Point(105, 20);
            checkBoxTo.Name = "checkBoxTo";
            checkBoxTo.Size = new System.Drawing.Size(90, 20);
            checkBoxTo.TabIndex = 1;
            checkBoxTo.Text = "To";
            checkBoxCC.Checked = true;
            checkBoxCC.Location = new System.Drawing.Point(200, 20);
            checkBoxCC.Name = "checkBoxCC";
            checkBoxCC.Size = new System.Drawing.Size(90, 20);
            checkBoxCC.TabIndex = 2;
            checkBoxCC.Text = "Cc";
            checkBoxBCC.Checked = true;
            checkBoxBCC.Location = new System.Drawing.Point(295, 20);
            checkBoxBCC.Name = "checkBoxBCC";
            checkBoxBCC.Size = new System.Drawing.Size(90, 20);
            checkBoxBCC.TabIndex = 3;
            checkBoxBCC.Text = "Bcc";
            checkBoxContact.Checked = true;
            checkBoxContact.Location = new System.Drawing.Point(10, 44);
            checkBoxContact.Name = "checkBoxContact";
            checkBoxContact.Size = new System.Drawing.Size(90, 20);
            checkBoxContact.TabIndex = 4;
            checkBoxContact.Text = "Contacts";
            checkBoxCalendar.Checked = true;
            checkBoxCalendar.Location = new System.Drawing.Point(105, 44);
            checkBoxCalendar.Name = "checkBoxCalendar";
            checkBoxCalendar.Size = new System.Drawing.Size(90, 20);
            checkBoxCalendar.TabIndex = 5;
            checkBoxCalendar.Text = "Calendar";
            checkBoxTask.Checked = true;
            checkBoxTask.Location = new System.Drawing.Point(200, 44);
            checkBoxTask.Name = "checkBoxTask";
            checkBoxTask.Size = new System.Drawing.Size(90, 20);
            checkBoxTask.TabIndex = 6;
            checkBoxTask.Text = "Tasks";
            checkBoxJournal.Checked = true;
            checkBoxJournal.Location = new System.Drawing.Point(295, 44);
            checkBoxJournal.Name = "checkBoxJournal";
            checkBoxJournal.Size = new System.Drawing.Size(90, 20);
            checkBoxJournal.TabIndex = 7;
            checkBoxJournal.Text = "Journal";
            radioButtonPerFolder.Location = new System.Drawing.Point(12, 140);
            radioButtonPerFolder.Name = "radioButtonPerFolder";
            radioButtonPerFolder.Size = new System.Drawing.Size(190, 20);
            radioButtonPerFolder.TabIndex = 4;
            radioButtonPerFolder.Text = "One file per folder";
            radioButtonOneFile.Checked = true;
            radioButtonOneFile.Location = new System.Drawing.Point(212, 140);
            radioButtonOneFile.Name = "radioButtonOneFile";
            radioButtonOneFile.Size = new System.Drawing.Size(200, 20);
            radioButtonOneFile.TabIndex = 5;
            radioButtonOneFile.TabStop = true;
            radioButtonOneFile.Text = "One file for all folders";
            labelFormat.Location = new System.Drawing.Point(12, 170);
            labelFormat.Name = "labelFormat";
            labelFormat.Size = new System.Drawing.Size(80, 18);
            labelFormat.TabIndex = 6;
            labelFormat.Text = "Save as:";
            comboBoxFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBoxFormat.Items.AddRange(new object[] { "Text file (.txt)", "Outlook contacts CSV (.csv)" });
            comboBoxFormat.Location = new System.Drawing.Point(98, 167);
            comboBoxFormat.Name = "comboBoxFormat";
            comboBoxFormat.Size = new System.Drawing.Size(314, 21);
            comboBoxFormat.TabIndex = 7;
            checkBoxEmptyFolder.Location = new System.Drawing.Point(12, 198);
            checkBoxEmptyFolder.Name = "checkBoxEmptyFolder";
            checkBoxEmptyFolder.Size = new System.Drawing.Size(400, 20);
            checkBoxEmptyFolder.TabIndex = 8;
            checkBoxEmptyFolder.Text = "Do not create folders for empty folders";
            checkBoxFolderOpen.Location = new System.Drawing.Point(12, 222);
            checkBoxFolderOpen.Name = "checkBoxFolderOpen";
            checkBoxFolderOpen.Size = new System.Drawing.Size(400, 20);
            checkBoxFolderOpen.TabIndex = 9;
            checkBoxFolderOpen.Text = "Open the folder when done";
            buttonOK.Location = new System.Drawing.Point(256, 254);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size(75, 23);
            buttonOK.TabIndex = 10;
            buttonOK.Text = "Extract";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += new System.EventHandler(buttonOK_Click);
            buttonCancel.Location = new System.Drawing.Point(337, 254);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 11;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += new System.EventHandler(buttonCancel_Click);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(424, 289);
            Controls.Add(labelPath);
            Controls.Add(textBoxPath);
            Controls.Add(buttonBrowse);
            Controls.Add(groupBoxKinds);
            Controls.Add(radioButtonPerFolder);
            Controls.Add(radioButtonOneFile);
            Controls.Add(labelFormat);
            Controls.Add(comboBoxFormat);
            Controls.Add(checkBoxEmptyFolder);
            Controls.Add(checkBoxFolderOpen);
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ExtractEmailAddresses";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Extract E-mail Addresses";
            groupBoxKinds.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
