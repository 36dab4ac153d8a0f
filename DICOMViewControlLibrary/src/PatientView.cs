#region Usings

using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using DICOMViewerDAL;

#endregion

namespace DICOMViewControlLibrary
{
    /// <summary>
    /// UserControl used for showing the patient tree in the PatientConsole/DICOMViewer GUI
    /// </summary>
    public partial class PatientView : UserControl
    {
        #region Data Members

        //Handlers for outside functions
        public CheckForEditedTags dCheckForEditedTags = null;
        public RefreshMeasurements dRefreshMeasurements = null;//Reference to the PatientConsole.RefreshMeasurements function, to refresh the last measurements for each study
        public DeleteMeasurements dDeleteStudyMeasurements = null; //Handler for deleting the study measurements
        public RemoveMeasurementsFromMemory dRemoveMeasurementsFromMemory = null; //Handler for clearing the study measurements from memory (after the user selects a different study)
        public DisplayStudySeries dDisplayStudySeries = null;
        public CloseCurrentStudy dCloseCurrentStudy = null;
        public ExportStudy dExportStudy = null;
        public DICOMCommon.ImportFilesToLA dImportFileHandler = null;

        private DICOMCommon.OnFileSentEventHandler _OnFileSent;
        private DICOMCommon.OnStartFileSentHandler _OnStartFileSent;
        private DICOMCommon.OnCloseFileSentHandler _OnCloseFileSent;

        /// <summary>
        /// Event handler for FileSent event (used with the ProgressBar)
        /// </summary>
        public DICOMCommon.OnFileSentEventHandler OnFileSent
        {
            get { return _OnFileSent; }
            set { _OnFileSent = value; }
        }

        /// <summary>
        /// Event handler for StartFileSent event (used with the ProgressBar)
        /// </summary>
        public DICOMCommon.OnStartFileSentHandler OnStartFileSent
        {
            get { return _OnStartFileSent; }
            set { _OnStartFileSent = value; }
        }

        /// <summary>
        /// Event handler for CloseFileSent event (used with the ProgressBar)
        /// </summary>
        public DICOMCommon.OnCloseFileSentHandler OnCloseFileSent
        {
            get { return _OnCloseFileSent; }
            set { _OnCloseFileSent = value; }
        }

        //Default PACS to send to
        private int _DefaultServerIndex = 0;

        //Currently selected study and patient
        private string _CurrStudy;
        private string _CurrPatient;
        private string _CurrPatientID;

        //Used for SendToPACS functionality
        private DICOMCommon.Task _sendTask = null;
        private readonly object _sendLock = new object();

        public static bool _RequiredStudyLoaded = false;

        //Colors for selected rows
        private Color SelectedNodeBackColor = ColorTranslator.FromHtml("#62b6ff");
        private Color SelectedNodeForeColor = Color.FromArgb(9, 40, 68);
        private TreeNode _RightClickedNode = null;

        //Used for SendToPACS functionality
        private string _LocalAE;
        private List<DICOMCommon.ServerInfo> _Servers;
        private int _TimeOut;
        private string _PathToLogs;
        private bool _UseLocalArchive;
        private string _LocalArhiveFolder;
        private bool _UseUnicode = false;

        //States used in GUI interactions
        private DICOMViewerDAL.DICOMFilesCollection _fColl = null;
        private DICOMViewerDAL.ViewerInteractions _ViewerInteractions = null;

        //Study and server used by the current send
        Study st; DICOMCommon.ServerInfo serv;
        private DICOMCommon.DicomSecurity _DicomSecurity = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new instance of the PatientView class.
        /// </summary>
        public PatientView()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Function used to return the StudyInstanceUID for the currently selected study.
        /// </summary>
        /// <returns>The StudyInstanceUID for the currently selected study.</returns>
        public string GetCurrentStudy()
        {
            return _CurrStudy;
        }

        /// <summary>
        /// Function used to return the Name and Id for the currently selected patient.
        /// </summary>
        /// <returns>Name and Id for the currently selected patient.</returns>
        public string GetCurrentPatient()
        {
            return _CurrPatient;
        }

