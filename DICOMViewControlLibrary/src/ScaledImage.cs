/*
 * Displays one bitmap in a docked picture box, either rendered from a DICOM image file by an
 * ImageManipulator or supplied directly, and forwards picture clicks to the OnImageClick delegate.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DICOMViewControlLibrary
{
    public partial class ScaledImage : UserControl
    {
        private ImageClick _ImageClick = null;
        public ImageClick OnImageClick
        {
            get
            {
                return _ImageClick;
            }
            set
            {
                _ImageClick = value;
            }
        }

        private DICOMViewLibrary.ImageManipulator _ImageManipulator;
        public DICOMViewLibrary.ImageManipulator ImageManipulator
        {
            get
            {
                return _ImageManipulator;
            }
        }

        public ScaledImage()
        {
            InitializeComponent();
            // The manipulator is told whether this instance is an ImageView, so that type gets a
            // differently configured manipulator from the one a plain ScaledImage gets.
            _ImageManipulator = new DICOMViewLibrary.ImageManipulator(this is ImageView);
        }

        public void SetToolTipToControls(string TTText)
        {
            tt.SetToolTip(pbDICOMImage, TTText);  
        }

        /// <summary>
        /// Resets the manipulator's state as well as removing the shown bitmap; derived controls
        /// can override to clear more.
        /// </summary>
        public virtual void ClearImage()
        {
            ImageManipulator.InitImage();              
            pbDICOMImage.Image = null;
        }

        /// <summary>
        /// Draws into the bitmap already shown, or a new one the size of the picture box when none
        /// is shown. A full view, or an image without a cached FrameImage, is rendered through
        /// LoadDICOMFile at the box size. A thumbnail with a cached frame is drawn from memory and
        /// centred, and that CenterImage mode stays for later loads.
        /// </summary>
        public void ViewDICOMFile(DICOMViewerDAL.ImageFile imgInfo, int FrameNo, bool Thumbnail)
        {
            Bitmap bit = (Bitmap)pbDICOMImage.Image;

            if (bit == null)
            {
                bit = new Bitmap(pbDICOMImage.Width, pbDICOMImage.Height);
            }

            if (imgInfo.FrameImage == null || !Thumbnail)
            {                
                _ImageManipulator.LoadDICOMFile(imgInfo, FrameNo, pbDICOMImage.Width, pbDICOMImage.Height, Thumbnail, null, ref bit);
            }
            else
            {                
                DICOMViewLibrary.JPEGImage.DrawImageFromMemory(imgInfo, ref bit);
                pbDICOMImage.SizeMode = PictureBoxSizeMode.CenterImage;
            }

            pbDICOMImage.Image = bit;
            Refresh();
        }

        public void SetImage(Bitmap bit)
        {
            pbDICOMImage.Image = bit;
            Refresh();            
        }

        public bool IsImageLoaded()
        {
            return pbDICOMImage.Image != null;
        }

        /// <summary>
        /// Clicks are dropped while no delegate is set.
        /// </summary>
        private void pbDICOMImage_Click(object sender, EventArgs e)
        {
            if (_ImageClick != null)
            {
                _ImageClick(sender, e);
            }
        }

    }
}
