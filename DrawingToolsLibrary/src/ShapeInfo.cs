/*
 * Carried as a shape's Tag: MouseDownHandler switches on Description, and Tool holds the owning
 * tool. ShowHand starts true.
 */
using System.Drawing;

namespace DrawingToolsLibrary
{
    public class ShapeInfo
    {
        public string Description;
        public Color EnteredColor;
        public UIToolInterface Tool;
        public bool ShowHand;

        public ShapeInfo(
            string pDescription, 
            UIToolInterface pTool, 
            Color pEnteredColor)
        {
            this.Description = pDescription;
            this.EnteredColor = pEnteredColor;
            this.Tool = pTool;
            this.ShowHand = true;
        }
    }
}
