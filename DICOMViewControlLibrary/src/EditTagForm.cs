/*
 * Builds a tool window in code over one XML tag node: a multiline box filled from the node's
 * InnerText, with OK and Cancel buttons below. OK writes the text into the node itself, so the
 * caller's document is edited in place; Cancel closes and leaves the node untouched.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using DICOMCommon;

namespace DICOMViewControlLibrary
{
    /// <summary>
    /// Edits the value of one tag node of the DICOMStructure document; Changed tells whether the value was replaced.
    /// </summary>
    public class EditTagForm : Form
    {
        private XmlNode _Item;
        private TextBox txtValue;

        private bool _Changed = false;
        public bool Changed
        {
            get { return _Changed; }
        }

        public EditTagForm(XmlNode item)
        {
            _Item = item;
            // The title is the TagName attribute followed by the VR in parentheses.
            Text = DICOMStructure.GetAttributeText(item, "TagName") + " (" + DICOMStructure.GetAttributeText(item, "VR") + ")";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            Size = new Size(420, 150);

            txtValue = new TextBox();
            txtValue.Multiline = true;
            txtValue.ScrollBars = ScrollBars.Vertical;
            txtValue.Dock = DockStyle.Fill;
            txtValue.Text = item.InnerText;

            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.Dock = DockStyle.Right;
            btnOK.Click += btnOK_Click;
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.Dock = DockStyle.Right;
            // Cancel closes the modal form through its DialogResult alone; OK has none, so
            // btnOK_Click sets it after writing back.
            btnCancel.DialogResult = DialogResult.Cancel;
            CancelButton = btnCancel;

            Panel pnlButtons = new Panel();
            pnlButtons.Height = 28;
            pnlButtons.Dock = DockStyle.Bottom;
            pnlButtons.Controls.Add(btnOK);
            pnlButtons.Controls.Add(btnCancel);

            // The fill box is added before the bottom panel, so the panel docks first and the box
            // fills only the space above it.
            Controls.Add(txtValue);
            Controls.Add(pnlButtons);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Comparing first keeps Changed false when OK is pressed without an edit.
            if (txtValue.Text != _Item.InnerText)
            {
                _Item.InnerText = txtValue.Text;
                _Changed = true;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
