/*
 * Holds the export form's shared helpers: logging, path cleanup, key lookup and the Cancel/Done
 * button. WriteLog always appends to the main log path, while WriteLogOuter writes to the report
 * log only when m_BoolLogReport is true. The path and key helpers pass straight through to static
 * methods, so the form keeps none of that logic itself.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Aspose.Email.Storage.Pst;

namespace BelsaNor
{
    public partial class Export_Operation_Selected : Form
    {
        private IContainer components = null;
        private Button button1;
        private Label label1;
        private ProgressBar progressBar1;
        private Label labelMigratingFolder;
        private ToolTip toolTip1;
        PersonalStorage m_PS = null;
        PersonalStorage m_PSDes = null;
        int iProcessing = 0;

        public Export_Operation_Selected()
        {
            InitializeComponent();
        }

        public void WriteLog(string strLog)
        {
            Export_Operation.funToAppendLog(MainFormCustom.m_logFilePath, strLog);
        }

        public void WriteLogOuter(string strLog)
        {
            // When the report flag is false, the line is simply dropped rather than held for
            // later.
            if (m_BoolLogReport)
                Export_Operation.funToAppendLog(Export_Operation.funToLogReportPath(), strLog);
        }

        public string funToMakeDirAcceptable(string strPath)
        {
            return Export_Operation.funToCleanPath(strPath);
        }

        string funToIV() { return CForLaunchUp.funToIV(); }
        string funToAESKEY() { return CForLaunchUp.funToAESKEY(); }

        // Cancel asks to stop the run (it ends after the current item); Done closes.
        private void button1_Click(object sender, EventArgs e)
        {
            if (button1.Text == "Done")
                Close();
            else if (MessageBox.Show(this, "Do you want to stop the data export?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                m_bool = true;
        }
    }
}
