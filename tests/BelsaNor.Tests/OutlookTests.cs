/*
 * Builds a throwaway Outlook profile on disk and drives the main form against it through
 * reflection. SetUp gives each test a fresh temporary folder and points the profile variable at
 * its profiles subfolder, and TearDown logs off any open session and deletes that folder.
 * MakeProfile writes two Unicode PST stores with mail, contact, appointment and task items, using
 * Aspose to build the stores and MsgKit to produce the non-mail items. The single test then
 * checks, in order, the profile chooser, the top-level tree, lazy expansion of subfolders, the
 * grid and preview for each folder kind, and finally the To filter.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using BelsaNor;
using MsgKit;
using MsgKit.Enums;
using NUnit.Framework;

namespace BelsaNor.Tests
{
    // Outlook profile job: a profile folder of two stand-in .pst stores, loaded by the program's own ConfRedemption,
    // listed by NodeDualclick, expanded by ExpandingNode, previewed through RDOMail.SaveAs.
    [TestFixture, Apartment(ApartmentState.STA)]
    public class OutlookTests
    {
        /// <summary>
        /// SetUp points this variable at the temporary profiles folder, so the chooser assertion
        /// that only Work is listed depends on the code under test reading it.
        /// </summary>
        const string EnvName = "BELSANOR_OUTLOOK_PROFILES";
        string dir;

        [SetUp]
        public void SetUp()
        {
            // The "N" format gives 32 hex digits without hyphens, so each test gets its own folder
            // and runs never share PST files.
            dir = Path.Combine(Path.GetTempPath(), "OutlookTests_" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable(EnvName, Path.Combine(dir, "profiles"));
            // m_NS is static, so it is cleared here to keep a session from an earlier test from
            // being reused.
            MainFormCustom.m_NS = null;
        }

        [TearDown]
        public void TearDown()
        {
            // Logoff runs only when a session is active, such as the one the test opens before
            // filtering.
            if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
                MainFormCustom.m_NS.Logoff();
            Environment.SetEnvironmentVariable(EnvName, null);
            // An IOException from the recursive delete is ignored so cleanup cannot fail the test;
            // other exception types still propagate.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        static object Field(object o, string name)
        {
            // Reads a field by name whether it is public or private, instance or static; an
            // unknown name makes GetField return null and GetValue then throws.
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
        }

        static MapiMessage Mail(string subject, string to = "Bob <bob@example.com>")
        {
            // The blank CRLF line ends the headers. The to argument may hold a comma-separated
            // list, as the Second mail does with Bob and Carol.
            string eml = "From: Ann Sender <ann@example.com>\r\nTo: " + to + "\r\nSubject: " + subject +
                "\r\nDate: Tue, 01 Dec 2026 10:00:00 +0000\r\nMIME-Version: 1.0\r\nContent-Type: text/plain; charset=utf-8\r\n\r\nBody of " + subject + "\r\n";
            return MapiMessage.FromMailMessage(MailMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(eml)), new EmlLoadOptions()));
        }

        // save is the item type's own Save(Stream) (it hides Email.Save, which would write IPM.Note).
        static MapiMessage Item(Action<Stream> save)
        {
            MemoryStream ms = new MemoryStream();
            save(ms);
            // Rewinding is required because Save leaves the position at the end, and Load would
            // otherwise read nothing.
            ms.Position = 0;
            return MapiMessage.Load(ms);
        }

        /// <summary>
        /// An expression-bodied property, so every use builds a new Sender.
        /// </summary>
        static Sender Ann => new Sender("ann@example.com", "Ann Sender", AddressType.Smtp, MessageFormat.TextAndHtml, false, true);

        void MakeProfile()
        {
            string profile = Path.Combine(dir, "profiles", "Work");
            Directory.CreateDirectory(profile);
            // The using block disposes the store, which releases the file before the form opens
            // the profile.
            using (PersonalStorage pst = PersonalStorage.Create(Path.Combine(profile, "Mailbox.pst"), FileFormatVersion.Unicode))
            {
                pst.Store.ChangeDisplayName("Mailbox");
                // Mailbox layout: Inbox holds two mails and a Projects subfolder with one more,
                // Calendar holds one appointment and an empty Holidays subfolder, and Contacts and
                // Tasks hold one item each.
                FolderInfo inbox = pst.RootFolder.AddSubFolder("Inbox", "IPF.Note");
                inbox.AddMessage(Mail("First mail"));
                inbox.AddMessage(Mail("Second mail", "Bob <bob@example.com>, Carol <carol@example.com>"));
                inbox.AddSubFolder("Projects", "IPF.Note").AddMessage(Mail("Nested mail"));
                pst.RootFolder.AddSubFolder("Contacts", "IPF.Contact").AddMessage(Item(new Contact(Ann, "Carl Contact", false, false) { GivenName = "Carl", SurName = "Contact" }.Save));
                FolderInfo calendar = pst.RootFolder.AddSubFolder("Calendar", "IPF.Appointment");
                calendar.AddMessage(Item(new Appointment(Ann, "Team meeting", false)
                { MeetingStart = new DateTime(2026, 12, 2, 9, 0, 0), MeetingEnd = new DateTime(2026, 12, 2, 10, 0, 0), Location = "Room 1" }.Save));
                calendar.AddSubFolder("Holidays", "IPF.Appointment");
                pst.RootFolder.AddSubFolder("Tasks", "IPF.Task").AddMessage(Item(new Task(Ann, "Write report", false)
                { StartDate = new DateTime(2026, 12, 3), DueDate = new DateTime(2026, 12, 4) }.Save));
            }
            using (PersonalStorage pst = PersonalStorage.Create(Path.Combine(profile, "Archive.pst"), FileFormatVersion.Unicode))
            {
                pst.Store.ChangeDisplayName("Archive");
                pst.RootFolder.AddSubFolder("Old mail", "IPF.Note").AddMessage(Mail("Archived mail"));
            }
        }

        /// <summary>
        /// Convert.ToString turns a null cell value into an empty string, so missing cells compare
        /// as "".
        /// </summary>
        static string[] Cells(DataGridView grid, int column)
        {
            return grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[column].Value)).ToArray();
        }

        /// <summary>
        /// The timeout is 300000 ms, that is five minutes.
        /// </summary>
        [Test, Timeout(300000)]
        public void ProfileStoresFillTreeAndGrid()
        {
            MakeProfile();
            using (OutlookProfileDialog chooser = new OutlookProfileDialog())
            {
                CollectionAssert.AreEqual(new[] { "Work" }, ((ListBox)Field(chooser, "listBoxProfiles")).Items.Cast<object>().Select(o => o.ToString()).ToArray());
            }

            // The chosen profile is static and has to be set before the form is constructed.
            MainFormCustom.m_ChoosedProfile = "Work";
            using (MainFormCustom form = new MainFormCustom())
            {
                form.Show();
                form.ConfRedemption();

                TreeView tree = (TreeView)Field(form, "treeView1");
                // Only the stores and their first level of folders are loaded here, so neither
                // Projects nor Holidays is present yet and no session is logged on.
                CollectionAssert.AreEqual(new[] { "Archive", "Mailbox" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
                TreeNode mailbox = tree.Nodes[1];
                CollectionAssert.AreEqual(new[] { "Inbox", "Contacts", "Calendar", "Tasks" }, mailbox.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
                Assert.AreEqual("Outlook", ((FolderIdGetSet)mailbox.Tag).Type);
                Assert.AreEqual("Old mail", tree.Nodes[0].Nodes[0].Text);
                Assert.IsFalse(MainFormCustom.m_NS.LoggedOn);

                // Expansion adds the next level: Nodes[0] is Inbox and Nodes[2] is Calendar, as in
                // the order asserted above.
                form.ExpandingNode(mailbox);
                Assert.AreEqual("Projects", mailbox.Nodes[0].Nodes.Cast<TreeNode>().Single().Text);
                Assert.AreEqual("Holidays", mailbox.Nodes[2].Nodes.Cast<TreeNode>().Single().Text);

                DataGridView grid = (DataGridView)Field(form, "dataGridView1");
                string preview = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), MainFormCustom.m_TempDirectory, "Preview.html");
                // Deleting the preview first means the later existence check proves that this
                // NodeDualclick wrote it.
                File.Delete(preview);
                // NodeDualclick takes its node from this field, so setting it selects a folder
                // without a real click.
                FieldInfo treebases = typeof(MainFormCustom).GetField("m_Treebases", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

                treebases.SetValue(form, new TreeViewEventArgs(mailbox.Nodes[0]));
                form.NodeDualclick();
                // AreEquivalent ignores row order. Column 3 holds mail subjects and column 2 the
                // sender.
                CollectionAssert.AreEquivalent(new[] { "First mail", "Second mail" }, Cells(grid, 3));
                Assert.AreEqual("Ann Sender", Cells(grid, 2)[0]);
                Assert.IsTrue(File.Exists(preview), "the preview of the first item is written by RDOMail.SaveAs");
                // The preview must contain the subject of the first grid row.
                StringAssert.Contains(Cells(grid, 3)[0], File.ReadAllText(preview));

                // For contact, appointment and task folders, the item name appears in column 2 and
                // each folder yields exactly one row.
                string[][] expected = { new[] { "Contacts", "Carl Contact" }, new[] { "Calendar", "Team meeting" }, new[] { "Tasks", "Write report" } };
                foreach (string[] e in expected)
                {
                    treebases.SetValue(form, new TreeViewEventArgs(mailbox.Nodes.Cast<TreeNode>().First(n => n.Text == e[0])));
                    form.NodeDualclick();
                    CollectionAssert.AreEqual(new[] { e[1] }, Cells(grid, 2), e[0]);
                }

                // The To filter keeps a mail when any one of its To recipients matches.
                treebases.SetValue(form, new TreeViewEventArgs(mailbox.Nodes[0]));
                form.NodeDualclick();
                // The filter settings are static; the flag is cleared right after the call so it
                // cannot affect later tests.
                ClassForValueStore.boolviewFilterTo = true;
                // Only the Second mail lists Carol, so a case-insensitive match on "carol" should
                // keep just that row.
                ClassForValueStore.strviewFilterTo = "carol";
                // The session opened here is closed by TearDown.
                MainFormCustom.m_NS.Logon("Work");
                form.FunToFilterMailItemOutlook();
                ClassForValueStore.boolviewFilterTo = false;
                CollectionAssert.AreEqual(new[] { "Second mail" }, Cells(grid, 3));
                form.Close();
            }
        }
    }
}