        /// <summary>
        /// Clears the TreeView.
        /// </summary>
        public void ClearAll()
        {
            tvPatients.Nodes.Clear();
            _RightClickedNode = null;
        }

        public string HasUnsavedMeasurements(DICOMViewerDAL.Study fromStudy, DICOMCommon.ServerInfo serv)
        {
            //Don't refresh when in editing mode, to prevent duplication of work
            if (DICOMCommon.GlobalObjects.ViewerOnly)
                return "None";

            List<DICOMViewerDAL.Study> StudiesToDisplay = new List<Study>();
            List<DICOMCommon.ServerInfo> sendTo = _Servers;

            if (fromStudy != null)
            {
                //Refresh the measurements for the current study
                if (dRefreshMeasurements != null)
                    dRefreshMeasurements(fromStudy);

                //First check if the selected row as any measurements tha need to be saved
                if (fromStudy.Measurements.Count > 0)
                {
                    StudiesToDisplay.Add(fromStudy);
                }

                sendTo = new List<DICOMCommon.ServerInfo>();
                sendTo.Add(serv);
            }
            else
            {
                //Iterate through all nodes and check if there are any unsaved measuremenets
                DICOMViewerDAL.Study st;
                TreeNode PatNode = null;
                for (int i = tvPatients.Nodes.Count - 1; i >= 0; i--)
                {
                    PatNode = tvPatients.Nodes[i];
                    if (PatNode.Tag != null && PatNode.Tag is DICOMViewerDAL.Patient)
                    {
                        TreeNode stNode = null;
                        for (int j = PatNode.Nodes.Count - 1; j >= 0; j--)
                        {
                            stNode = PatNode.Nodes[j];
                            if (stNode.Tag != null && stNode.Tag is DICOMViewerDAL.Study)
                            {
                                st = stNode.Tag as DICOMViewerDAL.Study;

                                //Refresh the measurements for the current study
                                if (dRefreshMeasurements != null)
                                    dRefreshMeasurements(st);

                                //First check if the selected row as any measurements tha need to be saved
                                if (st.Measurements.Count > 0 || st.EditedFiles.Count > 0)
                                {
                                    StudiesToDisplay.Add(st);
                                }
                            }
                        }
                    }
                }
            }

            if (StudiesToDisplay.Count > 0)
            {
                //If there are some measurements, create a form so that the user can select which ones need to be saved to a file
                StudiesSaveForm saveForm = new StudiesSaveForm(StudiesToDisplay, _UseLocalArchive, _Servers, _DefaultServerIndex, _LocalAE, _TimeOut, dImportFileHandler, fromStudy != null, _LocalArhiveFolder, _DicomSecurity, _UseUnicode);
                saveForm.ShowDialog();
                return saveForm.SavedGSPSPath; //Easierway to check if the result is true or false...
            }
            else
                return "None";
        }

        /// <summary>
        /// Prompts the user if there are any measurements to be saved, before removing the current study from memory.
        /// </summary>
        public void OnCloseCurrentStudy()
        {           
                if (!DICOMCommon.GlobalObjects.ViewerOnly)//Don't refresh when in editing mode, to prevent duplication of work
                {
                    if (tvPatients.SelectedNode.Tag != null && tvPatients.SelectedNode.Tag is DICOMViewerDAL.Study)
                    {
                        Study st = tvPatients.SelectedNode.Tag as DICOMViewerDAL.Study;

                        //Refresh the measurements for the current study
                        if (dRefreshMeasurements != null)
                            dRefreshMeasurements(st);

                        //First check if the selected row as any measurements tha need to be saved
                        if (st.Measurements.Count > 0 || st.EditedFiles.Count > 0)
                        {
                            List<Study> StudiesToDisplay = new List<Study>();
                            StudiesToDisplay.Add(st);

                            //If there are some measurements, create a form so that the user can select which ones need to be saved to a file
                            StudiesSaveForm saveForm = new StudiesSaveForm(StudiesToDisplay, _UseLocalArchive, _Servers, _DefaultServerIndex, _LocalAE, _TimeOut, dImportFileHandler, false, _LocalArhiveFolder, _DicomSecurity, _UseUnicode);
                            saveForm.ShowDialog();
                        }

                        //Disable the current studies measurements
                        if (dRemoveMeasurementsFromMemory != null)
                            dRemoveMeasurementsFromMemory(st);
                    }
                }

            ResetAllNodesLayout(true);
            _CurrStudy = "";

            tvPatients.SelectedNode = null;
        }

