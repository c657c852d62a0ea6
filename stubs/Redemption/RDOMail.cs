// Stands in for Redemption's RDOMail, its item types and IRDO* interfaces, attachments, recipients, address entries
// and enums: an item of a stand-in PST store, read from the Aspose.Email replacement's MapiMessage (and its
// ToMapiMessageItem for contact, calendar, task, journal and list fields); SaveAs writes through MapiMessage.Save.
using System;
using Aspose.Email;
using Aspose.Email.Mapi;

namespace Redemption
{
    /// <summary>
    /// SentOnBehalfOfName gives the sender's name in this stub, while Redemption reads the
    /// sent-representing name, which differs from the sender on mail sent on behalf of someone
    /// else.
    /// </summary>
    public enum rdoSaveAsType { olHTML, olMSGUnicode, olRFC822, olHTMLEmbeddedImages, olMHTMLWithAddresses }
    public enum rdoAttachmentType { olByValue = 1, olEmbeddedItem = 5, olOLE = 6 }
    public enum rdoAddressEntryUserType { olExchangeUserAddressEntry = 0, olExchangeRemoteUserAddressEntry = 5, olSmtpAddressEntry = 30 }

    public interface IRDOMail { void SaveAs(string Path, object Type); }
    public interface IRDOPostItem : IRDOMail { }
    public interface IRDOContactItem : IRDOMail { }
    public interface IRDODistListItem : IRDOMail { }
    public interface IRDODocumentItem : IRDOMail { }
    public interface IRDOAppointmentItem : IRDOMail { }
    public interface IRDOMeetingItem : IRDOMail { }
    public interface IRDOJournalItem : IRDOMail { }
    public interface IRDONoteItem : IRDOMail { }
    public interface IRDOTaskItem : IRDOMail { }
    public interface IRDOTaskRequestItem : IRDOMail { }
    public interface IRDOReportItem : IRDOMail { }

    public class RDOMail : IRDOMail
    {
        internal MapiMessage Msg;
        IMapiMessageItem item;

        public RDOMail() { }

        // The object for an item is of the RDO* type its message class names.
        internal static RDOMail From(MapiMessage m, string entryID)
        {
            string c = (m.MessageClass ?? "").ToUpperInvariant();
            RDOMail r = c.StartsWith("REPORT.") ? new RDOReportItem()
                : c.Contains("IPM.TASKREQUEST") ? new RDOTaskRequestItem()
                : c.Contains("IPM.TASK") ? new RDOTaskItem()
                : c.Contains("IPM.CONTACT") ? new RDOContactItem()
                : c.Contains("IPM.DISTLIST") ? new RDODistListItem()
                : c.Contains("IPM.APPOINTMENT") ? new RDOAppointmentItem()
                : c.Contains("MEETING") ? new RDOMeetingItem()
                : c.Contains("IPM.ACTIVITY") || c.Contains("IPM.JOURNAL") ? new RDOJournalItem()
                : c.Contains("IPM.STICKYNOTE") ? new RDONoteItem()
                : c.Contains("IPM.DOCUMENT") ? new RDODocumentItem()
                : c.Contains("IPM.POST") ? new RDOPostItem()
                : new RDOMail();
            r.Msg = m;
            r.EntryID = entryID;
            return r;
        }

        internal IMapiMessageItem Item => item ?? (item = Msg.ToMapiMessageItem());

