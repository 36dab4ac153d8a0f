namespace DICOMViewControlLibrary
{
    partial class DICOMThumbnail
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblObjectInfo = new System.Windows.Forms.Label();
            this.mnuTools = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.sendToPACSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileLocationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tt = new System.Windows.Forms.ToolTip(this.components);
            this.sclThumb = new DICOMViewControlLibrary.ScaledImage();
            this.mnuTools.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblObjectInfo
            // 
            this.lblObjectInfo.AutoEllipsis = true;
            this.lblObjectInfo.ContextMenuStrip = this.mnuTools;
            this.lblObjectInfo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblObjectInfo.ForeColor = System.Drawing.Color.Black;
            this.lblObjectInfo.Location = new System.Drawing.Point(3, 121);
            this.lblObjectInfo.Margin = new System.Windows.Forms.Padding(0);
            this.lblObjectInfo.Name = "lblObjectInfo";
            this.lblObjectInfo.Size = new System.Drawing.Size(115, 14);
            this.lblObjectInfo.TabIndex = 1;
            this.lblObjectInfo.Click += new System.EventHandler(this.pbThumbImage_Click);
            // 
            // mnuTools
            // 
            this.mnuTools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sendToPACSToolStripMenuItem,
            this.openFileLocationToolStripMenuItem});
            this.mnuTools.Name = "mnuTools";
            this.mnuTools.Size = new System.Drawing.Size(203, 74);
            // 
            // sendToPACSToolStripMenuItem
            // 
            this.sendToPACSToolStripMenuItem.Name = "sendToPACSToolStripMenuItem";
            this.sendToPACSToolStripMenuItem.Size = new System.Drawing.Size(202, 24);
            this.sendToPACSToolStripMenuItem.Text = "Send to";
            // 
            // openFileLocationToolStripMenuItem
            // 
            this.openFileLocationToolStripMenuItem.Name = "openFileLocationToolStripMenuItem";
            this.openFileLocationToolStripMenuItem.Size = new System.Drawing.Size(202, 24);
            this.openFileLocationToolStripMenuItem.Text = "Open file location";
            this.openFileLocationToolStripMenuItem.Click += new System.EventHandler(this.openFileLocationToolStripMenuItem_Click);
            // 
            // tt
            // 
            this.tt.AutoPopDelay = 10000;
            this.tt.InitialDelay = 500;
            this.tt.ReshowDelay = 100;
            // 
            // sclThumb
            // 
            this.sclThumb.BackColor = System.Drawing.Color.Black;
            this.sclThumb.ContextMenuStrip = this.mnuTools;
            this.sclThumb.Cursor = System.Windows.Forms.Cursors.Hand;
            this.sclThumb.Location = new System.Drawing.Point(1, 1);
            this.sclThumb.Margin = new System.Windows.Forms.Padding(0);
            this.sclThumb.Name = "sclThumb";
            this.sclThumb.OnImageClick = null;
            this.sclThumb.Size = new System.Drawing.Size(118, 120);
            this.sclThumb.TabIndex = 2;
            // 
            // DICOMThumbnail
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ContextMenuStrip = this.mnuTools;
            this.Controls.Add(this.lblObjectInfo);
            this.Controls.Add(this.sclThumb);
            this.MaximumSize = new System.Drawing.Size(122, 140);
            this.Name = "DICOMThumbnail";
            this.Size = new System.Drawing.Size(120, 138);
            this.mnuTools.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lblObjectInfo;
        private System.Windows.Forms.ToolTip tt;
        private ScaledImage sclThumb;
        private System.Windows.Forms.ContextMenuStrip mnuTools;
        private System.Windows.Forms.ToolStripMenuItem sendToPACSToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openFileLocationToolStripMenuItem;
    }
}
