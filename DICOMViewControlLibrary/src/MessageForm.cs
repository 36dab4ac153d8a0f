/*
 * Builds a modal dialog in code: an auto-sized label above a right-to-left row of buttons, with
 * the form growing or shrinking to fit. Each button records its MessageAction and closes the form;
 * closing it any other way leaves SelectedMessageAction at None. The buttons set no DialogResult,
 * so callers read SelectedMessageAction after ShowDialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DICOMViewControlLibrary
{
    public enum MessageType { Error, Warning }

    public enum MessageButtons { OK, YesNo }

    public enum MessageAction { None, OK, Yes, No }

    /// <summary>
    /// Modal message box of the viewer: the text, and OK or Yes/No buttons; the button pressed is in SelectedMessageAction.
    /// </summary>
    public class MessageForm : Form
    {
        private MessageAction _SelectedMessageAction = MessageAction.None;
        public MessageAction SelectedMessageAction
        {
            get { return _SelectedMessageAction; }
        }

        public MessageForm(string Text, MessageType Type, MessageButtons Buttons, string Caption = "")
        {
            // With no caption the title is the type name, "Error" or "Warning".
            this.Text = Caption != "" ? Caption : Type.ToString();
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(12);

            FlowLayoutPanel pnlButtons = new FlowLayoutPanel();
            pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            pnlButtons.Dock = DockStyle.Bottom;
            pnlButtons.AutoSize = true;
            if (Buttons == MessageButtons.YesNo)
            {
                // Right-to-left flow puts the first-added button at the far right, so No sits
                // right of Yes; the last added, Yes or OK, becomes AcceptButton and answers Enter.
                pnlButtons.Controls.Add(AddButton("No", MessageAction.No));
                pnlButtons.Controls.Add(AddButton("Yes", MessageAction.Yes));
            }
            else
            {
                pnlButtons.Controls.Add(AddButton("OK", MessageAction.OK));
            }
            AcceptButton = (IButtonControl)pnlButtons.Controls[pnlButtons.Controls.Count - 1];

            Label lblText = new Label();
            lblText.Text = Text;
            lblText.AutoSize = true;
            // Width is capped at 500 pixels while a height of 0 leaves it free, so long text wraps
            // onto more lines.
            lblText.MaximumSize = new Size(500, 0);
            lblText.Dock = DockStyle.Fill;
            // Only errors get dark red text; warnings use the system text color.
            lblText.ForeColor = Type == MessageType.Error ? Color.DarkRed : SystemColors.ControlText;

            // The label is added before the button panel, so the panel docks to the bottom first
            // and the label fills what remains.
            Controls.Add(lblText);
            Controls.Add(pnlButtons);
        }

        private Button AddButton(string Caption, MessageAction Action)
        {
            Button btn = new Button();
            btn.Text = Caption;
            btn.Click += (s, e) => { _SelectedMessageAction = Action; Close(); };
            return btn;
        }
    }
}
