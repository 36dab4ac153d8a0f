/*
 * Shows a DICOM structure, held as an XmlDocument loaded through DICOMStructure, as an owner-drawn
 * tree of fixed-width text rows, and lets the user search for, add, copy, edit and delete tags
 * when the control is not read-only. LoadTemplate loads the document and builds either the nested
 * tree (AddNode) or a flat filtered list (BuildSearchTree). Both build row text with BuildNodeText
 * and store the source XmlNode in each TreeNode.Tag, which every edit handler reads back. Edits
 * change _doc in place and set _Edited, and SaveChanges writes _doc back to the last loaded path.
 * The search panel keeps the tag name box and the hex box in step, in both directions.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;
using Microsoft.Win32;
// DICOM
using DICOMCommon;
using DICOMViewerDAL;

namespace DICOMViewControlLibrary
{		
	public partial class TagViewer : UserControl
	{
		#region Members
        /// <summary>
        /// Called with no arguments on Ctrl+H; nothing happens while it is null.
        /// </summary>
        private ToggleTags _ToggleTags = null;
        public ToggleTags ToggleTagsHandler
        {
            get { return _ToggleTags; }
            set { _ToggleTags = value; }
        }

        /// <summary>
        /// Called from the Left and Right arrow keys with false and true respectively; nothing
        /// happens while it is null.
        /// </summary>
        private ScrollImageThumbnail _ScrollImageThumbnailHandler = null;
        public ScrollImageThumbnail ScrollImageThumbnailHandler
        {
            get { return _ScrollImageThumbnailHandler; }
            set { _ScrollImageThumbnailHandler = value; }
        }
        
        /// <summary>
        /// Font and pen for owner drawing. tagFont is used for row text in place of the tree's own
        /// font.
        /// </summary>
        private Font tagFont = new Font("Courier New", 10, FontStyle.Regular);
        private Pen tagPen = new Pen(Color.Black);
        private bool _ReadOnly = true;

        private BeforeTagAdding _BeforeTagAdding = null;
        /// <summary>
        /// Setting this also shows or hides the add-tag panel, so read-only mode removes the search
        /// and add controls as well as blocking context menus and double-click editing.
        /// </summary>
        public bool ReadOnly
        {
            get { return _ReadOnly; }
            set 
            {
                _ReadOnly = value;
                pnlAddTag.Visible = !value;
            }

        }

        public BeforeTagAdding BeforeTagAddingHandler
        {
            get { return _BeforeTagAdding; }
            set { _BeforeTagAdding = value; }
        }

        /// <summary>
        /// Loaded structure; every TreeNode.Tag points into this document, so edits made through
        /// the tree change it directly. ClearList sets it to null.
        /// </summary>
        private XmlDocument _doc = null;

		/// <summary>
		/// Empty until the first load. LoadTemplate compares against it to decide whether to
		/// reload, and SaveChanges writes to it.
		/// </summary>
		private string CurrentPath = "";
		
		/// <summary>
		/// Stored trimmed and upper-cased so that LoadTemplate can compare incoming filters and
		/// BuildSearchTree can match case-insensitively.
		/// </summary>
		private string CurrentNameFilter = "";
		private string CurrentValueFilter = "";

        /// <summary>
        /// Separate from the designer's tt, which serves the search panel. This one shows the full
        /// text of truncated rows and is driven by timer.
        /// </summary>
        private ToolTip toolTip = new ToolTip();
        private TreeNode toolTipNode;
        private Timer timer = new Timer();

        /// <summary>
        /// The timer's Interval doubles as its phase flag: InitialToolTipDelay means waiting to
        /// show, MaxToolTipDisplayTime means the tip is showing and the next tick hides it. The two
        /// values must stay different.
        /// </summary>
        private const int InitialToolTipDelay = 1000;
        private const int MaxToolTipDisplayTime = 4000;
        #endregion Members

        #region Constructor
        public TagViewer()
        {
            // Set before InitializeComponent to reduce flicker when the owner-drawn rows are
            // redrawn.
            DoubleBuffered = true;
            InitializeComponent();
            toolTip.BackColor = Color.LightYellow;
            timer.Tick += new EventHandler(timer_Tick);
        }
        #endregion Constructor

        #region Private methods

        /// <summary>
        /// Paints a row in layers: a yellow band 1200 px wide when selected, a silver band for the
        /// header row (the only row whose text holds "Tag enum"), the text, and then five bordered
        /// boxes at x offsets 0, 100, 450, 1040 and 1120. The boxes act as column frames around the
        /// space-padded text from BuildNodeText.
        /// </summary>
        private void tvMain_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {    
            if (e.Node.IsSelected)
            {
                Rectangle rectNode = new Rectangle(e.Bounds.Left, e.Bounds.Top, 1200, e.Bounds.Height);
                e.Graphics.FillRectangle(Brushes.Yellow, rectNode);
            }
            if (e.Node.Text.Contains("Tag enum")) e.Graphics.FillRectangle(Brushes.Silver, new Rectangle(e.Bounds.Left, e.Bounds.Top, 1200, e.Bounds.Height));

            e.Graphics.DrawString(e.Node.Text, tagFont, Brushes.Black, new Rectangle(e.Bounds.Left + 1, e.Bounds.Top + 2, 1210, e.Bounds.Height - 4));

            e.Graphics.DrawRectangle(tagPen, new Rectangle(e.Bounds.Left, e.Bounds.Top, 100, e.Bounds.Height));
            e.Graphics.DrawRectangle(tagPen, new Rectangle(e.Bounds.Left + 100, e.Bounds.Top, 350, e.Bounds.Height));
            e.Graphics.DrawRectangle(tagPen, new Rectangle(e.Bounds.Left + 450, e.Bounds.Top, 590, e.Bounds.Height));
            e.Graphics.DrawRectangle(tagPen, new Rectangle(e.Bounds.Left + 1040, e.Bounds.Top, 80, e.Bounds.Height));
            e.Graphics.DrawRectangle(tagPen, new Rectangle(e.Bounds.Left + 1120, e.Bounds.Top, 80, e.Bounds.Height));

        }

        /// <summary>
        /// Tells the hosting view first, then selects the row under the cursor. A left click
        /// selects only when it lands on the node bounds. A right click on an editable data row
        /// always selects and may open a menu.
        /// </summary>
        private void tvMain_MouseDown(object sender, MouseEventArgs e)
        {
            this.SelectMe();
            // Locate and select node under mouse
            TreeNode node = tvMain.GetNodeAt(e.X, e.Y);
            if (node != null && node.Bounds.Contains(e.X, e.Y))
            {
                tvMain.SelectedNode = node;
            }

            // The header row has no Tag, so it never gets a menu.
            if (!_ReadOnly && e.Button == MouseButtons.Right && node != null && node.Tag != null)
            {
                XmlNode curNode = node.Tag as XmlNode;
                tvMain.SelectedNode = node;
               
                ContextMenuStrip cm = null;
                // PixelData gets no menu. "Item" elements are plain tags and get the delete-only
                // menu. Any other element is treated as a sequence.
                if (DICOMStructure.GetAttributeText(curNode, "TagName") != "PixelData")
                {
                    if (curNode.Name == "Item")
                    {
                            cm = cmTag;
                    }
                    else
                    {
                        // The menu text chosen here decides, in
                        // addTagWithinSequenceToolStripMenuItem_Click, whether to add into one
                        // item or into all items. Both places rely on the word "ALL".
                        addTagWithinSequenceToolStripMenuItem.Text = DICOMStructure.GetAttributeText(curNode, "IsSequenceItem") == "true" ? "Add tag within sequence item" : "Add tag within ALL sequence items";
                        cm = cmSequences;
                    }
                }
                if (cm != null) cm.Show(tvMain, e.X, e.Y);

            }
        }

        /// <summary>
        /// Wired to both AfterExpand and AfterCollapse. It repaints the control so the owner-drawn
        /// rows and column boxes are redrawn after the row layout shifts.
        /// </summary>
        private void tvMain_AfterExpand(object sender, TreeViewEventArgs e)
        {
            this.Refresh();
        }

        /// <summary>
        /// Each hover restarts the delay and hides any tip already shown. Nodes with empty
        /// ToolTipText, meaning rows not truncated, never start the timer.
        /// </summary>
        private void tvMain_NodeMouseHover(object sender, TreeNodeMouseHoverEventArgs e)
        {
            // Reset ToolTip timer duration to the InitialToolTipDelay
            // MouseHover event starts timer with InitialToolTipDelay interval
            timer.Stop();
            // Hide tool tip if it is shown
            toolTip.Hide(this);
            // Show ToolTip only if ToolTipText has been set for the node
            if (e.Node.ToolTipText != "")
            {
                toolTipNode = e.Node;
                timer.Interval = InitialToolTipDelay;
                timer.Start();
            }
        }
        /// <summary>
        /// In the first phase the tip is shown only if the cursor is still over the hovered node,
        /// 50 px above the cursor, and the timer is rearmed for the display time. In the second
        /// phase the tip is hidden.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            timer.Stop();
            if (timer.Interval == InitialToolTipDelay)
            {
                // Get cursor position
                Point point = tvMain.PointToClient(Control.MousePosition);
                // Execute further logic only if cursor is within the node text bounds
                if (toolTipNode.Bounds.Contains(point))
                {
                    // Show ToolTip
                    toolTip.Show(toolTipNode.ToolTipText, this, new Point(point.X, point.Y - 50));
                    // Set timer for how long the ToolTip should stay
                    timer.Interval = MaxToolTipDisplayTime;
                    timer.Start();
                }
            }
            else
            {
                // Hide the ToolTip
                toolTip.Hide(this);
            }
        }

        

        /// <summary>
        /// Builds the Ctrl+C text. The decimal Tag attribute is shown as a hex group and element
        /// pair, then in decimal, then as the name. For example 2621456 becomes "00280010", which
        /// shows as "(0028,0010) / 2621456 / ...". A Value line is added only for "Item" elements,
        /// taken from the first child's text.
        /// </summary>
        private string GetTextForCopy(XmlNode tagNode)
        {
            StringBuilder sb = new StringBuilder();
            string tagnum = DICOMStructure.GetAttributeText(tagNode, "Tag");
            string tag = Convert.ToInt32(tagnum).ToString("X8");
            sb.AppendLine("Tag:\t(" + tag.Substring(0, 4) + "," + tag.Substring(4, 4) + ") / " + tagnum + " / " + DICOMStructure.GetAttributeText(tagNode, "TagName"));
            if (tagNode.Name == "Item")
            {
                sb.AppendLine("Value:\t" + tagNode.ChildNodes[0].InnerText);
            }
            sb.AppendLine("Length:\t" + DICOMStructure.GetAttributeText(tagNode, "Length"));
            sb.AppendLine("VR:\t" + DICOMStructure.GetAttributeText(tagNode, "VR"));
            return sb.ToString();
        }
        /// <summary>
        /// Also wired to the control's own KeyDown in the designer. Ctrl+C returns early, so a copy
        /// never triggers the arrow handlers. Ctrl+H does not return, but H is neither arrow key.
        /// </summary>
        private void tvMain_KeyDown(object sender, KeyEventArgs e)
        {
            
            if (e.Control && e.KeyCode == Keys.H)
            {
                if (_ToggleTags!=null) _ToggleTags();
                
            }
            if (e.Control && e.KeyCode == Keys.C)
            {
                if (tvMain.SelectedNode != null && tvMain.SelectedNode.Tag != null)
                {   
                    Clipboard.SetText(GetTextForCopy(tvMain.SelectedNode.Tag as XmlNode));
                }
                return;
            }

            if (e.KeyCode == Keys.Left)
            {
                if (_ScrollImageThumbnailHandler != null) _ScrollImageThumbnailHandler(false);
            }
            if (e.KeyCode == Keys.Right)
            {
                if (_ScrollImageThumbnailHandler != null) _ScrollImageThumbnailHandler(true);
            }
        }
        /// <summary>
        /// Typing a name drives the hex box. HexChanged and ResetNameSearch detach this handler
        /// while they set the text, so the two boxes do not keep updating each other.
        /// </summary>
        private void txtSearch_TextChanged(object sender, EventArgs e)
        {
            SearchForTagName();
        }

        /// <summary>
        /// Maps the typed name, with spaces removed, to a value of minoVel.DICOM_TAGS_ENUM.
        /// Enum.Parse is case-sensitive, throws on unknown names and also accepts numeric strings.
        /// A positive result fills the hex box, enables Add with image 0 and moves focus to the
        /// button. A zero or negative result, or any exception, clears a previously set hex value
        /// and disables Add with image 1.
        /// </summary>
        private void SearchForTagName()
        {
            try
            {
                int tagValue = (int)Enum.Parse(typeof(minoVel.DICOM_TAGS_ENUM), txtSearch.Text.Replace(" ", ""));
                if (tagValue > 0)
                {
                    hexTB.TagValue = tagValue;
                    btnAdd.Enabled = true;
                    btnAdd.ImageIndex = 0;
                    btnAdd.Focus();
                }
                else
                {
                    if (hexTB.TagValue > 0)
                    {
                        hexTB.TagValue = 0;
                        txtSearch.Focus();
                        
                    }
                    btnAdd.Enabled = false;
                    btnAdd.ImageIndex = 1;
                }
            }
            catch (Exception)
            {
                if (hexTB.TagValue > 0)
                {
                    hexTB.TagValue = 0;
                    txtSearch.Focus();
                }
                if (btnAdd.Enabled)
                {
                    btnAdd.Enabled = false;
                    btnAdd.ImageIndex = 1;
                }
            }
        }

        /// <summary>
        /// Forwards the selection to the grandparent control when it is an ImageView. Any
        /// exception, including a missing or different parent, is swallowed, so the call quietly
        /// does nothing.
        /// </summary>
        private void SelectMe()
        {
            try
            {
                (this.Parent.Parent as ImageView).SelectMe();
            }
            catch
            {

            }
        }

        /// <summary>
        /// A selected SQ row that is not itself a sequence item asks for confirmation and then adds
        /// into every child item. A No answer adds nothing. Every other case, including no
        /// selection or the header row, falls through to AddTag.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            this.SelectMe();
            if (tvMain.SelectedNode != null && tvMain.SelectedNode.Tag != null)
            {
                TreeNode slctNode = tvMain.SelectedNode;
                XmlNode trgItem = slctNode.Tag as XmlNode;
                if (DICOMStructure.GetAttributeText(trgItem, "VR") == "SQ")
                {
                    if (DICOMStructure.GetAttributeText(trgItem, "IsSequenceItem") == "false")
                    {
                        MessageForm msg = new MessageForm("Do you want to insert tag into ALL sequence items?", MessageType.Warning, MessageButtons.YesNo, "");
                        msg.ShowDialog();
                        if (msg.SelectedMessageAction == MessageAction.Yes)
                        {
                            AddTagsForAllItems();
                        }
                        return;
                    }
                }

            }
            AddTag();
        
        }

        /// <summary>
        /// Creates one new tag of the hex box's value in each child of the selected row, under that
        /// child's XmlNode. The last created row is selected afterwards, and the selection is null
        /// when the sequence has no children. The search panel is then reset for the next entry.
        /// </summary>
        private void AddTagsForAllItems()
        {
            _Edited = true;
            int ToAdd = hexTB.TagValue;
            TreeNode slctNode = tvMain.SelectedNode;
            XmlNode trgItem = null;
            TreeNode newNode = null;
            XmlNode newXml = null;
            foreach (TreeNode seqNode in slctNode.Nodes)
            {
                trgItem = seqNode.Tag as XmlNode;

                newXml = DICOMStructure.CreateNodeFromTag(ToAdd, _doc, trgItem, "");
                newNode = AddNode(seqNode.Nodes, newXml, "");
            }

            hexTB.TagValue = 0;
            ResetNameSearch();
            tvMain.SelectedNode = newNode;
            tvMain.Focus();
        }

        /// <summary>
        /// Adds the hex box's tag under the selected row if that row is an SQ. Otherwise it adds at
        /// the root level, passing a null parent to CreateNodeFromTag and adding to tvMain.Nodes.
        /// Like AddTagsForAllItems, it then clears the hex box, resets the name search and selects
        /// the new row.
        /// </summary>
        private void AddTag()
        {
            _Edited = true;
            int ToAdd = hexTB.TagValue;
            TreeNodeCollection slctNodeCol = tvMain.Nodes;
            XmlNode trgItem = null;
            XmlNode newXml;
            TreeNode newNode;

            if (tvMain.SelectedNode != null && tvMain.SelectedNode.Tag != null)
            {
                TreeNode slctNode = tvMain.SelectedNode;
                if (slctNode != null)
                {
                    XmlNode curNode = slctNode.Tag as XmlNode;
                    string vr = DICOMStructure.GetAttributeText(curNode, "VR");
                    if (vr == "SQ")
                    {
                        slctNodeCol = slctNode.Nodes;
                        trgItem = curNode;
                    }
                }
            }
            newXml = DICOMStructure.CreateNodeFromTag(ToAdd, _doc, trgItem, "");
            newNode = AddNode(slctNodeCol, newXml, "");
            hexTB.TagValue = 0;
            ResetNameSearch();
            tvMain.SelectedNode = newNode;
            tvMain.Focus();
        }

        /// <summary>
        /// Fills the name box's autocomplete list from the enum's public static members, which are
        /// its named values. It then connects the hex box back to HexChanged so that number-to-name
        /// lookup works once the control is loaded.
        /// </summary>
        private void TagViewer_Load(object sender, EventArgs e)
        {
            var names = typeof(minoVel.DICOM_TAGS_ENUM).GetMembers(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
            AutoCompleteStringCollection acs = new AutoCompleteStringCollection();
            for (int i = 0; i < names.Length; i++)
            {
                acs.Add(names[i].Name);
            }
            txtSearch.AutoCompleteCustomSource = acs;
            hexTB.HexChangedHandler = new HexChanged(this.HexChanged);
        }
        /// <summary>
        /// Reverse of SearchForTagName. A number defined in the enum writes its name into the
        /// search box with TextChanged detached, sets the tooltip to the name and enables Add. Any
        /// other number clears the name box through ResetNameSearch.
        /// </summary>
        private void HexChanged(int TagEnum)
        {
            try
            {
                if (!Enum.IsDefined(typeof(minoVel.DICOM_TAGS_ENUM), TagEnum))
                {
                    ResetNameSearch();
                    return;
                }
                minoVel.DICOM_TAGS_ENUM tag = (minoVel.DICOM_TAGS_ENUM)TagEnum;
                txtSearch.TextChanged -= new EventHandler(txtSearch_TextChanged);
                txtSearch.Text = tag.ToString();
                tt.SetToolTip(txtSearch, txtSearch.Text);
                btnAdd.Enabled = true;
                btnAdd.ImageIndex = 0;
                txtSearch.TextChanged += new EventHandler(txtSearch_TextChanged);
            }
            catch (Exception)
            {
                ResetNameSearch();
            }
        }

        /// <summary>
        /// Clears the name box and its tooltip and disables Add. TextChanged is detached meanwhile
        /// so that SearchForTagName cannot also reset the hex box.
        /// </summary>
        private void ResetNameSearch()
        {
            txtSearch.TextChanged -= new EventHandler(txtSearch_TextChanged);
            txtSearch.Text = "";
            tt.SetToolTip(txtSearch, "");
            btnAdd.Enabled = false;
            btnAdd.ImageIndex = 1;
            txtSearch.TextChanged += new EventHandler(txtSearch_TextChanged);
        }

        /// <summary>
        /// Opens the editor only for plain "Item" tags that are not meta, not OB or OW, and not
        /// PixelData. The dialog is placed 70 px above the click point and shifted left so its
        /// right edge stays within the primary screen.
        /// </summary>
        private void tvMain_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (!_ReadOnly && e.Node.Tag != null)
            {
                XmlNode curNode = e.Node.Tag as XmlNode;
                string vr = DICOMStructure.GetAttributeText(curNode, "VR");
                
                if (DICOMStructure.GetAttributeText(curNode, "IsMeta") != "true" &&
                    vr != "OB" && vr != "OW" &&
                    DICOMStructure.GetAttributeText(curNode, "TagName") != "PixelData" &&
                    curNode.Name == "Item")
                {
                    Point scrNd = tvMain.PointToScreen(Point.Empty);
                    EditTagForm etf = new EditTagForm(curNode);
                    etf.Top = scrNd.Y + e.Y - 70;
                    etf.Left = scrNd.X + e.X;
                    if (etf.Left + etf.Width > Screen.PrimaryScreen.Bounds.Width)
                    {
                        etf.Left = Screen.PrimaryScreen.Bounds.Width - etf.Width;
                    }
                    etf.ShowDialog();
                    if (etf.Changed)
                    {
                        string NameText = "";
                        string ValueText = "";
                        string tip = "";
                        string prnt = "";
                        // Keeps the row text up to the last ">" as the prefix so the rebuilt text
                        // keeps its path. Rows without ">" get an empty prefix.
                        if (e.Node.Text.Contains(">"))
                        {
                            int LastIndex = e.Node.Text.LastIndexOf(">");
                            prnt = e.Node.Text.Substring(0, LastIndex + 1);
                        }

                        e.Node.Text = BuildNodeText(curNode, prnt, out NameText, out ValueText, out tip);
                       // A tooltip is kept only when the rebuilt name or value contains "...";
                       // truncation adds it, and so does a value that already held "...".
                       e.Node.ToolTipText = ((NameText.Contains("...") || ValueText.Contains("...")) ? tip : "");
                        _Edited = true;
                    }
                }
            }

        }

        #endregion Private methods
        
        #region Public Methods
        /// <summary>
        /// Empties the tree and drops the document but keeps CurrentPath and the filters, which
        /// LoadTemplate compares against on its next call.
        /// </summary>
        public void ClearList()
        {
            tvMain.Nodes.Clear();
            _doc = null;
        }

		/// <summary>
		/// Marks the XML element with Deleted="true" instead of removing it from _doc, and removes
		/// only the tree row. How the mark is honoured on save is up to
		/// DICOMStructure.SaveStructure.
		/// </summary>
		public void DeleteSelectedTag()
		{
			_Edited = true;
			XmlAttribute xa = _doc.CreateAttribute("Deleted");
			xa.Value="true";
			(tvMain.SelectedNode.Tag as XmlNode).Attributes.Append(xa);
			tvMain.Nodes.Remove(tvMain.SelectedNode);
		}

        /// <summary>
        /// Lays out the add-tag panel from the control width. For Width 846: btnAdd at 776, hexTB
        /// at 676 (ending at 768), lblTagEnum at 647, and txtSearch from 270 with width 647 - 270 -
        /// 10 = 367. Any layout exception is ignored.
        /// </summary>
        public void DICOMObjectEditResize()
        {
            try
            {
                pnlAddTag.Width = this.Width;
                lblAddTag.Left = 0;
                lblTagName.Left = 220;
                lblTagName.Width = 52;
                txtSearch.Left = 270;

                btnAdd.Left = this.Width - 70;
                btnAdd.Width = 65;

                hexTB.Left = this.Width - 170;
                hexTB.Width = 92;

                lblTagEnum.Left = this.Width - 199;

                txtSearch.Width = lblTagEnum.Left - txtSearch.Left - 10;
            }
            catch (Exception)
            {

            }
        }

		/// <summary>
		/// Set by every add, edit, copy and delete. It is cleared only by a successful SaveChanges.
		/// </summary>
		private bool _Edited = false;
		public bool Edited
		{
			get 
			{
				return _Edited;
			}

		}
		
		public void FinishEdit()
		{
			txtSearch.Focus();
		}

		/// <summary>
		/// If SaveStructure throws, the message is shown in a MessageForm and _Edited stays true,
		/// so the changes still count as unsaved.
		/// </summary>
		public void SaveChanges()
		{
			try
			{
					DICOMStructure.SaveStructure(_doc,CurrentPath);
					_Edited = false;
			}
			catch(Exception er)
			{
				MessageForm mf = new MessageForm(er.Message,MessageType.Error,MessageButtons.OK,"");
				mf.ShowDialog();
			}
		}

		/// <summary>
		/// Reloads the document when nothing has been loaded yet, or when a non-empty path differs
		/// from the current one; new filters are then stored too. With the same or an empty path it
		/// rebuilds only when the normalized filters differ. Otherwise the tree is left as it is.
		/// </summary>
		public void LoadTemplate(string PathToOriginal,bool ForEdit,string NameFilterText,string ValueFilterText)
		{
			bool forceRefresh = false;
			if (CurrentPath == "" || (PathToOriginal!=""  && PathToOriginal != CurrentPath)) 
			{
				
				_doc = DICOMStructure.LoadStructure(PathToOriginal,ForEdit);
				CurrentPath = PathToOriginal;
				CurrentNameFilter = NameFilterText.Trim().ToUpper();
				CurrentValueFilter = ValueFilterText.Trim().ToUpper();
				forceRefresh = true;
				
				
			}
			if (!forceRefresh)
			{
				if (NameFilterText.Trim().ToUpper() != CurrentNameFilter || ValueFilterText.Trim().ToUpper() != CurrentValueFilter)
				{
					CurrentNameFilter = NameFilterText.Trim().ToUpper();
					CurrentValueFilter = ValueFilterText.Trim().ToUpper();
					forceRefresh = true;
				}
			}

			if (forceRefresh)
			{
                try
                {
                    // The tree is hidden and its layout suspended while it is rebuilt, then shown
                    // again in finally even if building failed.
                    tvMain.Visible = false;
                    tvMain.SuspendLayout();
                    this.Refresh();

                    tvMain.Nodes.Clear();
                    // The header row comes first and has no Tag. Handlers that check Tag skip it,
                    // and tvMain_DrawNode paints it silver.
                    TreeNode mainNode = tvMain.Nodes.Add("Tag enum     Tag name                                  Value                                                                   Length   VR");
                    // Either filter being set switches to the flat search list, where each match
                    // appears at the root with its path in the name.
                    if (CurrentNameFilter.Trim() != "" || CurrentValueFilter.Trim()!="")
                    {
                        foreach (XmlNode currentItem in _doc.DocumentElement.ChildNodes)
                        {
                            BuildSearchTree(currentItem, "");
                        }
                    }
                    else
                    {
                        foreach (XmlNode currentItem in _doc.DocumentElement.ChildNodes)
                        {
                            AddNode(tvMain.Nodes, currentItem, "");
                        }

                    }
                }
                catch (Exception er)
                {
					MessageBox.Show(er.Message);
				}
                finally
                {
					// Expanding and then collapsing leaves every branch closed. The header row is
					// then selected so that a selection always exists after a rebuild.
					tvMain.ExpandAll();
					tvMain.CollapseAll();
					tvMain.SelectedNode = tvMain.Nodes[0];
                    
                    tvMain.Visible = true;
                    tvMain.ResumeLayout();
					
					
				}
			}


		}


        /// <summary>
        /// Walks the structure depth-first. A name match adds the element, with its whole subtree
        /// through AddNode, at the root and stops descending. Otherwise a plain "Item" is tested
        /// against the value filter, and any other element is searched with its name plus "&gt;"
        /// appended to the prefix. For example, tag X inside Item[1] of sequence S is listed as
        /// "S&gt;Item[1]&gt;X". The two filters combine as either one.
        /// </summary>
        private void BuildSearchTree(XmlNode inXmlNode, string ParentPrefix)
        {
            string ItemName = DICOMCommon.DICOMStructure.GetAttributeText(inXmlNode, "TagName");

            bool NameFound = false;
            if (CurrentNameFilter != "")
            {
                if (ItemName.ToUpper().Contains(CurrentNameFilter))
                {
                    AddNode(tvMain.Nodes, inXmlNode, ParentPrefix);
                    NameFound = true;
                }
            }
            if (!NameFound)
            {
                if (inXmlNode.Name == "Item")
                {
                    if (CurrentValueFilter != "")
                    {
                        // The value of a plain tag is the text of its first child, upper-cased to
                        // match the stored filter.
                        string ValueString = inXmlNode.ChildNodes[0].InnerText.ToUpper();
                        if (ValueString.Contains(CurrentValueFilter))
                        {
                            AddNode(tvMain.Nodes, inXmlNode, ParentPrefix);
                        }
                       
                    }


                }
                else
                {
                    for (int i = 0; i <= inXmlNode.ChildNodes.Count - 1; i++)
                    {
                        XmlNode currentItem = inXmlNode.ChildNodes[i];
                        {
                            BuildSearchTree(currentItem, ParentPrefix + ItemName + ">");
                        }
                    }
                    
                }
            }



        }
        /// <summary>
        /// Builds one fixed-width row: the "(gggg,eeee)  " tag group, then name, value and length
        /// padded to 42, 72 and 9 characters, then VR. It also returns the untruncated name and
        /// value pieces and a multi-line tooltip.
        /// </summary>
        private string BuildNodeText(XmlNode inXmlNode,string ParentPrefix,out string NameText, out string ValueText,out string tip)
        {
            bool SearchMode;
            string ItemName = DICOMCommon.DICOMStructure.GetAttributeText(inXmlNode,"TagName");
            NameText = ParentPrefix + ItemName;

            // Rows named "Item[...]" with no prefix are rendered as the name alone, with no tag,
            // value, length, VR or tooltip. In the nested tree every node gets an empty prefix; in
            // the search list prefixes are non-empty, so those rows get full text.
            SearchMode = ParentPrefix == "" && NameText.Contains("Item[");
            
            string Tag = "";
            string Str = "";
            string LengthString = "";
            string Vr = "";
            ValueText = "";
            DicEntry FoundEntry = null;
            
            if (!SearchMode)
            {
                Tag = Convert.ToInt32(DICOMStructure.GetAttributeText(inXmlNode, "Tag")).ToString("X8");
                Str = "(" + Tag.Substring(0, 4) + "," + Tag.Substring(4, 4) + ")  ";
                // A "?" name is looked up by its tag string. When an entry is found, its name
                // replaces "?" and its VR overrides the element's VR attribute.
                if (ItemName == "?")
                {
                    FoundEntry = DICOMStructure.FindInDicByTag(Str);
                    if (FoundEntry != null)
                    {
                        NameText = ParentPrefix + FoundEntry.Name;
                    }
                }

                if (inXmlNode.Name == "Item")
                {
                    // Line breaks become spaces and every remaining character below 32 is dropped
                    // so the value fits on one drawn line.
                    string baseStr = inXmlNode.ChildNodes[0].InnerText.Replace("\r\n", " ").Replace("\n", " ").Trim();
                    if (baseStr.Length > 0)
                    {
                        StringBuilder bs = new StringBuilder();
                        for (int i = 0; i < baseStr.Length; i++)
                        {
                            if (baseStr[i] >= 32) bs.Append(baseStr[i]);
                        }
                        ValueText = bs.ToString();
                    }
                    
                }
                LengthString = DICOMStructure.GetAttributeText(inXmlNode, "Length");
                Vr = (FoundEntry != null? FoundEntry.VR: DICOMStructure.GetAttributeText(inXmlNode, "VR"));

            }
            tip = (SearchMode ?
                    "" :
                    "Tag:      " + Str.Trim() + " " + NameText + "\r\nValue:    " + ValueText + "\r\nLength: " + LengthString + "\r\nVR:         " + Vr);

            // Truncation keeps the padded columns aligned: a 50-character name becomes 37
            // characters plus "..." (40) and is padded with 2 spaces to 42. Values are capped at
            // 70 and padded to 72 in the same way.
            if (NameText.Length > 40)
				NameText = NameText.Substring(0,37) + "...";
            if (ValueText.Length > 70)
				ValueText = ValueText.Substring(0,67) + "...";




            return string.Format(CultureInfo.InvariantCulture,
                                        "{0}{1}{2}{3}{4}{5}{6}{7}",
                                        Str,
										NameText, GetEmptyInfoByIndex(NameText, 42),		//Tag Name
										ValueText, GetEmptyInfoByIndex(ValueText, 72),		//Tag Value
										LengthString, GetEmptyInfoByIndex(LengthString, 9),
										Vr);
        }

        /// <summary>
        /// Creates the row for an element and returns it. Elements with children get a row, and
        /// unless they are a plain "Item" their children are added beneath, recursively and with no
        /// prefix. A childless "Sequence" still gets a row. Any other childless element is skipped
        /// and returns null.
        /// </summary>
        private TreeNode AddNode(TreeNodeCollection nodes,XmlNode inXmlNode, string ParentPrefix="" )
        {
      
            string NameText="";
            string ValueText="";
            string tip="";
            string Nodetext = "";
            // Tag node
            if (inXmlNode.HasChildNodes)
            {
                Nodetext = BuildNodeText(inXmlNode,ParentPrefix, out NameText, out ValueText, out tip);
                TreeNode newItem = nodes.Add(Nodetext);
                newItem.Tag = inXmlNode;
                newItem.ToolTipText = ((NameText.Contains("...") || ValueText.Contains("...")) ? tip : "");

                if (inXmlNode.Name != "Item")
                {
                    XmlNodeList currentNodes = inXmlNode.ChildNodes;
                    for (int i = 0; i <= currentNodes.Count - 1; i++)
                    {
                        XmlNode currentXMLNode = inXmlNode.ChildNodes[i];
                        AddNode(newItem.Nodes, currentXMLNode );  
                    }
                }
                return newItem;
            }
            else
            {
                if (inXmlNode.Name == "Sequence")
                {
                    Nodetext = BuildNodeText(inXmlNode, ParentPrefix, out NameText, out ValueText, out tip);
                    TreeNode newItem = nodes.Add(Nodetext);
                    newItem.Tag = inXmlNode;
                    newItem.ToolTipText = ((NameText.Contains("...") || ValueText.Contains("...")) ? tip : "");
                    return newItem;
                }

                else return null;
            }
        }

        /// <summary>
        /// Returns the spaces needed to pad a string to maxLength, for example 38 spaces for a
        /// 4-character name at 42. An input that is already longer gets an empty string.
        /// </summary>
        private string GetEmptyInfoByIndex(string _string, int maxLength)
        {
            string empty = string.Empty;
            for (int i = 0; i < maxLength - _string.Length; i++)
            {
                empty += " ";
            }
            return empty ;
        }

        private void toolStripMenuItem3_Click(object sender, EventArgs e)
        {
            DeleteSelectedTag();
        }

        private void deleteSequenceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeleteSelectedTag();
        }

        /// <summary>
        /// Chooses between one item and all items from the menu text set in tvMain_MouseDown.
        /// </summary>
        private void addTagWithinSequenceToolStripMenuItem_Click(object sender, EventArgs e)
        {
                 if (addTagWithinSequenceToolStripMenuItem.Text.Contains("ALL"))
                 {
                     AddTagsForAllItems();
                 }
                 else
                 {
                     AddTag();
                 }
        }

        /// <summary>
        /// Renumbers the sequence segment just before the last "&gt;" in the new element's name to
        /// one more than the parent's Sequence children, and applies the same prefix change to
        /// descendants. Example: "A&gt;B&gt;C" with 2 Sequence children gives prefix "A&gt;B&gt;",
        /// base "A&gt;3", name "A&gt;3&gt;C", and children have "A&gt;B&gt;" replaced by
        /// "A&gt;3&gt;".
        /// </summary>
        private void SetSeqCounterInText(XmlNode parNode, XmlNode newXML)
        {
            string ItemName = DICOMStructure.GetAttributeText(newXML, "TagName");
            if (ItemName.Contains(">"))
            {
                string basename = "";
                int seqCount = 0;
                foreach (XmlNode n in parNode.ChildNodes)
                {
                    if (n.Name == "Sequence") seqCount++;
                }
                int tagStart = ItemName.LastIndexOf(">");
                string Prefix = ItemName.Substring(0, tagStart + 1);
                string seqString = ItemName.Substring(0, tagStart);
                string tagString = ItemName.Substring(tagStart);
                int seqStart = seqString.LastIndexOf(">");
                string baseString = "";
                if (seqStart >= 0)
                { 
                    baseString = seqString.Substring(0, seqStart + 1) + (seqCount + 1).ToString();
                }
                else
                {
                   baseString =(seqCount + 1).ToString();
                }
                basename = baseString + tagString;
                
                newXML.Attributes["TagName"].Value = basename;
                foreach (XmlNode cN in newXML.ChildNodes)
                {
                   ReplacePrefix(cN, Prefix, baseString+ ">");
                }


                }
        }

        /// <summary>
        /// Replaces the prefix in this element's TagName, and recurses only into Sequence elements,
        /// so children of other elements keep their names.
        /// </summary>
        private void ReplacePrefix(XmlNode n, string OldPrefix,string NewPrefix)
        {
             n.Attributes["TagName"].Value = n.Attributes["TagName"].Value.Replace(OldPrefix, NewPrefix);
                if (n.Name == "Sequence")
                {
                    foreach (XmlNode sn in n.ChildNodes)
                    {
                        ReplacePrefix(sn, OldPrefix, NewPrefix);
                    }       
                }
        }

        /// <summary>
        /// Duplicates the selected SQ element, including its subtree, and appends the copy to the
        /// same XML parent and the same tree level. Non-SQ rows are ignored.
        /// </summary>
        private void copySequenceToolStripMenuItem_Click(object sender, EventArgs e)
        {
        
            TreeNode slctNode = tvMain.SelectedNode;
            if (slctNode != null)
            {
                XmlNode oldXML = slctNode.Tag as XmlNode;
                string vr = DICOMStructure.GetAttributeText(oldXML, "VR");
                if (vr != "SQ")
                {
                    return;
                }
                _Edited = true;

                XmlNode parNode = oldXML.ParentNode;
                XmlNode newXML = oldXML.Clone();

                // A copied sequence item is named after the parent's last child plus one. If the
                // last child is "Item[3]", the copy becomes "Item[4]". That name must parse as a
                // number, otherwise Convert.ToInt32 throws.
                if (DICOMStructure.GetAttributeText(oldXML, "IsSequenceItem") == "true")
                {
                    string name = DICOMStructure.GetAttributeText(parNode.ChildNodes[parNode.ChildNodes.Count - 1], "TagName");
                    newXML.Attributes["TagName"].Value = "Item[" + (Convert.ToInt32(name.Replace("Item[", "").Replace("]", "")) + 1).ToString() + "]";
                }
               

                DICOMStructure.SetID(newXML);

                parNode.AppendChild(newXML);

                TreeNode newNode = AddNode(slctNode.Parent != null ? slctNode.Parent.Nodes : tvMain.Nodes, newXML);
                tvMain.SelectedNode = newNode;
                tvMain.Focus();
            }

        }

        #endregion Public methods

        /// <summary>
        /// Wired to the panel, its labels and both input boxes, so any click in the search area
        /// selects the hosting view.
        /// </summary>
        private void pnlAddTag_Click(object sender, EventArgs e)
        {
            this.SelectMe();
        }
          
	}
}
