using System.IO;
using System.Drawing;

namespace DICOMViewLibrary
{
    public class CineUserTool : IUserToolInterface
    {
        #region IUserToolInterface Members

        private ImageManipulator _ImageManipulator;

        private CineParameters _CurrentCineParameters;

        /// <summary>
        ///     Cine parameters kept while the tool is in use.</summary>
        public CineParameters CurrentCineParameters
        {
            get { return _CurrentCineParameters; }
        }

        public CineUserTool(ImageManipulator imgMan)
        {
            _ImageManipulator = imgMan;
            _CurrentCineParameters = new CineParameters(imgMan.FramesCount);
            _CurrentCineParameters.CurrentFrameRate = imgMan.FrameRateFromCurrentFile;
        }

        /// <summary>
        ///     The play is driven by the timer of the view, the mouse keeps the default cursor.</summary>
        public MemoryStream GetCursor()
        {
            return null;
        }

        public UserTools GetMyType()
        {
            return UserTools.Cine;
        }

        public void MouseDown(int MouseX, int MouseY)
        {
        }

        public void MouseUp(int MouseX, int MouseY)
        {
        }

        public bool MouseMove(int MouseX, int MouseY, ref Bitmap BitmapToDraw)
        {
            return false;
        }

        #endregion
    }
}
