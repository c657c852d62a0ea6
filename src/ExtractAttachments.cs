/*
 * Collects where to save attachments and an optional extension filter, checks the input, then
 * copies the choices into this class's public static fields and into MainFormCustom.m_MainPath.
 * Only after all of them are written is a MigrationLevel dialog created and shown modally. This
 * form closes when that dialog returns. Cancel closes without writing anything, so the statics
 * keep the values from the last Extract.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BelsaNor
{
    /// <summary>
    /// Options for extracting attachments from the checked folders: output folder, extension filter, then the progress window.
    /// </summary>
    public partial class ExtractAttachments : Form
    {
        /// <summary>
        /// Statics outlive each instance of the form, and this form writes them only in
        /// buttonOK_Click.
        /// </summary>
        public static bool m_BoolFilter = false;
        public static bool m_BoolInclude = true;
        public static bool m_BoolExclude = false;
        /// <summary>
        /// Replaced by a new list on each Extract. Each entry starts with a dot, keeps the case it
        /// was typed in, and duplicates are not removed.
        /// </summary>
        public static List<string> m_ExtFilter = new List<string>();
        public static bool m_BoolEmptyFolder = false;
        public static bool m_BoolFolderOpen = false;

        private System.ComponentModel.IContainer components = null;
        private Label labelPath;
        private TextBox textBoxPath;
        private Button buttonBrowse;
        private CheckBox checkBoxFilter;
        private RadioButton radioButtonInclude;
        private RadioButton radioButtonExclude;
        private TextBox textBoxExt;
        private CheckBox checkBoxEmptyFolder;
        private CheckBox checkBoxFolderOpen;
        private Button buttonOK;
        private Button buttonCancel;

        public ExtractAttachments()
        {
            InitializeComponent();
            // Syncs the enabled state once at start-up, since CheckedChanged does not fire for the
            // initial unchecked box; the filter controls therefore start disabled.
            checkBoxFilter_CheckedChanged(null, EventArgs.Empty);
        }

        // "pdf, *.DOCX; .txt" gives .pdf, .DOCX and .txt: the form GetExtension returns (compared ignoring case).
        internal static List<string> funToParseExtensions(string strText)
        {
            List<string> list = new List<string>();
            // RemoveEmptyEntries drops the gaps between repeated separators. Empty or
            // all-separator text gives an empty list.
            foreach (string part in strText.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string ext = part.Trim().TrimStart('*');
                // A lone "*" trims to "" and is skipped, as is a bare ".", so neither becomes an
                // extension.
                if (ext != "" && ext != ".")
                {
                    list.Add(ext.StartsWith(".") ? ext : "." + ext);
                }
            }
            return list;
        }

        private void checkBoxFilter_CheckedChanged(object sender, EventArgs e)
        {
            radioButtonInclude.Enabled = radioButtonExclude.Enabled = textBoxExt.Enabled = checkBoxFilter.Checked;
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
            // Parsed even when filtering is off. The list is stored either way, but the emptiness
            // check below applies only when the box is checked.
            List<string> extensions = funToParseExtensions(textBoxExt.Text);
            if (textBoxPath.Text.Trim() == "")
            {
                MessageBox.Show(this, "Please select the folder to save the attachments in.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (checkBoxFilter.Checked && extensions.Count == 0)
            {
                MessageBox.Show(this, "Please enter at least one file extension to filter by.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Trailing slashes are removed: "D:\Out\" becomes "D:\Out".
            MainFormCustom.m_MainPath = textBoxPath.Text.Trim().TrimEnd('\\', '/');
            m_BoolFilter = checkBoxFilter.Checked;
            // Both radio buttons sit directly on the form, so exactly one is checked, Include by
            // default. Both are stored even when filtering is off.
            m_BoolInclude = radioButtonInclude.Checked;
            m_BoolExclude = radioButtonExclude.Checked;
            m_ExtFilter = extensions;
            m_BoolEmptyFolder = checkBoxEmptyFolder.Checked;
            m_BoolFolderOpen = checkBoxFolderOpen.Checked;
            // The dialog is disposed as soon as ShowDialog returns. The form closes whatever
            // result the dialog gave.
            using (MigrationLevel ml = new MigrationLevel())
            {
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
            checkBoxFilter = new System.Windows.Forms.CheckBox();
            radioButtonInclude = new System.Windows.Forms.RadioButton();
            radioButtonExclude = new System.Windows.Forms.RadioButton();
            textBoxExt = new System.Windows.Forms.TextBox();
            checkBoxEmptyFolder = new System.Windows.Forms.CheckBox();
            checkBoxFolderOpen = new System.Windows.Forms.CheckBox();
            buttonOK = new System.Windows.Forms.Button();
            buttonCancel = new System.Windows.Forms.Button();
            SuspendLayout();
            labelPath.Location = new System.Drawing.Point(12, 9);
            labelPath.Name = "labelPath";
            labelPath.Size = new System.Drawing.Size(400, 18);
            labelPath.TabIndex = 0;
            labelPath.Text = "Save the attachments in:";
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
            checkBoxFilter.Location = new System.Drawing.Point(12, 62);
            checkBoxFilter.Name = "checkBoxFilter";
            checkBoxFilter.Size = new System.Drawing.Size(400, 20);
            checkBoxFilter.TabIndex = 3;
            checkBoxFilter.Text = "Filter attachments by file extension";
            checkBoxFilter.UseVisualStyleBackColor = true;
            checkBoxFilter.CheckedChanged += new System.EventHandler(checkBoxFilter_CheckedChanged);
            radioButtonInclude.Checked = true;
            radioButtonInclude.Location = new System.Drawing.Point(30, 86);
            radioButtonInclude.Name = "radioButtonInclude";
            radioButtonInclude.Size = new System.Drawing.Size(180, 20);
            radioButtonInclude.TabIndex = 4;
            radioButtonInclude.TabStop = true;
            radioButtonInclude.Text = "Extract only these extensions";
            radioButtonInclude.UseVisualStyleBackColor = true;
            radioButtonExclude.Location = new System.Drawing.Point(216, 86);
            radioButtonExclude.Name = "radioButtonExclude";
            radioButtonExclude.Size = new System.Drawing.Size(196, 20);
            radioButtonExclude.TabIndex = 5;
            radioButtonExclude.Text = "Skip these extensions";
            radioButtonExclude.UseVisualStyleBackColor = true;
            textBoxExt.Location = new System.Drawing.Point(30, 110);
            textBoxExt.Name = "textBoxExt";
            textBoxExt.Size = new System.Drawing.Size(382, 20);
            textBoxExt.TabIndex = 6;
            textBoxExt.Text = "pdf, docx, xlsx";
            checkBoxEmptyFolder.Location = new System.Drawing.Point(12, 142);
            checkBoxEmptyFolder.Name = "checkBoxEmptyFolder";
            checkBoxEmptyFolder.Size = new System.Drawing.Size(400, 20);
            checkBoxEmptyFolder.TabIndex = 7;
            checkBoxEmptyFolder.Text = "Do not create folders for empty folders";
            checkBoxEmptyFolder.UseVisualStyleBackColor = true;
            checkBoxFolderOpen.Location = new System.Drawing.Point(12, 166);
            checkBoxFolderOpen.Name = "checkBoxFolderOpen";
            checkBoxFolderOpen.Size = new System.Drawing.Size(400, 20);
            checkBoxFolderOpen.TabIndex = 8;
            checkBoxFolderOpen.Text = "Open the folder when done";
            checkBoxFolderOpen.UseVisualStyleBackColor = true;
            buttonOK.Location = new System.Drawing.Point(256, 198);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size(75, 23);
            buttonOK.TabIndex = 9;
            buttonOK.Text = "Extract";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += new System.EventHandler(buttonOK_Click);
            buttonCancel.Location = new System.Drawing.Point(337, 198);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 10;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += new System.EventHandler(buttonCancel_Click);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(424, 233);
            Controls.Add(labelPath);
            Controls.Add(textBoxPath);
            Controls.Add(buttonBrowse);
            Controls.Add(checkBoxFilter);
            Controls.Add(radioButtonInclude);
            Controls.Add(radioButtonExclude);
            Controls.Add(textBoxExt);
            Controls.Add(checkBoxEmptyFolder);
            Controls.Add(checkBoxFolderOpen);
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ExtractAttachments";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Extract Attachments";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
