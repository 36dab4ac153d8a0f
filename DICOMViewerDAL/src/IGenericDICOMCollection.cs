/*
 * Contract for an item that returns its child entries as thumbnails.
 */
using System.Collections.Generic;

namespace DICOMViewerDAL
{
    public interface IGenericDICOMCollection
    {
        List<IThumbnail> GetChildren();        
    }
}
