using System.Windows.Forms;

namespace BelsaNor
{
    // Export options for the selected grid rows: the dialog of the tree export without the PST split and empty-folder
    // options; sets Export_Operation_Selected's options (m_Choosed then names the format, no longer "Attachment_Selected").
    public class ExportFileDialogMain_Selected : ExportFileDialogMain
    {
        public ExportFileDialogMain_Selected()
        {
            InitializeComponent();
        }

        protected override void funToExport()
        {
            Export_Operation_Selected.m_BoolFilterFrom = checkBoxFrom.Checked;
            Export_Operation_Selected.m_BoolFilterTo = checkBoxTo.Checked;
            Export_Operation_Selected.m_DateFilterFrom = dateTimePickerFrom.Value.Date;
            Export_Operation_Selected.m_DateFilterTo = dateTimePickerTo.Value.Date.AddDays(1).AddTicks(-1);
            Export_Operation_Selected.m_FileNamingIndex = comboBoxNaming.SelectedIndex;
            Export_Operation_Selected.m_BoolSaveAttachment = checkBoxAttachment.Checked;
            Export_Operation_Selected.m_BoolLogReport = checkBoxLogReport.Checked;
            using (Export_Operation_Selected eos = new Export_Operation_Selected())
            {
                eos.ShowDialog();
            }
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // checkBoxSplit, numericUpDownSplit, checkBoxEmptyFolder: not used for selected items
            // 
            this.checkBoxSplit.Visible = false;
            this.numericUpDownSplit.Visible = false;
            this.checkBoxEmptyFolder.Visible = false;
            // 
            // ExportFileDialogMain_Selected
            // 
            this.Name = "ExportFileDialogMain_Selected";
            this.Text = "Export Selected Items";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
