namespace DICOMViewControlLibrary
{
    partial class TagViewer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TagViewer));
            this.tvMain = new System.Windows.Forms.TreeView();
            this.pnlAddTag = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.txtSearch = new System.Windows.Forms.TextBox();
            this.lblTagName = new System.Windows.Forms.Label();
            this.lblAddTag = new System.Windows.Forms.Label();
            this.hexTB = new DICOMViewControlLibrary.HexTextBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.imgs = new System.Windows.Forms.ImageList(this.components);
            this.lblTagEnum = new System.Windows.Forms.Label();
            this.tt = new System.Windows.Forms.ToolTip(this.components);
            this.cmSequences = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copySequenceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addTagWithinSequenceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteSequenceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmTag = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlAddTag.SuspendLayout();
            this.cmSequences.SuspendLayout();
            this.cmTag.SuspendLayout();
            this.SuspendLayout();
            // 
            // tvMain
            // 
            this.tvMain.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tvMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvMain.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.tvMain.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tvMain.Indent = 20;
            this.tvMain.ItemHeight = 22;
            this.tvMain.Location = new System.Drawing.Point(0, 41);
            this.tvMain.Margin = new System.Windows.Forms.Padding(0);
            this.tvMain.Name = "tvMain";
            this.tvMain.ShowLines = false;
            this.tvMain.Size = new System.Drawing.Size(841, 404);
            this.tvMain.TabIndex = 0;
            this.tvMain.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.tvMain_AfterExpand);
            this.tvMain.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.tvMain_AfterExpand);
            this.tvMain.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.tvMain_DrawNode);
            this.tvMain.NodeMouseHover += new System.Windows.Forms.TreeNodeMouseHoverEventHandler(this.tvMain_NodeMouseHover);
            this.tvMain.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvMain_NodeMouseDoubleClick);
            this.tvMain.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tvMain_KeyDown);
            this.tvMain.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvMain_MouseDown);
            // 
            // pnlAddTag
            // 
            this.pnlAddTag.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(59)))), ((int)(((byte)(95)))));
            this.pnlAddTag.Controls.Add(this.panel1);
            this.pnlAddTag.Controls.Add(this.txtSearch);
            this.pnlAddTag.Controls.Add(this.lblTagName);
            this.pnlAddTag.Controls.Add(this.lblAddTag);
            this.pnlAddTag.Controls.Add(this.hexTB);
            this.pnlAddTag.Controls.Add(this.btnAdd);
            this.pnlAddTag.Controls.Add(this.lblTagEnum);
            this.pnlAddTag.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlAddTag.Location = new System.Drawing.Point(0, 5);
            this.pnlAddTag.Name = "pnlAddTag";
            this.pnlAddTag.Size = new System.Drawing.Size(841, 36);
            this.pnlAddTag.TabIndex = 2;
            this.pnlAddTag.Click += new System.EventHandler(this.pnlAddTag_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 31);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(841, 5);
            this.panel1.TabIndex = 7;
            // 
            // txtSearch
            // 
            this.txtSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSearch.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.txtSearch.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.txtSearch.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtSearch.Location = new System.Drawing.Point(202, 5);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new System.Drawing.Size(441, 21);
            this.txtSearch.TabIndex = 3;
            this.tt.SetToolTip(this.txtSearch, "When you type valid tag name, its numerical representation will be shown on the " +
                    "right");
            this.txtSearch.Click += new System.EventHandler(this.pnlAddTag_Click);
            this.txtSearch.TextChanged += new System.EventHandler(this.txtSearch_TextChanged);
            // 
            // lblTagName
            // 
            this.lblTagName.BackColor = System.Drawing.Color.Transparent;
            this.lblTagName.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblTagName.ForeColor = System.Drawing.Color.White;
            this.lblTagName.Location = new System.Drawing.Point(145, 5);
            this.lblTagName.Name = "lblTagName";
            this.lblTagName.Size = new System.Drawing.Size(52, 22);
            this.lblTagName.TabIndex = 2;
            this.lblTagName.Text = "Name:";
            this.lblTagName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTagName.Click += new System.EventHandler(this.pnlAddTag_Click);
            // 
            // lblAddTag
            // 
            this.lblAddTag.BackColor = System.Drawing.Color.Transparent;
            this.lblAddTag.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblAddTag.ForeColor = System.Drawing.Color.White;
            this.lblAddTag.Location = new System.Drawing.Point(0, 8);
            this.lblAddTag.Name = "lblAddTag";
            this.lblAddTag.Size = new System.Drawing.Size(141, 16);
            this.lblAddTag.TabIndex = 1;
            this.lblAddTag.Text = "Search and add tag";
            this.lblAddTag.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblAddTag.Click += new System.EventHandler(this.pnlAddTag_Click);
            // 
            // hexTB
            // 
            this.hexTB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.hexTB.BackColor = System.Drawing.Color.White;
            this.hexTB.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.hexTB.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.hexTB.HexChangedHandler = null;
            this.hexTB.Location = new System.Drawing.Point(681, 5);
            this.hexTB.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.hexTB.Name = "hexTB";
            this.hexTB.Size = new System.Drawing.Size(92, 22);
            this.hexTB.TabIndex = 5;
            this.hexTB.TagValue = -1;
            this.hexTB.TextAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            this.tt.SetToolTip(this.hexTB, "When you type valid tag numerical values, its name will be shown on the left");
            this.hexTB.Click += new System.EventHandler(this.pnlAddTag_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAdd.BackColor = System.Drawing.Color.Transparent;
            this.btnAdd.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnAdd.Enabled = false;
            this.btnAdd.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(59)))), ((int)(((byte)(95)))));
            this.btnAdd.FlatAppearance.BorderSize = 0;
            this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAdd.Font = new System.Drawing.Font("Verdana", 11.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnAdd.ForeColor = System.Drawing.Color.White;
            this.btnAdd.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnAdd.ImageIndex = 1;
            this.btnAdd.ImageList = this.imgs;
            this.btnAdd.Location = new System.Drawing.Point(777, 4);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(65, 25);
            this.btnAdd.TabIndex = 6;
            this.btnAdd.Text = "Add";
            this.btnAdd.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnAdd.UseVisualStyleBackColor = false;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // imgs
            // 
            this.imgs.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgs.ImageStream")));
            this.imgs.TransparentColor = System.Drawing.Color.Transparent;
            this.imgs.Images.SetKeyName(0, "EchoOK.png");
            this.imgs.Images.SetKeyName(1, "EchoFailed.png");
            // 
            // lblTagEnum
            // 
            this.lblTagEnum.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTagEnum.BackColor = System.Drawing.Color.Transparent;
            this.lblTagEnum.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblTagEnum.ForeColor = System.Drawing.Color.White;
            this.lblTagEnum.Location = new System.Drawing.Point(649, 5);
            this.lblTagEnum.Name = "lblTagEnum";
            this.lblTagEnum.Size = new System.Drawing.Size(73, 22);
            this.lblTagEnum.TabIndex = 4;
            this.lblTagEnum.Text = "N#:";
            this.lblTagEnum.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTagEnum.Click += new System.EventHandler(this.pnlAddTag_Click);
            // 
            // cmSequences
            // 
            this.cmSequences.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copySequenceToolStripMenuItem,
            this.addTagWithinSequenceToolStripMenuItem,
            this.deleteSequenceToolStripMenuItem});
            this.cmSequences.Name = "cmSequences";
            this.cmSequences.Size = new System.Drawing.Size(253, 76);
            // 
            // copySequenceToolStripMenuItem
            // 
            this.copySequenceToolStripMenuItem.Name = "copySequenceToolStripMenuItem";
            this.copySequenceToolStripMenuItem.Size = new System.Drawing.Size(252, 24);
            this.copySequenceToolStripMenuItem.Text = "Copy sequence";
            this.copySequenceToolStripMenuItem.Click += new System.EventHandler(this.copySequenceToolStripMenuItem_Click);
            // 
            // addTagWithinSequenceToolStripMenuItem
            // 
            this.addTagWithinSequenceToolStripMenuItem.Name = "addTagWithinSequenceToolStripMenuItem";
            this.addTagWithinSequenceToolStripMenuItem.Size = new System.Drawing.Size(252, 24);
            this.addTagWithinSequenceToolStripMenuItem.Text = "Add tag within sequence";
            this.addTagWithinSequenceToolStripMenuItem.Click += new System.EventHandler(this.addTagWithinSequenceToolStripMenuItem_Click);
            // 
            // deleteSequenceToolStripMenuItem
            // 
            this.deleteSequenceToolStripMenuItem.Name = "deleteSequenceToolStripMenuItem";
            this.deleteSequenceToolStripMenuItem.Size = new System.Drawing.Size(252, 24);
            this.deleteSequenceToolStripMenuItem.Text = "Delete sequence";
            this.deleteSequenceToolStripMenuItem.Click += new System.EventHandler(this.deleteSequenceToolStripMenuItem_Click);
            // 
            // cmTag
            // 
            this.cmTag.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem3});
            this.cmTag.Name = "cmSequences";
            this.cmTag.Size = new System.Drawing.Size(150, 28);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(149, 24);
            this.toolStripMenuItem3.Text = "Delete tag";
            this.toolStripMenuItem3.Click += new System.EventHandler(this.toolStripMenuItem3_Click);
            // 
            // TagViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tvMain);
            this.Controls.Add(this.pnlAddTag);
            this.Name = "TagViewer";
            this.Padding = new System.Windows.Forms.Padding(0, 5, 5, 10);
            this.Size = new System.Drawing.Size(846, 455);
            this.Load += new System.EventHandler(this.TagViewer_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tvMain_KeyDown);
            this.pnlAddTag.ResumeLayout(false);
            this.pnlAddTag.PerformLayout();
            this.cmSequences.ResumeLayout(false);
            this.cmTag.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TreeView tvMain;
        private System.Windows.Forms.Panel pnlAddTag;
        private System.Windows.Forms.TextBox txtSearch;
        private System.Windows.Forms.Label lblTagName;
        private System.Windows.Forms.Label lblAddTag;
        private HexTextBox hexTB;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Label lblTagEnum;
        private System.Windows.Forms.ImageList imgs;
        private System.Windows.Forms.ToolTip tt;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ContextMenuStrip cmSequences;
        private System.Windows.Forms.ToolStripMenuItem copySequenceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addTagWithinSequenceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteSequenceToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip cmTag;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
    }
}
