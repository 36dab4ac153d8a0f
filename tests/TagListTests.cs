/*
 * Drives the viewer's main form and its tag controls in a real window: the header tree of
 * TagViewer and the editable grid of DICOMTagsList. Private fields, controls and handlers are
 * reached through MainWindowTests.Field and reflection, and mouse clicks are simulated by invoking
 * protected On methods or private handlers directly. Test images come from Image, a 2 by 2 CT file
 * in the TestFiles folder that Dispose removes, while the edited copies that EditedHeader returns
 * are deleted by the tests in finally blocks.
 */
using DICOMViewControlLibrary;
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DICOMViewer.Tests {
    /// <summary>The header of the shown image and the tag grid editor: tags by their keywords, filtered, edited and saved.</summary>
    public class TagListTests : IDisposable {
        readonly TestFiles files = new TestFiles();
        /// <summary>
        /// An empty argument array opens the form with no file; each test opens its own.
        /// </summary>
        readonly MainForm form = new MainForm(new string[0]);

        /// <summary>
        /// Showing the form and pumping messages creates the window handles the controls need
        /// before the tests click or fill them.
        /// </summary>
        public TagListTests() { form.Show(); Application.DoEvents(); }

        public void Dispose() { form.Dispose(); files.Dispose(); }

        string Image(params string[] more) {
            // Pixels 0, 100, 200 and 300 fill the 2 by 2 frame; any lines in more are appended
            // after the identifying ones, as TagGridFiltersEditsAddsDeletesAndSaves does with an
            // extra LO line.
            return files.Grey("in/a.dcm", 2, 2, new ushort[] { 0, 100, 200, 300 },
                ViewerFiles.Ids("PA", "1.9.1", "1.9.1.1", "1.9.1.1.1", "CT", ViewerFiles.CT).Concat(more).ToArray());
        }

        [Fact]
        public void HeaderShowsTagsByKeyword() {
            form.Open(new[] { Image() });
            Application.DoEvents();
            // Clicking toolStripMenuItem1 on the image view comes before the header tree is read,
            // as it does in EditedHeader.
            MainWindowTests.Field<ToolStripMenuItem>(form.ImageView, "toolStripMenuItem1").PerformClick();

            TagViewer header = MainWindowTests.Field<TagViewer>(form.ImageView, "dicomTagsList");
            string[] shown = MainWindowTests.Field<TreeView>(header, "tvMain").Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
            // Each node's text starts with the tag, two spaces, the keyword and a space;
            // StartsWith leaves whatever follows unchecked.
            foreach (string tag in new[] { "(0008,0016)  SOPClassUID ", "(0008,0018)  SOPInstanceUID ", "(0010,0010)  PatientName ",
                "(0010,0020)  PatientID ", "(0020,000D)  StudyInstanceUID ", "(0028,0010)  Rows " })
                Assert.Contains(shown, s => s.StartsWith(tag));
        }

        /// <summary>The header of the shown image after its Edit button: the tags of an editable copy; the copy's path comes back.</summary>
        TagViewer EditedHeader(out string copy) {
            form.Open(new[] { Image() });
            Application.DoEvents();
            MainWindowTests.Field<ToolStripMenuItem>(form.ImageView, "toolStripMenuItem1").PerformClick();
            // After btnSaveTags the study must list exactly one edited file; Assert.Single fails
            // on none or several.
            MainWindowTests.Field<Button>(form.ImageView, "btnSaveTags").PerformClick();
            Application.DoEvents();
            copy = Assert.Single(MainWindowTests.Field<DICOMViewerDAL.Study>(form.ImageView, "_CurrentStudy").EditedFiles).NewPath;
            return MainWindowTests.Field<TagViewer>(form.ImageView, "dicomTagsList");
        }

        static TreeNode Tag(TreeView tree, string tag) {
            // Single throws unless exactly one top-level node starts with the tag, so a missing or
            // doubled tag fails the test.
            return tree.Nodes.Cast<TreeNode>().Single(n => n.Text.StartsWith(tag));
        }

        [Fact]
        public void DoubleClickOnTheHeadingRowOfAnEditedHeaderChangesNothing() {
            TagViewer header = EditedHeader(out string copy);
            try {
                TreeView tree = MainWindowTests.Field<TreeView>(header, "tvMain");
                // Node 0 is the heading row above the tags, as Skip(1) in
                // HeaderFiltersTheFirstFileItShows also assumes.
                string heading = tree.Nodes[0].Text;
                typeof(TagViewer).GetMethod("tvMain_NodeMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(header, new object[] { header, new TreeNodeMouseClickEventArgs(tree.Nodes[0], MouseButtons.Left, 2, 0, 0) });
                Assert.Equal(heading, tree.Nodes[0].Text);
                // A double click on the heading must not mark the header as changed.
                Assert.False(header.Edited);
            } finally {
                System.IO.File.Delete(copy);
            }
        }

        [Fact]
        public void RightClickBesideARowsTextDeletesThatRow() {
            TagViewer header = EditedHeader(out string copy);
            try {
                TreeView tree = MainWindowTests.Field<TreeView>(header, "tvMain");
                TreeNode name = Tag(tree, "(0010,0010)"), id = Tag(tree, "(0010,0020)");
                // The selection sits on the patient ID row while the click lands on the patient
                // name row, so the delete has to follow the clicked row, not the selected one.
                tree.SelectedNode = id;
                // OnMouseDown raises the tree's MouseDown as a real right click would; the point
                // is 20 pixels right of the name's text and 2 below its top, inside the row but
                // off its text.
                typeof(TreeView).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(tree, new object[] { new MouseEventArgs(MouseButtons.Right, 1, name.Bounds.Right + 20, name.Bounds.Top + 2, 0) });
                MainWindowTests.Field<ContextMenuStrip>(header, "cmTag").Close();
                // cmTag is closed so that no menu stays open, and toolStripMenuItem3 is clicked
                // directly to delete the row that the right click chose.
                MainWindowTests.Field<ToolStripMenuItem>(header, "toolStripMenuItem3").PerformClick();

                Assert.DoesNotContain(name, tree.Nodes.Cast<TreeNode>());
                Assert.Contains(id, tree.Nodes.Cast<TreeNode>());
            } finally {
                System.IO.File.Delete(copy);
            }
        }

        [Fact]
        public void HeaderFiltersTheFirstFileItShows() {
            TagViewer header = new TagViewer { Dock = DockStyle.Fill };
            form.Controls.Add(header);
            // The filter is given with the first load of the file rather than applied afterwards.
            header.LoadTemplate(Image(), false, "PatientName", "");
            TreeView tree = MainWindowTests.Field<TreeView>(header, "tvMain");
            // Skip(1) passes over the heading row; exactly one tag row must remain.
            Assert.StartsWith("(0010,0010)  PatientName ", Assert.Single(tree.Nodes.Cast<TreeNode>().Skip(1)).Text);
        }

        static DataGridViewRow Row(DataGridView grid, string tag) {
            // Rows are matched by the text in the "Tag enum" column, such as "(0010,0010)"; Single
            // fails unless exactly one row has it.
            return grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["Tag enum"].Value == tag);
        }

        /// <summary>Types a value into the cell the grid is editing.</summary>
        static void Type(DataGridView grid, string value) {
            // A cell must be in edit mode, since EditingControl is null otherwise; EndEdit commits
            // the text to the cell.
            grid.EditingControl.Text = value;
            grid.EndEdit();
        }

        [Fact]
        public void TagGridFiltersEditsAddsDeletesAndSaves() {
            string file = Image("(0008,0080) LO [Old Hospital]");
            DICOMTagsList list = new DICOMTagsList { Dock = DockStyle.Fill };
            form.Controls.Add(list);
            list.BringToFront();
            DataGridView grid = list.Controls.OfType<DataGridView>().Single();

            list.LoadTemplate(file, false, "", "", false, false);
            // An empty path with a filter refilters the file already loaded, and only the patient
            // name row passes "PatientName".
            list.LoadTemplate("", false, "PatientName", "", false, false);
            Assert.Equal("(0010,0010)", Assert.Single(grid.Rows.Cast<DataGridViewRow>()).Cells["Tag enum"].Value);
            // An empty filter brings all rows back before editing.
            list.LoadTemplate("", false, "", "", false, false);

            // The SOP Instance UID keeps its value; the patient's name takes the new one.
            foreach (string tag in new[] { "(0008,0018)", "(0010,0010)" }) {
                grid.CurrentCell = Row(grid, tag).Cells["Value"];
                grid.BeginEdit(true);
                Type(grid, "New^Name");
            }
            // "New^Name" has eight characters, so the Length cell shows "8".
            Assert.Equal(new[] { "1.9.1.1.1", "New^Name", "8" }, new[] { Row(grid, "(0008,0018)").Cells["Value"].Value,
                Row(grid, "(0010,0010)").Cells["Value"].Value, Row(grid, "(0010,0010)").Cells["Length"].Value });
            // AddTag returns true and leaves the new row in edit mode, which the following Type
            // call needs.
            Assert.True(list.AddTag(0x00100030));
            Type(grid, "19700101");
            // A click on a row's X button: its cell becomes current, then the grid raises CellContentClick.
            grid.CurrentCell = Row(grid, "(0008,0080)").Cells["clmDelete"];
            typeof(DataGridView).GetMethod("OnCellContentClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid,
                new object[] { new DataGridViewCellEventArgs(grid.CurrentCell.ColumnIndex, grid.CurrentCell.RowIndex) });
            list.SaveChanges(files.PathOf("out.dcm"), false);

            string dump = TestFiles.Dump(files.PathOf("out.dcm"));
            Assert.Contains("(0010,0010) PN [New^Name]", dump);
            Assert.Contains("(0010,0030) DA [19700101]", dump);
            Assert.Contains("(0008,0018) UI [1.9.1.1.1]", dump);
            Assert.DoesNotContain("(0008,0080)", dump);
            // The pixel data must survive the save: 0, 100, 200 and 300 dump as the hex words
            // 0000, 0064, 00c8 and 012c.
            Assert.Contains("(7fe0,0010) OW 0000\\0064\\00c8\\012c", dump);
        }

        [Fact]
        public void TagAddedUnderAFilterIsEditedInTheListsCharacterSet() {
            DICOMTagsList list = new DICOMTagsList { Dock = DockStyle.Fill };
            form.Controls.Add(list);
            list.BringToFront();
            DataGridView grid = list.Controls.OfType<DataGridView>().Single();

            list.LoadTemplate(Image(), false, "", "", false, false);
            // The tag is added while the "Patient" filter is active, so the new row must still be
            // found and edited under it.
            list.LoadTemplate("", false, "Patient", "", false, false);
            Assert.True(list.AddTag(0x00101005));
            Type(grid, "M\u00fcller");
            // Six bytes in ISO 8859-1, the list's character set; seven in UTF-8, padded to eight.
            Assert.Equal("6", Row(grid, "(0010,1005)").Cells["Length"].Value);
        }
    }
}