        /// <summary>
        /// Reloads the PatientView with all studies included in stToOpen collection.
        /// </summary>
        /// <param name="stToOpen">Collection with studies that need to be added.</param>
        public void ReloadAllCollection(List<Study> stToOpen)
        {
            _CurrStudy = "";
            _CurrPatient = "";
            _CurrPatientID = "";

            Study s = null;
            for (int i = 0; i < stToOpen.Count; i++)
            {
                s = stToOpen[i];
                s.IsLocalArchivePath = s.StudySource == DICOMViewerDAL.StudySources.LocalArchive;

                if (s.StudySource != DICOMViewerDAL.StudySources.LocalArchive && _LocalArhiveFolder != "")
                {
                    if (s.SourceFolder.Contains(_LocalArhiveFolder))
                    {
                        string relativePath = s.SourceFolder.Replace(_LocalArhiveFolder, "");
                        int indx = relativePath.IndexOf("\\");
                        if (indx == 0)
                        {
                            relativePath = relativePath.Substring(1);
                            indx = relativePath.IndexOf("\\");
                            if (indx == 0)
                                relativePath = relativePath.Substring(1);
                        }
                        //The study is situated inside the local archive folder
                        s.IsLocalArchivePath = !relativePath.Contains("\\");
                    }
                }

                //Needs to be set to false before loading a new study!
                _RequiredStudyLoaded = false;

                //Check if the patient of the current study already has a patient node!
                TreeNode patNode = null, stNode = null, testNode = null;
                DICOMViewerDAL.Patient ptInfo;
                for (int j = 0; j < tvPatients.Nodes.Count; j++)
                {
                    testNode = tvPatients.Nodes[j];
                    if (testNode.Tag != null && testNode.Tag is DICOMViewerDAL.Patient)
                    {
                        ptInfo = testNode.Tag as DICOMViewerDAL.Patient;
                        if (ptInfo.EqualTo( s.PatientInfo))
                        {
                            patNode = testNode;
                            break;
                        }
                    }
                }

                //if the patientNode is new, create the parent and add the child
                if ( patNode == null)
                {
                    patNode = new TreeNode(s.PatientInfo.GetDisplayText());
                    patNode.Tag = s.PatientInfo;
                    DoUiStuff(() => tvPatients.Nodes.Add(patNode));
                }
                else //Otherwise, check if this study already exists; if it exists, delete it; resave it at the same location (just update it)
                {
                    if (patNode.Nodes.Count > 0)
                    {
                        bool bFound = false;
                        Study st; TreeNode NodeToUpdate = null;
                        foreach (TreeNode n in patNode.Nodes)
                        {
                            if (n.Tag != null && n.Tag is DICOMViewerDAL.Study)
                            {
                                st = n.Tag as DICOMViewerDAL.Study;
                                if (st.EqualTo( s))
                                {
                                    NodeToUpdate = n;
                                    bFound = true;
                                    break;
                                }
                            }
                        }

                        //Replace
                        if (bFound)
                        {
                            DoUiStuff(() =>
                            {
                                patNode.Nodes.Remove(NodeToUpdate);
                            });
                        }
                    }
                }

                if (stNode == null)
                {
                    stNode = new TreeNode(s.GetDisplayText());
                    stNode.Tag = s;
                    stNode.ContextMenuStrip = mnuTools;
                    DoUiStuff(() =>
                    {
                        patNode.Nodes.Add(stNode);
                    });
                }
            }

        }

        void DoUiStuff(Action a)
        {
            try
            {
                if (this.InvokeRequired)
                    this.Invoke(new MethodInvoker(a));
                else
                    a();
            }
            catch (Exception) { }//It's on a thread!
        }

