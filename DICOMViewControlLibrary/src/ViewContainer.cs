using System;
using System.Windows.Forms;

namespace DICOMViewControlLibrary
{
    public delegate void LoadDroppedFiles(string[] Files, bool FirstFlag, bool SecondFlag, object State);

    /// <summary>
    /// The split-screen area of the main window: holds the ImageViews (split parts), of which the selected one is active.
    /// </summary>
    public class ViewContainer : UserControl
    {
        private bool _ContrastPanelVisible = false;
        public bool ContrastPanelVisible
        {
            get { return _ContrastPanelVisible; }
            set { _ContrastPanelVisible = value; }
        }

        /// <summary>
        /// Files dropped on the container are opened through the main window.
        /// </summary>
        public ViewContainer()
        {
            AllowDrop = true;
            DragEnter += (s, e) => e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            DragDrop += (s, e) => LoadFromDragDrop((string[])e.Data.GetData(DataFormats.FileDrop), false, false, null);
        }

        private LoadDroppedFiles _LoadFromDragDrop = null;
        public LoadDroppedFiles LoadFromDragDropHandler
        {
            get { return _LoadFromDragDrop; }
            set { _LoadFromDragDrop = value; }
        }

        /// <summary>
        /// Makes Part the active view and every other ImageView in the container inactive.
        /// </summary>
        public void SelectSplitPart(ImageView Part)
        {
            SetActive(this, Part);
        }

        /// <summary>
        /// Opens the files through the main window; the flags and State are passed on unchanged.
        /// </summary>
        public void LoadFromDragDrop(string[] Files, bool FirstFlag, bool SecondFlag, object State)
        {
            if (_LoadFromDragDrop != null)
                _LoadFromDragDrop(Files, FirstFlag, SecondFlag, State);
        }

        private static void SetActive(Control Parent, ImageView Part)
        {
            foreach (Control c in Parent.Controls)
            {
                if (c is ImageView)
                    (c as ImageView).IsActive = (c == Part);
                else
                    SetActive(c, Part);
            }
        }
    }
}
