using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        private System.ComponentModel.IContainer components = null;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem toolStripMenuItemAddPST;
        private ToolStripMenuItem toolStripMenuItemAddOLM;
        private ToolStripMenuItem toolStripMenuItemAddMBOX;
        private ToolStripMenuItem toolStripMenuItemAddMBOXFolder;
        private ToolStripMenuItem toolStripMenuItemAddEMLFolder;
        private ToolStripMenuItem toolStripMenuItemAddEMLXFolder;
        private ToolStripMenuItem toolStripMenuItemAddMSGFolder;
        private ToolStripMenuItem toolStripMenuItemAddFiles;
        private ToolStripMenuItem toolStripMenuItemConfigureOutlook;
        private ToolStripMenuItem emailAddressesToolStripMenuItem;
        private ContextMenuStrip cmsRemove;
        private ToolStripMenuItem cmsRemove1;
        private ContextMenuStrip contextMenuStripSeparateItems;
        private ToolStripMenuItem toolStripMenuItemSelectAll;
        private ToolStripMenuItem toolStripMenuItemUnselectAll;
        private ToolStripMenuItem ExporttoolStripMenuItem;
        private ImageList imageList1;
        private ImageList imageListTree;
        private ImageList imageListButtons;
        private ToolTip toolTip1;
        private WebBrowser webMiddle;
        private PictureBox pictureBox1;
        private SplitContainer splitContainer2;
        private SplitContainer splitContainer1;
        private SplitContainer splitContainerButtonHalf;
        private Panel panelTreeview;
        private Panel panelTreeButtons;
        private Panel panelViewTop;
        private CheckBox checkBoxCheckAll;
        private Button buttonExport;
        private Button buttonAttachment;
        private Button buttonEmail;
        private Button buttonSettingView;

        public MainFormCustom()
        {
            InitializeComponent();
            Directory.SetCurrentDirectory(Application.StartupPath);
            m_TempDirectory = "Temp";
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, m_TempDirectory));
            m_logFilePath = Path.Combine(Application.StartupPath, m_TempDirectory, "Log.txt");
        }

        // Blank placeholder images: the product's icons are not part of the sources.
        private static void funToFillImageList(ImageList list, int count)
        {
            for (int i = 0; i < count; i++)
            {
                list.Images.Add(new Bitmap(16, 16));
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new MenuStrip();
            this.fileToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItemAddPST = new ToolStripMenuItem();
            this.toolStripMenuItemAddOLM = new ToolStripMenuItem();
            this.toolStripMenuItemAddMBOX = new ToolStripMenuItem();
            this.toolStripMenuItemAddMBOXFolder = new ToolStripMenuItem();
            this.toolStripMenuItemAddEMLFolder = new ToolStripMenuItem();
            this.toolStripMenuItemAddEMLXFolder = new ToolStripMenuItem();
            this.toolStripMenuItemAddMSGFolder = new ToolStripMenuItem();
            this.toolStripMenuItemAddFiles = new ToolStripMenuItem();
            this.toolStripMenuItemConfigureOutlook = new ToolStripMenuItem();
            this.sToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItemExport = new ToolStripMenuItem();
            this.emailAddressesToolStripMenuItem = new ToolStripMenuItem();
            this.cmsRemove = new ContextMenuStrip(this.components);
            this.cmsRemove1 = new ToolStripMenuItem();
            this.contextMenuStripSeparateItems = new ContextMenuStrip(this.components);
            this.toolStripMenuItemSelectAll = new ToolStripMenuItem();
            this.toolStripMenuItemUnselectAll = new ToolStripMenuItem();
            this.ExporttoolStripMenuItem = new ToolStripMenuItem();
            this.imageList1 = new ImageList(this.components);
            this.imageListTree = new ImageList(this.components);
            this.imageListButtons = new ImageList(this.components);
            this.toolTip1 = new ToolTip(this.components);
            this.panelMainBack = new Panel();
            this.webMiddle = new WebBrowser();
            this.pictureBox1 = new PictureBox();
            this.panelMainLower = new Panel();
            this.splitContainer2 = new SplitContainer();
            this.panelTreeview = new Panel();
            this.treeView1 = new TriStateTreeView();
            this.panelTreeButtons = new Panel();
            this.buttonSelectAll = new Button();
            this.buttonRemoveAll = new Button();
            this.checkBoxCheckAll = new CheckBox();
            this.splitContainer1 = new SplitContainer();
            this.panelViewTop = new Panel();
            this.labelViewedFolder = new Label();
            this.splitContainerButtonHalf = new SplitContainer();
            this.buttonExport = new Button();
            this.buttonAttachment = new Button();
            this.buttonEmail = new Button();
            this.buttonSettingView = new Button();
            this.buttonBack = new Button();
            this.labelCountShow = new Label();
            this.buttonForward = new Button();
            this.dataGridView1 = new DataGridView();
            this.wB = new WebBrowser();
            this.SuspendLayout();
            // 
            // imageList1, imageListTree, imageListButtons
            // 
            this.imageList1.ColorDepth = ColorDepth.Depth32Bit;
            this.imageList1.ImageSize = new Size(16, 16);
            funToFillImageList(this.imageList1, 11);
            this.imageListTree.ColorDepth = ColorDepth.Depth32Bit;
            this.imageListTree.ImageSize = new Size(16, 16);
            funToFillImageList(this.imageListTree, 20);
            this.imageListButtons.ColorDepth = ColorDepth.Depth32Bit;
            this.imageListButtons.ImageSize = new Size(16, 16);
            funToFillImageList(this.imageListButtons, 4);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new ToolStripItem[] { this.fileToolStripMenuItem, this.sToolStripMenuItem });
            this.menuStrip1.Name = "menuStrip1";
            this.fileToolStripMenuItem.Text = "File";
            this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.toolStripMenuItemAddPST, this.toolStripMenuItemAddOLM, this.toolStripMenuItemAddMBOX,
                this.toolStripMenuItemAddMBOXFolder, this.toolStripMenuItemAddEMLFolder, this.toolStripMenuItemAddEMLXFolder,
                this.toolStripMenuItemAddMSGFolder, this.toolStripMenuItemAddFiles, this.toolStripMenuItemConfigureOutlook });
            this.toolStripMenuItemAddPST.Text = "Add PST/OST File...";
            this.toolStripMenuItemAddPST.Click += new EventHandler(this.toolStripMenuItemAddPST_Click);
            this.toolStripMenuItemAddOLM.Text = "Add OLM File...";
            this.toolStripMenuItemAddOLM.Click += new EventHandler(this.toolStripMenuItemAddOLM_Click);
            this.toolStripMenuItemAddMBOX.Text = "Add MBOX File...";
            this.toolStripMenuItemAddMBOX.Click += new EventHandler(this.toolStripMenuItemAddMBOX_Click);
            this.toolStripMenuItemAddMBOXFolder.Text = "Add MBOX Folder...";
            this.toolStripMenuItemAddMBOXFolder.Click += new EventHandler(this.toolStripMenuItemAddMBOXFolder_Click);
            this.toolStripMenuItemAddEMLFolder.Text = "Add EML Folder...";
            this.toolStripMenuItemAddEMLFolder.Click += new EventHandler(this.toolStripMenuItemAddEMLFolder_Click);
            this.toolStripMenuItemAddEMLXFolder.Text = "Add EMLX Folder...";
            this.toolStripMenuItemAddEMLXFolder.Click += new EventHandler(this.toolStripMenuItemAddEMLXFolder_Click);
            this.toolStripMenuItemAddMSGFolder.Text = "Add MSG Folder...";
            this.toolStripMenuItemAddMSGFolder.Click += new EventHandler(this.toolStripMenuItemAddMSGFolder_Click);
            this.toolStripMenuItemAddFiles.Text = "Add EML/EMLX/MSG Files...";
            this.toolStripMenuItemAddFiles.Click += new EventHandler(this.toolStripMenuItemAddFiles_Click);
            this.toolStripMenuItemConfigureOutlook.Text = "Outlook Profile...";
            this.toolStripMenuItemConfigureOutlook.Click += new EventHandler(this.toolStripMenuItemConfigureOutlook_Click);
            this.sToolStripMenuItem.Text = "Export";
            this.sToolStripMenuItem.Enabled = false;
            this.sToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.toolStripMenuItemExport, this.emailAddressesToolStripMenuItem });
            this.sToolStripMenuItem.Click += new EventHandler(this.sToolStripMenuItem_Click);
            this.toolStripMenuItemExport.Text = "Export Checked Folders...";
            this.toolStripMenuItemExport.Enabled = false;
            this.toolStripMenuItemExport.Click += new EventHandler(this.toolStripMenuItemExport_Click);
            this.emailAddressesToolStripMenuItem.Text = "Export Mailing List...";
            this.emailAddressesToolStripMenuItem.Click += new EventHandler(this.emailAddressesToolStripMenuItem_Click);
            // 
            // cmsRemove, contextMenuStripSeparateItems
            // 
            this.cmsRemove.Items.Add(this.cmsRemove1);
            this.cmsRemove1.Text = "Remove";
            this.cmsRemove1.Click += new EventHandler(this.cmsRemove1_Click);
            this.contextMenuStripSeparateItems.Items.AddRange(new ToolStripItem[] { this.toolStripMenuItemSelectAll, this.toolStripMenuItemUnselectAll, this.ExporttoolStripMenuItem });
            this.toolStripMenuItemSelectAll.Text = "Select All";
            this.toolStripMenuItemSelectAll.Click += new EventHandler(this.toolStripMenuItemSelectAll_Click);
            this.toolStripMenuItemUnselectAll.Text = "Unselect All";
            this.toolStripMenuItemUnselectAll.Click += new EventHandler(this.toolStripMenuItemUnselectAll_Click);
            this.ExporttoolStripMenuItem.Text = "Export";
            this.ExporttoolStripMenuItem.Click += new EventHandler(this.ExporttoolStripMenuItem_Click);
            // 
            // panelMainBack: the start screen
            // 
            this.panelMainBack.Dock = DockStyle.Fill;
            this.panelMainBack.Controls.Add(this.webMiddle);
            this.panelMainBack.Controls.Add(this.pictureBox1);
            this.pictureBox1.Dock = DockStyle.Top;
            this.pictureBox1.Height = 60;
            this.pictureBox1.Cursor = Cursors.Hand;
            this.pictureBox1.Click += new EventHandler(this.pictureBox1_Click);
            this.webMiddle.Dock = DockStyle.Fill;
            this.webMiddle.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.webMiddle_DocumentCompleted);
            this.webMiddle.SizeChanged += new EventHandler(this.webMiddle_SizeChanged);
            // 
            // panelMainLower: tree | (buttons, grid, preview)
            // 
            this.panelMainLower.Dock = DockStyle.Fill;
            this.panelMainLower.Controls.Add(this.splitContainer2);
            this.splitContainer2.Dock = DockStyle.Fill;
            this.splitContainer2.FixedPanel = FixedPanel.Panel1;
            this.splitContainer2.Panel1.Controls.Add(this.panelTreeview);
            this.splitContainer2.Panel2.Controls.Add(this.splitContainer1);
            this.splitContainer2.Panel2.Controls.Add(this.panelViewTop);
            this.splitContainer2.SplitterMoved += new SplitterEventHandler(this.splitContainer2_SplitterMoved);
            this.panelTreeview.Dock = DockStyle.Fill;
            this.panelTreeview.Controls.Add(this.treeView1);
            this.panelTreeview.Controls.Add(this.panelTreeButtons);
            this.panelTreeview.Paint += new PaintEventHandler(this.panelTreeview_Paint);
            this.treeView1.Dock = DockStyle.Fill;
            this.treeView1.HideSelection = false;
            this.treeView1.ShowNodeToolTips = true;
            this.treeView1.ImageList = this.imageListTree;
            this.treeView1.NodeMouseClick += new TreeNodeMouseClickEventHandler(this.treeView1_NodeMouseClick);
            this.treeView1.AfterSelect += new TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.BeforeExpand += new TreeViewCancelEventHandler(this.treeView1_BeforeExpand);
            this.treeView1.AfterCheck += new TreeViewEventHandler(this.treeView1_AfterCheck);
            this.panelTreeButtons.Dock = DockStyle.Bottom;
            this.panelTreeButtons.Height = 32;
            this.panelTreeButtons.Controls.Add(this.buttonSelectAll);
            this.panelTreeButtons.Controls.Add(this.buttonRemoveAll);
            this.panelTreeButtons.Controls.Add(this.checkBoxCheckAll);
            this.buttonSelectAll.Text = "Check All";
            this.buttonSelectAll.ImageList = this.imageListButtons;
            this.buttonSelectAll.ImageIndex = 0;
            this.buttonSelectAll.Location = new Point(3, 3);
            this.buttonSelectAll.Size = new Size(90, 26);
            this.buttonSelectAll.Click += new EventHandler(this.button1_Click);
            this.buttonRemoveAll.Text = "Select to Remove";
            this.buttonRemoveAll.ImageList = this.imageListButtons;
            this.buttonRemoveAll.ImageIndex = 0;
            this.buttonRemoveAll.Location = new Point(96, 3);
            this.buttonRemoveAll.Size = new Size(130, 26);
            this.buttonRemoveAll.Click += new EventHandler(this.buttonRemoveAll_Click);
            this.checkBoxCheckAll.Visible = false;
            this.checkBoxCheckAll.CheckedChanged += new EventHandler(this.checkBoxCheckAll_CheckedChanged);
            this.panelViewTop.Dock = DockStyle.Top;
            this.panelViewTop.Height = 64;
            this.panelViewTop.Controls.Add(this.splitContainerButtonHalf);
            this.panelViewTop.Controls.Add(this.labelViewedFolder);
            this.labelViewedFolder.Dock = DockStyle.Top;
            this.labelViewedFolder.Height = 24;
            this.labelViewedFolder.Text = "Viewed Folder :";
            this.labelViewedFolder.TextAlign = ContentAlignment.MiddleLeft;
            this.splitContainerButtonHalf.Dock = DockStyle.Fill;
            this.splitContainerButtonHalf.IsSplitterFixed = true;
            this.splitContainerButtonHalf.Panel1.Controls.AddRange(new Control[] { this.buttonExport, this.buttonAttachment, this.buttonEmail });
            this.splitContainerButtonHalf.Panel2.Controls.AddRange(new Control[] { this.buttonSettingView, this.buttonBack, this.labelCountShow, this.buttonForward });
            this.splitContainerButtonHalf.Panel2.Paint += new PaintEventHandler(this.splitContainerButtonHalf_Panel2_Paint);
            this.buttonExport.Text = "Export";
            this.buttonExport.Location = new Point(3, 6);
            this.buttonExport.Size = new Size(90, 28);
            this.buttonExport.Click += new EventHandler(this.buttonExport_Click);
            this.buttonAttachment.Text = "Attachments";
            this.buttonAttachment.Location = new Point(96, 6);
            this.buttonAttachment.Size = new Size(100, 28);
            this.buttonAttachment.Click += new EventHandler(this.buttonAttachment_Click);
            this.buttonEmail.Text = "Email";
            this.buttonEmail.Location = new Point(199, 6);
            this.buttonEmail.Size = new Size(90, 28);
            this.buttonEmail.Click += new EventHandler(this.buttonEmail_Click);
            this.buttonSettingView.Text = "Filter";
            this.buttonSettingView.Enabled = false;
            this.buttonSettingView.Location = new Point(3, 6);
            this.buttonSettingView.Size = new Size(70, 28);
            this.buttonSettingView.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.buttonSettingView.Click += new EventHandler(this.buttonSettingView_Click_1);
            this.buttonBack.Text = "<";
            this.buttonBack.Enabled = false;
            this.buttonBack.Location = new Point(76, 6);
            this.buttonBack.Size = new Size(32, 28);
            this.buttonBack.Click += new EventHandler(this.buttonBack_Click_1);
            this.labelCountShow.Text = "0 to 0 items of 0";
            this.labelCountShow.Location = new Point(110, 6);
            this.labelCountShow.Size = new Size(170, 28);
            this.labelCountShow.TextAlign = ContentAlignment.MiddleCenter;
            this.buttonForward.Text = ">";
            this.buttonForward.Enabled = false;
            this.buttonForward.Location = new Point(282, 6);
            this.buttonForward.Size = new Size(32, 28);
            this.buttonForward.Click += new EventHandler(this.buttonForward_Click_1);
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Orientation = Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.dataGridView1);
            this.splitContainer1.Panel2.Controls.Add(this.wB);
            // 
            // dataGridView1: columns are added when a folder is listed
            // 
            this.dataGridView1.Dock = DockStyle.Fill;
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.MultiSelect = true;
            this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.CellClick += new DataGridViewCellEventHandler(this.dataGridView1_CellClick_1);
            this.dataGridView1.CellMouseClick += new DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseClick_1);
            this.dataGridView1.CellPainting += new DataGridViewCellPaintingEventHandler(this.dataGridView1_CellPainting);
            this.dataGridView1.CellContentClick += new DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            this.wB.Dock = DockStyle.Fill;
            this.wB.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.wB_DocumentCompleted);
            // 
            // MainFormCustom
            // 
            this.ClientSize = new Size(1100, 700);
            this.Controls.Add(this.panelMainLower);
            this.Controls.Add(this.panelMainBack);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainFormCustom";
            this.Text = "EML Viewer";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Load += new EventHandler(this.MainFormCustom_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
