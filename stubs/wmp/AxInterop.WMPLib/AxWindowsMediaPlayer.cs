// Stand-in for AxWMPLib.AxWindowsMediaPlayer (Windows Media Player ActiveX control): plays nothing, shows the URL it was given (openPlayer in the player's one window of its own) and raises its mouse and key events.
using System;
using System.Drawing;
using System.Windows.Forms;
using WMPLib;

namespace AxWMPLib
{
    public class AxWindowsMediaPlayer : Control
    {
        private string _URL = "";
        private readonly PlayerControls _Ctlcontrols = new PlayerControls();

        public event _WMPOCXEvents_MouseDownEventHandler MouseDownEvent;
        public event _WMPOCXEvents_KeyDownEventHandler KeyDownEvent;

        public AxWindowsMediaPlayer()
        {
            BackColor = Color.Black;
            ForeColor = Color.White;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        /// <summary>The media shown; nothing is played.</summary>
        public string URL
        {
            get { return _URL; }
            set { _URL = value ?? ""; Invalidate(); }
        }

        public bool enableContextMenu { get; set; }

        public IWMPControls Ctlcontrols
        {
            get { return _Ctlcontrols; }
        }

        /// <summary>A media item for the file; its attributes are not read, so each is "".</summary>
        public IWMPMedia newMedia(string bstrURL)
        {
            return new MediaItem();
        }

        private static Form _Player;

        /// <summary>Opens the player's own window on the media: one window, as the player has, that shows the URL.</summary>
        public void openPlayer(string bstrURL)
        {
            if (_Player == null || _Player.IsDisposed)
            {
                _Player = new Form { ClientSize = new Size(640, 480) };
                _Player.Controls.Add(new AxWindowsMediaPlayer { Dock = DockStyle.Fill });
            }
            _Player.Text = ((AxWindowsMediaPlayer)_Player.Controls[0]).URL = bstrURL;
            _Player.Show();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, _URL, Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            short button = (short)(e.Button == MouseButtons.Left ? 1 : e.Button == MouseButtons.Right ? 2 : e.Button == MouseButtons.Middle ? 4 : 0);
            if (MouseDownEvent != null)
                MouseDownEvent(this, new _WMPOCXEvents_MouseDownEvent(button, ShiftState(ModifierKeys), e.X, e.Y));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (KeyDownEvent != null)
                KeyDownEvent(this, new _WMPOCXEvents_KeyDownEvent((short)e.KeyCode, ShiftState(e.Modifiers)));
        }

        /// <summary>1 Shift, 2 Ctrl, 4 Alt, as the control reports them.</summary>
        private static short ShiftState(Keys modifiers)
        {
            return (short)(((modifiers & Keys.Shift) != 0 ? 1 : 0) | ((modifiers & Keys.Control) != 0 ? 2 : 0) | ((modifiers & Keys.Alt) != 0 ? 4 : 0));
        }

        private class PlayerControls : IWMPControls
        {
            public void play() { }
            public void pause() { }
            public void stop() { }
        }

        private class MediaItem : IWMPMedia
        {
            public string getItemInfo(string bstrItemName) { return ""; }
        }
    }
}
