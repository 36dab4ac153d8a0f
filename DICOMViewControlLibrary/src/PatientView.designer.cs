namespace DICOMViewControlLibrary
{
    partial class PatientView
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tvPatients = new System.Windows.Forms.TreeView();
            this.mnuTools = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendToPACSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fbd = new System.Windows.Forms.FolderBrowserDialog();
            this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTools.SuspendLayout();
            this.SuspendLayout();
            // 
            // tvPatients
            // 
            this.tvPatients.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(9)))), ((int)(((byte)(40)))), ((int)(((byte)(68)))));
            this.tvPatients.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tvPatients.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvPatients.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tvPatients.ForeColor = System.Drawing.Color.White;
            this.tvPatients.LineColor = System.Drawing.Color.White;
            this.tvPatients.Location = new System.Drawing.Point(0, 0);
            this.tvPatients.Name = "tvPatients";
            this.tvPatients.Size = new System.Drawing.Size(612, 245);
            this.tvPatients.TabIndex = 0;
            this.tvPatients.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvPatients_AfterSelect);
            this.tvPatients.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvPatients_NodeMouseClick);
            // 
            // mnuTools
            // 
            this.mnuTools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.closeToolStripMenuItem,
            this.sendToPACSToolStripMenuItem,
            this.exportToolStripMenuItem});
            this.mnuTools.Name = "mnuTools";
            this.mnuTools.Size = new System.Drawing.Size(160, 98);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(159, 24);
            this.closeToolStripMenuItem.Text = "Close study";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
            // 
            // sendToPACSToolStripMenuItem
            // 
            this.sendToPACSToolStripMenuItem.Name = "sendToPACSToolStripMenuItem";
            this.sendToPACSToolStripMenuItem.Size = new System.Drawing.Size(159, 24);
            this.sendToPACSToolStripMenuItem.Text = "Send to";
            // 
            // exportToolStripMenuItem
            // 
            this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            this.exportToolStripMenuItem.Size = new System.Drawing.Size(159, 24);
            this.exportToolStripMenuItem.Text = "Export";
            this.exportToolStripMenuItem.Click += new System.EventHandler(this.exportToolStripMenuItem_Click);
            // 
            // PatientView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(9)))), ((int)(((byte)(40)))), ((int)(((byte)(68)))));
            this.Controls.Add(this.tvPatients);
            this.Name = "PatientView";
            this.Size = new System.Drawing.Size(612, 245);
            this.mnuTools.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TreeView tvPatients;
        private System.Windows.Forms.ContextMenuStrip mnuTools;
        private System.Windows.Forms.ToolStripMenuItem sendToPACSToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        private System.Windows.Forms.FolderBrowserDialog fbd;
        private System.Windows.Forms.ToolStripMenuItem exportToolStripMenuItem;
    }
}
