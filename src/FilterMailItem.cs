/*
 * Loads the mail filter criteria held in ClassForValueStore into the controls and writes them
 * back. The constructor builds the controls first. It then fills each text box from its stored
 * string only when that criterion's flag is set, and maps the attachment, read and date flags onto
 * combo indices and picker check boxes. Apply trims every field and derives each flag from what
 * was entered. When no criterion is left it runs Reset; otherwise it marks the filter applied. The
 * dialog does no filtering itself, and both buttons close it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelsaNor
{
    // Filter dialog for mail folders (opened by MainFormCustom.buttonSettingView_Click_1): fills ClassForValueStore,
    // then sets MainFormCustom.m_BoolFilter (Apply) or m_ResetFilter (Reset). FilterContactItem reuses it.
    public class FilterMailItem : Form
    {
        /// <summary>
        /// Internal so derived dialogs can relabel or hide these controls. Apply still writes each
        /// box to the same store field whatever its label says.
        /// </summary>
        internal Label labelFrom, labelTo, labelCC, labelBCC, labelSubject, labelBody, labelRead;
        internal TextBox textBoxFrom, textBoxTo, textBoxCC, textBoxBCC, textBoxSubject, textBoxBody;
        internal ComboBox comboBoxAttachment, comboBoxRead;
        internal DateTimePicker dateTimePickerFrom, dateTimePickerTo;
        internal Button buttonApply, buttonReset, buttonCancel;

        public FilterMailItem()
        {
            // The controls must exist before the stored values can be loaded into them.
            InitializeComponent();
            // A box shows its stored string only while that criterion is active. A string left
            // over from an earlier Apply stays hidden once its flag is false.
            textBoxFrom.Text = ClassForValueStore.boolviewFilterFrom ? ClassForValueStore.strviewFilterFrom : "";
            textBoxTo.Text = ClassForValueStore.boolviewFilterTo ? ClassForValueStore.strviewFilterTo : "";
            textBoxCC.Text = ClassForValueStore.boolviewFilterCC ? ClassForValueStore.strviewFilterCC : "";
            textBoxBCC.Text = ClassForValueStore.boolviewFilterBCC ? ClassForValueStore.strviewFilterBCC : "";
            textBoxSubject.Text = ClassForValueStore.boolviewFilterSubject ? ClassForValueStore.strviewFilterSubject : "";
            textBoxBody.Text = ClassForValueStore.boolviewFilterBody ? ClassForValueStore.strviewFilterBody : "";
            // Index 0 (Any) when the attachment flag is off, otherwise 1 for with and 2 for
            // without. Example: Attachment true and HasAttachment false selects 2. The read combo
            // is ordered the other way: the Unread flag gives 2, otherwise 1.
            comboBoxAttachment.SelectedIndex = !ClassForValueStore.boolviewFilterAttachment ? 0 : ClassForValueStore.boolviewFilterHasAttachment ? 1 : 2;
            comboBoxRead.SelectedIndex = !ClassForValueStore.boolviewFilterReadUnread ? 0 : ClassForValueStore.boolviewFilterUnread ? 2 : 1;
            // The assignment sets the picker's check box and the if tests that same value. So the
            // stored date reaches only a checked picker, and both the overall date flag and the
            // per-end flag must be true.
            if (dateTimePickerFrom.Checked = ClassForValueStore.boolviewFilterDate && ClassForValueStore.boolviewFilterDateFrom)
                dateTimePickerFrom.Value = ClassForValueStore.dtViewFilterFrom;
            // The end bound is stored as the last tick of its day, so .Date turns it back into
            // midnight for display.
            if (dateTimePickerTo.Checked = ClassForValueStore.boolviewFilterDate && ClassForValueStore.boolviewFilterDateTo)
                dateTimePickerTo.Value = ClassForValueStore.dtViewFilterTo.Date;
        }

        /// <summary>
        /// Rows are 28 pixels apart, with labels at x=12 and fields at x=120. The buttons are
        /// anchored bottom-right, so they move up with the form when a derived dialog reduces
        /// ClientSize.
        /// </summary>
        private void InitializeComponent()
        {
            labelFrom = new Label { Text = "From :", Location = new Point(12, 15), AutoSize = true };
            labelTo = new Label { Text = "To :", Location = new Point(12, 43), AutoSize = true };
            labelCC = new Label { Text = "CC :", Location = new Point(12, 71), AutoSize = true };
            labelBCC = new Label { Text = "BCC :", Location = new Point(12, 99), AutoSize = true };
            labelSubject = new Label { Text = "Subject :", Location = new Point(12, 127), AutoSize = true };
            labelBody = new Label { Text = "Body :", Location = new Point(12, 155), AutoSize = true };
            Label labelAttachment = new Label { Text = "Attachments :", Location = new Point(12, 183), AutoSize = true };
            Label labelDateFrom = new Label { Text = "Date from :", Location = new Point(12, 211), AutoSize = true };
            Label labelDateTo = new Label { Text = "Date to :", Location = new Point(12, 239), AutoSize = true };
            labelRead = new Label { Text = "Read status :", Location = new Point(12, 267), AutoSize = true };
            textBoxFrom = new TextBox { Location = new Point(120, 12), Size = new Size(250, 20) };
            textBoxTo = new TextBox { Location = new Point(120, 40), Size = new Size(250, 20) };
            textBoxCC = new TextBox { Location = new Point(120, 68), Size = new Size(250, 20) };
            textBoxBCC = new TextBox { Location = new Point(120, 96), Size = new Size(250, 20) };
            textBoxSubject = new TextBox { Location = new Point(120, 124), Size = new Size(250, 20) };
            textBoxBody = new TextBox { Location = new Point(120, 152), Size = new Size(250, 20) };
            comboBoxAttachment = new ComboBox { Location = new Point(120, 180), Size = new Size(250, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            comboBoxAttachment.Items.AddRange(new object[] { "Any", "With attachments", "Without attachments" });
            dateTimePickerFrom = new DateTimePicker { Location = new Point(120, 208), Size = new Size(250, 20), Format = DateTimePickerFormat.Short, ShowCheckBox = true };
            dateTimePickerTo = new DateTimePicker { Location = new Point(120, 236), Size = new Size(250, 20), Format = DateTimePickerFormat.Short, ShowCheckBox = true };
            comboBoxRead = new ComboBox { Location = new Point(120, 264), Size = new Size(250, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            comboBoxRead.Items.AddRange(new object[] { "Any", "Read", "Unread" });
            buttonApply = new Button { Text = "Apply", Location = new Point(133, 300), Size = new Size(75, 25), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            buttonReset = new Button { Text = "Reset", Location = new Point(214, 300), Size = new Size(75, 25), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            buttonCancel = new Button { Text = "Cancel", Location = new Point(295, 300), Size = new Size(75, 25), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, DialogResult = DialogResult.Cancel };
            buttonApply.Click += new EventHandler(buttonApply_Click);
            buttonReset.Click += new EventHandler(buttonReset_Click);
            SuspendLayout();
            ClientSize = new Size(382, 337);
            Controls.AddRange(new Control[] { labelFrom, labelTo, labelCC, labelBCC, labelSubject, labelBody, labelAttachment, labelDateFrom, labelDateTo, labelRead,
                textBoxFrom, textBoxTo, textBoxCC, textBoxBCC, textBoxSubject, textBoxBody, comboBoxAttachment, dateTimePickerFrom, dateTimePickerTo, comboBoxRead,
                buttonApply, buttonReset, buttonCancel });
            AcceptButton = buttonApply;
            CancelButton = buttonCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Filter Mails";
            ResumeLayout(false);
            PerformLayout();
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            // Each line stores the trimmed text and sets the flag from it in one expression. The
            // flag is true exactly when the trimmed text is non-empty, so a field of only spaces
            // clears its criterion.
            ClassForValueStore.boolviewFilterFrom = (ClassForValueStore.strviewFilterFrom = textBoxFrom.Text.Trim()) != "";
            ClassForValueStore.boolviewFilterTo = (ClassForValueStore.strviewFilterTo = textBoxTo.Text.Trim()) != "";
            ClassForValueStore.boolviewFilterCC = (ClassForValueStore.strviewFilterCC = textBoxCC.Text.Trim()) != "";
            ClassForValueStore.boolviewFilterBCC = (ClassForValueStore.strviewFilterBCC = textBoxBCC.Text.Trim()) != "";
            ClassForValueStore.boolviewFilterSubject = (ClassForValueStore.strviewFilterSubject = textBoxSubject.Text.Trim()) != "";
            ClassForValueStore.boolviewFilterBody = (ClassForValueStore.strviewFilterBody = textBoxBody.Text.Trim()) != "";
            // The combo is split into three flags: Attachment means any restriction, and at most
            // one of Has or No is set along with it. Index 0 clears all three.
            ClassForValueStore.boolviewFilterAttachment = comboBoxAttachment.SelectedIndex > 0;
            ClassForValueStore.boolviewFilterHasAttachment = comboBoxAttachment.SelectedIndex == 1;
            ClassForValueStore.boolviewFilterNoAttachment = comboBoxAttachment.SelectedIndex == 2;
            ClassForValueStore.boolviewFilterReadUnread = comboBoxRead.SelectedIndex > 0;
            ClassForValueStore.boolviewFilterRead = comboBoxRead.SelectedIndex == 1;
            ClassForValueStore.boolviewFilterUnread = comboBoxRead.SelectedIndex == 2;
            // Date filtering is on when either end is checked. An unchecked end keeps its own flag
            // false, leaving that side open.
            ClassForValueStore.boolviewFilterDate = dateTimePickerFrom.Checked || dateTimePickerTo.Checked;
            ClassForValueStore.boolviewFilterDateFrom = dateTimePickerFrom.Checked;
            ClassForValueStore.boolviewFilterDateTo = dateTimePickerTo.Checked;
            // Whole days: the checks compare inclusively, so the end bound is the last instant of its day.
            ClassForValueStore.dtViewFilterFrom = dateTimePickerFrom.Value.Date;
            // Example: a To date of the 5th becomes midnight of the 6th minus one tick. Both dates
            // are stored even when unchecked, and the per-end flags decide whether they count.
            ClassForValueStore.dtViewFilterTo = dateTimePickerTo.Value.Date.AddDays(1).AddTicks(-1);
            // Only the umbrella flags are tested. Each Has/No and Read/Unread sub-flag implies its
            // umbrella flag, and each per-end date flag implies boolviewFilterDate.
            if (!(ClassForValueStore.boolviewFilterFrom || ClassForValueStore.boolviewFilterTo || ClassForValueStore.boolviewFilterCC || ClassForValueStore.boolviewFilterBCC
                || ClassForValueStore.boolviewFilterSubject || ClassForValueStore.boolviewFilterBody || ClassForValueStore.boolviewFilterAttachment
                || ClassForValueStore.boolviewFilterReadUnread || ClassForValueStore.boolviewFilterDate))
            {
                buttonReset_Click(sender, e); // no criterion: list everything
                return;
            }
            ClassForValueStore.M_FilterStatus = "Applied";
            MainFormCustom.m_BoolFilter = true;
            Close();
        }

        /// <summary>
        /// Reset leaves the stored strings and flags as they are. It only sets the status and
        /// raises m_ResetFilter.
        /// </summary>
        private void buttonReset_Click(object sender, EventArgs e)
        {
            ClassForValueStore.M_FilterStatus = "New";
            MainFormCustom.m_ResetFilter = true;
            Close();
        }
    }
}
