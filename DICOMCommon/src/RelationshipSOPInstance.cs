/*
 * Holds a referenced SOP class UID, SOP instance UID and optional frame number. It can be read
 * from an OBRELIX object or set directly, and can be written back into a new object.
 */
using minoVel;

namespace DICOMCommon
{
    public class RelationshipSOPInstance
    {
        public string SOPClassUID { get; set; }
        public string SOPInstanceUID { get; set; }
        public string ReferencedFrameNumber { get; set; }

        /// <summary>
        /// Reads the three referenced values from an object that holds them.
        /// </summary>
        public RelationshipSOPInstance(DCXOBJ obj)
        {
            SOPClassUID = DCXFunctions.GetElementValueAsString(obj, (uint)DICOM_TAGS_ENUM.ReferencedSOPClassUID, false);
            SOPInstanceUID = DCXFunctions.GetElementValueAsString(obj, (uint)DICOM_TAGS_ENUM.ReferencedSOPInstanceUID, false);
            ReferencedFrameNumber = DCXFunctions.GetElementValueAsString(obj, (uint)DICOM_TAGS_ENUM.ReferencedFrameNumber, false);
        }

        public RelationshipSOPInstance(string pSOPInstanceUID, string pSOPClassUID)
        {
            this.SOPClassUID = pSOPClassUID;
            this.SOPInstanceUID = pSOPInstanceUID;

        }
        public RelationshipSOPInstance(string pSOPInstanceUID, string pSOPClassUID, string FrameNo)
        {
            this.SOPClassUID = pSOPClassUID;
            this.SOPInstanceUID = pSOPInstanceUID;
            ReferencedFrameNumber = FrameNo;
        }
        /// <summary>
        /// Always writes both UIDs, but writes the frame number only when it is neither null nor
        /// empty.
        /// </summary>
        public DCXOBJ GetMyDICOM()
        {
            DCXOBJ res = new DCXOBJClass();
            DCXELM el = new DCXELMClass();
            DCXFunctions.InsertElement(res, DICOM_TAGS_ENUM.ReferencedSOPClassUID, false, SOPClassUID);
            DCXFunctions.InsertElement(res, DICOM_TAGS_ENUM.ReferencedSOPInstanceUID, false, SOPInstanceUID);
            if ( ReferencedFrameNumber != null && ReferencedFrameNumber != "" )
                DCXFunctions.InsertElement(res, DICOM_TAGS_ENUM.ReferencedFrameNumber, false, ReferencedFrameNumber);
            return res;
        }

    }

}
