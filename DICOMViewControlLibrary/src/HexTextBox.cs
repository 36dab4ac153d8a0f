/*
 * Wraps a borderless, uppercase TextBox that takes only hex digits and control keys, and converts
 * between its text and an int. The TagValue setter raises _SettingValue around its text change so
 * that TextChanged stays silent for it; the getter parses the text each time it is read.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace DICOMViewControlLibrary
{
    /// <summary>
    /// Entry box for a tag number in hex (up to 8 digits). TagValue 0 or less shows an empty box;
    /// HexChangedHandler gets the value whenever the user changes the digits.
    /// </summary>
    public class HexTextBox : UserControl
    {
        private TextBox txtHex;
        private bool _SettingValue = false;

        private HexChanged _HexChanged = null;
        public HexChanged HexChangedHandler
        {
            get { return _HexChanged; }
            set { _HexChanged = value; }
        }

        public HorizontalAlignment TextAlignment
        {
            get { return txtHex.TextAlign; }
            set { txtHex.TextAlign = value; }
        }

        public int TagValue
        {
            get
            {
                int v;
                // Eight digits can go past int.MaxValue: 80000000 and above parse as negative
                // ints, FFFFFFFF as -1, and the setter shows any such value as an empty box.
                return int.TryParse(txtHex.Text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v) ? v : 0;
            }
            set
            {
                _SettingValue = true;
                // X8 pads to eight digits, so 0x00100010 shows as "00100010".
                txtHex.Text = value > 0 ? value.ToString("X8") : "";
                _SettingValue = false;
            }
        }

        public HexTextBox()
        {
            txtHex = new TextBox();
            txtHex.BorderStyle = BorderStyle.None;
            txtHex.Dock = DockStyle.Fill;
            txtHex.MaxLength = 8;
            txtHex.CharacterCasing = CharacterCasing.Upper;
            txtHex.KeyPress += txtHex_KeyPress;
            txtHex.TextChanged += txtHex_TextChanged;
            // A click on the inner box is raised again as this control's own Click, so handlers
            // attached to the control receive it.
            txtHex.Click += (s, e) => OnClick(e);
            Controls.Add(txtHex);
        }

        private void txtHex_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Control characters pass so Backspace and Ctrl shortcuts work; text pasted in is not
            // checked here, and non-hex text then reads as 0.
            if (!char.IsControl(e.KeyChar) && !Uri.IsHexDigit(e.KeyChar))
                e.Handled = true;
        }

        private void txtHex_TextChanged(object sender, EventArgs e)
        {
            if (!_SettingValue && _HexChanged != null)
                _HexChanged(TagValue);
        }
    }
}
