/*
 * Drags the view through a shared ImageManipulator: MouseDown records an anchor point, and each
 * MouseMove that moves more than 5 pixels along either axis shifts the display offsets and the
 * start point by the mouse delta, provided the manipulator allows the new offsets. The anchor
 * moves only when a shift is applied.
 */
using System;
using System.IO;
using System.Drawing;

namespace DICOMViewLibrary
{
    public class PanUserTool : IUserToolInterface
    {
        #region IUserToolInterface Members

        private ImageManipulator _ImageManipulator;

        private bool mouseDown = false;

        /// <summary>
        /// Anchor of the last applied shift; because it is not updated on small or rejected moves,
        /// small motions add up until they cross the threshold.
        /// </summary>
        private int lastX, lastY;

        public PanUserTool(ImageManipulator imgMan)
        {
            _ImageManipulator = imgMan;
        }

        public MemoryStream GetCursor()
        {
            return new MemoryStream(ImgResources.PanCursor);
        }

        public UserTools GetMyType()
        {
            return UserTools.Pan;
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
            // Panning is considered only when ImageNotFit() is true; otherwise every move is
            // ignored.
            if (_ImageManipulator.ImageNotFit())
            {
                if (mouseDown && _ImageManipulator.HasImage)
                {
                    double diffV = MouseY - lastY;
                    double diffH = MouseX - lastX;
                    // With the anchor at (100,100), a move to (104,103) is within 5 on both axes
                    // and returns false; a later move to (107,103) gives diffH 7 and shifts by
                    // (7,3).
                    if (Math.Abs(diffH) > 5 || Math.Abs(diffV) > 5)
                    {
                        // The proposed offsets are checked before anything changes; a refused
                        // shift leaves both the offsets and the anchor untouched.
                        if (_ImageManipulator.IsShiftAllowed(_ImageManipulator.CurrentDisplayParameters.ShiftX + (int)diffH, _ImageManipulator.CurrentDisplayParameters.ShiftY + (int)diffV))
                        {
                            _ImageManipulator.CurrentDisplayParameters.ShiftX += (int)diffH;
                            _ImageManipulator.CurrentDisplayParameters.ShiftY += (int)diffV;
                            _ImageManipulator.ShiftStartPoint((int)diffH, (int)diffV);

                            lastX = MouseX;
                            lastY = MouseY;

                            return true;
                        }
                    }
                }
                return false;
            }
            return false;
        }

        #endregion

    }
}
