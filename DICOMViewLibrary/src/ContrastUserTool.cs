/*
 * Turns mouse drags into window changes. MouseDown records the start point. Each MouseMove while
 * the button is down shifts the width and center of the manipulator's current display parameters
 * by the distance moved since the last point. MouseUp ends the drag.
 */
using System;
using System.IO;
using System.Drawing;

namespace DICOMViewLibrary
{
    public class ContrastUserTool : IUserToolInterface
    {
        #region IUserToolInterface Members

        private ImageManipulator _ImageManipulator;

        /// <summary>
        /// Set only between MouseDown and MouseUp; moves without it change nothing.
        /// </summary>
        private bool mouseDown = false;

        private int lastX, lastY;

        public ContrastUserTool(ImageManipulator imgMan)
        {
            _ImageManipulator = imgMan;
        }

        public MemoryStream GetCursor()
        {
            return new MemoryStream(ImgResources.CursorContrast);
        }

        public UserTools GetMyType()
        {
            return UserTools.Contrast;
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

        /// <summary>
        ///     Dragging left/right changes the window width, up/down the window center; one pixel moves them by
        ///     1/256 of the initial width (at least 1). The manipulator applies the new window.</summary>
        public bool MouseMove(int MouseX, int MouseY, ref Bitmap BitmapToDraw)
        {
            if (mouseDown && _ImageManipulator.HasImage)
            {
                int diffH = MouseX - lastX;
                int diffV = MouseY - lastY;
                if (diffH == 0 && diffV == 0)
                {
                    return false;
                }

                DisplayParameters dp = _ImageManipulator.CurrentDisplayParameters;
                // With an initial width of 512 the step is 2, so a drag of 5 pixels to the right
                // widens the window by 10; for initial widths under 256 the step is 1.
                double step = Math.Max(1, Math.Abs(dp.InitialWindowWidth) / 256);
                dp.WindowWidth = Math.Max(1, dp.WindowWidth + diffH * step);
                dp.WindowCenter = dp.WindowCenter + diffV * step;

                // The next move is measured from here, so the change follows the mouse step by
                // step.
                lastX = MouseX;
                lastY = MouseY;
                return true;
            }
            return false;
        }

        #endregion
    }
}
