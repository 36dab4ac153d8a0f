namespace DICOMViewControlLibrary
{
    partial class ScaledImage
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
            this.pbDICOMImage = new System.Windows.Forms.PictureBox();
            this.tt = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pbDICOMImage)).BeginInit();
            this.SuspendLayout();
            // 
            // pbDICOMImage
            // 
            this.pbDICOMImage.BackColor = System.Drawing.Color.Black;
            this.pbDICOMImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pbDICOMImage.Location = new System.Drawing.Point(0, 0);
            this.pbDICOMImage.Margin = new System.Windows.Forms.Padding(0);
            this.pbDICOMImage.Name = "pbDICOMImage";
            this.pbDICOMImage.Size = new System.Drawing.Size(150, 150);
            this.pbDICOMImage.TabIndex = 105;
            this.pbDICOMImage.TabStop = false;
            this.pbDICOMImage.Click += new System.EventHandler(this.pbDICOMImage_Click);
            // 
            // tt
            // 
            this.tt.AutoPopDelay = 10000;
            this.tt.InitialDelay = 500;
            this.tt.ReshowDelay = 100;
            // 
            // ScaledImage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.pbDICOMImage);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ScaledImage";
            ((System.ComponentModel.ISupportInitialize)(this.pbDICOMImage)).EndInit();
            this.ResumeLayout(false);
        }

        protected System.Windows.Forms.PictureBox pbDICOMImage;
        private System.Windows.Forms.ToolTip tt;
    }
}
