/*
 * Turns vertical drags into ScrollImage callbacks: MouseDown sets an anchor, a move more than 20
 * pixels below it calls the callback with true, and one more than 20 pixels above calls it with
 * false, after which the anchor moves to the current point. Horizontal motion is measured but has
 * no effect.
 */
using System.IO;
using System.Drawing;

namespace DICOMViewLibrary
{
    public class ScrollUserTool : IUserToolInterface
    {

        #region IUserToolInterface Members

        private ImageManipulator _ImageManipulator;

        private bool mouseDown = false;

        private int lastX, lastY;
        /// <summary>
        /// May be null; a large enough move still re-anchors and returns true, only without any
        /// step.
        /// </summary>
        private ScrollImage _ScrollImage = null;

        public ScrollImage ScrollImage
        {
            get { return _ScrollImage; }
            set { _ScrollImage = value; }
        }

        public ScrollUserTool(ImageManipulator imgMan)
        {
            _ImageManipulator = imgMan;
        }

        public MemoryStream GetCursor()
        {
            return new MemoryStream(ImgResources.ScrollCursor);
        }

        public UserTools GetMyType()
        {
            return UserTools.Scroll;
        }

        public void MouseDown(int MouseX, int MouseY)
        {
            mouseDown = true;
            lastX = MouseX;
            lastY = MouseY;
        }

        public void MouseUp(int MouseX, int MouseY)
        {
            mouseDown = false;
        }

        public bool MouseMove(int MouseX, int MouseY, ref Bitmap BitmapToDraw)
        {
            if (mouseDown)
            {
                double diffV = MouseY - lastY;
                double diffH = MouseX - lastX;
                // With the anchor at y=100, a move to y=125 gives diffV 25, so the callback gets
                // true and the anchor becomes 125; a move to y=78 instead gives -22, which passes
                // false.
                if (diffV < -20)
                {
                    if (_ScrollImage != null)
                    {
                        _ScrollImage(false);
                    }
                }
                else if (diffV > 20)
                {
                    if (_ScrollImage != null)
                    {
                        _ScrollImage(true);
                    }
                }
                else
                {
                    // Moves within 20 pixels keep the old anchor, so a slow drag builds up until
                    // it crosses the threshold.
                    return false;
                }
                lastX = MouseX;
                lastY = MouseY;
                return true;
            }
            return false;
        }

        #endregion
    }
}
