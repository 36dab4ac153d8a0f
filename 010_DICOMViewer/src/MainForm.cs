using System.Drawing;
using System.Windows.Forms;

namespace DICOMViewer
{
    public class MainForm : Form
    {
        private readonly string[] _Args;

        public MainForm(string[] args)
        {
            _Args = args;
            Text = "DICOM Viewer";
            ClientSize = new Size(1024, 700);
            StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
