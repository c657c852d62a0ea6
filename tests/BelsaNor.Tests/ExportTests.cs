/*
 * Runs the export forms on EML, PST and OLM sources built in a fresh temp folder per test and
 * checks the names, folders and contents of the files written under its Out folder. SetUp writes
 * two EML files, Alpha and Beta, into Mails, points MainFormCustom's static temp, output and log
 * paths at the test folder and resets Export_Operation's static filter, naming, split,
 * empty-folder and attachment options, since statics keep their values from one test to the next.
 * Tests build checked tree nodes by hand with FolderIdGetSet tags instead of using a main form,
 * and Export calls ExportItem directly on one checked root. TearDown prints the export log to the
 * test output, restores the temp directory and empties the shared tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using NUnit.Framework;

namespace BelsaNor.Tests
{
    // Export of checked folders (Export_Operation, set up as ExportFileDialogMain sets it up) and of selected rows
    // (Export_Operation_Selected). The program runs as the trial; no licence is set.
    [TestFixture, Apartment(ApartmentState.STA)]
    public class ExportTests
    {
        /// <summary>
        /// dir is the test's temp folder, mails the EML source, output the export target given as
        /// m_MainPath; tempDirectory keeps the program's own m_TempDirectory for TearDown.
        /// </summary>
        string dir, mails, output, tempDirectory;
        readonly TreeView tree = new TreeView(); // FullPath needs the nodes in a tree

        [SetUp]
        public void SetUp()
        {
            dir = Path.Combine(Path.GetTempPath(), "ExportTests_" + Guid.NewGuid().ToString("N"));
            mails = Path.Combine(dir, "Mails");
            output = Path.Combine(dir, "Out");
            Directory.CreateDirectory(mails);
            Directory.CreateDirectory(output);
            // The two mails carry dates on different days so the date filter test can keep one and
            // drop the other.
            File.WriteAllText(Path.Combine(mails, "a.eml"), Eml("Alpha report", "Mon, 08 Jan 2024 10:00:00 +0000"));
            File.WriteAllText(Path.Combine(mails, "b.eml"), Eml("Beta report", "Wed, 20 Mar 2024 10:00:00 +0000"));
            tempDirectory = MainFormCustom.m_TempDirectory;
            MainFormCustom.m_TempDirectory = dir;
            MainFormCustom.m_MainPath = output;
            MainFormCustom.m_logFilePath = Path.Combine(dir, "log.txt");
            // DateFilterNamingAndSplitNames changes these statics, which would otherwise carry
            // over; naming index 0 must give files named by subject, as EmlFolderToDocumentFiles
            // expects.
            Export_Operation.m_BoolFilterFrom = Export_Operation.m_BoolFilterTo = false;
            Export_Operation.m_FileNamingIndex = 0;
            Export_Operation.m_BoolSplitPST = Export_Operation.m_BoolEmptyFolder = Export_Operation.m_BoolSaveAttachment = false;
        }

        [TearDown]
        public void TearDown()
        {
            // The log sits in the test folder deleted below, so it is copied to the test output
            // first.
            if (File.Exists(MainFormCustom.m_logFilePath))
                TestContext.WriteLine(File.ReadAllText(MainFormCustom.m_logFilePath));
            MainFormCustom.m_logFilePath = "";
            MainFormCustom.m_TempDirectory = tempDirectory;
            // Roots added by Export stay in the shared tree until here.
            tree.Nodes.Clear();
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        static string Eml(string subject, string date)
        {
            return "From: Ann Sender <ann@example.com>\r\nTo: Bob <bob@example.com>\r\nSubject: " + subject + "\r\nDate: " + date +
                "\r\nMIME-Version: 1.0\r\nContent-Type: text/plain; charset=utf-8\r\n\r\nBody of " + subject + "\r\n";
        }

        static TreeNode Node(string text, string type, string path, string id = "")
        {
            // StateImageIndex 1 marks the node checked; the tag gives the source path as both Path
            // and RootID, an empty StoreId and the folder Id passed in.
            return new TreeNode(text) { StateImageIndex = 1, Tag = new FolderIdGetSet { Name = text, Path = path, Id = id, StoreId = "", Type = type, RootID = path } };
        }

        // Runs the export of one checked root and returns the files written.
        string[] Export(string format, TreeNode root)
        {
            MainFormCustom.m_Choosed = format;
            MainFormCustom.m_ListRoot = new List<TreeNode> { root };
            // A root reused by a second Export call is already in the tree, and adding it again
            // would throw, since a node can belong to only one tree.
            if (root.TreeView == null)
                tree.Nodes.Add(root);
            using (Export_Operation eo = new Export_Operation())
            {
                IntPtr handle = eo.Handle; // the progress updates are invoked on the form
                eo.ExportItem();
            }
            // Lists every file under Out, sub-folders included, so files of earlier exports in the
            // same test are returned too unless Out is cleared.
            return Directory.GetFiles(output, "*", SearchOption.AllDirectories);
        }

        static string Text(string file)
        {
            // A .docx is a zip whose text lies in word/document.xml, so the subject is searched
            // for in that XML.
            if (file.EndsWith(".docx"))
            {
                using (ZipArchive zip = ZipFile.OpenRead(file))
                using (StreamReader sr = new StreamReader(zip.GetEntry("word/document.xml").Open()))
                    return sr.ReadToEnd();
            }
            return File.ReadAllText(file);
        }

        [TestCase("EML", ".eml")]
        [TestCase("HTML", ".html")]
        [TestCase("MHT", ".mht")]
        [TestCase("DOC", ".doc")]
        [TestCase("DOCX", ".docx")]
        public void EmlFolderToDocumentFiles(string format, string ext)
        {
            string[] files = Export(format, Node("Mails", "EML Folder", mails));
            // Each mail becomes a file named by its subject, inside a folder named after the root
            // node.
            Assert.That(files.Select(Path.GetFileName), Is.EquivalentTo(new[] { "Alpha report" + ext, "Beta report" + ext }));
            Assert.That(files.Select(f => Path.GetFileName(Path.GetDirectoryName(f))), Is.All.EqualTo("Mails"));
            foreach (string f in files)
                Assert.That(Text(f), Does.Contain(Path.GetFileNameWithoutExtension(f)));
        }

        [Test]
        public void EmlFolderToPdf()
        {
            string[] files = Export("PDF", Node("Mails", "EML Folder", mails));
            Assert.That(files.Select(Path.GetFileName), Is.EquivalentTo(new[] { "Alpha report.pdf", "Beta report.pdf" }));
            // Every PDF file starts with the %PDF signature.
            Assert.That(File.ReadAllText(files[0]), Does.StartWith("%PDF"));
        }

        [Test]
        public void EmlFolderToMsg()
        {
            string[] files = Export("MSG", Node("Mails", "EML Folder", mails));
            // Loads each written .msg back and compares the subjects.
            Assert.That(files.Select(f => MapiMessage.Load(f, new MsgLoadOptions()).Subject), Is.EquivalentTo(new[] { "Alpha report", "Beta report" }));
        }

        [Test]
        public void EmlFolderToMbox()
        {
            string[] files = Export("MBOX", Node("Mails", "EML Folder", mails));
            // All of the folder's mails go into one mbox named after the folder, each message
            // starting with a "From " line.
            Assert.That(files.Select(Path.GetFileName), Is.EqualTo(new[] { "Mails.mbox" }));
            string text = File.ReadAllText(files[0]);
            Assert.That(text, Does.StartWith("From ").And.Contain("Subject: Alpha report").And.Contain("Subject: Beta report"));
        }

        [Test]
        public void EmlFolderToPst()
        {
            string[] files = Export("PST", Node("Mails", "EML Folder", mails));
            // One PST named after the root, in a folder of the same name, holding a sub-folder
            // Mails with both mails.
            Assert.That(files, Is.EqualTo(new[] { Path.Combine(output, "Mails", "Mails.pst") }));
            using (PersonalStorage pst = PersonalStorage.FromFile(files[0]))
            {
                FolderInfo folder = pst.RootFolder.GetSubFolder("Mails");
                Assert.That(folder.GetContents().Select(m => m.Subject), Is.EquivalentTo(new[] { "Alpha report", "Beta report" }));
            }
        }

        // A PST source: its checked folders go to a new PST (opened again) and to one .mbox per folder.
        [Test]
        public void PstToPstAndMbox()
        {
            string source = Path.Combine(dir, "Source.pst");
            string rootId, inboxId;
            using (PersonalStorage pst = PersonalStorage.Create(source, FileFormatVersion.Unicode))
            {
                // Entry ids are read while the store is still open and are given to the nodes as
                // their Ids.
                rootId = pst.RootFolder.EntryIdString;
                FolderInfo inbox = pst.RootFolder.AddSubFolder("Inbox", "IPF.Note");
                inboxId = inbox.EntryIdString;
                foreach (string f in Directory.GetFiles(mails))
                    inbox.AddMessage(MapiMessage.Load(f, new EmlLoadOptions()));
            }
            TreeNode root = Node("Source.pst", "OST/PST", source, rootId);
            // Root partly checked and Inbox checked: the PST is named from the root text plus
            // .pst, which gives Source.pst.pst.
            root.StateImageIndex = 2;
            root.Nodes.Add(Node("Inbox", "OST/PST", source, inboxId));
            string[] files = Export("PST", root);
            Assert.That(files, Is.EqualTo(new[] { Path.Combine(output, "Source.pst", "Source.pst.pst") }));
            using (PersonalStorage pst = PersonalStorage.FromFile(files[0]))
                Assert.That(pst.RootFolder.GetSubFolder("Inbox").GetContents().Select(m => m.Subject), Is.EquivalentTo(new[] { "Alpha report", "Beta report" }));

            // Out is cleared so the next GetFiles sees only the MBOX run.
            Directory.Delete(output, true);
            // With the root checked, a .mbox is expected only for Inbox, in a folder path that
            // repeats the tree: Source.pst, then Inbox.
            root.StateImageIndex = 1;
            files = Export("MBOX", root);
            Assert.That(files, Is.EqualTo(new[] { Path.Combine(output, "Source.pst", "Inbox", "Inbox.mbox") }));
            Assert.That(File.ReadAllText(files[0]), Does.Contain("Subject: Alpha report").And.Contain("Subject: Beta report"));
        }

        // A checked OLM sub-folder alone goes to one .mbox, or to one PST named after it; the whole archive checked gives one PST.
        [Test]
        public void OlmSubFolderToMboxAndPst()
        {
            string source = Path.Combine(dir, "Mail.olm");
            using (ZipArchive zip = ZipFile.Open(source, ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(Path.Combine(mails, "a.eml"), "Inbox/a.eml");
                zip.CreateEntryFromFile(Path.Combine(mails, "b.eml"), "Inbox/Projects/b.eml");
            }
            // OLM node Ids are folder names; RootID holds the path of the parent folders with a
            // trailing backslash and is empty for Inbox.
            TreeNode root = Node("Mail.olm", "OLM", source), inbox = Node("Inbox", "OLM", source, "Inbox"), projects = Node("Projects", "OLM", source, "Projects");
            // Root and Inbox partly checked, Projects checked by Node: only Projects is exported,
            // so Beta is in and Alpha out.
            root.StateImageIndex = inbox.StateImageIndex = 2;
            ((FolderIdGetSet)inbox.Tag).RootID = "";
            ((FolderIdGetSet)projects.Tag).RootID = "Inbox\\";
            root.Nodes.Add(inbox);
            inbox.Nodes.Add(projects);
            string[] files = Export("MBOX", root);
            Assert.That(files, Is.EqualTo(new[] { Path.Combine(output, "Mail.olm", "Inbox", "Projects", "Projects.mbox") }));
            Assert.That(File.ReadAllText(files[0]), Does.Contain("Subject: Beta report").And.Not.Contain("Alpha"));

            Directory.Delete(output, true);
            files = Export("PST", root);
            // Exported alone to PST, Projects gives a file named after it with one top folder,
            // Projects, holding its one item.
            Assert.That(files, Is.EqualTo(new[] { Path.Combine(output, "Mail.olm", "Inbox", "Projects", "Projects.pst") }));
            using (PersonalStorage pst = PersonalStorage.FromFile(files[0]))
                Assert.That(pst.RootFolder.GetSubFolders().Select(f => f.DisplayName + ":" + f.ContentCount), Is.EqualTo(new[] { "Projects:1" }));

            Directory.Delete(output, true);
            // With the root checked the whole archive goes to Mail.olm.pst, keeping the Inbox and
            // Projects hierarchy.
            root.StateImageIndex = 1;
            files = Export("PST", root);
            Assert.That(files, Is.EqualTo(new[] { Path.Combine(output, "Mail.olm", "Mail.olm.pst") }));
            using (PersonalStorage pst = PersonalStorage.FromFile(files[0]))
                Assert.That(pst.RootFolder.GetSubFolder("Inbox").GetSubFolder("Projects").GetContents().Select(m => m.Subject), Is.EqualTo(new[] { "Beta report" }));
        }

        // The user's way: the dialog takes the format and folder, opens Export_Operation, whose Load runs the export
        // off the UI thread; Done closes it.
        [Test]
        public void DialogRunsTheExport()
        {
            tree.Nodes.Add(Node("Mails", "EML Folder", mails));
            MainFormCustom.m_ListRoot = tree.Nodes.Cast<TreeNode>().ToList();
            using (ExportFileDialogMain dialog = new ExportFileDialogMain())
            using (System.Windows.Forms.Timer done = new System.Windows.Forms.Timer { Interval = 200 })
            {
                ((ComboBox)dialog.Controls["comboBoxFormat"]).SelectedItem = "EML";
                // The string indexer of Controls finds only direct children by Name, so these
                // controls are expected directly on the dialog.
                dialog.Controls["textBoxPath"].Text = output;
                // Clicking once the dialog is shown leaves ShowDialog's modal loop running, which
                // pumps the export's progress and the timer below.
                dialog.Shown += (s, e) => ((Button)dialog.Controls["buttonExport"]).PerformClick();
                done.Tick += (s, e) =>
                {
                    // Polls every 200 ms for the export form and clicks its button1 once the text
                    // reads Done, which ends the run.
                    Control button = Application.OpenForms.OfType<Export_Operation>().FirstOrDefault()?.Controls["button1"];
                    if (button?.Text == "Done")
                        ((Button)button).PerformClick();
                };
                done.Start();
                dialog.ShowDialog();
            }
            Assert.That(Directory.GetFiles(output, "*", SearchOption.AllDirectories).Select(Path.GetFileName), Is.EquivalentTo(new[] { "Alpha report.eml", "Beta report.eml" }));
        }

        // Selected rows of an EML folder view, written as MSG files (the dialog has set m_Choosed to the format).
        [Test]
        public void SelectedEmlRowsToMsg()
        {
            // Full-row selection makes SelectAll select whole rows, so SelectedRows holds both.
            using (DataGridView grid = new DataGridView { SelectionMode = DataGridViewSelectionMode.FullRowSelect })
            using (Form host = new Form())
            {
                host.Controls.Add(grid);
                grid.Columns.Add("Subject", "Subject");
                foreach (string f in Directory.GetFiles(mails))
                    grid.Rows[grid.Rows.Add(Path.GetFileName(f))].Tag = f;
                grid.SelectAll();
                Assert.That(grid.SelectedRows.Count, Is.EqualTo(2));
                // These statics are given the view type, the selected rows and the format the
                // selected-rows export is run with.
                MainFormCustom.m_ViewType = "EML Folder";
                MainFormCustom.m_DGV_Selected = grid.SelectedRows;
                MainFormCustom.m_Choosed = "MSG";
                using (Export_Operation_Selected eos = new Export_Operation_Selected())
                {
                    IntPtr handle = eos.Handle;
                    eos.ExportItem();
                }
            }
            // Only the top level of Out is searched for .msg files.
            string[] files = Directory.GetFiles(output, "*.msg");
            Assert.That(files.Select(f => MapiMessage.Load(f, new MsgLoadOptions()).Subject), Is.EquivalentTo(new[] { "Alpha report", "Beta report" }));
        }

        // The rules the export rests on: the date filter (both bounds inclusive, as the dialog sets them: whole days),
        // the naming option, and the names of split PST files.
        [Test]
        public void DateFilterNamingAndSplitNames()
        {
            // From is the start of Alpha's day and To the last tick of the day before Beta's, so
            // both bounds take in whole days: Alpha passes and Beta is dropped.
            Export_Operation.m_BoolFilterFrom = Export_Operation.m_BoolFilterTo = true;
            Export_Operation.m_DateFilterFrom = new DateTime(2024, 1, 8);
            Export_Operation.m_DateFilterTo = new DateTime(2024, 3, 19).AddDays(1).AddTicks(-1);
            // Naming index 2 must give sender, subject and a year-month-day date, joined by
            // underscores.
            Export_Operation.m_FileNamingIndex = 2;
            string[] files = Export("EML", Node("Mails", "EML Folder", mails));
            Assert.That(files.Select(Path.GetFileName), Is.EqualTo(new[] { "Ann Sender_Alpha report_2024-01-08.eml" }));
            // The first export's .eml stays in Out, so only the .mbox is kept.
            files = Export("MBOX", Node("Mails", "MBOX Folder", mails)).Where(f => f.EndsWith(".mbox")).ToArray();
            Assert.That(File.ReadAllText(files.Single()), Does.Contain("Subject: Alpha report").And.Not.Contain("Beta report"));

            // To now ends at the last tick of Beta's day, so Beta passes; index 8 must give a
            // month-day-year date, subject and sender, and Has.Member is used because earlier
            // files remain.
            Export_Operation.m_DateFilterTo = new DateTime(2024, 3, 20).AddDays(1).AddTicks(-1);
            Export_Operation.m_FileNamingIndex = 8;
            files = Export("EML", Node("Mails", "EML Folder", mails));
            Assert.That(files.Select(Path.GetFileName), Has.Member("03-20-2024_Beta report_Ann Sender.eml"));

            using (Export_Operation eo = new Export_Operation())
            {
                string pst = Path.Combine(output, "Split.pst");
                // An empty Split.pst already in place must make the next free name Split(1).pst.
                File.WriteAllText(pst, "");
                Assert.That(eo.FunToReturnAcceptedPath(pst), Is.EqualTo(Path.Combine(output, "Split(1).pst")));
                // 1L << 30 is 1,073,741,824 bytes; FileSize gives 1 there and 0 one byte below, so
                // it counts whole gibibytes, rounded down, at least across this boundary.
                Assert.That(eo.FileSize(1L << 30), Is.EqualTo(1));
                Assert.That(eo.FileSize((1L << 30) - 1), Is.EqualTo(0));
            }
        }
    }
}
