/*
 * Tests the XML view of a DICOM file that DICOMStructure gives. A file is built from dump lines
 * and loaded as an XmlDocument whose nodes carry Tag, TagName and IsMeta attributes. It is then
 * edited with the Set, Delete and Create calls, saved, and read back both as a dump and as a fresh
 * load of a copy. A second test checks the messages for a missing file and for a non-DICOM file.
 */
using DICOMCommon;
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace DICOMViewer.Tests {
    /// <summary>
    /// Shares the "Home folder" xUnit collection with GlobalObjectsTests, so tests of the two
    /// classes never run in parallel.
    /// </summary>
    [Collection("Home folder")]
    public class DicomStructureTests : IDisposable {
        readonly TestFiles files = new TestFiles();

        public void Dispose() { files.Dispose(); }

        /// <summary>
        /// Matches the Tag attribute against the tag written as a decimal string, e.g. 0x00100010
        /// becomes "1048592"; First throws if no child matches.
        /// </summary>
        static XmlNode Node(XmlNode parent, int tag) {
            return parent.ChildNodes.Cast<XmlNode>().First(n => DICOMStructure.GetAttributeText(n, "Tag") == tag.ToString());
        }

        [Fact]
        public void EditsTagsAsXmlAndSavesThem() {
            string file = files.Dump2Dcm("edit.dcm",
                "(0008,0005) CS [ISO_IR 192]", "(0008,0016) UI =SecondaryCaptureImageStorage", "(0008,0018) UI [1.2.3.4.5]",
                "(0008,0060) CS [OT]", "(0008,1140) SQ (Sequence with undefined length)", "(fffe,e000) na (Item with undefined length)",
                "(0008,1150) UI =SecondaryCaptureImageStorage", "(0008,1155) UI [1.2.3.4.4]", "(fffe,e00d) na", "(fffe,e0dd) na",
                "(0009,0010) LO [ACME]", "(0009,1001) LO [private]", "(0010,0010) PN [Jörg^Anna]", "(7fe0,0010) OW 0102\\0304");

            XmlDocument doc = DICOMStructure.LoadStructure(file, true);

            XmlElement root = doc.DocumentElement;
            // Each top-level node must read IsMeta "true" when its group, the tag shifted right by
            // 16, is 0002, and "false" for every other group.
            Assert.All(root.ChildNodes.Cast<XmlNode>(), n => Assert.Equal(
                (Convert.ToInt32(DICOMStructure.GetAttributeText(n, "Tag")) >> 16 == 2).ToString().ToLower(), DICOMStructure.GetAttributeText(n, "IsMeta")));
            Assert.Equal("Jörg^Anna", DICOMStructure.GetItemNodeValue(0x00100010, root));
            // The private element in group 0009 has no dictionary name, so its TagName is "?".
            Assert.Equal("?", DICOMStructure.GetAttributeText(Node(root, 0x00091001), "TagName"));
            XmlNode item = Node(root, 0x00081140).FirstChild;
            Assert.Equal("Item[1]", DICOMStructure.GetAttributeText(item, "TagName"));
            Assert.Equal("1.2.3.4.4", DICOMStructure.GetItemNodeValue(0x00081155, item));

            DICOMStructure.SetItemNodeValue(0x00100010, "Zoë^Anna", root);
            DICOMStructure.SetItemNodeValue(0x00081155, "1.2.3.4.9", item);
            DICOMStructure.DeleteItemNode(0x00080060, doc, root);
            DICOMStructure.CreateNodeFromTag(0x00081030, doc, null, "Edited study");
            DICOMStructure.SaveStructure(doc, file);

            // Loading the same path again with true is expected to return the very document that
            // was edited, not a new parse.
            Assert.Same(doc, DICOMStructure.LoadStructure(file, true));
            string dump = TestFiles.Dump(file);
            Assert.Contains("(0010,0010) PN [Zoë^Anna]", dump);
            Assert.Contains("(0008,1155) UI [1.2.3.4.9]", dump);
            Assert.Contains("(0008,1030) LO [Edited study]", dump);
            Assert.Contains("(0009,1001) LO [private]", dump);
            Assert.Contains("(7fe0,0010) OW 0102\\0304", dump);
            // After the save, the meta header's media storage SOP instance UID must still equal
            // the object's 1.2.3.4.5.
            Assert.Contains("(0002,0003) UI [1.2.3.4.5]", dump);
            Assert.DoesNotContain("(0008,0060)", dump);
            // The copy is loaded with false under a new path, so its values come from the saved
            // bytes; the deleted modality reads as "".
            string copy = Path.Combine(files.Dir, "copy.dcm");
            File.Copy(file, copy);
            XmlElement reloaded = DICOMStructure.LoadStructure(copy, false).DocumentElement;
            Assert.Equal("Zoë^Anna", DICOMStructure.GetItemNodeValue(0x00100010, reloaded));
            Assert.Equal("", DICOMStructure.GetItemNodeValue(0x00080060, reloaded));
        }

        [Fact]
        public void LoadRefusesMissingAndNonDicomFiles() {
            string missing = Path.Combine(files.Dir, "none.dcm");
            Assert.Contains("doesn't exist", Assert.ThrowsAny<Exception>(() => DICOMStructure.LoadStructure(missing, false)).Message);
            string text = files.Text("text.dcm", "plain text");
            Assert.Equal("Not valid DICOM file", Assert.ThrowsAny<Exception>(() => DICOMStructure.LoadStructure(text, false)).Message);
        }
    }
}
