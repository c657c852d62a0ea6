/*
 * Opens by reading the stored criteria back into the controls, and each control's mapping is the
 * exact inverse of what buttonApply_Click writes, so reopening shows the last applied filter.
 * Every criterion group is a gate flag plus detail values, and the constructor shows detail only
 * when the gate is set. Cancel closes through its DialogResult and writes nothing. Apply with no
 * criterion falls through to Reset.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelsaNor
{
    // Filter dialog for calendar folders (FilterTaskItem reuses it): fills ClassForValueStore as the calendar/task checks
    // read it (From = organizer/owner, Unread = has attendees, Recursive = recurring, SDate = start, EDate = end/due),
    // then sets MainFormCustom.m_BoolFilter (Apply) or m_ResetFilter (Reset).
    public class FilterCalendarItem : Form
    {
        /// <summary>
        /// These controls are internal, so code elsewhere in the assembly can reach them; the
        /// remaining labels are locals in InitializeComponent.
        /// </summary>
        internal Label labelFrom, labelAttendees, labelEndFrom, labelEndTo;
        internal TextBox textBoxFrom, textBoxSubject, textBoxBody;
        internal ComboBox comboBoxAttendees, comboBoxRecurrence, comboBoxAttachment;
        internal DateTimePicker dateTimePickerFrom, dateTimePickerTo, dateTimePickerStartFrom, dateTimePickerStartTo, dateTimePickerEndFrom, dateTimePickerEndTo;
        internal Button buttonApply, buttonReset, buttonCancel;

        public FilterCalendarItem()
        {
            InitializeComponent();
            // A box shows the stored string only while its flag is set; otherwise it starts empty.
            textBoxFrom.Text = ClassForValueStore.boolviewFilterFrom ? ClassForValueStore.strviewFilterFrom : "";
            textBoxSubject.Text = ClassForValueStore.boolviewFilterSubject ? ClassForValueStore.strviewFilterSubject : "";
            textBoxBody.Text = ClassForValueStore.boolviewFilterBody ? ClassForValueStore.strviewFilterBody : "";
            // Index 0 when the group flag is off, 1 when its first value flag is set, else 2. This
            // mirrors the three flags Apply derives from the index.
            comboBoxAttendees.SelectedIndex = !ClassForValueStore.boolviewFilterReadUnread ? 0 : ClassForValueStore.boolviewFilterUnread ? 1 : 2;
            comboBoxRecurrence.SelectedIndex = !ClassForValueStore.boolviewFilterReccurence ? 0 : ClassForValueStore.boolviewFilterRecursive ? 1 : 2;
            comboBoxAttachment.SelectedIndex = !ClassForValueStore.boolviewFilterAttachment ? 0 : ClassForValueStore.boolviewFilterHasAttachment ? 1 : 2;
            // The assignment sets Checked and is also the test, so an unchecked picker keeps its
            // default value instead of a stale stored one.
            if (dateTimePickerFrom.Checked = ClassForValueStore.boolviewFilterDate && ClassForValueStore.boolviewFilterDateFrom)
                dateTimePickerFrom.Value = ClassForValueStore.dtViewFilterFrom;
            // The stored upper bound is the last tick of the chosen day; .Date recovers the day
            // itself.
            if (dateTimePickerTo.Checked = ClassForValueStore.boolviewFilterDate && ClassForValueStore.boolviewFilterDateTo)
                dateTimePickerTo.Value = ClassForValueStore.dtViewFilterTo.Date;
            // The start/end checks compare strictly, so the stored bounds lie one tick before / one day after the chosen days.
            if (dateTimePickerStartFrom.Checked = ClassForValueStore.boolviewFilterSDate && ClassForValueStore.boolviewFilterSDateFrom)
                dateTimePickerStartFrom.Value = ClassForValueStore.dtViewFilterSDFrom.AddTicks(1);
            if (dateTimePickerStartTo.Checked = ClassForValueStore.boolviewFilterSDate && ClassForValueStore.boolviewFilterSDateTo)
                dateTimePickerStartTo.Value = ClassForValueStore.dtViewFilterSDTo.AddDays(-1);
            if (dateTimePickerEndFrom.Checked = ClassForValueStore.boolviewFilterEDate && ClassForValueStore.boolviewFilterEDateFrom)
                dateTimePickerEndFrom.Value = ClassForValueStore.dtViewFilterEDFrom.AddTicks(1);
            if (dateTimePickerEndTo.Checked = ClassForValueStore.boolviewFilterEDate && ClassForValueStore.boolviewFilterEDateTo)
                dateTimePickerEndTo.Value = ClassForValueStore.dtViewFilterEDTo.AddDays(-1);
        }

        /// <summary>
        /// Only Cancel carries a DialogResult. Apply and Reset call Close, so callers learn the
        /// outcome from the MainFormCustom flags they set.
        /// </summary>
        private void InitializeComponent()
        {
            labelFrom = new Label { Text = "Organizer :", Location = new Point(12, 15), AutoSize = true };
            Label labelSubject = new Label { Text = "Subject :", Location = new Point(12, 43), AutoSize = true };
            Label labelBody = new Label { Text = "Body :", Location = new Point(12, 71), AutoSize = true };
            labelAttendees = new Label { Text = "Attendees :", Location = new Point(12, 99), AutoSize = true };
            Label labelRecurrence = new Label { Text = "Recurrence :", Location = new Point(12, 127), AutoSize = true };
            Label labelAttachment = new Label { Text = "Attachments :", Location = new Point(12, 155), AutoSize = true };
            Label labelDateFrom = new Label { Text = "Created from :", Location = new Point(12, 183), AutoSize = true };
            Label labelDateTo = new Label { Text = "Created to :", Location = new Point(12, 211), AutoSize = true };
            Label labelStartFrom = new Label { Text = "Start from :", Location = new Point(12, 239), AutoSize = true };
            Label labelStartTo = new Label { Text = "Start to :", Location = new Point(12, 267), AutoSize = true };
            labelEndFrom = new Label { Text = "End from :", Location = new Point(12, 295), AutoSize = true };
            labelEndTo = new Label { Text = "End to :", Location = new Point(12, 323), AutoSize = true };
            textBoxFrom = new TextBox { Location = new Point(120, 12), Size = new Size(250, 20) };
            textBoxSubject = new TextBox { Location = new Point(120, 40), Size = new Size(250, 20) };
            textBoxBody = new TextBox { Location = new Point(120, 68), Size = new Size(250, 20) };
            comboBoxAttendees = new ComboBox { Location = new Point(120, 96), Size = new Size(250, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            comboBoxAttendees.Items.AddRange(new object[] { "Any", "With attendees", "Without attendees" });
            comboBoxRecurrence = new ComboBox { Location = new Point(120, 124), Size = new Size(250, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            comboBoxRecurrence.Items.AddRange(new object[] { "Any", "Recurring", "Not recurring" });
            comboBoxAttachment = new ComboBox { Location = new Point(120, 152), Size = new Size(250, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            comboBoxAttachment.Items.AddRange(new object[] { "Any", "With attachments", "Without attachments" });
            dateTimePickerFrom = new DateTimePicker { Location = new Point(120, 180), Size = new Size(250, 20), Format = DateTimePickerFormat.Short, ShowCheckBox = true };
            dateTimePickerTo = new DateTimePicker { Location = new Point(120, 208), Size = new Size(250, 20), Format = DateTimePickerFormat.Short, ShowCheckBox = true };
            dateTimePickerStartFrom = new DateTimePicker { Location = new Point(120, 236), Size = new Size(250, 20), Format = DateTimePickerFormat.Short, ShowCheckBox = true };
            dateTimePickerStartTo = new DateTimePicker { Location = new Point(120, 264), Size = new Size(250, 20), Format = DateTimePickerFormat.Short, ShowCheckBox = true };
            dateTimePickerEndFrom = new DateTimePicker { Location = new Point(120, 292), Size = new Size(250, 20), Format = DateTimePickerFormat.Short, ShowCheckBox = true };
            dateTimePickerEndTo = new DateTimePicker { Location = new Point(120, 320), Size = new Size(250, 20), Format = DateTimePickerFormat.Short, ShowCheckBox = true };
            buttonApply = new Button { Text = "Apply", Location = new Point(133, 356), Size = new Size(75, 25) };
            buttonReset = new Button { Text = "Reset", Location = new Point(214, 356), Size = new Size(75, 25) };
            buttonCancel = new Button { Text = "Cancel", Location = new Point(295, 356), Size = new Size(75, 25), DialogResult = DialogResult.Cancel };
            buttonApply.Click += new EventHandler(buttonApply_Click);
            buttonReset.Click += new EventHandler(buttonReset_Click);
            SuspendLayout();
            ClientSize = new Size(382, 393);
            Controls.AddRange(new Control[] { labelFrom, labelSubject, labelBody, labelAttendees, labelRecurrence, labelAttachment, labelDateFrom, labelDateTo,
                labelStartFrom, labelStartTo, labelEndFrom, labelEndTo, textBoxFrom, textBoxSubject, textBoxBody, comboBoxAttendees, comboBoxRecurrence,
                comboBoxAttachment, dateTimePickerFrom, dateTimePickerTo, dateTimePickerStartFrom, dateTimePickerStartTo, dateTimePickerEndFrom,
                dateTimePickerEndTo, buttonApply, buttonReset, buttonCancel });
            AcceptButton = buttonApply;
            CancelButton = buttonCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Filter Appointments";
            ResumeLayout(false);
            PerformLayout();
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            // Each line stores the trimmed text and sets its flag when that text is non-empty.
            // Whitespace-only input stores "" and leaves the flag false.
            ClassForValueStore.boolviewFilterFrom = (ClassForValueStore.strviewFilterFrom = textBoxFrom.Text.Trim()) != "";
            ClassForValueStore.boolviewFilterSubject = (ClassForValueStore.strviewFilterSubject = textBoxSubject.Text.Trim()) != "";
            ClassForValueStore.boolviewFilterBody = (ClassForValueStore.strviewFilterBody = textBoxBody.Text.Trim()) != "";
            // Index 0 clears all three flags of a group. Index 1 or 2 sets the gate and exactly
            // one of the other two.
            ClassForValueStore.boolviewFilterReadUnread = comboBoxAttendees.SelectedIndex > 0;
            ClassForValueStore.boolviewFilterUnread = comboBoxAttendees.SelectedIndex == 1;
            ClassForValueStore.boolviewFilterRead = comboBoxAttendees.SelectedIndex == 2;
            ClassForValueStore.boolviewFilterReccurence = comboBoxRecurrence.SelectedIndex > 0;
            ClassForValueStore.boolviewFilterRecursive = comboBoxRecurrence.SelectedIndex == 1;
            ClassForValueStore.boolviewFilterNRecursive = comboBoxRecurrence.SelectedIndex == 2;
            ClassForValueStore.boolviewFilterAttachment = comboBoxAttachment.SelectedIndex > 0;
            ClassForValueStore.boolviewFilterHasAttachment = comboBoxAttachment.SelectedIndex == 1;
            ClassForValueStore.boolviewFilterNoAttachment = comboBoxAttachment.SelectedIndex == 2;
            ClassForValueStore.boolviewFilterDate = dateTimePickerFrom.Checked || dateTimePickerTo.Checked;
            ClassForValueStore.boolviewFilterDateFrom = dateTimePickerFrom.Checked;
            ClassForValueStore.boolviewFilterDateTo = dateTimePickerTo.Checked;
            // Bounds are written even for unchecked pickers; the From/To flags decide whether they
            // count.
            ClassForValueStore.dtViewFilterFrom = dateTimePickerFrom.Value.Date;
            // Picking day D stores D at 23:59:59.9999999, making the created-to day inclusive.
            ClassForValueStore.dtViewFilterTo = dateTimePickerTo.Value.Date.AddDays(1).AddTicks(-1);
            ClassForValueStore.boolviewFilterSDate = dateTimePickerStartFrom.Checked || dateTimePickerStartTo.Checked;
            ClassForValueStore.boolviewFilterSDateFrom = dateTimePickerStartFrom.Checked;
            ClassForValueStore.boolviewFilterSDateTo = dateTimePickerStartTo.Checked;
            // Picking start days D to E stores D minus one tick and E+1 at 00:00. A start at D
            // 00:00 then lies after the lower bound, and any time on E lies before the upper one.
            ClassForValueStore.dtViewFilterSDFrom = dateTimePickerStartFrom.Value.Date.AddTicks(-1);
            ClassForValueStore.dtViewFilterSDTo = dateTimePickerStartTo.Value.Date.AddDays(1);
            ClassForValueStore.boolviewFilterEDate = dateTimePickerEndFrom.Checked || dateTimePickerEndTo.Checked;
            ClassForValueStore.boolviewFilterEDateFrom = dateTimePickerEndFrom.Checked;
            ClassForValueStore.boolviewFilterEDateTo = dateTimePickerEndTo.Checked;
            ClassForValueStore.dtViewFilterEDFrom = dateTimePickerEndFrom.Value.Date.AddTicks(-1);
            ClassForValueStore.dtViewFilterEDTo = dateTimePickerEndTo.Value.Date.AddDays(1);
            // Checks only the gate flags; the detail values written above are left in the store
            // either way.
            if (!(ClassForValueStore.boolviewFilterFrom || ClassForValueStore.boolviewFilterSubject || ClassForValueStore.boolviewFilterBody || ClassForValueStore.boolviewFilterReadUnread
                || ClassForValueStore.boolviewFilterReccurence || ClassForValueStore.boolviewFilterAttachment || ClassForValueStore.boolviewFilterDate
                || ClassForValueStore.boolviewFilterSDate || ClassForValueStore.boolviewFilterEDate))
            {
                buttonReset_Click(sender, e); // no criterion: list everything
                return;
            }
            // The status and flag are set before Close, so they are in place when ShowDialog
            // returns to the caller.
            ClassForValueStore.M_FilterStatus = "Applied";
            MainFormCustom.m_BoolFilter = true;
            Close();
        }

        private void buttonReset_Click(object sender, EventArgs e)
        {
            // Sets only the status and the reset flag and leaves the stored criteria as they are.
            // From the empty-Apply path, every gate flag has already been cleared above.
            ClassForValueStore.M_FilterStatus = "New";
            MainFormCustom.m_ResetFilter = true;
            Close();
        }
    }
}
