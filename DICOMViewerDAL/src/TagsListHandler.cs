using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using minoVel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DICOMViewerDAL
{
    

    public class TagsListHandler
    {
        #region Public Fields

        public DataTable TagsTable
        {
            get
            {
                return _TagsTable;
            }
        }

        public bool ReadOnly
        {
            get
            {
                return _ReadOnly;
            }
            set
            {
                _ReadOnly = value;
                SetOneColumnReadOnlyState("Value", value);
            }
        }

        #endregion

        /// <summary>
        /// Tries to extract specific data field from the DICOM object.
        /// </summary>
        /// <param name="obj">DICOM object from which to extract the data.</param>
        /// <param name="tag">Specific tag to extract.</param>
        /// <returns>Returns the value of the data tag.</returns>
        public static string TryGetString(DCXOBJ obj, DICOM_TAGS_ENUM tag)
        {
            try
            {
                if (obj.getElementByTag((int)tag) != null && obj.getElementByTag((int)tag).Value != null)
                {
                    return obj.getElementByTag((int) tag).Value.ToString();
                } else
                return "N/A";
            }
            catch (COMException)
            {
                return "N/A";
            }
            
        }

        /// <summary>
        /// Converts a tag given as two hexadecimal parts into an integer value.
        /// </summary>
        /// <param name="part1">First part of the tag.</param>
        /// <param name="part2">Second part of the tag.</param>
        /// <returns>Tag as an integer, or -1 when both parts are empty.</returns>
        public static int ConvertTagToInteger(string part1, string part2)
        {
            if (part1.Trim() == "" && part2.Trim() == "")
            {
                return -1;
            }

            Int32 enumTag = 0;

            try
            {
                Int32 tag1 = 0;
                if (part1.Trim() != "")
                {
                    tag1 = Convert.ToInt32(part1 + "0000", 16);
                }

                Int32 tag2 = 0;
                if (part2.Trim() != "")
                {
                    tag2 = Convert.ToInt32(part2, 16);
                }

                enumTag = tag1 + tag2;
            }
            catch (Exception) { }
            return enumTag;
        }

        #region Private Properties

        private bool _ForViewer;
        private DataTable _TagsTable;
        private int _RowIndex;
        private DCXOBJ origObj = null;
        private bool _TagDeleted = false;
        private bool _EmptyFile = false;
        private bool _ReadOnly = false;
        
        #endregion

        #region Constructors
        public TagsListHandler()
        {
            _TagsTable = new DataTable("TEMPLATE");
            _TagsTable.Columns.Add(new DataColumn("Tag enum", typeof(string)));
            _TagsTable.Columns.Add(new DataColumn("Tag name", typeof(string)));
            _TagsTable.Columns.Add(new DataColumn("Value", typeof(string)));
            _TagsTable.Columns.Add(new DataColumn("Length", typeof(string)));
            _TagsTable.Columns.Add(new DataColumn("VR", typeof(string)));
            _TagsTable.Columns.Add(new DataColumn("RowIndex", typeof(int)));
            _TagsTable.Columns.Add(new DataColumn("MetaInfo", typeof(bool)));
            _TagsTable.Columns.Add(new DataColumn("ParentName", typeof(string)));
            
            SetOneColumnReadOnlyState("Tag enum", true);
            SetOneColumnReadOnlyState("Tag name", true);
            SetOneColumnReadOnlyState("Length", true);
            SetOneColumnReadOnlyState("VR", true);
            SetOneColumnReadOnlyState("RowIndex", true);
            SetOneColumnReadOnlyState("MetaInfo", true);
            SetOneColumnReadOnlyState("ParentName", true);
            
        }
        #endregion

        public void SetOneColumnReadOnlyState(string ClmName, bool ReadOnlyState)
        {
            _TagsTable.Columns[ClmName].ReadOnly = ReadOnlyState;
        }

        /// <summary>
        /// Finds the current tags's parent sequence row.
        /// </summary>
        /// <param name="MyIndex">My current row index.</param>
        /// <returns>The parent's row index.</returns>
        public int FindParentSequenceRowIndex(int MyIndex)
        {
            for (int i = MyIndex - 1; i >= 0; i--)
            {
                if (_TagsTable.Rows[i]["VR"].ToString() == "SQ")
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Add a tag to the list handled by this class.
        /// </summary>
        /// <param name="TagEnum">The tag number to add.</param>
        /// <param name="ParentRowIdx">The parent row index.</param>
        /// <returns>The new row index.</returns>
        public int AddTag(int TagEnum, int ParentRowIdx)
        {
            DCXELM BlankTag = new DCXELM();
            BlankTag.Init(TagEnum);
            DataRow newRow = _TagsTable.NewRow();

            string HexTag = BlankTag.Tag.ToString("X8");
            newRow["Tag enum"] = "(" + HexTag.Substring(0, 4) + "," + HexTag.Substring(4, 4) + ")";
            newRow["Tag name"] = ((DICOM_TAGS_ENUM)BlankTag.Tag).ToString();
            newRow["Value"] = "";
            newRow["Length"] = BlankTag.Length.ToString();
            newRow["VR"] = BlankTag.ValueRepresentation.ToString().Replace("VR_CODE_", "");
            newRow["MetaInfo"] = false;
            
            if (ParentRowIdx == -1)
            {
                newRow["RowIndex"] = _RowIndex;
                _TagsTable.Rows.Add(newRow);
            }
            else
            {
                int PrntRwIdx = FindRowInFullTable(ParentRowIdx);

                int NumSpaceInPrntEnum = _TagsTable.Rows[PrntRwIdx]["Tag enum"].ToString().Count(c => c == '>');
                string Prefix = "";
                if (NumSpaceInPrntEnum > 0)
                {
                    Prefix = GetPrefix(_TagsTable.Rows[PrntRwIdx]["Tag name"].ToString());
                }

                int ParentEndRowIdx = -1;
                string fromRow = "";
                string PreviousPrefix = "";
                bool GetFirstPrefix = false;
                for (int r = PrntRwIdx + 1; r < _TagsTable.Rows.Count; r++)
                {
                    int NumPrntSpaces = _TagsTable.Rows[r]["Tag enum"].ToString().Count(c => c == '>');
                    if (NumPrntSpaces <= NumSpaceInPrntEnum)
                    {
                        ParentEndRowIdx = r;
                        break;
                    }
                    fromRow = _TagsTable.Rows[r]["Tag enum"].ToString();
                    var rPrefix = GetPrefix(_TagsTable.Rows[r]["Tag name"].ToString());
                    if (PreviousPrefix != rPrefix)
                    {
                        GetFirstPrefix = false;
                        PreviousPrefix = rPrefix;
                    }
                    if (fromRow.Contains(newRow["Tag enum"].ToString()))
                    {
                        // Figure out the prefix
                        GetFirstPrefix = true;
                    }
                }
                var prefixFinal = PreviousPrefix;
                if (GetFirstPrefix)
                {
                    var PreviousStr = PreviousPrefix.LastIndexOf(">");
                    string Trimmed = PreviousPrefix.Substring(0, PreviousStr);
                    var InnerStr = Trimmed.LastIndexOf(">");
                    if (InnerStr >= 0)
                        Trimmed = Trimmed.Substring(InnerStr + 1);
                    prefixFinal = PreviousPrefix.Substring(0, PreviousStr - Trimmed.TrimStart().Length) +
                                 (Convert.ToInt32(Trimmed) + 1).ToString() + ">";
                }

                if (prefixFinal == "")
                {
                    prefixFinal = " " + Prefix + "1>";
                }
                prefixFinal = prefixFinal + " ";

                newRow["Tag enum"] = (prefixFinal.TrimStart() + newRow["Tag enum"]);
                newRow["Tag name"] = (prefixFinal + newRow["Tag name"]);
                newRow["ParentName"] = _TagsTable.Rows[PrntRwIdx]["Tag name"].ToString();

                if (ParentEndRowIdx > 0)
                {
                    newRow["RowIndex"] = ParentEndRowIdx;
                    _TagsTable.Rows.InsertAt(newRow, ParentEndRowIdx);

                    SetOneColumnReadOnlyState("RowIndex", false);
                    for (int i = ParentEndRowIdx + 1; i < _TagsTable.Rows.Count; i++)
                    {
                        _TagsTable.Rows[i]["RowIndex"] = Convert.ToInt32(_TagsTable.Rows[i]["RowIndex"]) + 1;
                    }
                    SetOneColumnReadOnlyState("RowIndex", true);
                }
                else
                {
                    newRow["RowIndex"] = _RowIndex;
                    _TagsTable.Rows.Add(newRow);
                }
            }

            _RowIndex++;

            if (BlankTag != null)
                if (Marshal.IsComObject(BlankTag)) Marshal.ReleaseComObject(BlankTag);
            return Convert.ToInt32(newRow["RowIndex"]);
        }

        /// <summary>
        /// Gets the prefix for indentation from a specific row string.
        /// </summary>
        /// <param name="FromRow">The DICOM tag value.</param>
        /// <returns>The indentation prefix to use.</returns>
        private string GetPrefix(string FromRow)
        {
            var Lsindex = FromRow.LastIndexOf(">");
            if (Lsindex >= 0)
                return FromRow.Substring(0, Lsindex + 1);
            return "";
        }

        /// <summary>
        /// Finds the row in the DataTable.
        /// </summary>
        /// <param name="OrigRowIndex">Original index value.</param>
        /// <returns>New row index.</returns>
        private int FindRowInFullTable(int OrigRowIndex)
        {
            int PrntRwIdx = OrigRowIndex;
            for (int h = 0; h < _TagsTable.Rows.Count; h++)
            {
                if (Convert.ToInt32(_TagsTable.Rows[h]["RowIndex"]) == OrigRowIndex)
                {
                    PrntRwIdx = h;
                    break;
                }
            }
            return PrntRwIdx;
        }

        /// <summary>
        /// Duplicates a sequence in the list.
        /// </summary>
        /// <param name="OrigRowIndex">The row index to duplicate.</param>
        public void DuplicateSequence(int OrigRowIndex)
        {
            List<DataRow> foundRows = new List<DataRow>();
            int PrntRwIdx = FindRowInFullTable(OrigRowIndex);
            foundRows.Add(_TagsTable.Rows[PrntRwIdx]);

            int NumPrntSpaces = _TagsTable.Rows[PrntRwIdx]["Tag enum"].ToString().Count(c => c == '>');
            int ParentEndRowIdx = -1;
            for (int r = PrntRwIdx + 1; r < _TagsTable.Rows.Count; r++)
            {
                int NumChildSpaces = _TagsTable.Rows[r]["Tag enum"].ToString().Count(c => c == '>');
                if (NumChildSpaces <= NumPrntSpaces)
                {
                    ParentEndRowIdx = r;
                    break;
                }
                foundRows.Add(_TagsTable.Rows[r]);
            }

            DataRow newRow;
            int FirstCopyIdx = ParentEndRowIdx > 0 ? ParentEndRowIdx : _TagsTable.Rows.Count;
            int FirstCopyRowIndex = ParentEndRowIdx > 0 ? Convert.ToInt32(_TagsTable.Rows[ParentEndRowIdx]["RowIndex"]) : _RowIndex;
            for (int i = 0; i < foundRows.Count; i++)
            {
                newRow = _TagsTable.NewRow();
                newRow.ItemArray = foundRows[i].ItemArray.Clone() as object[];
                if (ParentEndRowIdx > 0)
                    _TagsTable.Rows.InsertAt(newRow, ParentEndRowIdx + i);
                else _TagsTable.Rows.Add(newRow);
            }

            // The copies take the row indexes from the place they are put in; the rows after them move on.
            SetOneColumnReadOnlyState("RowIndex", false);
            for (int i = FirstCopyIdx; i < _TagsTable.Rows.Count; i++)
            {
                if (i < FirstCopyIdx + foundRows.Count)
                    _TagsTable.Rows[i]["RowIndex"] = FirstCopyRowIndex + i - FirstCopyIdx;
                else
                    _TagsTable.Rows[i]["RowIndex"] = Convert.ToInt32(_TagsTable.Rows[i]["RowIndex"]) + foundRows.Count;
            }
            SetOneColumnReadOnlyState("RowIndex", true);
            _RowIndex += foundRows.Count;
            _TagsTable.AcceptChanges();
        }

        /// <summary>
        /// Deletes a tag from the list.
        /// </summary>
        /// <param name="OrigRowIndex">The row index to delete.</param>
        /// <param name="Accept">Whether to accept change or not.</param>
        public void DeleteTag(int OrigRowIndex, bool Accept)
        {
            int PrntRwIdx = FindRowInFullTable(OrigRowIndex);

            int NumPrntSpaces = _TagsTable.Rows[PrntRwIdx]["Tag enum"].ToString().Count(c => c == '>');
            if (_TagsTable.Rows[PrntRwIdx]["VR"].ToString() == "SQ")
            {
                for (int r = PrntRwIdx + 1; r < _TagsTable.Rows.Count; r++)
                {
                    if (_TagsTable.Rows[r].RowState != DataRowState.Deleted)
                    {
                        int NumChildSpaces = _TagsTable.Rows[r]["Tag enum"].ToString().Count(c => c == '>');
                        if (NumChildSpaces <= NumPrntSpaces)
                        {
                            break;
                        }
                        // A nested sequence's own rows are deeper as well, so this loop deletes
                        // them too. A row added since the last AcceptChanges leaves the table when
                        // deleted, so the next row moves up to position r and is visited next.
                        bool RowAdded = _TagsTable.Rows[r].RowState == DataRowState.Added;
                        _TagsTable.Rows[r].Delete();
                        if (RowAdded)
                            r--;
                    }
                }
            }

            _TagDeleted = true;

            DeleteFromDICOM(_TagsTable.Rows[PrntRwIdx]);
            _TagsTable.Rows[PrntRwIdx].Delete();

            if (Accept)
                _TagsTable.AcceptChanges();
            _RowIndex = _TagsTable.Rows.Count;
        }

        /// <summary>
        /// Deletes a row from the underlying DICOM object.
        /// </summary>
        /// <param name="rowToDelete">The row to delete.</param>
        private void DeleteFromDICOM(DataRow rowToDelete)
        {
            int TagToDelete = GetTagFromRow(rowToDelete);
            if (rowToDelete["Tag enum"].ToString().Contains(">"))
            {
                int ParentRow = FindParentSequence(Convert.ToInt32(rowToDelete["RowIndex"]));
                if (ParentRow != -1)
                {
                    DeleteFromDICOM(_TagsTable.Rows[ParentRow]);
                }
            }
            else
            {
                origObj.RemoveElement(TagToDelete);
            }
        }

        /// <summary>
        /// Finds the parent sequence of a row.
        /// </summary>
        /// <param name="fromRowIndex">The row index to find its sequence.</param>
        /// <returns>The row index of the parent.</returns>
        private int FindParentSequence(int fromRowIndex)
        {
            for (int i = fromRowIndex - 1; i >= 0; i--)
            {
                if (_TagsTable.Rows[i]["VR"].ToString() == "SQ")
                {
                    if (_TagsTable.Rows[i]["Tag enum"].ToString().Contains(">"))
                    {
                        return FindParentSequence(Convert.ToInt32(_TagsTable.Rows[i]["RowIndex"]));
                    }
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Resets a DCX Object to the given path, thus discarding any changes that may have not been saved.
        /// </summary>
        /// <param name="PathToOriginal">Path for the original DICOM object.</param>
        public void ResetToEmptyDICOM(string PathToOriginal)
        {
            if (origObj != null)
                if (Marshal.IsComObject(origObj)) Marshal.ReleaseComObject(origObj);
            origObj = new DCXOBJClass();
            origObj.saveFile(PathToOriginal);
            LoadTemplate(PathToOriginal, false, false, false, false);
        }

        #region Table Manipulation

        /// <summary>
        /// Loads the template.
        /// </summary>
        /// <param name="PathToFile">The path to DICOM file.</param>
        /// <param name="IsForViewer">Is for viewer?</param>
        /// <param name="ShowMeta">Show meta information?</param>
        /// <param name="UseUnicode">Use unicode for encoding?</param>
        /// <param name="ShowMessage">Show messages?</param>
        public void LoadTemplate(string PathToFile, bool IsForViewer, bool ShowMeta, bool UseUnicode, bool ShowMessage = true)
        {
            if (origObj != null)
                if (Marshal.IsComObject(origObj)) Marshal.ReleaseComObject(origObj);
            origObj = new DCXOBJClass();
            try
            {
                origObj.openFile(PathToFile);


            }
            catch (Exception ex)
            {
                if (ShowMessage)
                    MessageBox.Show(ex.Message);
            }

            
            _TagDeleted = false;
            _RowIndex = 0;
            _TagsTable.Rows.Clear();
            
            SetOneColumnReadOnlyState("Tag name", false); // To write new

            _ForViewer = IsForViewer;
            _EmptyFile = true;

            if (ShowMeta && origObj.FileMetaInfoExists)
            {
                LoadFromDCXObject(origObj.FileMetaInfo, string.Empty, 0, true, "", false);
            }

            LoadFromDCXObject(origObj, string.Empty, 0, false, "", UseUnicode);

            if (_EmptyFile)
                origObj = new DCXOBJClass();

            _TagsTable.AcceptChanges();
            SetOneColumnReadOnlyState("Tag name", true);
        }

       

        /// <summary>
        /// Saves all the tag from the hadled table into a DICOM file.
        /// </summary>
        /// <param name="FileName">Path of the DICOM file.</param>
        public void DICOMObjectSaveTags(string FileName, bool UseUnicode)
        {
            int rIndx = -1;
            int NumInserts = 0;

            try
            {
                foreach (DataRow r in _TagsTable.Rows)
                {
                    rIndx++;
                    if (r.RowState == DataRowState.Deleted)
                        continue;

                    if (Convert.ToBoolean(r["MetaInfo"]))
                        continue;

                    NumInserts++;

                    if (r["Tag enum"].ToString().Contains(">"))
                    {
                        continue;
                    }
                    if (r["VR"].ToString() == "SQ")
                    {
                        InsertSequenceToDICOM(origObj, rIndx, 0, UseUnicode);
                        continue;
                    }
                    if (r["Tag name"].ToString() == "PixelData" || r["Tag name"].ToString() == "EncapsulatedDocument")
                        continue;
                    DICOMCommon.DCXFunctions.InsertElement(origObj, (DICOM_TAGS_ENUM)GetTagFromRow(r), UseUnicode, r["Value"].ToString());
                }

                if (NumInserts > 0 || _TagDeleted)
                {
                    _TagDeleted = false;
                    origObj.saveFile(FileName);

                }

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Adds a sequence to the underlying DICOM object.
        /// </summary>
        /// <param name="obj">The DICOM object to which to add the sequence.</param>
        /// <param name="rowIndx">Row Index of a sequence.</param>
        /// <param name="Level">The level in the DICOM file.</param>
        private void InsertSequenceToDICOM(DCXOBJ obj, int rowIndx, int Level, bool UseUnicode)
        {
            DCXOBJIterator objIt = new DCXOBJIteratorClass();
            var origTag = GetTagFromRow(_TagsTable.Rows[rowIndx]);
            DCXOBJ newObj = new DCXOBJClass();
            int currentItemNumber = 1;
            for (int i = rowIndx + 1; i < _TagsTable.Rows.Count; i++)
            {
                if (_TagsTable.Rows[i].RowState == DataRowState.Deleted)
                    continue;

                int NumPrntSpaces = _TagsTable.Rows[i]["Tag enum"].ToString().Count(c => c == '>');
                if (NumPrntSpaces <= Level)
                {
                    break;
                }

                if (NumPrntSpaces > Level + 1)
                {
                    continue;
                }

                var idx = _TagsTable.Rows[i]["Tag enum"].ToString().LastIndexOf(">");
                var itemNumberText = _TagsTable.Rows[i]["Tag enum"].ToString().Substring(0, idx);
                idx = itemNumberText.LastIndexOf(">");
                if (idx >= 0)
                    itemNumberText = itemNumberText.Substring(idx + 1).Trim();

                var itemNumber = Convert.ToInt32(itemNumberText);
                if (itemNumber != currentItemNumber)
                {
                    objIt.Insert(newObj);
                    newObj = new DCXOBJClass();
                    currentItemNumber = itemNumber;
                }

                // A nested sequence goes into the item it belongs to, found just above; its own
                // rows are deeper and skipped here.
                if (_TagsTable.Rows[i]["VR"].ToString() == "SQ")
                {
                    InsertSequenceToDICOM(newObj, i, Level + 1, UseUnicode);
                    continue;
                }
                DICOMCommon.DCXFunctions.InsertElement(newObj, (DICOM_TAGS_ENUM)GetTagFromRow(_TagsTable.Rows[i]), UseUnicode, _TagsTable.Rows[i]["Value"].ToString());
            }

            objIt.Insert(newObj);
            DCXELM newSQ = new DCXELMClass();
            newSQ.Init(origTag);
            newSQ.Value = objIt;

            obj.insertElement(newSQ);
        }

        /// <summary>
        /// Get the tag hexadecimal to an integer value.
        /// </summary>
        /// <param name="r">The row to extract from.</param>
        /// <returns>The tag value.</returns>
        private int GetTagFromRow(DataRow r)
        {
            string TagString = r["Tag enum"].ToString();
            var idx = TagString.LastIndexOf(">");
            if (idx >= 0)
            {
                TagString = TagString.Substring(idx + 1).Trim();
            }
            TagString = TagString.Replace("(", "").Replace(",", "").Replace(")", "");
            return Convert.ToInt32(TagString, 16);
        }

        /// <summary>
        /// Loads a DCX DICOM object to the table.
        /// </summary>
        /// <param name="obj">The object received from a obreLix Lib</param>
        /// <param name="Level">Level of the iterator, for inner sequences</param>
        /// <param name="idx">Index of the iterator</param>
        /// <param name="MetaInfo">Is it the MetaInfo portion of the DICOM object?</param>
        /// <param name="ParentName">The name of the parent tag</param>
        private void LoadFromDCXObject(DCXOBJ obj, string Level, int idx, bool MetaInfo, string ParentName, bool UseUnicode)
        {
            
            DCXELMIterator eltIt = obj.iterator();
            DCXELM tmpElt = null;
            
            while (!eltIt.AtEnd())
            {
                try
                {
                    tmpElt = eltIt.Get();
                    DataRow row = _TagsTable.NewRow();

                    row["MetaInfo"] = MetaInfo;
                    _EmptyFile = MetaInfo;

                    row["RowIndex"] = _RowIndex;
                    row["ParentName"] = ParentName;

                    _RowIndex++;

                    string TagEnum = tmpElt.Tag.ToString("X8");
                    TagEnum = "(" + TagEnum.Substring(0, 4) + "," + TagEnum.Substring(4, 4) + ")";

                    string LevelTag = string.Empty;

                    if (Level != string.Empty && idx > 0)
                    {
                        LevelTag = Level + idx.ToString() + ">";
                    }

                    row["Tag enum"] = (LevelTag + " " + TagEnum).TrimStart(); // Start pointer
                    string TagName = (LevelTag != string.Empty ? LevelTag + " " : "") + ((DICOM_TAGS_ENUM)tmpElt.Tag).ToString();

                    row["VR"] = tmpElt.ValueRepresentation.ToString().Replace("VR_CODE_", "");
                    row["Length"] = tmpElt.Length.ToString();

                    // Sequence
                    if (tmpElt.ValueRepresentation == VR_CODE.VR_CODE_SQ)
                    {
                        _TagsTable.Rows.Add(row);
                        long NumOfItems = 0;
                        object ValueObj = tmpElt.Value;
                        // Get its iterator
                        if (ValueObj is DCXOBJIterator)
                        {
                            var objIter = ValueObj as DCXOBJIterator;
                            NumOfItems = LoadFromDCXIterator(objIter, " " + LevelTag, MetaInfo, ParentName + TagName, UseUnicode);
                        }

                        row["Tag name"] = TagName + " (" + NumOfItems.ToString() + " items)";
                        if (ValueObj is DCXOBJIterator)
                            if (Marshal.IsComObject(ValueObj)) Marshal.ReleaseComObject(ValueObj);
                    }
                    else
                    {
                        row["Tag name"] = TagName;
                        row["Value"] = DICOMCommon.DCXFunctions.GetValueWithEncodingIfNeed(tmpElt, UseUnicode);
                        
                        // Insert it in the table
                        _TagsTable.Rows.Add(row);
                    }
                }
                catch (Exception ex)
                {
                    string ss = ex.Message;
                }
                finally
                {
                    eltIt.Next();
                }
            }
            if (eltIt != null)
                if (Marshal.IsComObject(eltIt)) Marshal.ReleaseComObject(eltIt);
        }

        /// <summary>
        /// Loads a specific sequence from a DCX object.
        /// </summary>
        /// <param name="objIt">The portion of the DCX object to load.</param>
        /// <param name="Level">The level of iteration.</param>
        /// <param name="MetaInfo">Is this the meta information portion?</param>
        /// <param name="ParentName">Parent tag name.</param>
        /// <returns>The length of the sequence.</returns>
        private int LoadFromDCXIterator(DCXOBJIterator objIt, string Level, bool MetaInfo, string ParentName, bool UseUnicode)
        {
            DCXOBJ tmp = null;
            int idx = 0;
            while (!objIt.AtEnd())
            {
                tmp = objIt.Get();
                idx += 1;
                LoadFromDCXObject(tmp, Level, idx, MetaInfo, ParentName, UseUnicode);
                objIt.Next();
            }
            if (tmp != null)
                if (Marshal.IsComObject(tmp)) Marshal.ReleaseComObject(tmp);
            return idx;
        }

        #endregion

       
    }
}
