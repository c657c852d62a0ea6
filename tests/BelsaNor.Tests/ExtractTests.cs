/*
 * NUnit tests for the attachment and address extraction jobs. They build sources on disk, from
 * plain EML folders to OLM archives, PST stores and an Outlook profile folder, hand the root node
 * to MigrationLevel through MainFormCustom's static fields, and check the files written under the
 * output path. Both jobs read a set of static option flags and address lists that outlive a test,
 * so SetUp resets them all before each case. Every job runs on the STA thread, so Run pumps window
 * messages while the worker runs. The last three tests call the naming, parsing and address
 * helpers directly, without a job.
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
    // Extract attachments and extract e-mail addresses: MigrationLevel run as the option dialogs set it up, on sources written here.
    [TestFixture, Apartment(ApartmentState.STA)]
    public class ExtractTests
    {
        /// <summary>
        /// A fresh temporary folder per test holds the sources, the Out folder the jobs write to
        /// and the log file the asserts print on failure.
        /// </summary>
        string dir, output, log;
        TreeView tree;
        /// <summary>
        /// Set only by Added, for the OLM, PST and Outlook sources, and disposed in TearDown.
        /// </summary>
        MainFormCustom main;

        [SetUp]
        public void SetUp()
        {
            dir = Path.Combine(Path.GetTempPath(), "ExtractTests_" + Guid.NewGuid().ToString("N"));
            output = Path.Combine(dir, "Out");
            Directory.CreateDirectory(output);
            log = Path.Combine(dir, "log.txt");
            // The jobs read their log and output paths from these statics, so every test points
            // them into its own folder.
            MainFormCustom.m_logFilePath = log;
            MainFormCustom.m_MainPath = output;
            tree = new TreeView();
            // These option flags are static and a test may leave them set, so each is switched off
            // before every case.
            ExtractAttachments.m_BoolFilter = false;
            ExtractAttachments.m_BoolEmptyFolder = false;
            ExtractAttachments.m_BoolFolderOpen = false;
            ExtractEmailAddresses.m_BoolFilePerFolder = false;
            ExtractEmailAddresses.m_BoolEmptyFolder = false;
            ExtractEmailAddresses.m_BoolFolderOpen = false;
            // The address buckets are static lists that collect across runs; without clearing them
            // a test would also see addresses from earlier tests.
            foreach (List<string> bucket in new[] { MigrationLevel.EAFrom, MigrationLevel.EATo, MigrationLevel.EACC, MigrationLevel.EABCC, MigrationLevel.EAContact, MigrationLevel.EACalendar, MigrationLevel.EATask, MigrationLevel.EAJournal })
                bucket.Clear();
        }

        [TearDown]
        public void TearDown()
        {
            // Pointing the log path away before deleting the folder keeps later code from writing
            // into a folder that is being removed.
            MainFormCustom.m_logFilePath = "";
            // Only the Outlook source logs a session on; logging it off lets the next test open
            // the profile again.
            if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
                MainFormCustom.m_NS.Logoff();
            // Setting the variable to null removes it, so later tests don't find the profiles
            // folder of a deleted directory.
            Environment.SetEnvironmentVariable("BELSANOR_OUTLOOK_PROFILES", null);
            tree.Dispose();
            main?.Dispose();
            main = null;
            // A file still held open makes the delete throw IOException; it is ignored and the
            // temporary folder stays behind.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// Builds a multipart message whose attachment bodies are "subject:name" in base64, so each
        /// saved file shows which mail it came from. An empty cc leaves out the Cc header.
        /// </summary>
        static string Eml(string from, string to, string cc, string subject, params string[] attachments)
        {
            // The date header is fixed, so every message parses alike whatever the clock says.
            StringBuilder eml = new StringBuilder("From: " + from + "\r\nTo: " + to + "\r\n" + (cc == "" ? "" : "Cc: " + cc + "\r\n") +
                "Subject: " + subject + "\r\nDate: Tue, 01 Dec 2026 10:00:00 +0000\r\nMIME-Version: 1.0\r\n" +
                "Content-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n--b1\r\nContent-Type: text/plain; charset=utf-8\r\n\r\nBody of " + subject + "\r\n");
            foreach (string name in attachments)
            {
                eml.Append("--b1\r\nContent-Type: application/octet-stream; name=\"" + name + "\"\r\nContent-Disposition: attachment; filename=\"" + name +
                    "\"\r\nContent-Transfer-Encoding: base64\r\n\r\n" + Convert.ToBase64String(Encoding.UTF8.GetBytes(subject + ":" + name)) + "\r\n");
            }
            return eml.Append("--b1--\r\n").ToString();
        }

        /// <summary>
        /// Three messages: report.pdf sits in the first and the second, so extraction has a name
        /// clash to settle, and the third mail has a quoted display name holding a comma in its To
        /// line.
        /// </summary>
        static readonly string[] Mails =
        {
            Eml("Ann Sender <ann@example.com>", "Bob <bob@example.com>, carol@example.com", "Dan <dan@example.com>", "First", "report.pdf", "notes.TXT"),
            Eml("bob@example.com", "Ann <ANN@example.com>", "", "Second", "report.pdf", "sheet.xlsx"),
            Eml("Erin <erin@example.com>", "\"Doe, Carol\" <Carol@Example.com>", "Ann <ann@example.com>", "Third", "agenda.pdf"),
        };

        // A checked root node as the main window's tree holds it.
        TreeNode Root(string text, string type, string path, string id = "")
        {
            // StateImageIndex 1 marks the node checked; RootID is the root's own path, and the
            // Projects child in EmlFolder points its RootID at the same path.
            TreeNode root = new TreeNode(text) { StateImageIndex = 1, Tag = new FolderIdGetSet { Name = text, Type = type, Path = path, Id = id, RootID = path, StoreId = "" } };
            tree.Nodes.Add(root);
            return root;
        }

        // The first two mails in the folder, the third in its sub-folder Projects.
        TreeNode EmlFolder()
        {
            string source = Path.Combine(dir, "Mail");
            Directory.CreateDirectory(Path.Combine(source, "Projects"));
            // The third mail goes into Projects; the other two go into the root folder.
            for (int i = 0; i < Mails.Length; i++) File.WriteAllText(Path.Combine(source, (i == 2 ? "Projects/" : "") + "mail" + i + ".eml"), Mails[i]);
            TreeNode root = Root("Mail", "EML Folder", source);
            // The child node is added by hand here because this helper builds its tree without the
            // main window.
            root.Nodes.Add(new TreeNode("Projects") { StateImageIndex = 1, Tag = new FolderIdGetSet { Name = "Projects", Type = "EML Folder", Path = Path.Combine(source, "Projects"), Id = "", RootID = source, StoreId = "" } });
            return root;
        }

        // An OLM archive added through the main window's own code, every node checked. Each folder also holds an
        // empty message, read first, which can't be read.
        TreeNode Olm()
        {
            string file = Path.Combine(dir, "Mail.olm");
            using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
            {
                for (int i = 0; i < Mails.Length; i++)
                    using (StreamWriter w = new StreamWriter(zip.CreateEntry((i == 2 ? "Inbox/Projects/" : "Inbox/") + "mail" + i + ".eml").Open())) w.Write(Mails[i]);
                // Entries created and never written are zero-length, which gives the unreadable
                // message in each folder.
                zip.CreateEntry("Inbox/empty.eml");
                zip.CreateEntry("Inbox/Projects/empty.eml");
            }
            return Added(m => m.funToAddOLM(new[] { file }));
        }

        // The first root that add puts in a new main window's tree, every node checked.
        TreeNode Added(Action<MainFormCustom> add)
        {
            main = new MainFormCustom();
            add(main);
            // The tree is a private field of the window, so it is read by reflection.
            TreeView mainTree = (TreeView)typeof(MainFormCustom).GetField("treeView1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(main);
            TreeNode root = mainTree.Nodes[0];
            // The main window's loaders may leave nodes unchecked, so every node is checked before
            // the job reads them.
            Check(root);
            return root;
        }

        static void Check(TreeNode node)
        {
            node.StateImageIndex = 1;
            foreach (TreeNode child in node.Nodes) Check(child);
        }

        /// <summary>
        /// Any other type, in practice "OST/PST", builds a store with Pst and loads it through
        /// funToAddPST.
        /// </summary>
        TreeNode Source(string type) => type == "EML Folder" ? EmlFolder() : type == "OLM" ? Olm()
            : type == "Outlook" ? Outlook() : Added(m => m.funToAddPST(new[] { Pst(dir) }));

        // The second mail is stored as a meeting request.
        string Pst(string folder)
        {
            string file = Path.Combine(folder, "Mail.pst");
            using (PersonalStorage pst = PersonalStorage.Create(file, FileFormatVersion.Unicode))
            {
                FolderInfo inbox = pst.RootFolder.AddSubFolder("Inbox", "IPF.Note");
                FolderInfo projects = inbox.AddSubFolder("Projects", "IPF.Note");
                for (int i = 0; i < Mails.Length; i++)
                {
                    // Each EML string is parsed and turned into a MAPI message before going into
                    // the store, keeping the same folder split as EmlFolder.
                    MapiMessage message = MapiMessage.FromMailMessage(MailMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(Mails[i])), new EmlLoadOptions()));
                    // MessageClass is set by reflection; the extraction tests still expect this
                    // item's report.pdf and sheet.xlsx from the PST and Outlook sources.
                    if (i == 1)
                        typeof(MapiMessage).GetProperty("MessageClass").SetValue(message, "IPM.Schedule.Meeting.Request");
                    (i == 2 ? projects : inbox).AddMessage(message);
                }
            }
            return file;
        }

        // The same store as the one store of the Outlook profile "Work", loaded by the main window's own code.
        TreeNode Outlook()
        {
            // The store goes into a folder named after the profile, and the environment variable
            // points at the folder that holds it.
            Pst(Directory.CreateDirectory(Path.Combine(dir, "profiles", "Work")).FullName);
            Environment.SetEnvironmentVariable("BELSANOR_OUTLOOK_PROFILES", Path.Combine(dir, "profiles"));
            MainFormCustom.m_ChoosedProfile = "Work";
            // The window is shown before ConfRedemption is called, and the profile name is set
            // beforehand.
            return Added(m => { m.Show(); m.ConfRedemption(); });
        }

        // Opens the progress window as the dialogs do and waits for its worker, pumping the messages it invokes.
        MigrationLevel Run(string choosed, TreeNode root, Action<MigrationLevel> setup = null)
        {
            // m_Choosed picks which job MigrationLevel runs, "Attachment" or "Email" in these
            // tests.
            MainFormCustom.m_Choosed = choosed;
            MainFormCustom.m_ListRoot = new List<TreeNode> { root };
            MainFormCustom.m_List = new List<TreeNode> { root };
            MigrationLevel ml = new MigrationLevel();
            // setup runs before Show so the job reads the options it sets.
            setup?.Invoke(ml);
            ml.Show();
            // The loop gives the worker at most 60 seconds; DoEvents lets the calls it invokes
            // onto this thread run, since the thread is blocked here.
            DateTime end = DateTime.Now.AddSeconds(60);
            while ((ml.m_Job == null || !ml.m_Job.IsCompleted) && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            // The second assert passes the log text as its message, so a failed run prints what
            // the job logged.
            Assert.That(ml.m_Job.IsCompleted, "the job did not finish");
            Assert.That(ml.Controls["button1"].Text, Is.EqualTo("Done"), Log);
            ml.Dispose();
            return ml;
        }

        /// <summary>
        /// An empty string when the job wrote no log, so asserts can always use it as a message.
        /// </summary>
        string Log => File.Exists(log) ? File.ReadAllText(log) : "";

        /// <summary>
        /// File names only, sorted, so the expected arrays can be compared in order; sub-folders
        /// are not listed.
        /// </summary>
        string[] Files(string folder) => Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n).ToArray();

        [TestCase("EML Folder")]
        [TestCase("OST/PST")]
        [TestCase("OLM")]
        [TestCase("Outlook")]
        public void ExtractAttachmentsSavesFilteredFilesUnderTheFolderLayout(string type)
        {
            ExtractAttachments.m_BoolFilter = true;
            ExtractAttachments.m_BoolInclude = true;
            ExtractAttachments.m_BoolExclude = false;
            // "pdf, *.txt" gives the list ".pdf", ".txt" under include, so sheet.xlsx is dropped
            // and notes.TXT is kept despite its case.
            ExtractAttachments.m_ExtFilter = ExtractAttachments.funToParseExtensions("pdf, *.txt");
            TreeNode root = Source(type);
            Run("Attachment", root);

            // Only the EML folder source writes straight under the root's name; the other sources
            // add the root's text as the main window named it and then the store's Inbox folder.
            string folder = type == "EML Folder" ? Path.Combine(output, "Mail") : Path.Combine(output, root.Text, "Inbox");
            Assert.That(Directory.Exists(folder), Log);
            // The first and second mails both carry report.pdf, so one of them is saved as
            // report(1).pdf.
            Assert.That(Files(folder), Is.EqualTo(new[] { "notes.TXT", "report(1).pdf", "report.pdf" }), Log);
            Assert.That(Files(Path.Combine(folder, "Projects")), Is.EqualTo(new[] { "agenda.pdf" }), Log);
            string[] reports = { File.ReadAllText(Path.Combine(folder, "report.pdf")), File.ReadAllText(Path.Combine(folder, "report(1).pdf")) };
            // Which mail gets the (1) depends on the order the source returns them, so the
            // contents are compared as a sorted set.
            Assert.That(reports.OrderBy(r => r), Is.EqualTo(new[] { "First:report.pdf", "Second:report.pdf" }));
        }

        [Test]
        public void ExtractEmailAddressesListsEachAddressOnceInTheOutlookCsv()
        {
            TreeNode root = EmlFolder();
            // The To line's UTF-16 copy (PR_DISPLAY_TO_W) gives the same address as the recipient, not a garbled one.
            File.WriteAllText(Path.Combine(dir, "Mail", "mail3.eml"), Eml("bob@example.com", "\u0142ukasz@example.com", "", "Fourth"));
            Run("Email", root, ml =>
            {
                // The chained assignment sets all four kinds on.
                ml.m_BoolFrom = ml.m_BoolTo = ml.m_BoolCC = ml.m_BoolBCC = true;
                ml.m_SaveFormat = "outlook";
            });

            string csv = Path.Combine(output, "EmailAddresses.csv");
            Assert.That(File.Exists(csv), Log);
            string[] lines = File.ReadAllLines(csv);
            // The "outlook" format writes this two-column header first.
            Assert.That(lines[0], Is.EqualTo("\"E-mail Address\",\"Categories\""));
            // Lower-cased before comparing, because which spelling is kept is not part of the
            // check. An address met as sender in one mail and as To or Cc in another appears once,
            // under from; the quoted name with a comma gives no extra row.
            Assert.That(lines.Skip(1).Select(l => l.ToLowerInvariant()), Is.EquivalentTo(new[]
            {
                "\"ann@example.com\",\"from\"", "\"bob@example.com\",\"from\"", "\"erin@example.com\",\"from\"",
                "\"carol@example.com\",\"to\"", "\"\u0142ukasz@example.com\",\"to\"", "\"dan@example.com\",\"cc\"",
            }), Log);
        }

        [TestCase("EML Folder", "text")]
        [TestCase("OLM", "outlook")]
        [TestCase("OST/PST", "text")]
        public void ExtractEmailAddressesPerFolderWritesAListInEachOutputFolder(string type, string format)
        {
            ExtractEmailAddresses.m_BoolFilePerFolder = true;
            // A main path that ends in its separator, as a drive root does, gives the same folders.
            MainFormCustom.m_MainPath = output + "\\";
            TreeNode root = Source(type);
            // An Inbox checked without its sub-folder is read message by message; Projects stays checked.
            if (type != "EML Folder")
                root.StateImageIndex = root.Nodes[0].StateImageIndex = 2;
            Run("Email", root, ml =>
            {
                ml.m_BoolFrom = true;
                ml.m_SaveFormat = format;
            });

            string folder = type == "EML Folder" ? Path.Combine(output, "Mail") : Path.Combine(output, root.Text, "Inbox");
            if (format == "text")
            {
                string[] lines = File.ReadAllLines(Path.Combine(folder, "EmailAddresses.txt"));
                Assert.That(lines[0], Is.EqualTo("From:"), Log);
                // A text file has a heading line, the addresses, then a blank line; Inbox holds
                // the senders of the first two mails and Projects the third's.
                Assert.That(lines.Skip(1), Is.EquivalentTo(new[] { "ann@example.com", "bob@example.com", "" }));
                Assert.That(File.ReadAllLines(Path.Combine(folder, "Projects", "EmailAddresses.txt")), Is.EqualTo(new[] { "From:", "erin@example.com", "" }), Log);
            }
            else
            {
                Assert.That(File.ReadAllLines(Path.Combine(folder, "EmailAddresses.csv")).Skip(1), Is.EquivalentTo(new[] { "\"ann@example.com\",\"From\"", "\"bob@example.com\",\"From\"" }), Log);
                Assert.That(File.ReadAllLines(Path.Combine(folder, "Projects", "EmailAddresses.csv")).Skip(1), Is.EqualTo(new[] { "\"erin@example.com\",\"From\"" }), Log);
            }
            // With a list per folder, nothing is written in the output root itself.
            Assert.That(Directory.GetFiles(output), Is.Empty);
        }

        // Include keeps only the listed extensions, exclude keeps all the others; both ignore case and need the dot.
        [TestCase("EML Folder", true, "PDF", new[] { "report(1).pdf", "report.pdf" })]
        [TestCase("EML Folder", false, ".pdf;.xlsx", new[] { "notes.TXT" })]
        [TestCase("EML Folder", false, "txt", new[] { "report(1).pdf", "report.pdf", "sheet.xlsx" })]
        [TestCase("OLM", false, "txt", new[] { "report(1).pdf", "report.pdf", "sheet.xlsx" })]
        public void ExtensionFilter(string type, bool include, string extensions, string[] expected)
        {
            ExtractAttachments.m_BoolFilter = true;
            ExtractAttachments.m_BoolInclude = include;
            ExtractAttachments.m_BoolExclude = !include;
            ExtractAttachments.m_ExtFilter = ExtractAttachments.funToParseExtensions(extensions);
            Run("Attachment", Source(type));
            // An OLM root is named after its archive file, so its Inbox sits under "Mail.olm".
            // Only the top folder's files are compared; agenda.pdf in Projects is not.
            Assert.That(Files(Path.Combine(output, type == "OLM" ? "Mail.olm/Inbox" : "Mail")), Is.EqualTo(expected), Log);
        }

        [Test]
        public void ExtensionsAreParsedToTheFormGetExtensionReturns()
        {
            // Commas, semicolons and spaces separate items; a leading "*" is dropped, a missing
            // dot is added, a lone "." or "*" yields nothing, and letter case is kept.
            Assert.That(ExtractAttachments.funToParseExtensions(" pdf, *.DOCX;.txt  . *"), Is.EqualTo(new[] { ".pdf", ".DOCX", ".txt" }));
            Assert.That(MigrationLevel.GetExtension("C:\\Mail.v2\\report.PDF"), Is.EqualTo(".PDF"));
            Assert.That(MigrationLevel.GetExtension("C:\\Mail.v2\\README"), Is.EqualTo(""));
            // Both separators count, and only the part after the last dot is returned, so a double
            // extension gives ".gz".
            Assert.That(MigrationLevel.GetExtension("/tmp/Mail.v2\\archive.tar.gz"), Is.EqualTo(".gz"));
            Assert.That(MigrationLevel.GetFileNameWithoutExtension("C:\\Mail.v2\\report.PDF"), Is.EqualTo("report"));
            // Mixed separators are kept as given; only the last part is cut off.
            Assert.That(MigrationLevel.GetDirectoryName("/tmp/out\\Inbox\\report.pdf"), Is.EqualTo("/tmp/out\\Inbox"));
        }

        // Same-named attachments are kept apart with (1), (2); a name too long for the path is shortened but keeps its extension.
        [Test]
        public void UniqueNaming()
        {
            // Attachments[0] of the first mail is report.pdf; the same attachment is saved again
            // for each name below.
            MapiAttachment attachment = MapiMessage.FromMailMessage(MailMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(Mails[0])), new EmlLoadOptions())).Attachments[0];
            MigrationLevel ml = new MigrationLevel();
            // Three saves to one path give the plain name, then (1), then (2).
            for (int i = 0; i < 3; i++) ml.FunToSaveAttachmentUnique(output + "\\report.pdf", "MSG", attachment);
            Assert.That(Files(output), Is.EqualTo(new[] { "report(1).pdf", "report(2).pdf", "report.pdf" }), Log);

            // The folder name is padded so this directory's full path is always 201 characters:
            // the output path, one separator and 200 minus the output length of 'd'.
            string deep = Path.Combine(output, new string('d', 200 - output.Length));
            Directory.CreateDirectory(deep);
            string longName = "Quarterly results of the northern region, final version.pdf";
            ml.FunToSaveAttachmentUnique(deep + "\\" + longName, "MSG", attachment);
            // The expected name keeps the first 14 characters of the long name, adds "(Sorted)"
            // and keeps ".pdf".
            Assert.That(Files(deep), Is.EqualTo(new[] { longName.Substring(0, 14) + "(Sorted).pdf" }), Log);
            ml.Dispose();
        }

        // Addresses are taken out of display lists and "Name <address>" forms, once each whatever their case, under the first kind found.
        [Test]
        public void AddressesAreDeduplicatedAndGroupedByKind()
        {
            MigrationLevel ml = new MigrationLevel();
            // The quoted name holding a comma must not be split into a separate address.
            ml.add_address_to_list("Ann <ann@example.com>; \"Doe, Bob\" <bob@example.com>", "To");
            // Differs from an address already added under To only in letter case; the file below
            // lists it once, under From, in this spelling.
            ml.add_address_to_list("ANN@example.com", "From");
            // Text with no address in it adds nothing.
            ml.add_address_to_list("Carol Only", "Cc");
            ml.add_address_to_list("bob@example.com", "Cc");
            // The trailing dot is dropped and the apostrophe kept, as the expected files show.
            ml.add_address_to_list("o'neil@example.co.uk.", "Contact");
            ml.save_email_addresses(output);
            ml.save_email_addressescsv(output);
            // Line endings are normalised so the text file is compared by content alone.
            Assert.That(File.ReadAllText(Path.Combine(output, "EmailAddresses.txt")).Replace("\r\n", "\n"),
                Is.EqualTo("From:\nANN@example.com\n\nTo:\nbob@example.com\n\nContact:\no'neil@example.co.uk\n\n"));
            Assert.That(File.ReadAllText(Path.Combine(output, "EmailAddresses.csv")), Is.EqualTo(
                "\"E-mail Address\",\"Categories\"\r\n\"ANN@example.com\",\"From\"\r\n\"bob@example.com\",\"To\"\r\n\"o'neil@example.co.uk\",\"Contact\"\r\n"));
            ml.Dispose();
        }
    }
}
