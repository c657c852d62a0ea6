namespace BelsaNor
{
    // Filter dialog for task folders: the calendar dialog with the task fields the checks read in its place
    // (From = owner, Unread = has recipients, SDate = start date, EDate = due date).
    public class FilterTaskItem : FilterCalendarItem
    {
        public FilterTaskItem()
        {
            Text = "Filter Tasks";
            labelFrom.Text = "Owner :";
            labelAttendees.Text = "Assigned :";
            comboBoxAttendees.Items[1] = "Assigned to others";
            comboBoxAttendees.Items[2] = "Not assigned";
            labelEndFrom.Text = "Due from :";
            labelEndTo.Text = "Due to :";
        }
    }
}
