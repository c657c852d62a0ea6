/*
 * Builds the fixed-size, centred progress dialog with a folder label, a progress bar, a status
 * label and a Cancel button, and wires its click, load and closing handlers.
 */
using System.Windows.Forms;

namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Button button1;
        private Label label1;
        private ProgressBar progressBar1;
        private Label labelMigratingFolder;
        private ToolTip toolTip1;

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            button1 = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            progressBar1 = new System.Windows.Forms.ProgressBar();
            labelMigratingFolder = new System.Windows.Forms.Label();
            toolTip1 = new System.Windows.Forms.ToolTip(components);
            SuspendLayout();
            button1.Location = new System.Drawing.Point(182, 80);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(75, 23);
            button1.TabIndex = 8;
            button1.Text = "Cancel";
            button1.UseVisualStyleBackColor = true;
            button1.Click += new System.EventHandler(button1_Click);
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            label1.Location = new System.Drawing.Point(12, 58);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(413, 19);
            label1.TabIndex = 7;
            label1.Text = "Please wait, process is ongoing";
            label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            progressBar1.Location = new System.Drawing.Point(12, 31);
            progressBar1.Name = "progressBar1";
            progressBar1.Size = new System.Drawing.Size(413, 23);
            progressBar1.TabIndex = 5;
            progressBar1.Click += new System.EventHandler(progressBar1_Click);
            labelMigratingFolder.Location = new System.Drawing.Point(12, 9);
            labelMigratingFolder.Name = "labelMigratingFolder";
            labelMigratingFolder.Size = new System.Drawing.Size(413, 13);
            labelMigratingFolder.TabIndex = 9;
            labelMigratingFolder.Text = "Extracting Folder";
            labelMigratingFolder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.SystemColors.Window;
            ClientSize = new System.Drawing.Size(438, 119);
            Controls.Add(labelMigratingFolder);
            Controls.Add(button1);
            Controls.Add(label1);
            Controls.Add(progressBar1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "MigrationLevel";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Extraction Status";
            FormClosing += new System.Windows.Forms.FormClosingEventHandler(MigrationLevel_FormClosing);
            Load += new System.EventHandler(MigrationLevel_Load);
            ResumeLayout(false);
        }
    }
}
