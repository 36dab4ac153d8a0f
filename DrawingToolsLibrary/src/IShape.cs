using System.Drawing;
using System.Windows.Forms;

namespace DrawingToolsLibrary
{
    /// <summary>
    /// Delegate to the function that handles a mouse event of a shape.
    /// </summary>
    public delegate void ToolsMouseEventHandler(object sender, MouseEventArgs e);

    /// <summary>
    /// A shape drawn in a container (line, rectangle or label).
    /// </summary>
    public interface IShape
    {
        object Tag { get; set; }
        bool Enabled { get; set; }
        ToolsMouseEventHandler MouseDown { get; set; }
        ToolsMouseEventHandler MouseEnter { get; set; }
        ToolsMouseEventHandler MouseLeave { get; set; }
        ToolsMouseEventHandler MouseMove { get; set; }
        ToolsMouseEventHandler MouseUp { get; set; }

        /// <summary>
        /// Returns the origin of the shape; the mouse event coordinates are relative to it.
        /// </summary>
        Point GetPoint();
        void SetColor(Color clr);
        void SetCursorHand(bool Hand);
        void SetVisibility(bool Visible);
    }
}