        /// <summary>
        /// Creates global oberserver for current event (AddInactiveFile, AddFirstImage, SelectStudy)
        /// </summary>
        public void CreateObserver(DICOMViewerDAL.DICOMFilesCollection fColl)
        {
            _fColl = fColl;
            _ViewerInteractions = new DICOMViewerDAL.ViewerInteractions();
            _ViewerInteractions.AddInactiveFileHandler = AddInactiveFile;
            _ViewerInteractions.AddFirstImageHandler = AddFirstImage;
            _ViewerInteractions.SelectStudyHandler = SelectStudyInTree;
            _fColl.ViewerInteractionsHandler.RegisterObserver(_ViewerInteractions);
        }

        private void AddFirstImage(DICOMViewerDAL.ViewerInfo info)
        {
            TreeNode stNode = null;//stNode will be null or will be the node for the AddStudyNodeFromViewerInfo
            bool bFound = false;
            TreeNode PatNode = null;
            for (int i = tvPatients.Nodes.Count - 1; i >= 0; i--)
            {
                PatNode = tvPatients.Nodes[i];
                if (PatNode.Tag != null && PatNode.Tag is DICOMViewerDAL.Patient)
                {
                    if ((PatNode.Tag as DICOMViewerDAL.Patient).PatientID == info.PatientID)
                    {
                        bFound = true;

                        //Check if the current study already exists - just show it as selected; otherwise, create a new one
                        //Check if the study is already existing
                        TreeNode sst = null;
                        for (int j = PatNode.Nodes.Count - 1; j >= 0; j--)
                        {
                            sst = PatNode.Nodes[j];
                            if ((sst.Tag as DICOMViewerDAL.Study).StudyInstanceUID == info.StudyInstanceUID)
                            {
                                stNode = sst;
                                break;
                            }
                        }

                        DoUiStuff(() =>
                        {
                            if (stNode == null)
                            {
                                stNode = AddStudyNodeFromViewerInfo(info, PatNode);
                            }
                            else
                            {
                                tvPatients.SelectedNode = null;
                                _CurrStudy = "";
                            }
                            tvPatients.SelectedNode = stNode;
                        });

                        break;
                    }
                }
            }

            //If no patient node was found, add a patient (and study) node
            if (!bFound)
            {
                DoUiStuff(() =>
                {
                    stNode = AddPatientNodeFromViewerInfo(info);
                    tvPatients.SelectedNode = stNode;
                });
            }
        }

        private void SelectStudyInTree(DICOMViewerDAL.ViewerInfo info)
        {
            //Pretent that something from the viewer was selected            
            if (dDisplayStudySeries != null)
            {
                DICOMViewerDAL.Study study = info.AdditionalInfo as DICOMViewerDAL.Study;
                dDisplayStudySeries(study, _PathToLogs, true);
                _CurrStudy = study.StudyInstanceUID;
                _CurrPatient = study.PatientInfo.PatientName + (study.PatientInfo.PatientID != "" ? " | ID: " + study.PatientInfo.PatientID : "");
                _CurrPatientID = study.PatientInfo.PatientID;
            }
        }

        private void AddInactiveFile(DICOMViewerDAL.ViewerInfo info)
        {
            bool bFound = false;
            TreeNode PatNode = null;
            for (int i = tvPatients.Nodes.Count - 1; i >= 0; i--)
            {
                PatNode = tvPatients.Nodes[i];
                if (PatNode.Tag != null && PatNode.Tag is DICOMViewerDAL.Patient)
                {
                    if ((PatNode.Tag as DICOMViewerDAL.Patient).PatientID == info.PatientID)
                    {
                        bFound = true;

                        //Check if the current study already exists - just show it as selected; otherwise, create a new one
                        //Check if the study is already existing
                        bool bStudyFound = false;
                        TreeNode sst = null;
                        for (int j = PatNode.Nodes.Count - 1; j >= 0; j--)
                        {
                            sst = PatNode.Nodes[j];
                            if ((sst.Tag as DICOMViewerDAL.Study).StudyInstanceUID == info.StudyInstanceUID)
                            {
                                bStudyFound = true;
                                break;
                            }
                        }

                        if (!bStudyFound)
                        {
                            DoUiStuff(() =>
                            {
                                AddStudyNodeFromViewerInfo(info, PatNode);
                            });
                        }

                        break;
                    }
                }
            }

            //If no patient node was found, add a patient and study node
            if (!bFound)
            {
                DoUiStuff(() =>
                {
                    AddPatientNodeFromViewerInfo(info);
                });
            }
        }

