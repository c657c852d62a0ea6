/*
 * Collects export choices, checks them and starts the export. buttonExport_Click refuses a missing
 * or non-existent folder and a start date after the end date, stores the format and folder in
 * MainFormCustom's static fields, hides the dialog and calls funToExport, which copies the
 * remaining options into Export_Operation's static fields before showing that form modally; the
 * dialog closes once it returns. Subclasses override funToExport to feed another operation form.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace BelsaNor
{
    // Export options for the checked folders: format, output folder and the options Export_Operation reads; then runs it.
    public class ExportFileDialogMain : Form
    {
        private IContainer components = null;
        protected Label labelFormat;
        protected ComboBox comboBoxFormat;
        protected Label labelPath;
        protected TextBox textBoxPath;
        protected Button buttonBrowse;
        protected CheckBox checkBoxFrom;
        protected DateTimePicker dateTimePickerFrom;
        protected CheckBox checkBoxTo;
        protected DateTimePicker dateTimePickerTo;
        protected Label labelNaming;
        protected ComboBox comboBoxNaming;
        protected CheckBox checkBoxSplit;
        protected NumericUpDown numericUpDownSplit;
        protected CheckBox checkBoxEmptyFolder;
        protected CheckBox checkBoxAttachment;
        protected CheckBox checkBoxLogReport;
        protected Button buttonExport;
        protected Button buttonCancel;
        protected FolderBrowserDialog folderBrowserDialog1;

        public ExportFileDialogMain()
        {
            InitializeComponent();
            // Index 0 selects PST and the first naming scheme; the index change also fires
            // comboBoxFormat_SelectedIndexChanged, which enables the split controls.
            comboBoxFormat.SelectedIndex = 0;
            comboBoxNaming.SelectedIndex = 0;
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            // The browser opens at the typed path; Cancel leaves the text unchanged.
            folderBrowserDialog1.SelectedPath = textBoxPath.Text;
            if (folderBrowserDialog1.ShowDialog(this) == DialogResult.OK)
                textBoxPath.Text = folderBrowserDialog1.SelectedPath;
        }

        private void buttonExport_Click(object sender, EventArgs e)
        {
            // The trimmed text must name an existing directory; nothing is created here.
            if (textBoxPath.Text.Trim() == "" || !Directory.Exists(textBoxPath.Text.Trim()))
            {
                MessageBox.Show(this, "Please choose an existing destination folder.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Dates are compared only when both bounds are on, and only by day, so equal start and
            // end dates pass.
            if (checkBoxFrom.Checked && checkBoxTo.Checked && dateTimePickerFrom.Value.Date > dateTimePickerTo.Value.Date)
            {
                MessageBox.Show(this, "The start date must not be after the end date.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            MainFormCustom.m_Choosed = comboBoxFormat.Text;
            MainFormCustom.m_MainPath = textBoxPath.Text.Trim();
            // Hidden rather than closed while the export form runs, so this form and its controls
            // stay alive for funToExport.
            Hide();
            funToExport();
            Close();
        }

        // Sets the options of the export form and runs it.
        protected virtual void funToExport()
        {
            Export_Operation.m_BoolFilterFrom = checkBoxFrom.Checked;
            Export_Operation.m_BoolFilterTo = checkBoxTo.Checked;
            Export_Operation.m_DateFilterFrom = dateTimePickerFrom.Value.Date;
            // The end bound becomes the last tick of the chosen day, making that day inclusive:
            // picking day D gives D at 23:59:59.9999999.
            Export_Operation.m_DateFilterTo = dateTimePickerTo.Value.Date.AddDays(1).AddTicks(-1);
            Export_Operation.m_FileNamingIndex = comboBoxNaming.SelectedIndex;
            Export_Operation.m_BoolSplitPST = checkBoxSplit.Checked;
            // The control limits the value to whole numbers from 1 to 50, so the int cast keeps it
            // unchanged.
            Export_Operation.m_FileSplitAt = (int)numericUpDownSplit.Value;
            Export_Operation.m_BoolEmptyFolder = checkBoxEmptyFolder.Checked;
            Export_Operation.m_BoolSaveAttachment = checkBoxAttachment.Checked;
            Export_Operation.m_BoolLogReport = checkBoxLogReport.Checked;
            // ShowDialog blocks until the export form closes; the using block then disposes it.
            using (Export_Operation eo = new Export_Operation())
            {
                eo.ShowDialog();
            }
        }

        private void comboBoxFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Split controls are enabled only for PST, and attachment saving is disabled for PST
            // and MBOX.
            checkBoxSplit.Enabled = numericUpDownSplit.Enabled = comboBoxFormat.Text == "PST";
            checkBoxAttachment.Enabled = comboBoxFormat.Text != "PST" && comboBoxFormat.Text != "MBOX";
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.labelFormat = new System.Windows.Forms.Label();
            this.comboBoxFormat = new System.Windows.Forms.ComboBox();
            this.labelPath = new System.Windows.Forms.Label();
            this.textBoxPath = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.checkBoxFrom = new System.Windows.Forms.CheckBox();
            this.dateTimePickerFrom = new System.Windows.Forms.DateTimePicker();
            this.checkBoxTo = new System.Windows.Forms.CheckBox();
            this.dateTimePickerTo = new System.Windows.Forms.DateTimePicker();
            this.labelNaming = new System.Windows.Forms.Label();
            this.comboBoxNaming = new System.Windows.Forms.ComboBox();
            this.checkBoxSplit = new System.Windows.Forms.CheckBox();
            this.numericUpDownSplit = new System.Windows.Forms.NumericUpDown();
            this.checkBoxEmptyFolder = new System.Windows.Forms.CheckBox();
            this.checkBoxAttachment = new System.Windows.Forms.CheckBox();
            this.checkBoxLogReport = new System.Windows.Forms.CheckBox();
            this.buttonExport = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSplit)).BeginInit();
            this.SuspendLayout();
            // 
            // labelFormat
            // 
            this.labelFormat.AutoSize = true;
            this.labelFormat.Location = new System.Drawing.Point(12, 15);
            this.labelFormat.Name = "labelFormat";
            this.labelFormat.Text = "Save as:";
            // 
            // comboBoxFormat
            // 
            this.comboBoxFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFormat.Items.AddRange(new object[] { "PST", "MBOX", "PDF", "DOC", "DOCX", "HTML", "MHT", "EML", "MSG" });
            this.comboBoxFormat.Location = new System.Drawing.Point(130, 12);
            this.comboBoxFormat.Name = "comboBoxFormat";
            this.comboBoxFormat.Size = new System.Drawing.Size(120, 21);
            this.comboBoxFormat.TabIndex = 0;
            this.comboBoxFormat.SelectedIndexChanged += new System.EventHandler(this.comboBoxFormat_SelectedIndexChanged);
            // 
            // labelPath
            // 
            this.labelPath.AutoSize = true;
            this.labelPath.Location = new System.Drawing.Point(12, 45);
            this.labelPath.Name = "labelPath";
            this.labelPath.Text = "Destination folder:";
            // 
            // textBoxPath
            // 
            this.textBoxPath.Location = new System.Drawing.Point(130, 42);
            this.textBoxPath.Name = "textBoxPath";
            this.textBoxPath.Size = new System.Drawing.Size(250, 20);
            this.textBoxPath.TabIndex = 1;
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(386, 40);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(75, 23);
            this.buttonBrowse.TabIndex = 2;
            this.buttonBrowse.Text = "Browse...";
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // checkBoxFrom
            // 
            this.checkBoxFrom.AutoSize = true;
            this.checkBoxFrom.Location = new System.Drawing.Point(12, 76);
            this.checkBoxFrom.Name = "checkBoxFrom";
            this.checkBoxFrom.TabIndex = 3;
            this.checkBoxFrom.Text = "Items from:";
            // 
            // dateTimePickerFrom
            // 
            this.dateTimePickerFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePickerFrom.Location = new System.Drawing.Point(130, 74);
            this.dateTimePickerFrom.Name = "dateTimePickerFrom";
            this.dateTimePickerFrom.Size = new System.Drawing.Size(120, 20);
            this.dateTimePickerFrom.TabIndex = 4;
            // 
            // checkBoxTo
            // 
            this.checkBoxTo.AutoSize = true;
            this.checkBoxTo.Location = new System.Drawing.Point(265, 76);
            this.checkBoxTo.Name = "checkBoxTo";
            this.checkBoxTo.TabIndex = 5;
            this.checkBoxTo.Text = "to:";
            // 
            // dateTimePickerTo
            // 
            this.dateTimePickerTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePickerTo.Location = new System.Drawing.Point(320, 74);
            this.dateTimePickerTo.Name = "dateTimePickerTo";
            this.dateTimePickerTo.Size = new System.Drawing.Size(120, 20);
            this.dateTimePickerTo.TabIndex = 6;
            // 
            // labelNaming
            // 
            this.labelNaming.AutoSize = true;
            this.labelNaming.Location = new System.Drawing.Point(12, 108);
            this.labelNaming.Name = "labelNaming";
            this.labelNaming.Text = "File naming:";
            // 
            // comboBoxNaming
            // 
            this.comboBoxNaming.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxNaming.Items.AddRange(new object[] {
            "Subject",
            "Subject_Date (dd-MM-yyyy)",
            "Sender_Subject_Date (yyyy-MM-dd)",
            "Sender_Subject_Date (dd-MM-yyyy)",
            "Date (dd-MM-yyyy)_Sender_Subject",
            "Date (yyyy-MM-dd)_Sender_Subject",
            "Date (yyyy-MM-dd-HH-mm-ss)_Subject",
            "Sender_Date (yyyy-MM-dd-HH-mm-ss)",
            "Date (MM-dd-yyyy)_Subject_Sender"});
            this.comboBoxNaming.Location = new System.Drawing.Point(130, 105);
            this.comboBoxNaming.Name = "comboBoxNaming";
            this.comboBoxNaming.Size = new System.Drawing.Size(250, 21);
            this.comboBoxNaming.TabIndex = 7;
            // 
            // checkBoxSplit
            // 
            this.checkBoxSplit.AutoSize = true;
            this.checkBoxSplit.Location = new System.Drawing.Point(12, 140);
            this.checkBoxSplit.Name = "checkBoxSplit";
            this.checkBoxSplit.TabIndex = 8;
            this.checkBoxSplit.Text = "Split PST at (GB):";
            // 
            // numericUpDownSplit
            // 
            this.numericUpDownSplit.Location = new System.Drawing.Point(130, 138);
            this.numericUpDownSplit.Maximum = new decimal(new int[] { 50, 0, 0, 0 });
            this.numericUpDownSplit.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownSplit.Name = "numericUpDownSplit";
            this.numericUpDownSplit.Size = new System.Drawing.Size(60, 20);
            this.numericUpDownSplit.TabIndex = 9;
            this.numericUpDownSplit.Value = new decimal(new int[] { 5, 0, 0, 0 });
            // 
            // checkBoxEmptyFolder
            // 
            this.checkBoxEmptyFolder.AutoSize = true;
            this.checkBoxEmptyFolder.Location = new System.Drawing.Point(12, 170);
            this.checkBoxEmptyFolder.Name = "checkBoxEmptyFolder";
            this.checkBoxEmptyFolder.TabIndex = 10;
            this.checkBoxEmptyFolder.Text = "Skip empty folders";
            // 
            // checkBoxAttachment
            // 
            this.checkBoxAttachment.AutoSize = true;
            this.checkBoxAttachment.Location = new System.Drawing.Point(12, 195);
            this.checkBoxAttachment.Name = "checkBoxAttachment";
            this.checkBoxAttachment.TabIndex = 11;
            this.checkBoxAttachment.Text = "Save attachments separately";
            // 
            // checkBoxLogReport
            // 
            this.checkBoxLogReport.AutoSize = true;
            this.checkBoxLogReport.Location = new System.Drawing.Point(12, 220);
            this.checkBoxLogReport.Name = "checkBoxLogReport";
            this.checkBoxLogReport.TabIndex = 12;
            this.checkBoxLogReport.Text = "Create log report";
            // 
            // buttonExport
            // 
            this.buttonExport.Location = new System.Drawing.Point(305, 250);
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.Size = new System.Drawing.Size(75, 23);
            this.buttonExport.TabIndex = 13;
            this.buttonExport.Text = "Export";
            this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(386, 250);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 14;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // ExportFileDialogMain
            // 
            this.AcceptButton = this.buttonExport;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(473, 285);
            this.Controls.Add(this.labelFormat);
            this.Controls.Add(this.comboBoxFormat);
            this.Controls.Add(this.labelPath);
            this.Controls.Add(this.textBoxPath);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.checkBoxFrom);
            this.Controls.Add(this.dateTimePickerFrom);
            this.Controls.Add(this.checkBoxTo);
            this.Controls.Add(this.dateTimePickerTo);
            this.Controls.Add(this.labelNaming);
            this.Controls.Add(this.comboBoxNaming);
            this.Controls.Add(this.checkBoxSplit);
            this.Controls.Add(this.numericUpDownSplit);
            this.Controls.Add(this.checkBoxEmptyFolder);
            this.Controls.Add(this.checkBoxAttachment);
            this.Controls.Add(this.checkBoxLogReport);
            this.Controls.Add(this.buttonExport);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportFileDialogMain";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Export";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSplit)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
