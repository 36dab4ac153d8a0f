/*
 * Converts the elements of an imaging file into an XmlDocument rooted at "DICOM" and writes an
 * edited document back into the same file. Loading runs in two steps: step one checks the file,
 * returns a cached document if this path was loaded before, or else resets node numbering and
 * makes an empty root; step two walks the OBRELIX iterators, turning each element into an "Item" or
 * "Sequence" node and recursing into sequence items. On save, every element except two tags is
 * removed and the XML is re-inserted, with "Deleted" nodes skipped. NodeId, the cache and the
 * dictionary list are static and shared by every document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using minoVel;
using System.Xml;
using System.IO;

namespace DICOMCommon
{
    public class DICOMStructure
    {

        /// <summary>
        /// Root folder for the timestamped subfolders that hold the side files ExtractValue writes
        /// for large OW/OB values.
        /// </summary>
        private static string EditedFolder = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal), "MODALIZERPLUS", "EDITED");
        /// <summary>
        /// Cache of loaded documents keyed by exact path string; entries are only added, so a
        /// second load of the same path returns the same XmlDocument instance with any edits
        /// already made to it.
        /// </summary>
        private static List<OneStructure> Structures = new List<OneStructure>();
        /// <summary>
        /// Filled only by LoadDicomDic, which runs on each uncached load, and searched by
        /// FindInDicByTag.
        /// </summary>
        private static List<DicEntry> DicEntries = new List<DicEntry>();
        private static string BinaryFolder;

        /// <summary>
        /// Always loads with ForEdit true, using an object the caller has already opened.
        /// </summary>
        public static XmlDocument LoadStructure(DCXOBJ obj, string PathToDICOM)
        {
            XmlElement elDoc = null;
            XmlDocument doc = LoadStructureStepOne(PathToDICOM, ref elDoc);
            // A null elDoc means step one returned a cached document, which is returned without
            // rebuilding it.
            if (elDoc == null)
                return doc;
            LoadStructureStepTwo(PathToDICOM, obj, true, doc, elDoc);  
            return doc;
        }       
        public static XmlDocument LoadStructure(string PathToDICOM, bool ForEdit)
        {         
            XmlElement elDoc = null;
            XmlDocument doc = LoadStructureStepOne(PathToDICOM, ref elDoc);
            if (elDoc == null)
                return doc;
            DCXOBJ obj = new DCXOBJClass();
            try
            {
                // Open failures are rethrown as a generic message, so the original exception's
                // details are lost.
                obj.openFile(PathToDICOM);
            }
            catch (Exception)
            {
                throw new Exception("Not valid DICOM file");
            }
            
            LoadStructureStepTwo(PathToDICOM, obj, ForEdit, doc, elDoc);               
            
            return doc;
        }



        private static System.Xml.XmlDocument LoadStructureStepOne(string PathToDICOM, ref XmlElement elDoc )
        {
            // A missing file throws even if a cached document exists for this path, because this
            // check runs before the cache lookup.
            if(!File.Exists(PathToDICOM))
                throw new Exception("File '" + PathToDICOM + "' doesn't exist");

            foreach( OneStructure structure in Structures )
                if (structure.PathToFile == PathToDICOM)
                    return structure.LoadedStructure;

            LoadDicomDic();
            // Node IDs restart at 1 only for a newly built document, so IDs are unique within one
            // document but are reused across documents.
            NodeId = 1;
            XmlDocument doc = new XmlDocument();
            elDoc = (XmlElement)doc.AppendChild(doc.CreateElement("DICOM"));
            return doc;
        }
        private static void LoadStructureStepTwo(string PathToDICOM, DCXOBJ obj, bool ForEdit, XmlDocument doc, XmlElement elDoc)
        {
            // File meta elements are loaded first, so they come before the dataset elements in the
            // root's child order.
            if (obj.FileMetaInfoExists)                      
            {
                LoadFromIterator(obj.FileMetaInfo.iterator(), doc, elDoc, ForEdit, true, true);
            }
            DCXELMIterator it = obj.iterator();
            bool UseUnicode  = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.SpecificCharacterSet, false).Contains("192");
            // The flag is stored on the root so that SaveStructure can read it back and encode
            // strings the same way.
            XmlAttribute attr = doc.CreateAttribute("UseUnicode");
            attr.Value = UseUnicode ? "true" : "false";
            elDoc.Attributes.Append(attr);
            LoadFromIterator(it, doc, elDoc, ForEdit, UseUnicode, false);        
            if (it != null)
                if (System.Runtime.InteropServices.Marshal.IsComObject(it)) System.Runtime.InteropServices.Marshal.ReleaseComObject(it);
            Structures.Add(new OneStructure(PathToDICOM, doc));

        }

        /// <summary>
        /// Only these VRs take the array path in ExtractValue, where multi-value numbers are joined
        /// with backslashes.
        /// </summary>
        private static bool IfValueIsNumeric(VR_CODE cod)
        {
            switch (cod)
            {
                case VR_CODE.VR_CODE_DS:
                case VR_CODE.VR_CODE_FD:
                case VR_CODE.VR_CODE_FL:
                case VR_CODE.VR_CODE_IS:
                case VR_CODE.VR_CODE_SL:
                case VR_CODE.VR_CODE_SS:
                case VR_CODE.VR_CODE_UL:
                case VR_CODE.VR_CODE_US:
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// Appends one XML node per element at the current iterator level, under Alias; sequence
        /// elements recurse through LoadSequence, so the XML nesting follows the element nesting.
        /// </summary>
        private static void LoadFromIterator(DCXELMIterator elIt, XmlDocument doc, XmlNode Alias, bool ForEdit, bool UseUnicode, bool IsMeta = false)
        {
            DCXELM el = null;
            for (; !elIt.AtEnd(); elIt.Next())
            {
                el = elIt.Get();
                XmlNode node;
                string TagName;
                try
                {
                    // Tags with no enum name format as a plain number, whose first character is a
                    // digit, so they are shown as "?".
                    TagName = ((DICOM_TAGS_ENUM)el.Tag).ToString();
                    if (char.IsDigit(TagName[0]))
                        TagName = "?";
                }
                catch (Exception)
                {
                    TagName = "?";
                    
                }
                string value;
                string FilePath = "";
                // ExtractValue runs before this node takes NodeId, so a side file it writes is
                // named after the ID this node is about to get.
                value = ExtractValue(el, ForEdit, IsMeta, UseUnicode, out FilePath);
                string NodeType = "Item";
                if (el.ValueRepresentation == VR_CODE.VR_CODE_SQ)
                    NodeType = "Sequence";
                node = doc.CreateNode(XmlNodeType.Element, NodeType, "");
                XmlAttribute attr = doc.CreateAttribute("TagName");
                if (el.ValueRepresentation == VR_CODE.VR_CODE_SQ && Alias.Name != "DICOM")
                {
                    attr.Value = TagName;
                }
                else
                {
                    attr.Value = TagName;
                };
                node.Attributes.Append(attr);
                attr = doc.CreateAttribute("IsMeta");
                attr.Value = IsMeta ? "true" : "false";
                node.Attributes.Append(attr);     
                attr = doc.CreateAttribute("ID");
                attr.Value = NodeId.ToString();
                node.Attributes.Append(attr);
                // The counter goes up once per node, across every level of the tree, so IDs are
                // unique within the document and follow document order.
                NodeId++; 
                attr = doc.CreateAttribute("Tag");
                attr.Value = el.Tag.ToString();
                node.Attributes.Append(attr);
                attr = doc.CreateAttribute("Length");
                attr.Value = el.Length.ToString();
                node.Attributes.Append(attr);
                attr = doc.CreateAttribute("VR");
                attr.Value = el.ValueRepresentation.ToString().Replace("VR_CODE_", "");
                node.Attributes.Append(attr);
                if (FilePath != "")
                {
                    attr = doc.CreateAttribute("BinaryPath");
                    attr.Value = FilePath;
                    node.Attributes.Append(attr);
                }
                // Sequence nodes carry no text; their content is the child item nodes that
                // LoadSequence adds.
                if (el.ValueRepresentation != VR_CODE.VR_CODE_SQ)
                {
                    node.InnerText = value;
                    Alias.AppendChild(node);
                }
                else
                {
                    attr = doc.CreateAttribute("IsSequenceItem");
                    attr.Value = "false";
                    node.Attributes.Append(attr);
                    // The sequence node is attached before its items are loaded, so it gets a
                    // lower ID than all of its descendants.
                    Alias.AppendChild(node);                    
                    LoadSequence(el, doc, node, TagName, el.Tag.ToString(), el.Length.ToString(), ForEdit, UseUnicode);
                }
            }
        }

        /// <summary>
        /// Returns the element value as text, or "" if any step throws. Numeric VRs with more than
        /// one value become a backslash-joined list; for example, the float array {1.5, 2} gives
        /// "1.5\2". For OW/OB data being edited, the raw ushort values may be written to a side
        /// file whose path is returned through FilePath.
        /// </summary>
        private static string ExtractValue(DCXELM el, bool ForEdit, bool IsMeta, bool UseUnicode, out string FilePath)
        {
            string value = "";
            FilePath = "";
            bool ValueIsArray = false;
            try
            {
                if (el.ValueArray != null && IfValueIsNumeric(el.ValueRepresentation))
                {
                    float[] floatValues = el.ValueArray as float[];
                    int[] intValues = el.ValueArray as int[];
                    // A single-value array is skipped here and handled by the plain-value path
                    // below.
                    if ((floatValues != null && floatValues.Length > 1) || (intValues != null && intValues.Length > 1))
                    {
                        if (floatValues != null)
                        {
                            ValueIsArray = true;
                            for (int i = 0; i < floatValues.Length; ++i)
                            {
                                if (i > 0)
                                    value += "\\";
                                value += floatValues[i];
                            }
                        }
                        else
                        {
                            if (intValues != null)
                            {
                                ValueIsArray = true;
                                for (int i = 0; i < intValues.Length; ++i)
                                {
                                    if (i > 0)
                                        value += "\\";
                                    value += intValues[i];
                                }
                            }
                        }
                    }
                }

                if (!ValueIsArray)
                {
                    bool UseValue = el.Value != null;
                    // When editing, an OW/OB value is sent to a side file only if its ushort array
                    // is not empty and its count equals the element Length.
                    if (UseValue && ForEdit &&
                        ((el.ValueRepresentation == VR_CODE.VR_CODE_OW ||
                        el.ValueRepresentation == VR_CODE.VR_CODE_OB)))
                    {
                        if (el.ValueArray is ushort[] && el.Length != 0)
                        {
                            if ((el.ValueArray as ushort[]).Length != 0
                                && (el.ValueArray as ushort[]).Length == (long)el.Length)
                                UseValue = false;
                        }
                    }
                    if (UseValue)
                    {
                        value = DCXFunctions.GetValueWithEncodingIfNeed(el, UseUnicode);
                    }
                    else
                    {
                        // In the side-file case, the text value is just the object's ToString
                        // result, not the data.
                        value = el.Value != null ? el.Value.ToString() : "";
                        // Meta elements and the two excluded tags never get side files, and
                        // SaveStructure leaves those two tags in place instead of rewriting them.
                        if (!IsMeta && el.Tag != (int)DICOM_TAGS_ENUM.PixelData && el.Tag != (int)DICOM_TAGS_ENUM.EncapsulatedDocument)
                        {
                            if (el.ValueRepresentation == VR_CODE.VR_CODE_OW ||
                            el.ValueRepresentation == VR_CODE.VR_CODE_OB)
                            {
                                if (el.ValueArray != null)
                                {
                                    ushort[] myArray = el.ValueArray as ushort[];
                                    // A new folder path is computed for each side file, so values
                                    // written at different moments can land in different
                                    // subfolders.
                                    BinaryFolder = Path.Combine(EditedFolder, DateTime.Now.ToString("yyyyMMddhhmmssttt"));
                                    if (!Directory.Exists(BinaryFolder))
                                        Directory.CreateDirectory(BinaryFolder);
                                    // For example, while node 37 is being built, this file is
                                    // "37_<unique part>.txt", which ties the file to that node's ID
                                    // and keeps it apart from node 37 of a document loaded in the same second.
                                    FilePath = Path.Combine(BinaryFolder, NodeId.ToString() + "_" + Guid.NewGuid().ToString("N") + ".txt");
                                    using (FileStream fs = new FileStream(FilePath, FileMode.OpenOrCreate, FileAccess.Write))
                                    using (BinaryWriter writer = new BinaryWriter(fs))
                                    {
                                        foreach (ushort i in myArray)
                                        {
                                            writer.Write(i);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                value = "";
            }
            return value;
        }

        /// <summary>
        /// Turns each item of the sequence element into a child "Sequence" node with IsSequenceItem
        /// "true" and TagName "Item[n]", counting from 1. Each item node repeats the parent's Tag
        /// and Length, and its elements are loaded beneath it by LoadFromIterator.
        /// </summary>
        private static void LoadSequence(DCXELM elAlias, XmlDocument doc, XmlNode Alias, string SeqTagName, string SeqTag, string SeqLength, bool ForEdit, bool UseUnicode)
        {
            DCXOBJIterator it = elAlias.Value as DCXOBJIterator;
            // A sequence value that is not an object iterator produces no item nodes.
            if (it == null)
                return;
            DCXOBJ obj = null;           
            XmlNode node = Alias;
            int ItemNumber = 1;
            for (; !it.AtEnd(); it.Next())
            {
                node = doc.CreateNode(XmlNodeType.Element, "Sequence", "");
                XmlAttribute attr = doc.CreateAttribute("IsMeta");
                attr.Value = "false";
                node.Attributes.Append(attr);
                attr = doc.CreateAttribute("ID");
                attr.Value = NodeId.ToString();
                node.Attributes.Append(attr);
                NodeId++;
                attr = doc.CreateAttribute("IsSequenceItem");
                attr.Value = "true";
                node.Attributes.Append(attr);
                attr = doc.CreateAttribute("TagName");
                attr.Value = "Item[" + ItemNumber.ToString() + "]";
                node.Attributes.Append(attr);
                attr = doc.CreateAttribute("Tag");
                attr.Value = SeqTag;
                node.Attributes.Append(attr);
                attr = doc.CreateAttribute("Length");
                attr.Value = SeqLength;
                node.Attributes.Append(attr);
                attr = doc.CreateAttribute("VR");
                attr.Value = "SQ";
                node.Attributes.Append(attr);
                Alias.AppendChild(node);
                ItemNumber++;
                obj = it.Get();
                DCXELMIterator elIt = obj.iterator();
                LoadFromIterator(elIt, doc, node, ForEdit, UseUnicode, false);
                if (elIt != null)
                    if (System.Runtime.InteropServices.Marshal.IsComObject(elIt)) System.Runtime.InteropServices.Marshal.ReleaseComObject(elIt);
            }          
        }
        
        /// <summary>
        /// Rewrites the file at PathToDICOM in place from the XML tree: it opens the file, removes
        /// every element except the two excluded tags, then re-inserts each top-level node that is
        /// not marked Deleted. Meta items are not re-inserted.
        /// </summary>
        public static void SaveStructure(XmlDocument doc, string PathToDICOM)
        {
            bool UseUnicode = false;
            XmlAttribute elUni = doc.DocumentElement.Attributes["UseUnicode"];
            if (elUni != null)
                UseUnicode = elUni.Value == "true";
            // Reset on each save; InsertSequenceToDICOM adds one counter per sequence written, at
            // every nesting level.
            SeqCounters = new List<SequenceCounter>();
            DCXOBJ obj = new DCXOBJClass();
            obj.openFile(PathToDICOM);
            DCXELMIterator elIt = obj.iterator();
            DCXELM el = null;
            for (; !elIt.AtEnd(); elIt.Next())
            {
                el = elIt.Get();
                if (el.Tag != (int)DICOM_TAGS_ENUM.PixelData && el.Tag != (int)DICOM_TAGS_ENUM.EncapsulatedDocument)
                    obj.RemoveElement(el.Tag);
            }

            int tag;
            foreach ( XmlNode nd in doc.DocumentElement.ChildNodes )
            {
                if (GetAttributeText(nd, "Deleted") != null)
                    continue;
                if ( nd.Name == "Item" && GetAttributeText( nd, "IsMeta" ) != "true" )
                {
                    tag = Convert.ToInt32(GetAttributeText(nd, "Tag"));
                    // The two excluded tags kept their original values when the other elements
                    // were removed, so inserting them again is skipped.
                    if (tag != (int)DICOM_TAGS_ENUM.PixelData && tag != (int)DICOM_TAGS_ENUM.EncapsulatedDocument)
                    {
                        InsertElement(obj, nd, UseUnicode);
                    }
                }
                if ( nd.Name == "Sequence" )
                {
                    InsertSequenceToDICOM( nd, obj, null, doc, UseUnicode );
                }
            }
            obj.saveFile(PathToDICOM);
        }
        /// <summary>
        /// Builds one element from an Item node. The VR attribute is prefixed with "VR_CODE_" and
        /// parsed as an enum name, so an unknown VR throws. For OW/OB, an existing side file at
        /// BinaryPath is read for Length bytes; otherwise the node text is used.
        /// </summary>
        private static void InsertElement(DCXOBJ obj, XmlNode node, bool UseUnicode)
        {
            DCXELM el = new DCXELMClass();
            el.Init(Convert.ToInt32(GetAttributeText(node, "Tag")));
            string VR = "VR_CODE_" + GetAttributeText(node, "VR");
            el.ValueRepresentation = (VR_CODE)Enum.Parse(typeof(VR_CODE), VR);
            if (el.ValueRepresentation == VR_CODE.VR_CODE_OW ||
                        el.ValueRepresentation == VR_CODE.VR_CODE_OB)
            {
                string binaryPath = GetAttributeText(node, "BinaryPath");
                // A node without a BinaryPath attribute gives null here, which fails File.Exists,
                // so the text branch is taken.
                if (binaryPath != "" && File.Exists(binaryPath))
                    el.SetValueFromFile(binaryPath, 0, Convert.ToInt32(GetAttributeText(node, "Length")));
                else
                    el.Value = node.InnerText.Trim();
            }
            else
            {
                DCXFunctions.SetElementStringValue(el, UseUnicode, node.InnerText.Trim());
            }
            obj.insertElement(el);
        }

        private static List< SequenceCounter> SeqCounters;

        /// <summary>
        /// Records a SequenceCounter with the parent item's ID, or "Main" at top level, the tag and
        /// the number of items that are not deleted. If no items are left, no SQ element is
        /// inserted, so the sequence drops out of the saved file.
        /// </summary>
        private static void InsertSequenceToDICOM(XmlNode SeqNode, DCXOBJ obj, XmlNode ParentNode, XmlDocument doc, bool UseUnicode)
        {
            string tag = GetAttributeText(SeqNode, "Tag");
            string parentID = ParentNode == null ? "Main" : GetAttributeText(ParentNode, "ID" );
            List<XmlNode> seqNodes = new List<XmlNode>( );
            XmlNodeList ndList = SeqNode.SelectNodes("Sequence");
            foreach (XmlNode node in ndList)
            {
                if (GetAttributeText(node, "Deleted") != null)
                    continue;
                seqNodes.Add(node);
            }
            SequenceCounter counter = new SequenceCounter();
            counter.ID = parentID;
            counter.Tag = tag;
            counter.Counter = seqNodes.Count;
            SeqCounters.Add(counter);
            if (seqNodes.Count == 0)
                return;
            // Each item node becomes one object in this iterator, which is then set as the value
            // of the SQ element.
            DCXOBJIterator objects_sq = new DCXOBJIteratorClass();

            foreach (XmlNode nd in seqNodes)
            {
                InsertSequenceNode(objects_sq, nd, UseUnicode);
            }
            DCXELM el = new DCXELMClass();
            el.Init(Convert.ToInt32(tag));
            el.ValueRepresentation = VR_CODE.VR_CODE_SQ;
            el.Value = objects_sq;
            obj.insertElement(el);
        }
        private static void InsertSequenceNode(DCXOBJIterator  objects_sq, XmlNode sNode, bool UseUnicode)
        {
            // here for each sequence node
            DCXOBJ obj = new DCXOBJClass();
            // Nested sequences recurse with this item node as the parent, so their counters record
            // the item's ID.
            foreach ( XmlNode nd in sNode.ChildNodes )
            {
                if (GetAttributeText(nd, "Deleted") != null)
                    continue;
                if  ( nd.Name == "Item" )
                {
                    InsertElement( obj, nd, UseUnicode );
                }
                if ( nd.Name == "Sequence" )
                {
                    InsertSequenceToDICOM(nd, obj, sNode, null, UseUnicode );
                }
            }
            objects_sq.Insert(obj);
            
        }       
        /// <summary>
        /// Returns null when the attribute or the attribute collection is missing; callers test
        /// "Deleted" against null to detect deleted nodes.
        /// </summary>
        public static string GetAttributeText(XmlNode inXmlNode, string name)
        {
            XmlAttribute attribute = inXmlNode.Attributes == null ? null : inXmlNode.Attributes[name];
            return attribute == null ? null : attribute.Value; 
        }

        /// <summary>
        /// Linear search for an exact match on the trimmed argument; returns null if there is no
        /// match or the dictionary has not been loaded yet.
        /// </summary>
        public static DicEntry FindInDicByTag(string ByTag)
        {
            foreach (DicEntry one in DicEntries)
            {
                if (one.Tag == ByTag.Trim())
                    return one;
            }
            return null;
        }

        /// <summary>
        /// Reads "dicom.dic" relative to the working directory, one entry per line; entries whose
        /// Name is "NotEntry" are skipped, and a missing file leaves the list empty.
        /// </summary>
        private static void LoadDicomDic()
        {
            DicEntries.Clear();
            if (File.Exists(@"dicom.dic"))
            {
                using (StreamReader sr = new StreamReader(@"dicom.dic"))
                {
                    string line;
                    do
                    {
                        line = sr.ReadLine();
                        DicEntry dtEntry = new DicEntry(line);
                        if ( dtEntry.Name != "NotEntry" )
                            DicEntries.Add(dtEntry);
                    } while (line != null);
                }
            }
        }

        /// <summary>
        /// Gives the node the next shared ID if it has an ID attribute; the counter is advanced
        /// either way.
        /// </summary>
        public static void SetID(XmlNode node)
        {
            XmlAttribute attribId = node.Attributes == null ? null : node.Attributes["ID"];
            if (attribId != null)
                attribId.Value = NodeId.ToString();
            NodeId++;
        }

        private static int NodeId = 1;


        /// <summary>
        /// Only direct "Item" children of Alias are searched, and only the first match is changed;
        /// if no node matches, nothing happens.
        /// </summary>
        public static void SetItemNodeValue(int TagEnum, string TagValue, XmlNode Alias)
        {
            foreach (XmlNode nd in Alias.ChildNodes)
            {
                if (nd.Name == "Item")
                {
                    if (Convert.ToInt32(GetAttributeText(nd, "Tag")) == TagEnum)
                    {
                        nd.InnerText = TagValue;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Returns "" both when no matching Item child exists and when its value is empty.
        /// </summary>
        public static string GetItemNodeValue(int TagEnum, XmlNode Alias)
        {
            foreach (XmlNode nd in Alias.ChildNodes)
            {
                if (nd.Name == "Item")
                {
                    if (Convert.ToInt32(GetAttributeText(nd, "Tag")) == TagEnum)
                    {
                        return nd.InnerText;
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// The node stays in the tree with a "Deleted" attribute; SaveStructure and
        /// InsertSequenceNode skip such nodes, so only the first matching Item is left out of the
        /// saved file.
        /// </summary>
        public static void DeleteItemNode(int TagEnum, XmlDocument doc, XmlNode Alias)
        {
            foreach (XmlNode nd in Alias.ChildNodes)
            {
                if (nd.Name == "Item")
                {
                    if (Convert.ToInt32(GetAttributeText(nd, "Tag")) == TagEnum)
                    {
                        XmlAttribute attr = doc.CreateAttribute("Deleted");
                        attr.Value = "true";
                        nd.Attributes.Append(attr);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Creates a node for a new tag, using the VR the element reports after Init, takes the
        /// next shared ID and appends the node to Alias, or to the document root when Alias is
        /// null. A sequence gets no text and no items.
        /// </summary>
        public static XmlNode CreateNodeFromTag(int TagEnum, XmlDocument doc, XmlNode Alias, string TagValue = "")
        {
            DCXELM el = new DCXELMClass();
            el.Init(TagEnum);
            string NodeType = "Item";
            if (el.ValueRepresentation == VR_CODE.VR_CODE_SQ)
                NodeType = "Sequence";
            XmlNode node = doc.CreateNode(XmlNodeType.Element, NodeType, "");

            string TagName;
            try
            {
                TagName = ((DICOM_TAGS_ENUM)el.Tag).ToString();
                if (char.IsDigit(TagName[0]))
                    TagName = "?";
            }
            catch (Exception)
            {
                TagName = "?";

            }

            XmlAttribute attr = doc.CreateAttribute("TagName");
            if (el.ValueRepresentation == VR_CODE.VR_CODE_SQ && Alias != null && Alias.Name != "DICOM")
            {
                attr.Value = TagName;
            }
            else
            {
                attr.Value = TagName;
            }
            node.Attributes.Append(attr);
            attr = doc.CreateAttribute("IsMeta");
            attr.Value = "false";
            node.Attributes.Append(attr);
            attr = doc.CreateAttribute("ID");
            attr.Value = NodeId.ToString();
            node.Attributes.Append(attr);
            NodeId++;
            attr = doc.CreateAttribute("Tag");
            attr.Value = el.Tag.ToString();
            node.Attributes.Append(attr);
            attr = doc.CreateAttribute("Length");
            attr.Value = el.Length.ToString();
            node.Attributes.Append(attr);
            attr = doc.CreateAttribute("VR");
            attr.Value = el.ValueRepresentation.ToString().Replace("VR_CODE_", "");
            node.Attributes.Append(attr);
            if (el.ValueRepresentation != VR_CODE.VR_CODE_SQ)
            {
                node.InnerText = TagValue;
            }
            if (Alias != null)
            {
                Alias.AppendChild(node);
            }
            else
            {
                doc.DocumentElement.AppendChild(node);
            }
            return node;
        }
    }

    /// <summary>
    /// One record per sequence written during SaveStructure: the parent item ID, or "Main", the
    /// sequence tag and the number of items that are not deleted.
    /// </summary>
    public class SequenceCounter
    {
        public string ID;
        public string Tag;
        public int Counter;
    }
}
