/*
 * Drives a shown MainFormCustom through its own add, select, check and remove code against mail
 * sources built in a fresh temp folder for each test, then reads its private tree, grid, count
 * label and buttons by reflection to check what it lists and previews. SetUp creates the folder
 * and the form, and TearDown pumps messages before it disposes the answer timer and the form and
 * deletes the folder. Message boxes the form opens are clicked through by a WinForms timer started
 * with Answer, which records each form it answered. State images are read as 0 unchecked, 1
 * checked and 2 partly checked, as the check tests assert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using NUnit.Framework;

namespace BelsaNor.Tests
{
    // Open and browse: each kind of source is added through the program's own code, its folder listed and its first item previewed.
    [TestFixture, Apartment(ApartmentState.STA)]
    public class BrowseTests
    {
        string dir;
        MainFormCustom form;
        /// <summary>
        /// Forms already clicked; HashSet.Add returns false for one seen before, so each message
        /// box is clicked at most once even if it is still open at the next tick, and the count
        /// tells how many boxes were answered.
        /// </summary>
        readonly HashSet<Form> answered = new HashSet<Form>();
        /// <summary>
        /// Created by Answer and disposed in TearDown; it stays null in tests that never call
        /// Answer, hence the null-conditional Dispose.
        /// </summary>
        System.Windows.Forms.Timer answerer;

        [SetUp]
        public void SetUp()
        {
            // The "N" format writes the GUID as 32 digits without hyphens, so every test gets its
            // own folder.
            dir = Path.Combine(Path.GetTempPath(), "BrowseTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            form = new MainFormCustom();
            form.Show();
            // The set is a field that outlives one test, so it is emptied before each one.
            answered.Clear();
        }

        [TearDown]
        public void TearDown()
        {
            // A folder expanded by a test loads its next level on a worker that comes back to the tree after 200 ms.
            for (DateTime end = DateTime.Now.AddMilliseconds(500); DateTime.Now < end; Thread.Sleep(20)) Application.DoEvents();
            answerer?.Dispose();
            answerer = null;
            form.Dispose();
            // An IOException, such as from a file still held open, leaves the folder behind
            // instead of failing the test.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        // Clicks the button with this text on every message box that opens, and counts the boxes.
        void Answer(string button)
        {
            // A WinForms timer ticks on the UI thread from the message loop, so it also fires
            // while a modal message box runs its own loop; every 200 ms the open forms are
            // scanned.
            answerer = new System.Windows.Forms.Timer { Interval = 200 };
            answerer.Tick += (s, e) =>
            {
                // ToArray takes a snapshot, since a click can close a form and change OpenForms
                // while it is being walked.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    // An ampersand marks a mnemonic in button text, so "&Yes" is matched as "Yes".
                    Button b = Descendants(f).OfType<Button>().FirstOrDefault(c => c.Text.Replace("&", "") == button);
                    // The main form and the wait form are never clicked, and because Add is
                    // evaluated last a form is recorded only when it has the button and is about
                    // to be clicked.
                    if (f is MainFormCustom || f is WaitForm || b == null || !answered.Add(f)) continue;
                    b.PerformClick();
                }
            };
            answerer.Start();
        }

        /// <summary>
        /// Walks the control tree depth-first, each control before its children, so buttons nested
        /// in panels are found too.
        /// </summary>
        static IEnumerable<Control> Descendants(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in Descendants(c)) yield return d;
            }
        }

        /// <summary>
        /// Reads a private instance field of the form by name; GetField gives null for a wrong
        /// name, and calling GetValue on that then throws a NullReferenceException.
        /// </summary>
        T Field<T>(string name) => (T)typeof(MainFormCustom).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        TreeView Tree => Field<TreeView>("treeView1");
        DataGridView Grid => Field<DataGridView>("dataGridView1");
        string CountLabel => Field<Label>("labelCountShow").Text;
        /// <summary>
        /// Column 3 is read as the subject; Convert.ToString turns a null cell value into an empty
        /// string.
        /// </summary>
        string[] Subjects => Grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[3].Value)).ToArray();
        /// <summary>
        /// The preview page lies under the program's start-up folder, inside the temp directory
        /// named by MainFormCustom's static field.
        /// </summary>
        static string PreviewFile => Path.Combine(Application.StartupPath, MainFormCustom.m_TempDirectory, "Preview.html");

        internal static string Eml(string subject, string from = "Ann Sender <ann@example.com>")
        {
            // A plain-text message with CRLF line ends whose body repeats the subject, e.g. "Body
            // of First mail", so a preview can be matched by subject.
            return "From: " + from + "\r\nTo: Bob <bob@example.com>\r\nSubject: " + subject +
                "\r\nDate: Tue, 01 Dec 2026 10:00:00 +0000\r\nMIME-Version: 1.0\r\nContent-Type: text/plain; charset=utf-8\r\n\r\nBody of " + subject + "\r\n";
        }

        internal static MapiMessage Mapi(string subject)
        {
            // Parses the EML text from memory and converts the result to a MAPI message, for the
            // sources that are written as MSG or PST.
            return MapiMessage.FromMailMessage(MailMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(Eml(subject))), new EmlLoadOptions()));
        }

        string Write(string relative, string content)
        {
            string path = Path.Combine(dir, relative);
            // Creates the parent folders first, so a nested name such as "Mail/Sub/Third.eml" can
            // be written.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        void Select(TreeNode node)
        {
            // Clearing first makes every call a real change of selection, even when the node
            // passed is the one already selected.
            Tree.SelectedNode = null;
            Tree.SelectedNode = node;
        }

        [TestCase("EML Folder")]
        [TestCase("EMLX Folder")]
        [TestCase("MSG Folder")]
        [TestCase("EML File")]
        [TestCase("MSG File")]
        [TestCase("MBOX File")]
        [TestCase("MBOX Root Folder")]
        [TestCase("OST/PST")]
        [TestCase("OLM")]
        public void AddedSourceIsListedAndPreviewed(string type)
        {
            string[] names = { "First mail", "Second mail" };
            string source = Path.Combine(dir, "Mail");
            Directory.CreateDirectory(source);
            switch (type)
            {
                case "EML Folder":
                case "EML File":
                    foreach (string n in names) Write("Mail/" + n + ".eml", Eml(n));
                    // A mail in a sub-folder: an EML Folder source must show it as a child node
                    // "Sub" and keep it out of the root's two rows.
                    Write("Mail/Sub/Third.eml", Eml("Third mail"));
                    break;
                case "EMLX Folder":
                    // EMLX layout: the message's UTF-8 byte count on the first line, then the
                    // message, then an XML property list.
                    foreach (string n in names) { string eml = Eml(n); Write("Mail/" + n + ".emlx", Encoding.UTF8.GetByteCount(eml) + "\n" + eml + "<?xml version=\"1.0\"?><plist version=\"1.0\"><dict/></plist>"); }
                    break;
                case "MSG Folder":
                case "MSG File":
                    foreach (string n in names) Mapi(n).Save(Path.Combine(source, n + ".msg"), SaveOptions.DefaultMsgUnicode);
                    break;
                case "MBOX File":
                case "MBOX Root Folder":
                    // One mbox with a "From " separator line before each message, LF line ends and
                    // a blank line after each.
                    Write("Mail/Inbox.mbox", string.Concat(names.Select(n => "From ann@example.com Tue Dec 01 10:00:00 2026\n" + Eml(n).Replace("\r\n", "\n") + "\n")));
                    break;
                case "OST/PST":
                    // The container formats are added as a single file rather than as the Mail
                    // folder.
                    source = Path.Combine(dir, "Mail.pst");
                    using (PersonalStorage pst = PersonalStorage.Create(source, FileFormatVersion.Unicode))
                    {
                        FolderInfo inbox = pst.RootFolder.AddSubFolder("Inbox", "IPF.Note");
                        foreach (string n in names) inbox.AddMessage(Mapi(n));
                    }
                    break;
                case "OLM":
                    source = Path.Combine(dir, "Mail.olm");
                    // The OLM archive is built here as a zip whose entries are EML files under an
                    // Inbox path.
                    using (ZipArchive zip = ZipFile.Open(source, ZipArchiveMode.Create))
                    {
                        foreach (string n in names)
                            using (StreamWriter w = new StreamWriter(zip.CreateEntry("Inbox/" + n + ".eml").Open())) w.Write(Eml(n));
                    }
                    break;
            }
            // Removed first, so the final assert reads a preview written during this test.
            File.Delete(PreviewFile);
            // The four types ending in "Folder" are added as a folder; "EML File" and "MSG File"
            // reach the last branch.
            if (type.EndsWith("Folder")) form.funToAddFolder(source, type);
            else if (type == "MBOX File") form.funToAddMBOXFiles(new[] { Path.Combine(source, "Inbox.mbox") });
            else if (type == "OST/PST") form.funToAddPST(new[] { source });
            else if (type == "OLM") form.funToAddOLM(new[] { source });
            else form.funToAddFiles(Directory.GetFiles(source).Where(f => !f.EndsWith(".eml") || !f.Contains("Sub")).ToArray());

            // Single fails unless the source gave exactly one root node.
            TreeNode root = Tree.Nodes.Cast<TreeNode>().Single();
            Assert.AreEqual(type, ((FolderIdGetSet)root.Tag).Type);
            // For these sources the mail lies in an Inbox child, which is selected; the other
            // sources list the root's own items. StartsWith allows text after the folder name.
            if (type == "OST/PST" || type == "OLM" || type == "MBOX Root Folder")
            {
                Select(root.Nodes.Cast<TreeNode>().First(n => n.Text.StartsWith("Inbox")));
            }
            if (type == "EML Folder") Assert.AreEqual("Sub", root.Nodes[0].Text);
            CollectionAssert.AreEquivalent(names, Subjects);
            // Both items fit on the first page.
            Assert.AreEqual("1 to 2 items of 2", CountLabel);
            // The first grid row is expected to be the one previewed.
            StringAssert.Contains(Subjects[0], File.ReadAllText(PreviewFile));
        }

        // A third-level OLM folder, loaded when its grandparent expands, gets a checkbox; an empty OLM folder blanks the preview.
        [Test]
        public void OlmSubFoldersCanBeCheckedAndAnEmptyOneBlanksThePreview()
        {
            string file = Path.Combine(dir, "Mail.olm");
            using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
            {
                // Projects holds no mail itself, only the Archive2023 folder below it.
                foreach (string entry in new[] { "Inbox/First mail.eml", "Inbox/Projects/Archive2023/Old mail.eml" })
                    using (StreamWriter w = new StreamWriter(zip.CreateEntry(entry).Open())) w.Write(Eml(Path.GetFileNameWithoutExtension(entry)));
            }
            form.funToAddOLM(new[] { file });
            TreeNode inbox = Tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text.StartsWith("Inbox"));
            // Called directly in place of a user expanding Inbox; afterwards Projects, Inbox's
            // first child, must hold exactly one node, Archive2023, with state image 0, unchecked.
            form.ExpandingNode(inbox);
            TreeNode archive = inbox.Nodes[0].Nodes.Cast<TreeNode>().Single();
            Assert.AreEqual("Archive2023", archive.Text);
            Assert.AreEqual(0, archive.StateImageIndex);

            // Inbox is selected first so that its mail fills the preview; selecting the empty
            // Projects must then empty the grid and drop that mail from the preview.
            Select(inbox);
            Select(inbox.Nodes[0]);
            Assert.AreEqual(0, Grid.Rows.Count);
            StringAssert.DoesNotContain("First mail", File.ReadAllText(PreviewFile));
        }

        [Test]
        public void PstFolderOfMoreThan1000ItemsPagesForwardAndBack()
        {
            string file = Path.Combine(dir, "Big.pst");
            using (PersonalStorage pst = PersonalStorage.Create(file, FileFormatVersion.Unicode))
            {
                FolderInfo inbox = pst.RootFolder.AddSubFolder("Inbox", "IPF.Note");
                MapiMessage m = Mapi("Same mail");
                // The same message added 1003 times gives a folder that one page of 1000 cannot
                // hold: forward shows items 1001 to 1003, back the first 1000 again.
                for (int i = 0; i < 1003; i++) inbox.AddMessage(m);
            }
            form.funToAddPST(new[] { file });
            Select(Tree.Nodes[0].Nodes[0]);
            Assert.AreEqual("1 to 1000 items of 1003", CountLabel);
            Assert.IsTrue(Field<Button>("buttonForward").Enabled);

            Field<Button>("buttonForward").PerformClick();
            Assert.AreEqual("1001 to 1003 items of 1003", CountLabel);
            Assert.AreEqual(3, Grid.Rows.Count);

            Field<Button>("buttonBack").PerformClick();
            Assert.AreEqual("1 to 1000 items of 1003", CountLabel);
            Assert.AreEqual(1000, Grid.Rows.Count);
        }

        [Test]
        public void RemoveRootAndRemoveAllCheckedRoots()
        {
            // Three roots, A, B and C, each holding one EML file.
            foreach (string n in new[] { "A", "B", "C" }) Write(n + "/mail.eml", Eml("Mail " + n));
            foreach (string n in new[] { "A", "B", "C" }) form.funToAddFolder(Path.Combine(dir, n), "EML Folder");
            // The confirmation boxes of both removals are answered Yes.
            Answer("Yes");

            // The context menu's target node is a static field, set here to A before the menu's
            // Remove item is clicked, which must remove A alone.
            MainFormCustom.m_ToremoveNode = Tree.Nodes[0];
            Field<ToolStripMenuItem>("cmsRemove1").PerformClick();
            CollectionAssert.AreEqual(new[] { "B", "C" }, Tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());

            // With A gone, checking B makes one checked root, counted in the Remove All button's
            // text and removed by it.
            Tree.Nodes[0].Checked = true;
            Assert.AreEqual("Remove All [1]", Field<Button>("buttonRemoveAll").Text);
            Field<Button>("buttonRemoveAll").PerformClick();
            CollectionAssert.AreEqual(new[] { "C" }, Tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
        }

        [Test]
        public void CheckAllButtonChecksAndUnchecksTheTree()
        {
            Write("A/mail.eml", Eml("Mail A"));
            Write("A/Sub/mail.eml", Eml("Mail A2"));
            form.funToAddFolder(Path.Combine(dir, "A"), "EML Folder");
            Button checkAll = Field<Button>("buttonSelectAll");

            // The button toggles: the first click checks the root and its Sub child, the second
            // unchecks everything.
            checkAll.PerformClick();
            Assert.AreEqual(1, Tree.Nodes[0].StateImageIndex);
            Assert.AreEqual(1, Tree.Nodes[0].Nodes[0].StateImageIndex);
            Write("B/mail.eml", Eml("Mail B"));
            form.funToAddFolder(Path.Combine(dir, "B"), "EML Folder");
            Assert.AreEqual(1, Tree.Nodes[1].StateImageIndex, "a root added after check-all is checked too");

            checkAll.PerformClick();
            Assert.IsTrue(Tree.Nodes.Cast<TreeNode>().All(n => n.StateImageIndex == 0 && n.Nodes.Cast<TreeNode>().All(c => c.StateImageIndex == 0)));
        }

        [Test]
        public void CheckingAChildMarksItsParentPartlyChecked()
        {
            Write("A/One/mail.eml", Eml("Mail 1"));
            Write("A/Two/mail.eml", Eml("Mail 2"));
            form.funToAddFolder(Path.Combine(dir, "A"), "EML Folder");
            TreeNode root = Tree.Nodes[0];

            // One of two children checked gives the root 2, partly checked; both give 1;
            // unchecking the root unchecks its children.
            root.Nodes[0].Checked = true;
            Assert.AreEqual(2, root.StateImageIndex);
            root.Nodes[1].Checked = true;
            Assert.AreEqual(1, root.StateImageIndex);
            root.Checked = false;
            Assert.AreEqual(0, root.Nodes[0].StateImageIndex);
        }

        [Test]
        public void FolderWithoutMailFilesIsRefused()
        {
            Directory.CreateDirectory(Path.Combine(dir, "Empty"));
            // OK answers the box that refuses the empty folder.
            Answer("OK");
            form.funToAddFolder(Path.Combine(dir, "Empty"), "EML Folder");
            Assert.AreEqual(0, Tree.Nodes.Count);
            Assert.AreEqual(1, answered.Count, "the user is told that the folder holds no mail files");
        }
    }
}
