/*
 * Drives ImageManipulator.Zoom from vertical drags: a move more than 5 pixels up zooms by -10, one
 * more than 5 down zooms by +10, and then the anchor moves to the current point. _ZoomState
 * records the last direction so GetCursor can return a matching cursor, and both pressing and
 * releasing the button reset it to the neutral cursor.
 */
using System.IO;
using System.Drawing;

namespace DICOMViewLibrary
{
    public class ZoomUserTool : IUserToolInterface
    {
        #region IUserToolInterface Members

        private ImageManipulator _ImageManipulator;

        private bool mouseDown = false;

        private int lastX, lastY;

        /// <summary>
        /// 0 is neutral, 1 follows a -10 step and 2 a +10 step; any other value falls back to the
        /// neutral cursor.
        /// </summary>
        private int _ZoomState;

        public ZoomUserTool(ImageManipulator imgMan)
        {
            _ImageManipulator = imgMan;
        }

        public UserTools GetMyType()
        {
            return UserTools.Zoom;
        }

        public MemoryStream GetCursor()
        {
            switch (_ZoomState)
            {
                case 0:
                    return new MemoryStream(ImgResources.ZoomCursor);
                case 1:
                    return new MemoryStream(ImgResources.ZoomOutCursor);
                case 2:
                    return new MemoryStream(ImgResources.ZoomInCursor);
                default:
                    return new MemoryStream(ImgResources.ZoomCursor);
            }
        }

        public void MouseDown(int MouseX, int MouseY)
        {
            mouseDown = true;
            lastX = MouseX;
            lastY = MouseY;
            _ZoomState = 0;
        }

        public void MouseUp(int MouseX, int MouseY)
        {
            mouseDown = false;
            _ZoomState = 0;
        }

        public bool MouseMove(int MouseX, int MouseY, ref Bitmap BitmapToDraw)
        {
            // Zooming needs both a held button and a loaded image; otherwise nothing changes and
            // false is returned.
            if (mouseDown && _ImageManipulator.HasImage)
            {
                double diffV = MouseY - lastY;
                double diffH = MouseX - lastX;

                // With the anchor at y=200, a move to y=190 gives diffV -10, calls Zoom(-10), sets
                // state 1 and re-anchors at 190; a following move to y=193 differs by only 3 and
                // returns false.
                if (diffV < -5)
                {
                    // BitmapToDraw is passed by ref, so Zoom may assign a different bitmap to the
                    // caller's variable.
                    _ImageManipulator.Zoom(-10, ref BitmapToDraw);
                    _ZoomState = 1;
                }
                else if (diffV > 5)
                {
                    _ImageManipulator.Zoom(10, ref BitmapToDraw);
                    _ZoomState = 2;
                }
                else
                {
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
