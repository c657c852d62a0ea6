using System.Drawing;

namespace BelsaNor
{
    // Filter dialog for contact folders: the mail dialog with the fields the contact checks read in their place
    // (From = name, To = home/business/other address, CC = e-mail 1-3, BCC = any phone number); no read status.
    public class FilterContactItem : FilterMailItem
    {
        public FilterContactItem()
        {
            Text = "Filter Contacts";
            labelFrom.Text = "Name :";
            labelTo.Text = "Address :";
            labelCC.Text = "E-mail :";
            labelBCC.Text = "Phone :";
            labelBody.Text = "Notes :";
            labelRead.Visible = comboBoxRead.Visible = false;
            comboBoxRead.SelectedIndex = 0;
            ClientSize = new Size(ClientSize.Width, ClientSize.Height - 28);
        }
    }
}
