/*
 * NUnit tests for the item filters. A test fills a FilterMailItem, FilterContactItem,
 * FilterCalendarItem or FilterTaskItem dialog and clicks Apply or Reset, then runs the main
 * window's matching check over EML messages or PST items built here. The criteria live in static
 * fields of ClassForValueStore and MainFormCustom, and a new dialog shows the last applied values,
 * so SetUp and TearDown clear them and the tests blank fields they set in earlier steps. One case
 * runs the whole grid job, with a timer answering the dialog and any message box while the listing
 * thread runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using NUnit.Framework;

namespace BelsaNor.Tests
{
    // The filter job: a Filter* dialog fills ClassForValueStore, the main window's checks keep the matching items.
    [TestFixture, Apartment(ApartmentState.STA)]
    public class FilterTests
    {
        /// <summary>
        /// Each test gets its own temporary folder for the .eml, .msg and .pst files it writes.
        /// </summary>
        string dir;
        MainFormCustom main;
        /// <summary>
        /// Created only by the grid test; TearDown disposes it so its ticks stop before the window
        /// goes.
        /// </summary>
        System.Windows.Forms.Timer driver;

        [SetUp]
        public void SetUp()
        {
            dir = Path.Combine(Path.GetTempPath(), "flt" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The static filter state is cleared before the window is created.
            NewView();
            main = new MainFormCustom();
        }

        // Listing another folder sets "New", and the filter button then clears every flag (buttonSettingView_Click_1).
        static void NewView()
        {
            // Every public bool field is set through a null target, so each one is treated as
            // static.
            foreach (FieldInfo f in typeof(ClassForValueStore).GetFields().Where(f => f.FieldType == typeof(bool)))
                f.SetValue(null, false);
            ClassForValueStore.M_FilterStatus = "New";
        }

        [TearDown]
        public void TearDown()
        {
            // The timer goes first; SetStore(null) then disposes the store the window holds, so
            // the .pst file is closed before the folder is deleted.
            driver?.Dispose();
            SetStore(null);
            main.Dispose();
            NewView();
            // These flags are static and would carry the last test's result into the next one.
            MainFormCustom.m_BoolFilter = MainFormCustom.m_ResetFilter = false;
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        // Shows the dialog, lets the test fill its controls, clicks Apply (or Reset) and checks what it hands on.
        static void Drive<T>(T dialog, Action<T> fill, Func<T, Button> button) where T : Form
        {
            // Both flags are cleared first, so the asserts after the click see only what this
            // click set.
            MainFormCustom.m_BoolFilter = MainFormCustom.m_ResetFilter = false;
            dialog.Show();
            fill(dialog);
            button(dialog).PerformClick();
            // Apply and Reset both close the dialog; a dialog left open means the click did not go
            // through.
            Assert.That(dialog.Visible, Is.False, "the dialog closes");
        }

        /// <summary>
        /// An unchecked picker sets no bound, so the checkbox is turned on before the day is given.
        /// </summary>
        static void Pick(DateTimePicker picker, DateTime day) { picker.Checked = true; picker.Value = day; }

        void SetStore(PersonalStorage ps)
        {
            // m_PS is private; the store it held is disposed before the new one is put in.
            FieldInfo f = typeof(MainFormCustom).GetField("m_PS", BindingFlags.NonPublic | BindingFlags.Instance);
            (f.GetValue(main) as PersonalStorage)?.Dispose();
            f.SetValue(main, ps);
        }

        MapiMessage Eml(string name, string from, string to, string cc, string subject, DateTime date)
        {
            string path = Path.Combine(dir, name + ".eml");
            // A null to or cc leaves that header out, which gives a message without recipients.
            File.WriteAllText(path, "From: " + from + "\r\n" + (to == null ? "" : "To: " + to + "\r\n") + (cc == null ? "" : "Cc: " + cc + "\r\n")
                + "Subject: " + subject + "\r\nDate: " + MimeKit.Utils.DateUtils.FormatDate(new DateTimeOffset(date)) + "\r\nMIME-Version: 1.0\r\n"
                + "Content-Type: text/plain; charset=utf-8\r\n\r\nBody of " + subject + "\r\n");
            // The file stays on disk, so the grid test can list these same files by path.
            return MapiMessage.Load(path, new EmlLoadOptions());
        }

        // A PST folder of the given class holding .msg items written with MsgKit; m_PS is set as the PST view sets it.
        List<MessageInfo> Pst(string containerClass, params MsgKit.Email[] items)
        {
            string pst = Path.Combine(dir, Guid.NewGuid().ToString("N") + ".pst");
            using (PersonalStorage created = PersonalStorage.Create(pst, FileFormatVersion.Unicode))
            {
                FolderInfo folder = created.RootFolder.AddSubFolder("Items", containerClass);
                for (int i = 0; i < items.Length; i++)
                {
                    string path = Path.Combine(dir, Guid.NewGuid().ToString("N") + ".msg");
                    using (items[i]) ((dynamic)items[i]).Save(path); // Contact/Appointment/Task hide Email.Save
                    folder.AddMessage(MapiMessage.Load(path, new MsgLoadOptions()));
                }
            }
            // The store is reopened from its file after the creating instance is disposed;
            // SetStore keeps it until the next call or TearDown.
            PersonalStorage ps = PersonalStorage.FromFile(pst, false);
            SetStore(ps);
            // MessageInfo entries in folder order, the form the PST checks are called with.
            return ps.RootFolder.GetSubFolder("Items").GetContents().ToList();
        }

        /// <summary>
        /// A new sender each time; it serves as owner of the contacts and tasks.
        /// </summary>
        static MsgKit.Sender Me => new MsgKit.Sender("owner@example.com", "Owner");

        // MsgKit stores the times it is given as UTC; the replacement reads them back as local times.

        static MsgKit.Contact Contact(string name, string address, string email, string phone)
        {
            var c = new MsgKit.Contact(Me, name);
            // The display name is set as its own property, which is what the name filter below
            // matches on.
            c.AddProperty(MsgKit.PropertyTags.PR_DISPLAY_NAME_W, name);
            c.Home = new MsgKit.ContactHome { Address = address };
            c.Email1 = new MsgKit.Address(email, name);
            c.MobileTelephoneNumber = phone;
            return c;
        }

        static MsgKit.Appointment Appointment(string organizer, string subject, DateTime start, DateTime end)
        {
            var a = new MsgKit.Appointment(new MsgKit.Sender(organizer + "@example.com", organizer), subject) { MeetingStart = start.ToUniversalTime(), MeetingEnd = end.ToUniversalTime(), Location = "Room 1" };
            a.BodyText = "Agenda of " + subject;
            return a;
        }

        static MsgKit.Task Task(string owner, string subject, DateTime start, DateTime due)
        {
            return new MsgKit.Task(Me, subject) { Owner = owner, StartDate = start.ToUniversalTime(), DueDate = due.ToUniversalTime(), BodyText = "Steps of " + subject };
        }

        [Test]
        public void MailDialog_SenderAndDateRange_KeepsOnlyMatchingMessages()
        {
            var mails = new[]
            {
                Eml("a", "Alice Smith <alice@example.com>", "bob@example.com", null, "Budget", new DateTime(2024, 6, 10, 9, 0, 0)),
                Eml("b", "Alice Smith <alice@example.com>", "bob@example.com", null, "Old budget", new DateTime(2024, 5, 1, 9, 0, 0)),
                Eml("c", "Carol <carol@example.com>", "bob@example.com", null, "Budget too", new DateTime(2024, 6, 11, 9, 0, 0)),
            };
            Drive(new FilterMailItem(), d => { d.textBoxFrom.Text = "alice"; Pick(d.dateTimePickerFrom, new DateTime(2024, 6, 1)); Pick(d.dateTimePickerTo, new DateTime(2024, 6, 30)); }, d => d.buttonApply);

            Assert.That(MainFormCustom.m_BoolFilter, Is.True);
            Assert.That(ClassForValueStore.M_FilterStatus, Is.Not.EqualTo("New"));
            // Only the first mail has the right sender and a date inside the range; the second is
            // from the same sender but before it, and the third is inside it from another sender.
            Assert.That(mails.Where(main.FunToCheckFilterMailItemAll).Select(m => m.Subject), Is.EqualTo(new[] { "Budget" }));
        }

        [Test]
        public void ContactDialog_NameAddressEmailPhone_KeepsOnlyMatchingContacts()
        {
            var items = Pst("IPF.Contact",
                Contact("Alice Smith", "1 Main Street, Springfield", "alice@example.com", "555-0100"),
                Contact("Bob Jones", "9 Elm Road, Shelbyville", "bob@example.org", "555-0199"));
            // kept runs the check again at each call, so every assert sees the criteria of the
            // Apply just before it.
            Func<string[]> kept = () => items.Where(main.FunToCheckFilterContactItemPST).Select(m => m.Subject).ToArray();

            // The dialog reuses the mail field names: From holds the name, To the address, CC the
            // e-mail and BCC the phone.
            Drive(new FilterContactItem(), d => d.textBoxFrom.Text = "smith", d => d.buttonApply);
            Assert.That(kept(), Is.EqualTo(new[] { "Alice Smith" }), "name");
            // A new dialog shows the values applied last, so each step blanks the field the step
            // before set.
            Drive(new FilterContactItem(), d => { d.textBoxFrom.Text = ""; d.textBoxTo.Text = "elm road"; }, d => d.buttonApply);
            Assert.That(kept(), Is.EqualTo(new[] { "Bob Jones" }), "address");
            // "@example.com" is found in the first contact's address only; the second one ends in
            // .org.
            Drive(new FilterContactItem(), d => { d.textBoxTo.Text = ""; d.textBoxCC.Text = "@example.com"; }, d => d.buttonApply);
            Assert.That(kept(), Is.EqualTo(new[] { "Alice Smith" }), "e-mail");
            Drive(new FilterContactItem(), d => { d.textBoxCC.Text = ""; d.textBoxBCC.Text = "0199"; }, d => d.buttonApply);
            Assert.That(kept(), Is.EqualTo(new[] { "Bob Jones" }), "phone");
        }

        [Test]
        public void CalendarDialog_OrganizerAndStartRange_KeepsOnlyMatchingAppointments()
        {
            var items = Pst("IPF.Appointment",
                Appointment("Alice", "Planning", new DateTime(2024, 6, 10, 10, 0, 0), new DateTime(2024, 6, 10, 11, 0, 0)),
                Appointment("Alice", "Review", new DateTime(2024, 7, 2, 10, 0, 0), new DateTime(2024, 7, 2, 11, 0, 0)),
                Appointment("Bob", "Standup", new DateTime(2024, 6, 12, 9, 0, 0), new DateTime(2024, 6, 12, 9, 15, 0)));
            Func<string[]> kept = () => items.Where(main.FunToCheckFilterCalendarItemPST).Select(m => m.Subject).ToArray();

            Drive(new FilterCalendarItem(), d => Pick(d.dateTimePickerStartFrom, new DateTime(2024, 6, 1)), d => d.buttonApply);
            // With only a lower start bound, all three start on or after that day.
            Assert.That(kept(), Is.EquivalentTo(new[] { "Planning", "Review", "Standup" }));
            // The reopened dialog still holds the start bound from the step before; the organizer
            // text and the upper bound drop the next month's meeting and the other organizer's.
            Drive(new FilterCalendarItem(), d => { d.textBoxFrom.Text = "alice"; Pick(d.dateTimePickerStartTo, new DateTime(2024, 6, 30)); }, d => d.buttonApply);
            Assert.That(kept(), Is.EqualTo(new[] { "Planning" }));
        }

        [Test]
        public void TaskDialog_OwnerAndDueRange_KeepsOnlyMatchingTasks()
        {
            var items = Pst("IPF.Task",
                Task("Alice", "Write report", new DateTime(2024, 6, 3), new DateTime(2024, 6, 14)),
                Task("Bob", "Fix heating", new DateTime(2024, 6, 3), new DateTime(2024, 6, 7)),
                Task("Alice", "Plan party", new DateTime(2024, 6, 3), new DateTime(2024, 8, 1)));
            Func<string[]> kept = () => items.Where(main.FunToCheckFilterTaskItemPST).Select(m => m.Subject).ToArray();

            // The End pickers bound the due day; the task due after it and the other owner's task
            // are left out.
            Drive(new FilterTaskItem(), d => { d.textBoxFrom.Text = "alice"; Pick(d.dateTimePickerEndTo, new DateTime(2024, 6, 30)); }, d => d.buttonApply);
            Assert.That(kept(), Is.EqualTo(new[] { "Write report" }));
        }

        [Test]
        public void DateBounds_AreWholeDaysAndInclusive()
        {
            var mails = new[]
            {
                Eml("a", "a@example.com", "x@example.com", null, "before", new DateTime(2024, 6, 9, 23, 59, 0)),
                Eml("b", "a@example.com", "x@example.com", null, "first", new DateTime(2024, 6, 10, 0, 0, 0)),
                Eml("c", "a@example.com", "x@example.com", null, "last", new DateTime(2024, 6, 12, 23, 59, 0)),
                Eml("d", "a@example.com", "x@example.com", null, "after", new DateTime(2024, 6, 13, 0, 0, 0)),
            };
            // From one minute before the first day to 23:59 on the last day: the bounds cover
            // whole days, so the two items inside them stay and the two minutes past them go.
            Drive(new FilterMailItem(), d => { Pick(d.dateTimePickerFrom, new DateTime(2024, 6, 10)); Pick(d.dateTimePickerTo, new DateTime(2024, 6, 12)); }, d => d.buttonApply);
            Assert.That(mails.Where(main.FunToCheckFilterMailItemAll).Select(m => m.Subject), Is.EqualTo(new[] { "first", "last" }), "mail date");

            // Start/end checks compare strictly: an all-day item starting on the first day and a task due on the last day stay in.
            NewView();
            var appointments = Pst("IPF.Appointment",
                Appointment("Alice", "all day", new DateTime(2024, 6, 10), new DateTime(2024, 6, 11)),
                Appointment("Alice", "day before", new DateTime(2024, 6, 9, 12, 0, 0), new DateTime(2024, 6, 9, 13, 0, 0)));
            // A range of one day keeps the all-day item that starts at midnight of that day and
            // drops the one from the day before.
            Drive(new FilterCalendarItem(), d => { Pick(d.dateTimePickerStartFrom, new DateTime(2024, 6, 10)); Pick(d.dateTimePickerStartTo, new DateTime(2024, 6, 10)); }, d => d.buttonApply);
            Assert.That(appointments.Where(main.FunToCheckFilterCalendarItemPST).Select(m => m.Subject), Is.EqualTo(new[] { "all day" }), "appointment start");

            NewView();
            var tasks = Pst("IPF.Task", Task("Alice", "due friday", new DateTime(2024, 6, 3), new DateTime(2024, 6, 14)));
            // The due day equals both bounds and the task stays in.
            Drive(new FilterTaskItem(), d => { Pick(d.dateTimePickerEndFrom, new DateTime(2024, 6, 14)); Pick(d.dateTimePickerEndTo, new DateTime(2024, 6, 14)); }, d => d.buttonApply);
            Assert.That(tasks.Where(main.FunToCheckFilterTaskItemPST).Select(m => m.Subject), Is.EqualTo(new[] { "due friday" }), "task due");
        }

        [Test]
        public void RecipientFilters_MatchOnlyTheirOwnKind_AndNeedARecipient()
        {
            var mails = new[]
            {
                Eml("a", "a@example.com", "Bob <bob@example.com>", null, "to bob", new DateTime(2024, 6, 10, 9, 0, 0)),
                Eml("b", "a@example.com", "carol@example.com", "Bob <bob@example.com>", "cc bob", new DateTime(2024, 6, 10, 9, 0, 0)),
                Eml("c", "a@example.com", null, null, "no recipients", new DateTime(2024, 6, 10, 9, 0, 0)),
            };
            // "bob" must be found in the To line; the second mail has him only in Cc, and the
            // third has no recipients at all.
            Drive(new FilterMailItem(), d => { d.textBoxFrom.Text = "a@example.com"; d.textBoxTo.Text = "bob"; }, d => d.buttonApply);
            Assert.That(mails.Where(main.FunToCheckFilterMailItemAll).Select(m => m.Subject), Is.EqualTo(new[] { "to bob" }), "To");
            // The sender criterion is still in place from the dialog's stored values; the Cc text
            // matches in another case and only among Cc recipients.
            Drive(new FilterMailItem(), d => { d.textBoxTo.Text = ""; d.textBoxCC.Text = "BOB@EXAMPLE"; }, d => d.buttonApply);
            Assert.That(mails.Where(main.FunToCheckFilterMailItemAll).Select(m => m.Subject), Is.EqualTo(new[] { "cc bob" }), "CC");
        }

        // The whole job on a folder node: filter button, dialog, re-listed grid, reset. An MBOX folder node's files[] are EML
        // messages; an MSG folder's .msg files are listed from the disk, and one that can't be read has its error shown by
        // each listing and is skipped by the filter.
        [TestCase("MBOX Folder", ".eml", 0)]
        [TestCase("MSG Folder", ".msg", 2)]
        public void FilterButton_OnAFolder_KeepsMatchingRows_AndResetListsAllAgain(string type, string ext, int listingErrors)
        {
            const BindingFlags np = BindingFlags.NonPublic | BindingFlags.Instance;
            // The grid, tree and count label are private fields of the window, read by reflection.
            Func<string, object> field = n => typeof(MainFormCustom).GetField(n, np).GetValue(main);
            var grid = (DataGridView)field("dataGridView1");
            // The EML helper writes a.eml to c.eml in dir, so for the MBOX case files[] names the
            // messages already on disk.
            string[] files = new[] { "a", "b", "c" }.Select(n => Path.Combine(dir, n + ext)).ToArray();
            MapiMessage[] mails =
            {
                Eml("a", "Alice <alice@example.com>", "bob@example.com", null, "one", new DateTime(2024, 6, 10, 9, 0, 0)),
                Eml("b", "Carol <carol@example.com>", "bob@example.com", null, "two", new DateTime(2024, 6, 11, 9, 0, 0)),
                Eml("c", "Alice <alice@example.com>", "bob@example.com", null, "three", new DateTime(2024, 6, 12, 9, 0, 0)),
            };
            if (ext == ".msg")
            {
                for (int i = 0; i < mails.Length; i++) mails[i].Save(files[i], SaveOptions.DefaultMsgUnicode);
                // The first 1024 bytes of a good .msg make a file that can't be read, lying in the
                // folder next to the three good ones.
                File.WriteAllBytes(Path.Combine(dir, "broken.msg"), File.ReadAllBytes(files[0]).Take(1024).ToArray());
            }
            // The folder node carries the paths in files; for the MSG case the listing reads the
            // folder instead.
            var node = new TreeNode("folder") { Tag = new FolderIdGetSet { Name = "folder", Type = type, Path = dir, RootID = dir, files = files } };
            ((TreeView)field("treeView1")).Nodes.Add(node);
            main.Show();

            // A timer drives the dialog the filter button opens and answers (and counts) any message box.
            Action<FilterMailItem> pending = null;
            int boxes = 0;
            driver = new System.Windows.Forms.Timer { Interval = 50 };
            driver.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    if (f is FilterMailItem d && d.Visible && pending != null) { Action<FilterMailItem> p = pending; pending = null; p(d); }
                    else if (!(f is MainFormCustom || f is WaitForm || f is FilterMailItem) && f.Controls.OfType<Button>().FirstOrDefault() is Button b) { boxes++; b.PerformClick(); }
            };
            driver.Start();
            // The double-click handler reads the node from this field, so it is set as a
            // double-click on the node would set it.
            typeof(MainFormCustom).GetField("m_Treebases", np).SetValue(main, new TreeViewEventArgs(node));
            // Listing runs on its own thread while this thread pumps messages, so the calls it
            // makes onto the window and the timer's ticks can run.
            var lister = new Thread(main.NodeDualclick);
            lister.Start();
            while (lister.IsAlive) { Application.DoEvents(); Thread.Sleep(10); }
            // The three good messages are listed; the unreadable one is not.
            Assert.That(grid.Rows.Count, Is.EqualTo(3));
            Action<Action<FilterMailItem>, bool> filter = (fill, reset) =>
            {
                // The action is set before the button handler is called, so the timer can fill the
                // dialog that handler opens and then click Apply or Reset.
                pending = d => { fill(d); (reset ? d.buttonReset : d.buttonApply).PerformClick(); };
                typeof(MainFormCustom).GetMethod("buttonSettingView_Click_1", np).Invoke(main, new object[] { null, EventArgs.Empty });
            };
            filter(d => d.textBoxFrom.Text = "carol", false);
            // Only the second message has the sender searched for; its row's Tag keeps its file
            // path.
            Assert.That(grid.Rows.Cast<DataGridViewRow>().Select(r => r.Tag), Is.EqualTo(new[] { files[1] }), "rows keep the path the preview loads");
            Assert.That(((Label)field("labelCountShow")).Text, Is.EqualTo("1 to 1 items of 1"));
            filter(d => { }, true);
            Assert.That(grid.Rows.Count, Is.EqualTo(3), "reset");
            filter(d => d.textBoxSubject.Text = "no such subject", false);
            Assert.That(grid.Rows.Count, Is.EqualTo(0), "nothing matches");
            // The MSG case expects two boxes, both from listings that meet the unreadable file;
            // the filter runs add none.
            Assert.That(boxes, Is.EqualTo(listingErrors), "no error box from the filter");
        }

        [Test]
        public void Reset_AndEmptyApply_AskForTheWholeFolder()
        {
            // One criterion and Apply set m_BoolFilter.
            Drive(new FilterMailItem(), d => d.textBoxSubject.Text = "budget", d => d.buttonApply);
            Assert.That(MainFormCustom.m_BoolFilter, Is.True);

            var reopened = new FilterMailItem();
            Assert.That(reopened.textBoxSubject.Text, Is.EqualTo("budget"), "an applied filter shows again");
            Drive(reopened, d => { }, d => d.buttonReset);
            Assert.That(MainFormCustom.m_ResetFilter && !MainFormCustom.m_BoolFilter, Is.True);
            // Reset clears the flag and puts the status back to "New", so the next dialog opens
            // empty.
            Assert.That(ClassForValueStore.M_FilterStatus, Is.EqualTo("New"), "the next filter starts clean");

            // Emptying the only criterion and applying acts as Reset: the whole folder is asked
            // for again.
            Drive(new FilterMailItem(), d => d.textBoxSubject.Text = "", d => d.buttonApply);
            Assert.That(MainFormCustom.m_ResetFilter && !MainFormCustom.m_BoolFilter, Is.True, "Apply with no criterion lists everything");
        }
    }
}