        private TreeNode AddStudyNodeFromViewerInfo(DICOMViewerDAL.ViewerInfo info, TreeNode PatNode)
        {
            TreeNode stNode = new TreeNode(info.StudyDisplayString);
            stNode.Tag = info.AdditionalInfo as DICOMViewerDAL.Study;
            stNode.ContextMenuStrip = mnuTools;
            PatNode.Nodes.Add(stNode);

            return stNode;
        }

        private TreeNode AddPatientNodeFromViewerInfo(DICOMViewerDAL.ViewerInfo info)
        {
            //Create Patient Node
            TreeNode ptNode = new TreeNode(info.PatientDisplayString);
            ptNode.Tag = (info.AdditionalInfo as DICOMViewerDAL.Study).PatientInfo;
            TreeNode stNode = new TreeNode(info.StudyDisplayString);
            stNode.Tag = info.AdditionalInfo as DICOMViewerDAL.Study;
            stNode.ContextMenuStrip = mnuTools;
            ptNode.Nodes.Add(stNode);
            tvPatients.Nodes.Add(ptNode);
            ptNode.Expand();

            return stNode;
        }

        #endregion Public Functions

        #region Private Functions

        /// <summary>
        /// Resets the colors of all nodes in the tree
        /// </summary>
        /// <param name="OnDelete">If true, the current study is removed first</param>
        private void ResetAllNodesLayout(bool OnDelete)
        {            
            if (OnDelete)
                DeleteStudy(_CurrPatientID, _CurrStudy);

            TreeNode PatNode = null;          
            for (int i = tvPatients.Nodes.Count - 1; i >= 0; i--)
            {
                PatNode = tvPatients.Nodes[i];
                PatNode.BackColor = SelectedNodeForeColor;
                TreeNode stNode = null;
                for (int j = PatNode.Nodes.Count - 1; j >= 0; j--)
                {
                    stNode = PatNode.Nodes[j];
                    stNode.BackColor = SelectedNodeForeColor;
                    stNode.ForeColor = Color.White;
                }
            }
        }

        private void DeleteStudy(string PatId, string stText)
        {
            bool found = false; TreeNode stNode;
            for (int i = tvPatients.Nodes.Count - 1; i >= 0; i--)
            {
                TreeNode testNode;
                testNode = tvPatients.Nodes[i];
                testNode.BackColor = SelectedNodeForeColor;

                for (int j = testNode.Nodes.Count - 1; j >= 0; j--)
                {
                    stNode = testNode.Nodes[j];

                    string id = (stNode.Tag as DICOMViewerDAL.Study).StudyInstanceUID;
                    if (id == stText)
                    {
                        testNode.Nodes.Remove(stNode);
                        _fColl.RemoveStudy(id);
                        found = true;
                        if (dCloseCurrentStudy != null)
                            dCloseCurrentStudy((stNode.Tag as DICOMViewerDAL.Study).PatientInfo.PatientID, id, false);
                        break;
                    }

                }

                if (found)
                    break;
            }

            //Refresh the view: remove all patients that don't contain any studies (the PatientOnlyNode)
            for (int i = tvPatients.Nodes.Count - 1; i >= 0; i--)
            {
                stNode = tvPatients.Nodes[i];
                if (stNode.Nodes.Count == 0)
                {
                    tvPatients.Nodes[i].Remove();
                    return;
                }
            }
        }
        #endregion

        #region GUI Activity

