using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DICOMCommon;
using DICOMViewerDAL;

namespace DICOMViewControlLibrary
{
    /// <summary>
    /// Lists the studies that hold unsaved measurements or edited files so the user can select which ones to save.
    /// Save writes the measurements of each selected study as a presentation state (GSPS) file next to the study;
    /// SavedGSPSPath is then the last file written, otherwise "Discarded". Its edited files are saved as well, with the
    /// key object that rejects their originals: into the local archive, whose index is then rebuilt, when the program
    /// keeps one, otherwise next to the study; then they are sent to the default server, if there is one.
    /// </summary>
    public class StudiesSaveForm : Form
    {
        private List<Study> _Studies;
        private bool _UseUnicode;
        private bool _UseLocalArchive;
        private string _LocalArchiveFolder;
        private ImportFilesToLA _ImportHandler;
        private List<ServerInfo> _Servers;
        private int _DefaultServerIndex;
        private string _LocalAE;
        private int _TimeOut;
        private DicomSecurity _DicomSecurity;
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
            _UseLocalArchive = UseLocalArchive;
            _LocalArchiveFolder = LocalArchiveFolder;
            _ImportHandler = ImportHandler;
            _Servers = Servers;
            _DefaultServerIndex = DefaultServerIndex;
            _LocalAE = LocalAE;
            _TimeOut = TimeOut;
            _DicomSecurity = DS;

            Text = "Unsaved measurements";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            Size = new Size(520, 300);

            Label lblInfo = new Label();
            lblInfo.Text = SingleStudy ? "The study has measurements or edited files that are not saved. Save them?" : "Select the studies whose measurements and edited files are to be saved:";
            lblInfo.Dock = DockStyle.Top;
            lblInfo.Height = 36;

            lstStudies = new CheckedListBox();
            lstStudies.Dock = DockStyle.Fill;
            lstStudies.CheckOnClick = true;
            foreach (Study st in _Studies)
            {
                string text = st.PatientInfo.GetDisplayText() + " - " + st.GetDisplayText() + " (" + st.Measurements.Count + " measurements, " + st.EditedFiles.Count + " edited files)";
                lstStudies.Items.Add(text, st.Measurements.Count > 0 || st.EditedFiles.Count > 0);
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
                    if (lstStudies.GetItemChecked(i) && _Studies[i].EditedFiles.Count > 0)
                    {
                        SaveEditedFiles(_Studies[i]);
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

        private void SaveEditedFiles(Study st)
        {
            // The archive keeps a study's series in folders of its own, as the study's folder inside it does.
            string folder = _UseLocalArchive ? Path.Combine(_LocalArchiveFolder, st.StudyInstanceUID) : st.SourceFolder;
            Directory.CreateDirectory(folder);
            string[] before = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
            IOCMHandler.SaveIOCMObjects(st.EditedFiles, folder, _UseLocalArchive || st.IsLocalArchivePath);
            string[] saved = Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Except(before).ToArray();

            if (_UseLocalArchive && _ImportHandler != null)
                _ImportHandler(_LocalArchiveFolder, false, null, true);
            if (_DefaultServerIndex >= 0 && _DefaultServerIndex < _Servers.Count)
            {
                ServerInfo serv = _Servers[_DefaultServerIndex];
                if (!PACSInteraction.SendToPACS(saved, _LocalAE, serv.TargetAE, serv.TargetHostName, serv.TargetPort, _TimeOut, serv.UseTLS, _DicomSecurity, GlobalObjects.PathToLogs, null))
                    throw new ApplicationException("The edited files were saved but not sent to " + serv.TargetAE);
            }
        }
    }
}
