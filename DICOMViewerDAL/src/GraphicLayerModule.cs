/*
 * Holds the settings of one graphic layer (name, description, drawing order and recommended
 * grayscale), either read from a DICOM item or taken from the field defaults. GetMyDICOM writes
 * all four settings into a new item, with the numbers turned into decimal strings, so a layer that
 * was read can be written back out.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using minoVel;

namespace DICOMViewerDAL
{
    public class GraphicLayerModule
    {
        /// <summary>
        /// Leaves the field initializers in place: "LAYER 1", order 1, grayscale 65535 and "For
        /// annotations".
        /// </summary>
        public GraphicLayerModule()
        {
        }

        public GraphicLayerModule(DCXOBJ Obj)
        {
            _GraphicLayer = DICOMCommon.DCXFunctions.GetElementValueAsString(Obj, (uint)DICOM_TAGS_ENUM.GraphicLayer);
            _GraphicLayerDescription = DICOMCommon.DCXFunctions.GetElementValueAsString(Obj, (uint)DICOM_TAGS_ENUM.GraphicLayerDescription);
            string myString = DICOMCommon.DCXFunctions.GetElementValueAsString(Obj, (uint)DICOM_TAGS_ENUM.GraphicLayerOrder);
            // TryParse sets its out value to 0 when it fails, so a missing or non-numeric order
            // becomes 0 instead of the default 1.
            int.TryParse(myString, out _GraphicLayerOrder);
            myString = DICOMCommon.DCXFunctions.GetElementValueAsString(Obj, (uint)DICOM_TAGS_ENUM.GraphicLayerRecommendedDisplayGrayscaleValue);
            // In the same way, a grayscale value that is missing, negative or not a number becomes
            // 0, not 65535.
            uint.TryParse(myString, out _GraphicLayerRecommendedDisplayGrayscaleValue);
        }

        /// <summary>
        /// Builds a fresh item on every call. A default instance writes order "1" and grayscale
        /// "65535".
        /// </summary>
        public DCXOBJ GetMyDICOM()
        {
            DCXOBJ retVal = new DCXOBJ();
            DCXELM myElm = new DCXELM();
            DICOMCommon.DCXFunctions.InsertElement(retVal, DICOM_TAGS_ENUM.GraphicLayer, false, _GraphicLayer);
            DICOMCommon.DCXFunctions.InsertElement(retVal, DICOM_TAGS_ENUM.GraphicLayerDescription, false, _GraphicLayerDescription);
            DICOMCommon.DCXFunctions.InsertElement(retVal, DICOM_TAGS_ENUM.GraphicLayerOrder, false, _GraphicLayerOrder.ToString());
            DICOMCommon.DCXFunctions.InsertElement(retVal, DICOM_TAGS_ENUM.GraphicLayerRecommendedDisplayGrayscaleValue, false, _GraphicLayerRecommendedDisplayGrayscaleValue.ToString());
           

            return(retVal);
        }

        /// <summary>
        /// (0070,0002) - Unique identifier for the graphic layer.
        /// </summary>
        private string _GraphicLayer = "LAYER 1";

        /// <summary>
        /// (0070,0062) - A number between 1 and 100 indicating how the annotations should be ordered relative to each other.
        /// Each successive layer should have a number that is different than previous layers, and should be over 
        /// 1,000,000 if it is not standard based.
        /// </summary>
        private Int32 _GraphicLayerOrder = 1;

        /// <summary>
        /// (0070,0066) - A recommended displayed grayscale value for the graphics, ranging from 0000H to FFFFH.
        /// </summary>
        private UInt32 _GraphicLayerRecommendedDisplayGrayscaleValue = 65535;

        /// <summary>
        /// (0070,0068) - Description of the graphic layer.
        /// </summary>
        private string _GraphicLayerDescription = "For annotations";
        
    }
}
