/*
 * Represents a referenced series whose instances are read from or written to the referenced image
 * sequence, and decides whether a given instance and frame belong to it. IsMySOPAndFrame goes
 * through the instances held by the base class and stops at the first instance that matches.
 */
using minoVel;

namespace DICOMViewerDAL
{
    public class ReferencedImagesSeries : DICOMCommon.RelationshipSeries
    {
        public ReferencedImagesSeries(string pSeriesInstanceUID)
            : base(pSeriesInstanceUID)
        {
            // This constructor sets the sequence tag after the base constructor has run, while the
            // DCXOBJ constructor below passes the same tag to its base instead.
            _MySequenceTag = DICOM_TAGS_ENUM.ReferencedImageSequence;
        }

        public ReferencedImagesSeries(DCXOBJ obj) : base(obj, DICOM_TAGS_ENUM.ReferencedImageSequence)
        {
        }

        /// <summary>
        /// Left empty, so writing this series adds no extra series-level elements.
        /// </summary>
        protected override void InsertAdditionalSeriesLevelTags(DCXOBJ series_item)
        {
        }

        /// <summary>
        /// Determines if a particular SOP instance and (if necessary) the frame number are related to this series.
        /// </summary>
        /// <param name="SOPInstanceUID">The SOP instance UID of the instance.</param>
        /// <param name="FrameNum">The frame number in the instance that should be in the series (for multiframes).</param>
        /// <returns>True if the instsance and frame needs to be in the series.</returns>
        public bool IsMySOPAndFrame(string SOPInstanceUID, int FrameNum)
        {
            bool retVal = false;

            // An instance whose UID matches but whose frame number differs does not end the
            // search, so a later instance with the same UID can still match.
            foreach(DICOMCommon.RelationshipSOPInstance currInstance in MyInstances)
            {
                if (currInstance.SOPInstanceUID != SOPInstanceUID)
                {
                    //The instance does not match.
                }
                else
                {
                    // For example, if ReferencedFrameNumber is "3", only FrameNum 3 matches. A
                    // null or empty frame number matches every frame of that instance.
                    if(currInstance.ReferencedFrameNumber != null && currInstance.ReferencedFrameNumber != "")
                    {
                        //There is a frame number specified.
                        if(currInstance.ReferencedFrameNumber == FrameNum.ToString())
                        {
                            retVal = true;
                            break;
                        }
                    }
                    else
                    {
                        //This is not a multiframe specific instance.
                        retVal = true;
                        break;
                    }
                }
            }
            // Stays false when MyInstances is empty or no instance matches.
            return(retVal);
        }
    }
}
