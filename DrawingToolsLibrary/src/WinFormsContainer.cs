using System.Collections.Generic;
using System.Windows.Forms;

namespace DrawingToolsLibrary
{
    /// <summary>
    /// Representation of a container - for the WindowsForms tool.
    /// </summary>
    public class WinFormsContainer : IContainer
    {

        /// <summary>
        /// The container.
        /// </summary>
        private Microsoft.VisualBasic.PowerPacks.ShapeContainer _shapeContainer;

        /// <summary>
        /// Constructor - create a new container.
        /// </summary>
        public WinFormsContainer(PictureBox pPictureBox)
        {
            _shapeContainer = new Microsoft.VisualBasic.PowerPacks.ShapeContainer();
            
            _shapeContainer.Left = 0;
            _shapeContainer.Top = 0;
            _shapeContainer.Dock = DockStyle.Fill;  //set to get the container to be the same size as the PictureBox

            pPictureBox.Controls.Add(_shapeContainer);
        }

        /// <summary>
        /// Dynamically add a object which implements the IShape interface to the container.(Sets it to the back).
        /// </summary>
        /// <param name="child"></param>
        public void AddChild(IShape child)
        {
            Microsoft.VisualBasic.PowerPacks.Shape childShape = (child as WinFormsShape).WinShape;
            if (childShape != null)
            {
                _shapeContainer.Shapes.Add(childShape);
                _shapeContainer.Shapes.SetChildIndex(childShape, 0);
            }
            else
            {
                Label childLabel = (child as WinFormsShape).WinLabel;
                if (childLabel != null)
                {
                    (_shapeContainer.Parent as PictureBox).Controls.Add(childLabel);
                }
            }
        }

        /// <summary>
        /// Dynamically removes a object which implements the IShape interface from the container.
        /// </summary>
        /// <param name="child"></param>
        public void RemoveChild(IShape child)
        {
            Microsoft.VisualBasic.PowerPacks.Shape childShape = (child as WinFormsShape).WinShape;
            if (childShape != null)
            {
                _shapeContainer.Shapes.Remove(childShape);
            }
            Label childLabel = (child as WinFormsShape).WinLabel;
            if (childLabel != null)
            {
                (_shapeContainer.Parent as PictureBox).Controls.Remove(childLabel);
            }
        }

        /// <summary>
        /// Removes all the shapes from the container.
        /// </summary>
        public void ClearAll()
        {
            _shapeContainer.Shapes.Clear();
            Control.ControlCollection pc = (_shapeContainer.Parent as PictureBox).Controls;
            for (int i = pc.Count - 1; i >= 0; i--)
            {
                if (pc[i] is Label)
                {
                    pc.Remove(pc[i]);
                }
            }
        }
    }
}