        public string EntryID { get; private set; }
        public string MessageClass => Msg.MessageClass;
        public string Subject => Msg.Subject;
        public string Body => Msg.Body;
        public string SenderName => Msg.SenderName;
        public string SenderEmailAddress => Msg.SenderEmailAddress;
        public RDOAddressEntry Sender => new RDOAddressEntry(Msg.SenderName, Msg.SenderEmailAddress, Msg.SenderSmtpAddress);
        /// <summary>
        /// SentOnBehalfOfName gives the sender's name in this stub, while Redemption reads the
        /// sent-representing name, which differs from the sender on mail sent on behalf of someone
        /// else.
        /// </summary>
        public string SentOnBehalfOfName => Msg.SenderName;
        public string SentOnBehalfOfEmailAddress => string.IsNullOrEmpty(Msg.SentRepresentingSmtpAddress) ? Msg.SentRepresentingEmailAddress : Msg.SentRepresentingSmtpAddress;
        /// <summary>
        /// Both received-by names are always empty in this stub, whereas Redemption returns the
        /// names stored on the received message.
        /// </summary>
        public string ReceivedByName => "";
        public string ReceivedOnBehalfOfName => "";
        public string To => Msg.DisplayTo;
        public string CC => Msg.DisplayCc;
        public string BCC => Msg.DisplayBcc;
        public DateTime SentOn => Msg.DeliveryTime;
        /// <summary>
        /// CreationTime is the delivery time in this stub; in Redemption it is the item's own
        /// creation time, which can differ from when it was delivered.
        /// </summary>
        public DateTime CreationTime => Msg.DeliveryTime;
        public bool UnRead => (Msg.Flags & MapiMessageFlags.MSGFLAG_READ) == 0;
        public string[] Categories => Msg.Categories;
        public RDORecipients Recipients => new RDORecipients(Msg.Recipients);
        public RDOAttachments Attachments => new RDOAttachments(Msg.Attachments);

        public void SaveAs(string Path, object Type)
        {
            rdoSaveAsType t = (rdoSaveAsType)Convert.ToInt32(Type);
            if (t == rdoSaveAsType.olMSGUnicode)
                Msg.Save(Path, SaveOptions.DefaultMsgUnicode);
            else if (t == rdoSaveAsType.olRFC822)
                Msg.Save(Path, SaveOptions.DefaultEml);
            else if (t == rdoSaveAsType.olMHTMLWithAddresses)
                Msg.Save(Path, new MhtSaveOptions { MhtFormatOptions = MhtFormatOptions.WriteHeader | MhtFormatOptions.RenderCalendarEvent | MhtFormatOptions.RenderTaskFields | MhtFormatOptions.RenderVCardInfo });
            else
                Msg.Save(Path, new HtmlSaveOptions
                {
                    HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.RenderCalendarEvent | HtmlFormatOptions.RenderTaskFields | HtmlFormatOptions.RenderVCardInfo,
                    ResourceRenderingMode = t == rdoSaveAsType.olHTML ? ResourceRenderingMode.SaveToFile : ResourceRenderingMode.EmbedIntoHTML
                });
        }
    }

    public class RDOPostItem : RDOMail, IRDOPostItem { }
    public class RDODocumentItem : RDOMail, IRDODocumentItem { }
    public class RDOMeetingItem : RDOMail, IRDOMeetingItem { }
    public class RDONoteItem : RDOMail, IRDONoteItem { }
    public class RDOTaskRequestItem : RDOMail, IRDOTaskRequestItem { }
    public class RDOReportItem : RDOMail, IRDOReportItem { }

    public class RDODistListItem : RDOMail, IRDODistListItem
    {
        public string DLName => (Item as MapiDistributionList)?.DisplayName ?? Subject;
    }

    public class RDOJournalItem : RDOMail, IRDOJournalItem
    {
        public DateTime Start => (Item as MapiJournal)?.StartTime ?? CreationTime;
        public int Duration => (Item as MapiJournal)?.Duration ?? 0;
    }

    public class RDOAppointmentItem : RDOMail, IRDOAppointmentItem
    {
        MapiCalendar C => Item as MapiCalendar;
        public DateTime Start => C?.StartDate ?? DateTime.MinValue;
        public DateTime End => C?.EndDate ?? DateTime.MinValue;
        public string Organizer => string.IsNullOrEmpty(C?.Organizer?.DisplayName) ? C?.Organizer?.EmailAddress ?? SenderName : C.Organizer.DisplayName;
        public bool IsRecurring => C?.Recurrence != null;
    }

    public class RDOTaskItem : RDOMail, IRDOTaskItem
    {
        MapiTask T => Item as MapiTask;
        public DateTime StartDate => T?.StartDate ?? DateTime.MinValue;
        public DateTime DueDate => T?.DueDate ?? DateTime.MinValue;
        public string Owner => T?.Users?.Owner;
        public bool IsRecurring => T?.Recurrence != null;
    }

