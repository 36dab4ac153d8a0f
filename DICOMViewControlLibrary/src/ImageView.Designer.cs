namespace DICOMViewControlLibrary
{
    partial class ImageView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageView));
            this.tt = new System.Windows.Forms.ToolTip(this.components);
            this.txtSearch = new System.Windows.Forms.TextBox();
            this.txtSearchValue = new System.Windows.Forms.TextBox();
            this.btnClearNameFilter = new System.Windows.Forms.Button();
            this.btnClearValueFilter = new System.Windows.Forms.Button();
            this.btnSaveTags = new System.Windows.Forms.Button();
            this.btnDummy = new System.Windows.Forms.TextBox();
            this.lblTip = new System.Windows.Forms.Label();
            this.pnlDICOMTags = new System.Windows.Forms.Panel();
            this.dicomTagsList = new TagViewer();
            this.mnuTags = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.showImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openContainingFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.sendToPACSToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lblDICOMTags = new System.Windows.Forms.Label();
            this.sfd = new System.Windows.Forms.SaveFileDialog();
            this.mnuTools = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuAnnotations = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuReset = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.ZoomIntoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ZoomOut2toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FitToScreentoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.OneToOnetoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FlipRotatetoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.flipHorizontallyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.flipVerticallyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rotate90DegToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rotate90DegToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.DistanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.OpticalDensityToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zoomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contrastToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuScroll = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCine = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.openFoldertoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveASToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendToPACSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showHeaderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tmrCine = new System.Windows.Forms.Timer(this.components);
            this.lblStart = new System.Windows.Forms.Label();
            this.lblEnd = new System.Windows.Forms.Label();
            this.lblMilli = new System.Windows.Forms.Label();
            this.pnlHTMLReport = new System.Windows.Forms.Panel();
            this.wbReport = new System.Windows.Forms.WebBrowser();
            this.mnuHTML = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.openContainingFolderToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.sendToPACSToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlECGAnnotations = new System.Windows.Forms.Panel();
            this.lblDiagnostics = new System.Windows.Forms.Label();
            this.lblDiagnosticsCaption = new System.Windows.Forms.Label();
            this.lblECGData = new System.Windows.Forms.Label();
            this.lblECGDataCaption = new System.Windows.Forms.Label();
            this.lblECGZoom = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pbDICOMImage)).BeginInit();
            this.pnlDICOMTags.SuspendLayout();
            this.mnuTags.SuspendLayout();
            this.mnuTools.SuspendLayout();
            this.pnlHTMLReport.SuspendLayout();
            this.mnuHTML.SuspendLayout();
            this.pnlECGAnnotations.SuspendLayout();
            this.SuspendLayout();
            // 
            // pbDICOMImage
            // 
            this.pbDICOMImage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pbDICOMImage.Size = new System.Drawing.Size(830, 566);
            this.tt.SetToolTip(this.pbDICOMImage, "Ctrl+H to hide/display DICOM tags\r\nCtrl+T to hide/display text overlay");
            this.pbDICOMImage.Click += new System.EventHandler(this.pbDICOMImage_Click);
            this.pbDICOMImage.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pbDICOMImage_MouseDown);
            this.pbDICOMImage.MouseEnter += new System.EventHandler(this.pbDICOMImage_MouseEnter);
            this.pbDICOMImage.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pbDICOMImage_MouseMove);
            this.pbDICOMImage.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pbDICOMImage_MouseUp);
            // 
            // tt
            // 
            this.tt.AutoPopDelay = 5000;
            this.tt.InitialDelay = 500;
            this.tt.ReshowDelay = 100;
            // 
            // txtSearch
            // 
            this.txtSearch.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.txtSearch.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.txtSearch.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSearch.Location = new System.Drawing.Point(275, 6);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new System.Drawing.Size(184, 22);
            this.txtSearch.TabIndex = 96;
            this.tt.SetToolTip(this.txtSearch, "When you type valid tag name, its numerical representation will be shown on the right");
            this.txtSearch.Click += new System.EventHandler(this.pnlECGAnnotations_Click);
            this.txtSearch.TextChanged += new System.EventHandler(this.txtSearch_TextChanged);
            // 
            // txtSearchValue
            // 
            this.txtSearchValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSearchValue.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.txtSearchValue.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.txtSearchValue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSearchValue.Location = new System.Drawing.Point(602, 6);
            this.txtSearchValue.Name = "txtSearchValue";
            this.txtSearchValue.Size = new System.Drawing.Size(208, 22);
            this.txtSearchValue.TabIndex = 98;
            this.tt.SetToolTip(this.txtSearchValue, "When you type valid tag name, its numerical representation will be shown on the right");
            this.txtSearchValue.Click += new System.EventHandler(this.pnlECGAnnotations_Click);
            this.txtSearchValue.TextChanged += new System.EventHandler(this.txtSearchValue_TextChanged);
            // 
            // btnClearNameFilter
            // 
            this.btnClearNameFilter.BackColor = System.Drawing.Color.White;
            this.btnClearNameFilter.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnClearNameFilter.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(59)))), ((int)(((byte)(95)))));
            this.btnClearNameFilter.FlatAppearance.BorderSize = 0;
            this.btnClearNameFilter.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClearNameFilter.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClearNameFilter.ForeColor = System.Drawing.Color.Black;
            this.btnClearNameFilter.Location = new System.Drawing.Point(459, 7);
            this.btnClearNameFilter.Margin = new System.Windows.Forms.Padding(2);
            this.btnClearNameFilter.Name = "btnClearNameFilter";
            this.btnClearNameFilter.Size = new System.Drawing.Size(14, 20);
            this.btnClearNameFilter.TabIndex = 101;
            this.btnClearNameFilter.Text = "X";
            this.tt.SetToolTip(this.btnClearNameFilter, "Click to clear filter by name");
            this.btnClearNameFilter.UseVisualStyleBackColor = false;
            this.btnClearNameFilter.Click += new System.EventHandler(this.btnClearNameFilter_Click);
            // 
            // btnClearValueFilter
            // 
            this.btnClearValueFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClearValueFilter.BackColor = System.Drawing.Color.White;
            this.btnClearValueFilter.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnClearValueFilter.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(59)))), ((int)(((byte)(95)))));
            this.btnClearValueFilter.FlatAppearance.BorderSize = 0;
            this.btnClearValueFilter.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClearValueFilter.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClearValueFilter.ForeColor = System.Drawing.Color.Black;
            this.btnClearValueFilter.Location = new System.Drawing.Point(810, 7);
            this.btnClearValueFilter.Margin = new System.Windows.Forms.Padding(2);
            this.btnClearValueFilter.Name = "btnClearValueFilter";
            this.btnClearValueFilter.Size = new System.Drawing.Size(14, 20);
            this.btnClearValueFilter.TabIndex = 102;
            this.btnClearValueFilter.Text = "X";
            this.tt.SetToolTip(this.btnClearValueFilter, "Click to clear filter by value");
            this.btnClearValueFilter.UseVisualStyleBackColor = false;
            this.btnClearValueFilter.Click += new System.EventHandler(this.btnClearValueFilter_Click);
            // 
            // btnSaveTags
            // 
            this.btnSaveTags.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(16)))), ((int)(((byte)(83)))), ((int)(((byte)(136)))));
            this.btnSaveTags.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSaveTags.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnSaveTags.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(59)))), ((int)(((byte)(95)))));
            this.btnSaveTags.FlatAppearance.BorderSize = 0;
            this.btnSaveTags.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSaveTags.Font = new System.Drawing.Font("Verdana", 11.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSaveTags.ForeColor = System.Drawing.Color.White;
            this.btnSaveTags.Location = new System.Drawing.Point(114, -1);
            this.btnSaveTags.Margin = new System.Windows.Forms.Padding(2);
            this.btnSaveTags.Name = "btnSaveTags";
            this.btnSaveTags.Size = new System.Drawing.Size(53, 35);
            this.btnSaveTags.TabIndex = 169;
            this.btnSaveTags.Text = "Edit";
            this.btnSaveTags.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.tt.SetToolTip(this.btnSaveTags, "Click to save current DICOM file as new one.\r\nNew file'll be available for editing.");
            this.btnSaveTags.UseVisualStyleBackColor = false;
            this.btnSaveTags.Click += new System.EventHandler(this.btnSaveTags_Click);
            // 
            // btnDummy
            // 
            this.btnDummy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDummy.BackColor = System.Drawing.Color.Black;
            this.btnDummy.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.btnDummy.Location = new System.Drawing.Point(817, 3);
            this.btnDummy.Name = "btnDummy";
            this.btnDummy.Size = new System.Drawing.Size(0, 13);
            this.btnDummy.TabIndex = 106;
            this.btnDummy.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ImageView_KeyDown);
            // 
            // lblTip
            // 
            this.lblTip.BackColor = System.Drawing.Color.Black;
            this.lblTip.Font = new System.Drawing.Font("Verdana", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblTip.ForeColor = System.Drawing.Color.White;
            this.lblTip.Location = new System.Drawing.Point(19, 23);
            this.lblTip.Name = "lblTip";
            this.lblTip.Size = new System.Drawing.Size(327, 64);
            this.lblTip.TabIndex = 107;
            this.lblTip.Text = "Drag DICOM file here from Windows Explorer or click on the image thumbnail";
            this.lblTip.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.lblTip.Click += new System.EventHandler(this.lblTip_Click);
            // 
            // pnlDICOMTags
            // 
            this.pnlDICOMTags.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlDICOMTags.Controls.Add(this.btnSaveTags);
            this.pnlDICOMTags.Controls.Add(this.dicomTagsList);
            this.pnlDICOMTags.Controls.Add(this.btnClearValueFilter);
            this.pnlDICOMTags.Controls.Add(this.btnClearNameFilter);
            this.pnlDICOMTags.Controls.Add(this.txtSearchValue);
            this.pnlDICOMTags.Controls.Add(this.txtSearch);
            this.pnlDICOMTags.Controls.Add(this.label2);
            this.pnlDICOMTags.Controls.Add(this.label1);
            this.pnlDICOMTags.Controls.Add(this.lblDICOMTags);
            this.pnlDICOMTags.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlDICOMTags.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.pnlDICOMTags.Location = new System.Drawing.Point(0, 459);
            this.pnlDICOMTags.Name = "pnlDICOMTags";
            this.pnlDICOMTags.Size = new System.Drawing.Size(830, 107);
            this.pnlDICOMTags.TabIndex = 108;
            // 
            // dicomTagsList
            // 
            this.dicomTagsList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dicomTagsList.BackColor = System.Drawing.Color.White;
            this.dicomTagsList.BeforeTagAddingHandler = null;
            this.dicomTagsList.ContextMenuStrip = this.mnuTags;
            this.dicomTagsList.Location = new System.Drawing.Point(0, 36);
            this.dicomTagsList.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.dicomTagsList.Name = "dicomTagsList";
            this.dicomTagsList.Padding = new System.Windows.Forms.Padding(0, 5, 5, 10);
            this.dicomTagsList.ReadOnly = true;
            this.dicomTagsList.ScrollImageThumbnailHandler = null;
            this.dicomTagsList.Size = new System.Drawing.Size(828, 70);
            this.dicomTagsList.TabIndex = 103;
            this.dicomTagsList.ToggleTagsHandler = null;
            // 
            // mnuTags
            // 
            this.mnuTags.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showImageToolStripMenuItem,
            this.openContainingFolderToolStripMenuItem,
            this.saveAsToolStripMenuItem1,
            this.sendToPACSToolStripMenuItem1});
            this.mnuTags.Name = "mnuTags";
            this.mnuTags.Size = new System.Drawing.Size(247, 100);
            this.mnuTags.Opened += new System.EventHandler(this.pnlECGAnnotations_Click);
            // 
            // showImageToolStripMenuItem
            // 
            this.showImageToolStripMenuItem.Name = "showImageToolStripMenuItem";
            this.showImageToolStripMenuItem.Size = new System.Drawing.Size(246, 24);
            this.showImageToolStripMenuItem.Text = "Show image";
            this.showImageToolStripMenuItem.Click += new System.EventHandler(this.showImageToolStripMenuItem_Click);
            // 
            // openContainingFolderToolStripMenuItem
            // 
            this.openContainingFolderToolStripMenuItem.Name = "openContainingFolderToolStripMenuItem";
            this.openContainingFolderToolStripMenuItem.Size = new System.Drawing.Size(246, 24);
            this.openContainingFolderToolStripMenuItem.Text = "Open Containing Folder";
            this.openContainingFolderToolStripMenuItem.Click += new System.EventHandler(this.openFoldertoolStripMenuItem_Click);
            // 
            // saveAsToolStripMenuItem1
            // 
            this.saveAsToolStripMenuItem1.Name = "saveAsToolStripMenuItem1";
            this.saveAsToolStripMenuItem1.Size = new System.Drawing.Size(246, 24);
            this.saveAsToolStripMenuItem1.Text = "Save As";
            this.saveAsToolStripMenuItem1.Click += new System.EventHandler(this.saveASToolStripMenuItem_Click);
            // 
            // sendToPACSToolStripMenuItem1
            // 
            this.sendToPACSToolStripMenuItem1.Name = "sendToPACSToolStripMenuItem1";
            this.sendToPACSToolStripMenuItem1.Size = new System.Drawing.Size(246, 24);
            this.sendToPACSToolStripMenuItem1.Text = "Send to PACS";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(16)))), ((int)(((byte)(83)))), ((int)(((byte)(136)))));
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(504, 10);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 14);
            this.label2.TabIndex = 99;
            this.label2.Text = "Filter by value:";
            this.label2.Click += new System.EventHandler(this.pnlECGAnnotations_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(16)))), ((int)(((byte)(83)))), ((int)(((byte)(136)))));
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(175, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(101, 14);
            this.label1.TabIndex = 97;
            this.label1.Text = "Filter by name:";
            this.label1.Click += new System.EventHandler(this.pnlECGAnnotations_Click);
            // 
            // lblDICOMTags
            // 
            this.lblDICOMTags.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(16)))), ((int)(((byte)(83)))), ((int)(((byte)(136)))));
            this.lblDICOMTags.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblDICOMTags.ContextMenuStrip = this.mnuTags;
            this.lblDICOMTags.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblDICOMTags.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblDICOMTags.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblDICOMTags.ForeColor = System.Drawing.Color.White;
            this.lblDICOMTags.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblDICOMTags.Location = new System.Drawing.Point(0, 0);
            this.lblDICOMTags.Name = "lblDICOMTags";
            this.lblDICOMTags.Size = new System.Drawing.Size(828, 34);
            this.lblDICOMTags.TabIndex = 94;
            this.lblDICOMTags.Text = "DICOM Tags";
            this.lblDICOMTags.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblDICOMTags.Click += new System.EventHandler(this.pnlECGAnnotations_Click);
            // 
            // mnuTools
            // 
            this.mnuTools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuAnnotations,
            this.mnuReset,
            this.toolStripSeparator1,
            this.ZoomIntoolStripMenuItem,
            this.ZoomOut2toolStripMenuItem,
            this.FitToScreentoolStripMenuItem,
            this.OneToOnetoolStripMenuItem,
            this.FlipRotatetoolStripMenuItem,
            this.toolStripSeparator2,
            this.DistanceToolStripMenuItem,
            this.OpticalDensityToolStripMenuItem,
            this.zoomToolStripMenuItem,
            this.contrastToolStripMenuItem,
            this.panToolStripMenuItem,
            this.mnuScroll,
            this.mnuCine,
            this.toolStripSeparator3,
            this.openFoldertoolStripMenuItem,
            this.saveASToolStripMenuItem,
            this.sendToPACSToolStripMenuItem,
            this.showHeaderToolStripMenuItem});
            this.mnuTools.Name = "mnuTools";
            this.mnuTools.Size = new System.Drawing.Size(284, 454);
            this.mnuTools.Opened += new System.EventHandler(this.pnlECGAnnotations_Click);
            // 
            // mnuAnnotations
            // 
            this.mnuAnnotations.Image = ((System.Drawing.Image)(resources.GetObject("mnuAnnotations.Image")));
            this.mnuAnnotations.Name = "mnuAnnotations";
            this.mnuAnnotations.Size = new System.Drawing.Size(283, 24);
            this.mnuAnnotations.Text = "Toggle text overlay";
            this.mnuAnnotations.Click += new System.EventHandler(this.mnuAnnotations_Click);
            // 
            // mnuReset
            // 
            this.mnuReset.Image = ((System.Drawing.Image)(resources.GetObject("mnuReset.Image")));
            this.mnuReset.Name = "mnuReset";
            this.mnuReset.Size = new System.Drawing.Size(283, 24);
            this.mnuReset.Text = "Reset Image";
            this.mnuReset.Click += new System.EventHandler(this.mnuReset_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(280, 6);
            // 
            // ZoomIntoolStripMenuItem
            // 
            this.ZoomIntoolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("ZoomIntoolStripMenuItem.Image")));
            this.ZoomIntoolStripMenuItem.Name = "ZoomIntoolStripMenuItem";
            this.ZoomIntoolStripMenuItem.Size = new System.Drawing.Size(283, 24);
            this.ZoomIntoolStripMenuItem.Text = "Zoom in x2";
            this.ZoomIntoolStripMenuItem.Click += new System.EventHandler(this.ZoomIntoolStripMenuItem_Click);
            // 
            // ZoomOut2toolStripMenuItem
            // 
            this.ZoomOut2toolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("ZoomOut2toolStripMenuItem.Image")));
            this.ZoomOut2toolStripMenuItem.Name = "ZoomOut2toolStripMenuItem";
            this.ZoomOut2toolStripMenuItem.Size = new System.Drawing.Size(283, 24);
            this.ZoomOut2toolStripMenuItem.Text = "Zoom out x2";
            this.ZoomOut2toolStripMenuItem.Click += new System.EventHandler(this.ZoomOut2toolStripMenuItem_Click);
            // 
            // FitToScreentoolStripMenuItem
            // 
            this.FitToScreentoolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("FitToScreentoolStripMenuItem.Image")));
            this.FitToScreentoolStripMenuItem.Name = "FitToScreentoolStripMenuItem";
            this.FitToScreentoolStripMenuItem.Size = new System.Drawing.Size(283, 24);
            this.FitToScreentoolStripMenuItem.Text = "Fit image to screen";
            this.FitToScreentoolStripMenuItem.Click += new System.EventHandler(this.FitToScreentoolStripMenuItem_Click);
            // 
            // OneToOnetoolStripMenuItem
            // 
            this.OneToOnetoolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("OneToOnetoolStripMenuItem.Image")));
            this.OneToOnetoolStripMenuItem.Name = "OneToOnetoolStripMenuItem";
            this.OneToOnetoolStripMenuItem.Size = new System.Drawing.Size(283, 24);
            this.OneToOnetoolStripMenuItem.Text = "View image 1:1";
            this.OneToOnetoolStripMenuItem.Click += new System.EventHandler(this.OneToOnetoolStripMenuItem_Click);
            // 
            // FlipRotatetoolStripMenuItem
            // 
            this.FlipRotatetoolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.flipHorizontallyToolStripMenuItem,
            this.flipVerticallyToolStripMenuItem,
            this.rotate90DegToolStripMenuItem,
            this.rotate90DegToolStripMenuItem1});
            this.FlipRotatetoolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("FlipRotatetoolStripMenuItem.Image")));
            this.FlipRotatetoolStripMenuItem.Name = "FlipRotatetoolStripMenuItem";
            this.FlipRotatetoolStripMenuItem.Size = new System.Drawing.Size(283, 24);
            this.FlipRotatetoolStripMenuItem.Text = "Flip and Rotate";
            // 
            // flipHorizontallyToolStripMenuItem
            // 
            this.flipHorizontallyToolStripMenuItem.Name = "flipHorizontallyToolStripMenuItem";
            this.flipHorizontallyToolStripMenuItem.Size = new System.Drawing.Size(190, 24);
            this.flipHorizontallyToolStripMenuItem.Text = "Flip horizontally";
            this.flipHorizontallyToolStripMenuItem.Click += new System.EventHandler(this.flipHorizontallyToolStripMenuItem_Click);
            // 
            // flipVerticallyToolStripMenuItem
            // 
            this.flipVerticallyToolStripMenuItem.Name = "flipVerticallyToolStripMenuItem";
            this.flipVerticallyToolStripMenuItem.Size = new System.Drawing.Size(190, 24);
            this.flipVerticallyToolStripMenuItem.Text = "Flip vertically";
            this.flipVerticallyToolStripMenuItem.Click += new System.EventHandler(this.flipVerticallyToolStripMenuItem_Click);
            // 
            // rotate90DegToolStripMenuItem
            // 
            this.rotate90DegToolStripMenuItem.Name = "rotate90DegToolStripMenuItem";
            this.rotate90DegToolStripMenuItem.Size = new System.Drawing.Size(190, 24);
            this.rotate90DegToolStripMenuItem.Text = "Rotate 90 deg.";
            this.rotate90DegToolStripMenuItem.Click += new System.EventHandler(this.rotate90DegToolStripMenuItem_Click);
            // 
            // rotate90DegToolStripMenuItem1
            // 
            this.rotate90DegToolStripMenuItem1.Name = "rotate90DegToolStripMenuItem1";
            this.rotate90DegToolStripMenuItem1.Size = new System.Drawing.Size(190, 24);
            this.rotate90DegToolStripMenuItem1.Text = "Rotate -90 deg.";
            this.rotate90DegToolStripMenuItem1.Click += new System.EventHandler(this.rotate90DegToolStripMenuItem1_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(280, 6);
            // 
            // DistanceToolStripMenuItem
            // 
            this.DistanceToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("DistanceToolStripMenuItem.Image")));
            this.DistanceToolStripMenuItem.Name = "DistanceToolStripMenuItem";
            this.DistanceToolStripMenuItem.Size = new System.Drawing.Size(283, 24);
            this.DistanceToolStripMenuItem.Text = "Distance measurement";
            this.DistanceToolStripMenuItem.Click += new System.EventHandler(this.DistanceToolStripMenuItem_Click);
            // 
            // OpticalDensityToolStripMenuItem
            // 
            this.OpticalDensityToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("OpticalDensityToolStripMenuItem.Image")));
            this.OpticalDensityToolStripMenuItem.Name = "OpticalDensityToolStripMenuItem";
            this.OpticalDensityToolStripMenuItem.Size = new System.Drawing.Size(283, 24);
            this.OpticalDensityToolStripMenuItem.Text = "Optical density measurement";
            this.OpticalDensityToolStripMenuItem.Click += new System.EventHandler(this.OpticalDensityToolStripMenuItem_Click);
            // 
            // zoomToolStripMenuItem
            // 
            this.zoomToolStripMenuItem.CheckOnClick = true;
            this.zoomToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("zoomToolStripMenuItem.Image")));
            this.zoomToolStripMenuItem.Name = "zoomToolStripMenuItem";
            this.zoomToolStripMenuItem.Size = new System.Drawing.Size(283, 24);
            this.zoomToolStripMenuItem.Text = "Zoom";
            this.zoomToolStripMenuItem.Click += new System.EventHandler(this.zoomToolStripMenuItem_Click);
            // 
            // contrastToolStripMenuItem
            // 
            this.contrastToolStripMenuItem.CheckOnClick = true;
            this.contrastToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("contrastToolStripMenuItem.Image")));
            this.contrastToolStripMenuItem.Name = "contrastToolStripMenuItem";
            this.contrastToolStripMenuItem.Size = new System.Drawing.Size(283, 24);
            this.contrastToolStripMenuItem.Text = "Contrast";
            this.contrastToolStripMenuItem.Click += new System.EventHandler(this.contrastToolStripMenuItem_Click);
            // 
            // panToolStripMenuItem
            // 
            this.panToolStripMenuItem.CheckOnClick = true;
            this.panToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("panToolStripMenuItem.Image")));
            this.panToolStripMenuItem.Name = "panToolStripMenuItem";
            this.panToolStripMenuItem.Size = new System.Drawing.Size(283, 24);
            this.panToolStripMenuItem.Text = "Pan";
            this.panToolStripMenuItem.Click += new System.EventHandler(this.panToolStripMenuItem_Click);
            // 
            // mnuScroll
            // 
            this.mnuScroll.Image = ((System.Drawing.Image)(resources.GetObject("mnuScroll.Image")));
            this.mnuScroll.Name = "mnuScroll";
            this.mnuScroll.Size = new System.Drawing.Size(283, 24);
            this.mnuScroll.Text = "Scroll";
            this.mnuScroll.Click += new System.EventHandler(this.mnuScroll_Click);
            // 
            // mnuCine
            // 
            this.mnuCine.Image = ((System.Drawing.Image)(resources.GetObject("mnuCine.Image")));
            this.mnuCine.Name = "mnuCine";
            this.mnuCine.Size = new System.Drawing.Size(283, 24);
            this.mnuCine.Text = "Cine";
            this.mnuCine.Click += new System.EventHandler(this.mnuCine_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(280, 6);
            // 
            // openFoldertoolStripMenuItem
            // 
            this.openFoldertoolStripMenuItem.Name = "openFoldertoolStripMenuItem";
            this.openFoldertoolStripMenuItem.Size = new System.Drawing.Size(283, 24);
            this.openFoldertoolStripMenuItem.Text = "Open Containing Folder";
            this.openFoldertoolStripMenuItem.Click += new System.EventHandler(this.openFoldertoolStripMenuItem_Click);
            // 
            // saveASToolStripMenuItem
            // 
            this.saveASToolStripMenuItem.Name = "saveASToolStripMenuItem";
            this.saveASToolStripMenuItem.Size = new System.Drawing.Size(283, 24);
            this.saveASToolStripMenuItem.Text = "Save As";
            this.saveASToolStripMenuItem.Click += new System.EventHandler(this.saveASToolStripMenuItem_Click);
            // 
            // sendToPACSToolStripMenuItem
            // 
            this.sendToPACSToolStripMenuItem.Name = "sendToPACSToolStripMenuItem";
            this.sendToPACSToolStripMenuItem.Size = new System.Drawing.Size(283, 24);
            this.sendToPACSToolStripMenuItem.Text = "Send to";
            // 
            // showHeaderToolStripMenuItem
            // 
            this.showHeaderToolStripMenuItem.Name = "showHeaderToolStripMenuItem";
            this.showHeaderToolStripMenuItem.Size = new System.Drawing.Size(283, 24);
            this.showHeaderToolStripMenuItem.Text = "Show header";
            this.showHeaderToolStripMenuItem.Click += new System.EventHandler(this.showHeaderToolStripMenuItem_Click);
            // 
            // tmrCine
            // 
            this.tmrCine.Interval = 40;
            this.tmrCine.Tick += new System.EventHandler(this.tmrCine_Tick);
            // 
            // lblStart
            // 
            this.lblStart.AutoSize = true;
            this.lblStart.ForeColor = System.Drawing.Color.Transparent;
            this.lblStart.Location = new System.Drawing.Point(23, 147);
            this.lblStart.Name = "lblStart";
            this.lblStart.Size = new System.Drawing.Size(0, 13);
            this.lblStart.TabIndex = 109;
            // 
            // lblEnd
            // 
            this.lblEnd.AutoSize = true;
            this.lblEnd.ForeColor = System.Drawing.Color.Transparent;
            this.lblEnd.Location = new System.Drawing.Point(23, 166);
            this.lblEnd.Name = "lblEnd";
            this.lblEnd.Size = new System.Drawing.Size(0, 13);
            this.lblEnd.TabIndex = 110;
            // 
            // lblMilli
            // 
            this.lblMilli.AutoSize = true;
            this.lblMilli.ForeColor = System.Drawing.Color.Transparent;
            this.lblMilli.Location = new System.Drawing.Point(23, 185);
            this.lblMilli.Name = "lblMilli";
            this.lblMilli.Size = new System.Drawing.Size(0, 13);
            this.lblMilli.TabIndex = 111;
            // 
            // pnlHTMLReport
            // 
            this.pnlHTMLReport.BackColor = System.Drawing.Color.White;
            this.pnlHTMLReport.Controls.Add(this.wbReport);
            this.pnlHTMLReport.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlHTMLReport.Location = new System.Drawing.Point(0, 306);
            this.pnlHTMLReport.Name = "pnlHTMLReport";
            this.pnlHTMLReport.Size = new System.Drawing.Size(830, 153);
            this.pnlHTMLReport.TabIndex = 112;
            this.pnlHTMLReport.Visible = false;
            // 
            // wbReport
            // 
            this.wbReport.ContextMenuStrip = this.mnuHTML;
            this.wbReport.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wbReport.IsWebBrowserContextMenuEnabled = false;
            this.wbReport.Location = new System.Drawing.Point(0, 0);
            this.wbReport.MinimumSize = new System.Drawing.Size(20, 20);
            this.wbReport.Name = "wbReport";
            this.wbReport.Size = new System.Drawing.Size(830, 153);
            this.wbReport.TabIndex = 0;
            this.wbReport.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.wbReport_Navigating);
            // 
            // mnuHTML
            // 
            this.mnuHTML.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1,
            this.openContainingFolderToolStripMenuItem1,
            this.saveAsToolStripMenuItem2,
            this.sendToPACSToolStripMenuItem2});
            this.mnuHTML.Name = "mnuTags";
            this.mnuHTML.Size = new System.Drawing.Size(247, 100);
            this.mnuHTML.Opened += new System.EventHandler(this.pnlECGAnnotations_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(246, 24);
            this.toolStripMenuItem1.Text = "Show header";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // openContainingFolderToolStripMenuItem1
            // 
            this.openContainingFolderToolStripMenuItem1.Name = "openContainingFolderToolStripMenuItem1";
            this.openContainingFolderToolStripMenuItem1.Size = new System.Drawing.Size(246, 24);
            this.openContainingFolderToolStripMenuItem1.Text = "Open Containing Folder";
            this.openContainingFolderToolStripMenuItem1.Click += new System.EventHandler(this.openFoldertoolStripMenuItem_Click);
            // 
            // saveAsToolStripMenuItem2
            // 
            this.saveAsToolStripMenuItem2.Name = "saveAsToolStripMenuItem2";
            this.saveAsToolStripMenuItem2.Size = new System.Drawing.Size(246, 24);
            this.saveAsToolStripMenuItem2.Text = "Save As";
            this.saveAsToolStripMenuItem2.Click += new System.EventHandler(this.saveASToolStripMenuItem_Click);
            // 
            // sendToPACSToolStripMenuItem2
            // 
            this.sendToPACSToolStripMenuItem2.Name = "sendToPACSToolStripMenuItem2";
            this.sendToPACSToolStripMenuItem2.Size = new System.Drawing.Size(246, 24);
            this.sendToPACSToolStripMenuItem2.Text = "Send to PACS";
            // 
            // pnlECGAnnotations
            // 
            this.pnlECGAnnotations.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlECGAnnotations.BackColor = System.Drawing.Color.White;
            this.pnlECGAnnotations.Controls.Add(this.lblDiagnostics);
            this.pnlECGAnnotations.Controls.Add(this.lblDiagnosticsCaption);
            this.pnlECGAnnotations.Controls.Add(this.lblECGData);
            this.pnlECGAnnotations.Controls.Add(this.lblECGDataCaption);
            this.pnlECGAnnotations.Controls.Add(this.lblECGZoom);
            this.pnlECGAnnotations.Location = new System.Drawing.Point(630, 0);
            this.pnlECGAnnotations.Margin = new System.Windows.Forms.Padding(0);
            this.pnlECGAnnotations.Name = "pnlECGAnnotations";
            this.pnlECGAnnotations.Size = new System.Drawing.Size(200, 490);
            this.pnlECGAnnotations.TabIndex = 113;
            this.pnlECGAnnotations.Visible = false;
            this.pnlECGAnnotations.Click += new System.EventHandler(this.pnlECGAnnotations_Click);
            // 
            // lblDiagnostics
            // 
            this.lblDiagnostics.BackColor = System.Drawing.Color.Transparent;
            this.lblDiagnostics.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDiagnostics.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDiagnostics.ForeColor = System.Drawing.Color.Black;
            this.lblDiagnostics.Location = new System.Drawing.Point(0, 191);
            this.lblDiagnostics.Name = "lblDiagnostics";
            this.lblDiagnostics.Padding = new System.Windows.Forms.Padding(5);
            this.lblDiagnostics.Size = new System.Drawing.Size(200, 299);
            this.lblDiagnostics.TabIndex = 3;
            this.lblDiagnostics.Click += new System.EventHandler(this.pnlECGAnnotations_Click);
            // 
            // lblDiagnosticsCaption
            // 
            this.lblDiagnosticsCaption.BackColor = System.Drawing.Color.Transparent;
            this.lblDiagnosticsCaption.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblDiagnosticsCaption.Font = new System.Drawing.Font("Courier New", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDiagnosticsCaption.ForeColor = System.Drawing.Color.Black;
            this.lblDiagnosticsCaption.Location = new System.Drawing.Point(0, 165);
            this.lblDiagnosticsCaption.Name = "lblDiagnosticsCaption";
            this.lblDiagnosticsCaption.Padding = new System.Windows.Forms.Padding(5);
            this.lblDiagnosticsCaption.Size = new System.Drawing.Size(200, 26);
            this.lblDiagnosticsCaption.TabIndex = 2;
            this.lblDiagnosticsCaption.Text = "Diagnostics";
            this.lblDiagnosticsCaption.Click += new System.EventHandler(this.pnlECGAnnotations_Click);
            // 
            // lblECGData
            // 
            this.lblECGData.BackColor = System.Drawing.Color.Transparent;
            this.lblECGData.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblECGData.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblECGData.ForeColor = System.Drawing.Color.Black;
            this.lblECGData.Location = new System.Drawing.Point(0, 78);
            this.lblECGData.Name = "lblECGData";
            this.lblECGData.Padding = new System.Windows.Forms.Padding(5);
            this.lblECGData.Size = new System.Drawing.Size(200, 87);
            this.lblECGData.TabIndex = 1;
            this.lblECGData.Click += new System.EventHandler(this.pnlECGAnnotations_Click);
            // 
            // lblECGDataCaption
            // 
            this.lblECGDataCaption.BackColor = System.Drawing.Color.Transparent;
            this.lblECGDataCaption.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblECGDataCaption.Font = new System.Drawing.Font("Courier New", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblECGDataCaption.ForeColor = System.Drawing.Color.Black;
            this.lblECGDataCaption.Location = new System.Drawing.Point(0, 52);
            this.lblECGDataCaption.Name = "lblECGDataCaption";
            this.lblECGDataCaption.Padding = new System.Windows.Forms.Padding(5);
            this.lblECGDataCaption.Size = new System.Drawing.Size(200, 26);
            this.lblECGDataCaption.TabIndex = 0;
            this.lblECGDataCaption.Text = "ECG data";
            this.lblECGDataCaption.Click += new System.EventHandler(this.pnlECGAnnotations_Click);
            // 
            // lblECGZoom
            // 
            this.lblECGZoom.BackColor = System.Drawing.Color.Transparent;
            this.lblECGZoom.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblECGZoom.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblECGZoom.ForeColor = System.Drawing.Color.Black;
            this.lblECGZoom.Location = new System.Drawing.Point(0, 0);
            this.lblECGZoom.Name = "lblECGZoom";
            this.lblECGZoom.Padding = new System.Windows.Forms.Padding(5);
            this.lblECGZoom.Size = new System.Drawing.Size(200, 52);
            this.lblECGZoom.TabIndex = 4;
            this.lblECGZoom.Text = "Zoom";
            this.lblECGZoom.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.lblECGZoom.Click += new System.EventHandler(this.pnlECGAnnotations_Click);
            // 
            // ImageView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.pnlECGAnnotations);
            this.Controls.Add(this.pnlHTMLReport);
            this.Controls.Add(this.lblMilli);
            this.Controls.Add(this.lblEnd);
            this.Controls.Add(this.lblStart);
            this.Controls.Add(this.lblTip);
            this.Controls.Add(this.pnlDICOMTags);
            this.Controls.Add(this.btnDummy);
            this.Name = "ImageView";
            this.Size = new System.Drawing.Size(830, 566);
            this.Load += new System.EventHandler(this.ImageView_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ImageView_KeyDown);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ImageView_MouseDown);
            this.Resize += new System.EventHandler(this.pbDICOMImage_Resize);
            this.Controls.SetChildIndex(this.pbDICOMImage, 0);
            this.Controls.SetChildIndex(this.btnDummy, 0);
            this.Controls.SetChildIndex(this.pnlDICOMTags, 0);
            this.Controls.SetChildIndex(this.lblTip, 0);
            this.Controls.SetChildIndex(this.lblStart, 0);
            this.Controls.SetChildIndex(this.lblEnd, 0);
            this.Controls.SetChildIndex(this.lblMilli, 0);
            this.Controls.SetChildIndex(this.pnlHTMLReport, 0);
            this.Controls.SetChildIndex(this.pnlECGAnnotations, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pbDICOMImage)).EndInit();
            this.pnlDICOMTags.ResumeLayout(false);
            this.pnlDICOMTags.PerformLayout();
            this.mnuTags.ResumeLayout(false);
            this.mnuTools.ResumeLayout(false);
            this.pnlHTMLReport.ResumeLayout(false);
            this.mnuHTML.ResumeLayout(false);
            this.pnlECGAnnotations.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolTip tt;
        private System.Windows.Forms.TextBox btnDummy;
        private System.Windows.Forms.Label lblTip;
        private System.Windows.Forms.Panel pnlDICOMTags;
        private System.Windows.Forms.Label lblDICOMTags;
        private System.Windows.Forms.SaveFileDialog sfd;
        private System.Windows.Forms.ContextMenuStrip mnuTools;
        private System.Windows.Forms.ToolStripMenuItem contrastToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem zoomToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem panToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mnuAnnotations;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem ZoomIntoolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ZoomOut2toolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem OneToOnetoolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem FitToScreentoolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem mnuReset;
        private System.Windows.Forms.ToolStripMenuItem mnuScroll;
        private System.Windows.Forms.TextBox txtSearch;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolStripMenuItem mnuCine;
        private System.Windows.Forms.Timer tmrCine;
        private System.Windows.Forms.Label lblStart;
        private System.Windows.Forms.Label lblEnd;
        private System.Windows.Forms.Label lblMilli;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem saveASToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sendToPACSToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showHeaderToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip mnuTags;
        private System.Windows.Forms.ToolStripMenuItem showImageToolStripMenuItem;
        private System.Windows.Forms.Panel pnlHTMLReport;
        private System.Windows.Forms.WebBrowser wbReport;
        private System.Windows.Forms.ContextMenuStrip mnuHTML;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.Panel pnlECGAnnotations;
        private System.Windows.Forms.Label lblECGDataCaption;
        private System.Windows.Forms.Label lblECGData;
        private System.Windows.Forms.Label lblDiagnostics;
        private System.Windows.Forms.Label lblDiagnosticsCaption;
        private System.Windows.Forms.Label lblECGZoom;
        private System.Windows.Forms.ToolStripMenuItem DistanceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openFoldertoolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openContainingFolderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem sendToPACSToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem openContainingFolderToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem sendToPACSToolStripMenuItem2;
        private System.Windows.Forms.TextBox txtSearchValue;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnClearNameFilter;
        private System.Windows.Forms.Button btnClearValueFilter;
        private TagViewer dicomTagsList;
        private System.Windows.Forms.Button btnSaveTags;
        private System.Windows.Forms.ToolStripMenuItem FlipRotatetoolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem flipHorizontallyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem flipVerticallyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rotate90DegToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rotate90DegToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem OpticalDensityToolStripMenuItem;
    }
}
