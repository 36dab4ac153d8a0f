using System.Collections.Generic;
using System.Drawing.Drawing2D;
using DICOMCommon;
using minoVel;

namespace DICOMViewerDAL
{
    public interface IThumbnail
    {
        /// <summary>
        /// Get the string required to display.
        /// </summary>
        string GetDisplayText();
        /// <summary>
        /// Checks if passed thumbnail equals to internal object.
        /// </summary>
        /// <returns>True/False if equal/not equal.</returns>
        bool EqualTo(IThumbnail toObj);
        /// <summary>
        /// Gets the child images.
        /// </summary>
        List<ImageFile> GetImages();
        GenericDICOM GetMyInfo();
        int GetThumbnailIndex();        
    }
}
