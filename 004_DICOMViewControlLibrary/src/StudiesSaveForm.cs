using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DICOMCommon;
using DICOMViewerDAL;

namespace DICOMViewControlLibrary
{
    /// <summary>
    /// Lists the studies that hold unsaved measurements or edited files so the user can select which ones to save.
    /// Save writes the measurements of each selected study as a presentation state (GSPS) file next to the study;
    /// SavedGSPSPath is then the last file written, otherwise "Discarded".
    /// </summary>
    public class StudiesSaveForm : Form
    {
        private List<Study> _Studies;
        private bool _UseUnicode;
        private CheckedListBox lstStudies;

        private string _SavedGSPSPath = "Discarded";
        public string SavedGSPSPath
        {
            get { return _SavedGSPSPath; }
        }

        public StudiesSaveForm(List<Study> Studies, bool UseLocalArchive, List<ServerInfo> Servers, int DefaultServerIndex, string LocalAE, int TimeOut,
            ImportFilesToLA ImportHandler, bool SingleStudy, string LocalArchiveFolder, DicomSecurity DS, bool UseUnicode)
        {
            _Studies = Studies;
            _UseUnicode = UseUnicode;

            Text = "Unsaved measurements";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            Size = new Size(520, 300);

            Label lblInfo = new Label();
            lblInfo.Text = SingleStudy ? "The study has measurements that are not saved. Save them as a presentation state?" : "Select the studies whose measurements are to be saved as presentation states:";
            lblInfo.Dock = DockStyle.Top;
            lblInfo.Height = 36;

            lstStudies = new CheckedListBox();
            lstStudies.Dock = DockStyle.Fill;
            lstStudies.CheckOnClick = true;
            foreach (Study st in _Studies)
            {
                string text = st.PatientInfo.GetDisplayText() + " - " + st.GetDisplayText() + " (" + st.Measurements.Count + " measurements, " + st.EditedFiles.Count + " edited files)";
                lstStudies.Items.Add(text, st.Measurements.Count > 0);
            }

            Button btnSave = new Button();
            btnSave.Text = "Save";
            btnSave.Dock = DockStyle.Right;
            btnSave.Click += btnSave_Click;
            Button btnDiscard = new Button();
            btnDiscard.Text = "Don't save";
            btnDiscard.Dock = DockStyle.Right;
            btnDiscard.DialogResult = DialogResult.Cancel;
            CancelButton = btnDiscard;

            Panel pnlButtons = new Panel();
            pnlButtons.Height = 30;
            pnlButtons.Dock = DockStyle.Bottom;
            pnlButtons.Controls.Add(btnSave);
            pnlButtons.Controls.Add(btnDiscard);

            Controls.Add(lstStudies);
            Controls.Add(lblInfo);
            Controls.Add(pnlButtons);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                for (int i = 0; i < _Studies.Count; i++)
                {
                    if (lstStudies.GetItemChecked(i) && _Studies[i].Measurements.Count > 0)
                    {
                        _SavedGSPSPath = _Studies[i].SaveMeasurementsAsPresentationModule("", true, _UseUnicode);
                    }
                }
                DialogResult = DialogResult.OK;
            }
            catch (Exception exc)
            {
                MessageForm mf = new MessageForm(exc.Message, MessageType.Error, MessageButtons.OK, "");
                mf.ShowDialog();
            }
        }
    }
}