        private void tvPatients_AfterSelect(object sender, TreeViewEventArgs e)
        {
            bool bNotValidSelection=false;
            if (e.Node.Tag is DICOMViewerDAL.Study)//File was clicked
            {
                if (_CurrStudy != (e.Node.Tag as Study).StudyInstanceUID)
                {
                    ResetAllNodesLayout(false);
                    e.Node.BackColor = SelectedNodeBackColor;
                    e.Node.ForeColor = SelectedNodeForeColor;
                    DICOMViewerDAL.Study st = e.Node.Tag as DICOMViewerDAL.Study;
                    DICOMViewerDAL.ViewerInfo info = new DICOMViewerDAL.ViewerInfo(st.PatientInfo.PatientID, st.PatientInfo.GetDisplayText(),                                                                          
                                                                          st.StudyInstanceUID, st.GetDisplayText(),
                                                                          "", "", false, "", "", "");
                    info.AdditionalInfo = st;
                    _fColl.ViewerInteractionsHandler.NotifyObservers(info, DICOMViewerDAL.ViewerAction.SelectStudyInTreeView);
                }
                else
                {
                    bNotValidSelection = true;
                }
            }
            else
            {
                //Check for null requests
                if (e.Action == TreeViewAction.ByMouse)
                {
                    if (e.Node.Tag is DICOMViewerDAL.Patient &&
                        e.Node.Nodes.Count > 0)
                    {
                        if (_CurrStudy != (e.Node.Nodes[0].Tag as Study).StudyInstanceUID)
                        {
                            tvPatients.SelectedNode = e.Node.Nodes[0];
                        }
                        else
                        {
                            bNotValidSelection = true;
                        }
                    }
                }
                else
                {
                    bNotValidSelection = true;
                }
            }

            if (bNotValidSelection)
            {
                if (tvPatients.SelectedNode.Tag is Study)
                {
                    tvPatients.SelectedNode.BackColor = SelectedNodeBackColor;
                    tvPatients.SelectedNode.ForeColor = SelectedNodeForeColor;
                }
                else
                {
                    tvPatients.SelectedNode.BackColor = SelectedNodeForeColor;
                }
            }

            tvPatients.Update();
        }

        private void sendToPACSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_sendTask != null)
            {
                //Don't send if the method is busy sending files
                MessageForm m = new MessageForm("Another send is in progress", MessageType.Error, MessageButtons.OK, "");
                m.ShowDialog();
                return;
            }

            st = _RightClickedNode.Tag as Study;
            serv = (sender as ToolStripMenuItem).Tag as DICOMCommon.ServerInfo;            

            //Make sure that the all the viewer file tags are up to date - don't ask the user if the tags were edited, just save the file
            if (dCheckForEditedTags != null)
                dCheckForEditedTags();

            //Check for unsaved measurements
            string retSt = HasUnsavedMeasurements(st, serv);
            if (retSt != "None")
            {
                //Delete them (we don't want to send any measurements)
                if (retSt != "Discarded")
                {
                    if (dDeleteStudyMeasurements != null)//update in program
                    {
                        dDeleteStudyMeasurements(st);
                        st.Measurements.Clear();
                    }
                }

                if (File.Exists(retSt))
                {
                    List<HistoryItem> hItems = new List<HistoryItem>();
                    _fColl.LoadFiles(true, new string[] { retSt }, ref hItems);
                    st.LoadMyPresentations(_fColl.DICOMPresentationModules);
                    _CurrStudy = "";
                    List<Study> stToOpen = new List<Study>();
                    stToOpen.Add(st);
                    ReloadAllCollection(stToOpen);
                }
                return;
            }

