/*
 * A WinForms control that shows the tags of a DICOM file in a grid bound to a DataTable owned by a
 * TagsListHandler, and lets the user filter, edit, add, delete, duplicate and save them.
 * LoadTemplate has the handler fill the table, builds a RowFilter from the name and value texts,
 * rebinds the grid and sets up its columns. An edit runs from CellBeginEdit, which stores the cell
 * text in OldValue, to CellEndEdit, which puts back changes to protected rows and checks other
 * values through a COM DCXELM element. _Edited records unsaved changes: add, edit and delete set
 * it, and a load from a path or a successful save clears it. Key presses and context-menu actions
 * are passed to delegates set by the host, and each call is skipped when its delegate is null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using DICOMCommon;
using DICOMViewerDAL;
using minoVel;

namespace DICOMViewControlLibrary
{
    public class DICOMTagsList : UserControl
    {
        //************************************************************************************
        public bool Edited { get { return _Edited; } set { _Edited = value; } }
        public ToggleTags ToggleTagsHandler { get { return _ToggleTags; } set { _ToggleTags = value; } }
        public ScrollImageThumbnail ScrollImageThumbnailHandler { get { return _ScrollImageThumbnailHandler; } set { _ScrollImageThumbnailHandler = value; } }
        public AddTagEnabled AddTagEnabledHandler { get { return _AddTagEnabled; } set { _AddTagEnabled = value; } }
        public AddTag AddTagHandler { get { return _AddTag; } set { _AddTag = value; } }
        // ************************************************************************************
        TagsListHandler _TagsListHandler;
        /// <summary>
        /// Returns the handler's live table, not a copy taken at load time.
        /// </summary>
        public DataTable MyTags { get { return _TagsListHandler.TagsTable; } }
        string _NameFilterText, _ValueFilterText;
        bool _currentUseUnicode = false;
        bool _Edited = false;
        ToggleTags _ToggleTags = null;
        ScrollImageThumbnail _ScrollImageThumbnailHandler = null;
        AddTagEnabled _AddTagEnabled = null;
        AddTag _AddTag = null;
        bool _ForViewer = false;
        /// <summary>
        /// Written by dgvTagList_CellBeginEdit and compared in dgv_CellEndEdit to tell whether a
        /// cell really changed.
        /// </summary>
        string OldValue;//used to get old value

        #region PublicMethods

        //Unselect all rows in the datagrid
        public void UnselectTags()
        {
            // Guards against clearing selection on an empty or unbound grid.
            if (dgvTagList.Rows.Count > 0)
            {
                dgvTagList.ClearSelection();
                dgvTagList.CurrentCell = null;
            }
        }

        //Saves any changes made to the tags
        public void SaveChanges(string pathToSave, bool UseUncode)
        {
            // Any save error is shown in a message box by DICOMObjectSaveTags rather than thrown
            // to the caller.
            DICOMObjectSaveTags(pathToSave, UseUncode);
        }
        

        public void ResetToEmptyDICOM(string PathToOriginal)
        {
            // The handler resets its data first, then the reload below passes no filters,
            // non-viewer mode, no meta and no Unicode.
            _TagsListHandler.ResetToEmptyDICOM(PathToOriginal);
            LoadTemplate(PathToOriginal, false, "", "", false, false);
        }
        

        //Loads the tags from the DICOM image file
        //(The path to the DICOM file is in PathToOriginal)
        //IsForViewer - tells if we are loading the tags for the DICOMViewer app. (The meta group is only showns in this app)
        //NameFilterText - filters the tag name by the text specified
        //ValueFilterText - filters the tag value by the text specified
        //ShowMeta - is need to show the meta group or not
        //UseUnicode - Is need to use the unicode to show strings or not
        public void LoadTemplate(string PathToOriginal, bool IsForViewer, string NameFilterText, string ValueFilterText, bool ShowMeta, bool UseUnicode, bool ShowMessage = true)
        {
            _currentUseUnicode = UseUnicode;
            _ForViewer = IsForViewer;

            _ValueFilterText = ValueFilterText;
            _NameFilterText = NameFilterText;

            
            // CellEndEdit is detached while the grid is rebound and attached again at the end.
            // Because InitializeComponent already attached it, this pairing keeps exactly one
            // subscription.
            dgvTagList.CellEndEdit -= new DataGridViewCellEventHandler(dgv_CellEndEdit);
            dgvTagList.DataSource = null;
            this.Refresh();

            // An empty path skips the handler and only refilters and rebinds the current table.
            // AddTag relies on this after adding a row.
            if (PathToOriginal != "")
            {
                _Edited = false;
                _TagsListHandler.LoadTemplate(PathToOriginal, IsForViewer, ShowMeta, UseUnicode, ShowMessage);
            }
            
            
            if (NameFilterText != "" || ValueFilterText != "")
            {
                DataView dataView = _TagsListHandler.TagsTable.DefaultView;
                string filterExpression = "";
                if (NameFilterText != "")
                {
                    string escapedName = EscapeLikeValue(NameFilterText);
                    // Rows are kept when either the tag name or the parent name matches. For
                    // example, "a*b" is escaped to "a[*]b", which gives "(([Tag name] LIKE
                    // '*a[*]b*') OR ([ParentName] LIKE '*a[*]b*'))".
                    filterExpression = "(([Tag name] LIKE '*" + escapedName + "*') OR ([ParentName] LIKE '*" + escapedName + "*'))";
                }
                if (ValueFilterText != "")
                {
                    if (filterExpression != "")
                    {
                        // When both filters are given, a row must match both.
                        filterExpression += " AND ";
                    }
                    filterExpression += "([Value] LIKE '*" + EscapeLikeValue(ValueFilterText) + "*')";
                }
                dataView.RowFilter = filterExpression;
                // Binding the table makes the grid show its DefaultView, so the RowFilter just set
                // decides which rows appear.
                dgvTagList.DataSource = _TagsListHandler.TagsTable;
                
            }
            else
            {
                // With no filter text and no path, any filter left on the shared view from an
                // earlier call is removed.
                if (PathToOriginal == "")
                    _TagsListHandler.TagsTable.DefaultView.RowFilter = "";
                dgvTagList.DataSource = _TagsListHandler.TagsTable;
            }

        
            // These lookups by name require the table to have the columns "Tag name", "Value",
            // "RowIndex", "ParentName" and "MetaInfo". A missing one makes the indexer return null
            // and the next call throw.
            dgvTagList.Columns["Tag name"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dgvTagList.Columns["Value"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            foreach (DataGridViewColumn column in dgvTagList.Columns)
            {
                // Clicking a header does not re-sort rows; AddTag and the delete and copy handlers
                // find rows through the hidden RowIndex column instead.
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
            }

            //Make some columns visible or not
            dgvTagList.Columns["RowIndex"].Visible = false;
            dgvTagList.Columns["ParentName"].Visible = false;

            // The meta-information flag column is shown only in viewer mode.
            dgvTagList.Columns["MetaInfo"].Visible = IsForViewer;
            

            dgvTagList.ClearSelection();
            dgvTagList.CellEndEdit += new DataGridViewCellEventHandler(dgv_CellEndEdit);
        }

        //Escapes a text so it is matched literally inside a LIKE filter expression
        static string EscapeLikeValue(string value)
        {
            // A null input yields an empty string. For example, "O'Brien [x]" becomes "O''Brien
            // [[]x[]]": wildcards and brackets are wrapped in brackets, and quotes are doubled so
            // the quoted literal stays intact.
            if (value == null)
                return "";
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '*' || c == '%' || c == '[' || c == ']')
                    sb.Append('[').Append(c).Append(']');
                else if (c == '\'')
                    sb.Append("''");
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }



        //Clears all tags from the control
        public void ClearList()
        {
            // Only unbinds the grid; the handler's table and _Edited are left as they are.
            dgvTagList.DataSource = null;
        }
        

        //Permanently saves the changes by overwriting the image file
        public void DICOMObjectSaveTags(string FileName, bool UseUncode)
        {
            try
            {
                // If saving throws, _Edited stays true, so the changes still count as unsaved.
                _TagsListHandler.DICOMObjectSaveTags(FileName, UseUncode);
                _Edited = false;
            }
            catch (Exception exp)
            { MessageForm MF = new MessageForm(exp.Message, MessageType.Error, MessageButtons.OK); MF.ShowDialog(); }

        }

        //Adds a new tag to the image (not permanently, must be saved pressing Save Changes)
        //Only the tags included in the Dictionary files can be added
        public bool AddTag(int TagEnum)
        {
            // No Value column means no table has been bound yet.
            if (dgvTagList.Columns["Value"] == null)
            {
                MessageForm MF = new MessageForm("DICOM object was not loaded yet!", MessageType.Error, MessageButtons.OK);
                MF.ShowDialog();
                return false;
            }

            _Edited = true;
            int parentSequence = -1, newTagRowIndex;

            // The parent is chosen as follows. A selected SQ row receives the new tag. A selected
            // row whose name contains ">" is nested, so the handler looks up its enclosing
            // sequence. Anything else, including no selection, gives -1, which means top level.
            if (dgvTagList.SelectedRows != null && dgvTagList.SelectedCells.Count > 0)
            {
                DataRowView drvSelected = dgvTagList.Rows[dgvTagList.SelectedCells[0].RowIndex].DataBoundItem as DataRowView;
                int selectedRowIndex = Convert.ToInt32(drvSelected["RowIndex"]);
                if (drvSelected["VR"].ToString() == "SQ")
                {//This is a folder
                    parentSequence = selectedRowIndex;
                }
                else
                {
                    if (drvSelected["Tag name"].ToString().Contains(">"))
                    {
                        parentSequence = _TagsListHandler.FindParentSequenceRowIndex(selectedRowIndex);
                    }
                }
            }

            newTagRowIndex = _TagsListHandler.AddTag(TagEnum, parentSequence);

            // With an active filter, the grid is rebound so the new row is filtered like the rest.
            // ShowMeta is ignored here because the empty path skips the handler.
            if (_NameFilterText != "" || _ValueFilterText != "")
                LoadTemplate("", _ForViewer, _NameFilterText, _ValueFilterText, true, _currentUseUnicode);

            // Grid positions differ from table RowIndex values under a filter, so the new row is
            // found by scanning the hidden RowIndex cells. It then opens its Value cell for
            // editing. If the filter hides the new row, no edit starts.
            for (int j = 0; j < dgvTagList.Rows.Count; j++)
                if (Convert.ToInt32(dgvTagList.Rows[j].Cells["RowIndex"].Value) == newTagRowIndex)
                {
                    dgvTagList.Focus();
                    dgvTagList.ClearSelection();
                    dgvTagList.CurrentCell = dgvTagList.Rows[j].Cells[dgvTagList.Columns["Value"].Index];
                    dgvTagList.CurrentCell.ReadOnly = false;
                    dgvTagList.BeginEdit(true);
                }

            return true;

        }

        //PROPERTIES

        //Sets/Gets if the control allows editing the tags or not
        public bool ReadOnly
        {
            get { return _TagsListHandler.ReadOnly; }
            set
            {
                // The column checks cover the time before any table is bound. The Delete button
                // column is hidden while the control is read-only.
                _TagsListHandler.ReadOnly = value;
                if (dgvTagList.Columns["Value"] != null)
                    dgvTagList.Columns["Value"].ReadOnly = value;
                if (dgvTagList.Columns["clmDelete"] != null)
                    dgvTagList.Columns["clmDelete"].Visible = !value;
            }
        }
             
        #endregion


        public DICOMTagsList()
        {
            InitializeComponent();

            // Created after InitializeComponent and used by every public method, so none of them
            // may run before construction completes.
            _TagsListHandler = new TagsListHandler();
        }

        #region Component Designer generated code
        //Required by the Windows Form Designer
        private System.ComponentModel.IContainer components = null;

        private DataGridView dgvTagList;
        private DataGridViewButtonColumn clmDelete;
        private ContextMenuStrip cmSequences;
        private ToolStripMenuItem copySequenceToolStripMenuItem;
        private ToolStripMenuItem addTagWithinSequenceToolStripMenuItem;

        void dgvTagList_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                // Captures the text before editing so CellEndEdit can detect no-op edits and
                // restore protected values.
                OldValue = dgvTagList.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
            }
        }

        void dgv_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                // An unchanged value leaves _Edited and the element untouched.
                if (OldValue == dgvTagList.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString())
                    return;
                

                string tagName = dgvTagList.Rows[e.RowIndex].Cells["Tag name"].Value.ToString().ToUpper();
                bool isMetaInfo = Convert.ToBoolean(dgvTagList.Rows[e.RowIndex].Cells["MetaInfo"].Value);

                // Meta rows and these four UIDs cannot be changed: the old text is written back.
                // The name is upper-cased first, so "SOPInstanceUID" also matches.
                if (isMetaInfo || tagName == "SOPINSTANCEUID" || tagName == "SOPCLASSUID" || tagName == "STUDYINSTANCEUID" || tagName == "SERIESINSTANCEUID")
                {
                    dgvTagList.Rows[e.RowIndex].Cells["Value"].Value = OldValue;
                    return;
                }

                _Edited = true;
                DCXELM dicomElem = new DCXELMClass();
                try
                {
                    string tempTag = dgvTagList.Rows[e.RowIndex].Cells["Tag enum"].Value.ToString();

                    // The enum text of a nested tag holds ancestors before the last ">"; only the
                    // final group is kept. For example, "(0010,0020)" becomes "00100020", which
                    // parses as hex 0x00100020.
                    int i = tempTag.LastIndexOf(">");
                    if (i >= 0)
                    {
                        tempTag = tempTag.Substring(i + 1).Trim();
                    }
                    tempTag = tempTag.Replace("(", "").Replace(",", "").Replace(")", "");
                    int tagInt = Convert.ToInt32(tempTag, 16);
                    dicomElem.Init(tagInt);
                    // The VR enum name with its prefix removed is compared to "SQ". A sequence row
                    // has its value cleared instead of being set.
                    if (dicomElem.ValueRepresentation.ToString().Replace("VR_CODE_", "") != "SQ")
                    {
                        // The element is given the new text so its encoded Length can be read
                        // back. Length is a read-only column, so it is unlocked only while that
                        // cell is written. Errors thrown here are shown in a message box.
                        DCXFunctions.SetElementStringValue(dicomElem, _currentUseUnicode, dgvTagList.Rows[e.RowIndex].Cells["Value"].Value.ToString());
                        (dgvTagList.DataSource as DataTable).Columns["Length"].ReadOnly = false;
                        dgvTagList.Rows[e.RowIndex].Cells["Length"].Value = dicomElem.Length.ToString();
                        (dgvTagList.DataSource as DataTable).Columns["Length"].ReadOnly = true;
                    }
                    else
                        dgvTagList.Rows[e.RowIndex].Cells["Value"].Value = "";
                }
                catch (Exception exp)
                {
                    MessageForm mf = new MessageForm(exp.Message, MessageType.Error, MessageButtons.OK);
                    mf.ShowDialog();
                }
                finally
                {
                    // The COM element is released in every case, even after an error.
                    if (dicomElem != null) if (Marshal.IsComObject(dicomElem)) Marshal.ReleaseComObject(dicomElem);
                }
            }
        }

        void dgv_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                if (dgvTagList.Columns[e.ColumnIndex].Name == "clmDelete")
                {

                    // The tag is deleted by its table RowIndex, not by grid position, then the
                    // grid is rebound so it shows the changed table.
                    _TagsListHandler.DeleteTag(Convert.ToInt32(dgvTagList.Rows[e.RowIndex].Cells["RowIndex"].Value), true);
                    dgvTagList.DataSource = _TagsListHandler.TagsTable;
                    _Edited = true;
                }

            }
        }

        void dgv_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+H asks the host to toggle the tag view. Left and Right ask it to scroll
            // thumbnails backward (false) or forward (true).
            if (e.Control && e.KeyCode == Keys.H)
            {
                if (_ToggleTags != null) _ToggleTags();
            }
            else if (e.KeyCode == Keys.Left)
            {
                if (_ScrollImageThumbnailHandler != null) _ScrollImageThumbnailHandler(false);
            }
            else if (e.KeyCode == Keys.Right)
            {
                if (_ScrollImageThumbnailHandler != null) _ScrollImageThumbnailHandler(true);
            }
        }

        private void dgvTagList_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                DataGridView.HitTestInfo hti = dgvTagList.HitTest(e.X, e.Y);
                // Right-clicks on headers or empty space do nothing.
                if (hti.RowIndex < 0) return;
                if (hti.RowIndex >= 0 && hti.ColumnIndex >= 0)
                {
                    // The context menu opens only for sequence rows. Its add-tag item is shown or
                    // hidden by the host's delegate; with no delegate, the item keeps its last
                    // visibility.
                    if ((string)dgvTagList.Rows[hti.RowIndex].Cells["VR"].Value == "SQ") //Tag Name
                    {
                        if (_AddTagEnabled != null)
                        {
                            addTagWithinSequenceToolStripMenuItem.Visible = _AddTagEnabled();
                        }
                        // Making the clicked row current selects it (full-row mode), so the menu
                        // actions and AddTag's parent lookup act on this sequence.
                        dgvTagList.CurrentCell = dgvTagList.Rows[hti.RowIndex].Cells[hti.ColumnIndex];
                        cmSequences.Show(dgvTagList, e.X, e.Y);
                    }
                }
            }
        }

        void addTagWithinSequenceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_AddTag != null)
            { 
            // The host decides how to add the tag; the sequence row was made current before the
            // menu opened.
            _AddTag();
            }

        }

        void copySequenceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Duplicates the sequence of the first selected cell's row, found by its table
            // RowIndex; this throws if nothing is selected.
            _TagsListHandler.DuplicateSequence(Convert.ToInt32((dgvTagList.Rows[dgvTagList.SelectedCells[0].RowIndex].DataBoundItem as DataRowView)["RowIndex"]));
            dgvTagList.Update();
        }

        private void dgvTagList_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A header click clears selection, so a later AddTag puts its tag at top level.
            if (e.RowIndex == -1)
            {
                dgvTagList.ClearSelection();
                dgvTagList.CurrentCell = null;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here. The handler and its table are not.
            if (disposing && (components  != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the grid, the Delete button column and the sequence context menu, and wires every
        /// grid and menu handler, including the CellEndEdit that LoadTemplate detaches and
        /// re-attaches.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            this.dgvTagList = new System.Windows.Forms.DataGridView();
            this.clmDelete = new System.Windows.Forms.DataGridViewButtonColumn();
            this.cmSequences = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copySequenceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addTagWithinSequenceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.dgvTagList)).BeginInit();
            this.cmSequences.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvTagList
            // 
            this.dgvTagList.AllowUserToAddRows = false;
            this.dgvTagList.AllowUserToDeleteRows = false;
            this.dgvTagList.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.WhiteSmoke;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(16)))), ((int)(((byte)(83)))), ((int)(((byte)(136)))));
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.White;
            this.dgvTagList.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvTagList.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dgvTagList.BackgroundColor = System.Drawing.Color.White;
            this.dgvTagList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(59)))), ((int)(((byte)(95)))));
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvTagList.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dgvTagList.ColumnHeadersHeight = 25;
            this.dgvTagList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.clmDelete});
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(16)))), ((int)(((byte)(83)))), ((int)(((byte)(136)))));
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.Color.White;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvTagList.DefaultCellStyle = dataGridViewCellStyle3;
            this.dgvTagList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvTagList.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvTagList.EnableHeadersVisualStyles = false;
            this.dgvTagList.Location = new System.Drawing.Point(0, 0);
            this.dgvTagList.MultiSelect = false;
            this.dgvTagList.Name = "dgvTagList";
            this.dgvTagList.RowHeadersVisible = false;
            this.dgvTagList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvTagList.Size = new System.Drawing.Size(660, 253);
            this.dgvTagList.TabIndex = 1;
            this.dgvTagList.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvTagList_CellClick);
            this.dgvTagList.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellContentClick);
            this.dgvTagList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgv_KeyDown);
            this.dgvTagList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dgvTagList_MouseDown);
            this.dgvTagList.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dgvTagList_CellBeginEdit);
            this.dgvTagList.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellEndEdit);
            // 
            // clmDelete
            // 
            this.clmDelete.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.clmDelete.FillWeight = 131.9797F;
            this.clmDelete.HeaderText = "";
            this.clmDelete.Name = "clmDelete";
            this.clmDelete.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.clmDelete.Text = "X";
            this.clmDelete.UseColumnTextForButtonValue = true;
            this.clmDelete.Width = 20;
            // 
            // cmSequences
            // 
            this.cmSequences.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copySequenceToolStripMenuItem,
            this.addTagWithinSequenceToolStripMenuItem});
            this.cmSequences.Name = "cmSequences";
            this.cmSequences.Size = new System.Drawing.Size(253, 52);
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
            // DICOMTagsList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgvTagList);
            this.Name = "DICOMTagsList";
            this.Size = new System.Drawing.Size(660, 253);
            ((System.ComponentModel.ISupportInitialize)(this.dgvTagList)).EndInit();
            this.cmSequences.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