    public class RDOContactItem : RDOMail, IRDOContactItem
    {
        MapiContact C => Item as MapiContact;
        MapiContactTelephonePropertySet Tel => C?.Telephones;
        public string FullName => string.IsNullOrEmpty(C?.NameInfo?.DisplayName) ? Subject : C.NameInfo.DisplayName;
        public string JobTitle => C?.ProfessionalInfo?.Title;
        public string CompanyName => C?.ProfessionalInfo?.CompanyName;
        public string HomeAddress => C?.PhysicalAddresses?.HomeAddress?.Address;
        public string BusinessAddress => C?.PhysicalAddresses?.WorkAddress?.Address;
        public string OtherAddress => C?.PhysicalAddresses?.OtherAddress?.Address;
        public string Email1Address => C?.ElectronicAddresses?.Email1?.EmailAddress;
        public string Email2Address => C?.ElectronicAddresses?.Email2?.EmailAddress;
        public string Email3Address => C?.ElectronicAddresses?.Email3?.EmailAddress;
        public string AssistantTelephoneNumber => Tel?.AssistantTelephoneNumber;
        public string Business2TelephoneNumber => Tel?.Business2TelephoneNumber;
        public string BusinessTelephoneNumber => Tel?.BusinessTelephoneNumber;
        public string CallbackTelephoneNumber => Tel?.CallbackTelephoneNumber;
        public string CarTelephoneNumber => Tel?.CarTelephoneNumber;
        public string CompanyMainTelephoneNumber => Tel?.CompanyMainTelephoneNumber;
        public string Home2TelephoneNumber => Tel?.Home2TelephoneNumber;
        public string HomeTelephoneNumber => Tel?.HomeTelephoneNumber;
        public string MobileTelephoneNumber => Tel?.MobileTelephoneNumber;
        public string OtherTelephoneNumber => Tel?.OtherTelephoneNumber;
        public string PrimaryTelephoneNumber => Tel?.PrimaryTelephoneNumber;
        public string RadioTelephoneNumber => Tel?.RadioTelephoneNumber;
        public string TTYTDDTelephoneNumber => Tel?.TtyTddPhoneNumber;
    }

    public class RDOAttachment
    {
        readonly MapiAttachment a;
        internal RDOAttachment(MapiAttachment a) { this.a = a; }
        public string FileName => string.IsNullOrEmpty(a.LongFileName) ? a.FileName : a.LongFileName;
        public string DisplayName => string.IsNullOrEmpty(a.DisplayName) ? FileName : a.DisplayName;
        /// <summary>
        /// Every attachment reports olByValue in this stub, while Redemption reports embedded items
        /// and OLE objects as olEmbeddedItem and olOLE.
        /// </summary>
        public rdoAttachmentType Type => rdoAttachmentType.olByValue;
        public void SaveAsFile(string Path) => a.Save(Path);
    }

    public class RDORecipient
    {
        readonly MapiRecipient r;
        internal RDORecipient(MapiRecipient r) { this.r = r; }
        public string Name => r.DisplayName;
        public string Address => r.EmailAddress;
        public string SMTPAddress => AddressEntry.SMTPAddress;
        public int Type => (int)r.RecipientType;
        public RDOAddressEntry AddressEntry => new RDOAddressEntry(r.DisplayName, r.EmailAddress, null);
    }

    // An address beginning "/O=" is an Exchange (X500) address; any other is SMTP.
    public class RDOAddressEntry
    {
        internal RDOAddressEntry(string name, string address, string smtp)
        {
            Name = name;
            Address = address;
            bool ex = address != null && address.StartsWith("/O=", StringComparison.OrdinalIgnoreCase);
            AddressEntryUserType = ex ? rdoAddressEntryUserType.olExchangeUserAddressEntry : rdoAddressEntryUserType.olSmtpAddressEntry;
            SMTPAddress = string.IsNullOrEmpty(smtp) ? (ex ? "" : address) : smtp;
        }
        public string Name { get; }
        public string Address { get; }
        public string SMTPAddress { get; }
        public rdoAddressEntryUserType AddressEntryUserType { get; }
    }
}