            _sendTask = null;
            lock (_sendLock) _sendTask = DICOMCommon.Task.Factory.StartNewBackgroud(() => RunSend());            
        }


        private void RunSend()
        {
            List<DICOMViewerDAL.ImageFile> files = st.GetImages();
            string[] fileNames = new string[files.Count];
            for (int i = 0; i < files.Count; i++) fileNames[i] = files[i].FilePath;

            if (_OnStartFileSent != null)
                _OnStartFileSent(fileNames.Length);

            bool res = false;
            string exceptionMessage = "";
            try
            {
                res = DICOMCommon.PACSInteraction.SendToPACS(fileNames, _LocalAE, serv.TargetAE, serv.TargetHostName, serv.TargetPort, _TimeOut, serv.UseTLS, _DicomSecurity, _PathToLogs, OnFileSent);
            }
            catch (Exception exc)
            {
                exceptionMessage = exc.Message;
            }

            lock (_sendLock) _sendTask = null;

            if (_OnCloseFileSent != null)
                _OnCloseFileSent(res, exceptionMessage);
        }

        private void tvPatients_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (e.Node.Tag is DICOMViewerDAL.Study)
                {
                    _RightClickedNode = e.Node;
                }
                else
                {
                    _RightClickedNode = null;
                }
            }

        }

        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {

            Study st = _RightClickedNode.Tag as Study;
            if (_CurrStudy == st.StudyInstanceUID)
            {
                if (dCloseCurrentStudy != null)
                    dCloseCurrentStudy(st.PatientInfo.PatientID, st.StudyInstanceUID, true);
            }
            else
                DeleteStudy(st.PatientInfo.PatientID, st.StudyInstanceUID);
        }                
        private void exportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Study st = _RightClickedNode.Tag as Study;
            string stPath = Path.Combine(_LocalArhiveFolder, st.StudyInstanceUID);
            if (Directory.Exists(stPath))
            {
                if (dExportStudy != null)
                    dExportStudy(stPath);
            }
            else
            {
                MessageForm mf = new MessageForm("Selected study is not stored in Local Archive!",MessageType.Error, MessageButtons.OK, "");
                mf.ShowDialog();
            }
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Sets the parameters needed for executing the SendToPACS function
        /// </summary>
        /// <param name="pTimeOut">Timeout used when sending</param>
        /// <param name="pPathToLogs">The folder used for the log files</param>
        public void SetPACSParameters(string pLocalAE, List<DICOMCommon.ServerInfo> pServers, int DefaultServerIndex, int pTimeOut, string pPathToLogs, bool pUseLocalArchive, string pLocalArhiveFolder, bool useUnicode)
        {
            _LocalAE = pLocalAE;
            _Servers = pServers;
            _DefaultServerIndex = DefaultServerIndex;
            _TimeOut = pTimeOut;
            _PathToLogs = pPathToLogs;
            _UseLocalArchive = pUseLocalArchive;
            _LocalArhiveFolder = pLocalArhiveFolder;

            _UseUnicode = useUnicode;

            if (!DICOMCommon.GlobalObjects.ViewerOnly)
            {
                exportToolStripMenuItem.Visible = pUseLocalArchive;
                CommonGUIFunctions.AddServersToContextMenu(sendToPACSToolStripMenuItem, _Servers, sendToPACSToolStripMenuItem_Click);
            }
            else
            {
                exportToolStripMenuItem.Visible = false;
                sendToPACSToolStripMenuItem.Visible = false;
            }
        } 

        public void SelectPatientAndStudyRowsInTree(DICOMViewerDAL.Study StudyInfo)
        {
            if (StudyInfo != null)
            {
                tvPatients.AfterSelect -= tvPatients_AfterSelect;
                //try to locate the correct patient using the ID (since the order of the nodes can change)

                TreeNode testNode, stNode;
                for (int i = tvPatients.Nodes.Count - 1; i >= 0; i--)
                {
                    testNode = tvPatients.Nodes[i];
                    if (testNode.Tag is Patient)
                    {
                        if ((testNode.Tag as Patient).PatientID == StudyInfo.PatientInfo.PatientID)
                        {
                            for (int j = testNode.Nodes.Count - 1; j >= 0; j--)
                            {
                                stNode = testNode.Nodes[j];
                                if (stNode.Tag is Study)
                                {
                                    if ((stNode.Tag as Study).StudyInstanceUID == StudyInfo.StudyInstanceUID)
                                    {
                                        //Only the last Study node is selected
                                        ResetAllNodesLayout(false);
                                        stNode.BackColor = SelectedNodeBackColor;
                                        stNode.ForeColor = SelectedNodeForeColor;
                                        tvPatients.SelectedNode = stNode;
                                        break;
                                    }
                                }
                            }

                            break; //Just to optimize a little bit
                        }
                    }
                }
                tvPatients.AfterSelect += tvPatients_AfterSelect;
            }
            else
            {
                ResetAllNodesLayout(false);
                tvPatients.SelectedNode = null;
                _CurrStudy = "";
            }
        }

        #endregion Public Functions
    }
}
