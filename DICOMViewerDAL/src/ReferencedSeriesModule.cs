/*
 * The Presentation State Relationship module (PS3.3 C.11.11): the Referenced Series Sequence, one
 * item per series, each holding the series UID and the images of that series the presentation
 * state applies to.
 */
using DICOMCommon;
using minoVel;

namespace DICOMViewerDAL
{
    public class ReferencedSeriesModule : RelationshipModule
    {
        public ReferencedSeriesModule()
            : base(DICOM_TAGS_ENUM.ReferencedSeriesSequence)
        {
        }

        /// <summary>
        /// Reads one series per item of the object's Referenced Series Sequence.
        /// </summary>
        public ReferencedSeriesModule(DCXOBJ obj)
            : this()
        {
            foreach (DCXOBJ item in DICOMPresentationModule.GetItems(obj, DICOM_TAGS_ENUM.ReferencedSeriesSequence))
                MySeries.Add(GetNewSeries(item));
        }

        protected override RelationshipSeries GetNewSeries(string pSeriesInstanceUID)
        {
            return new ReferencedImagesSeries(pSeriesInstanceUID);
        }

        protected override RelationshipSeries GetNewSeries(DCXOBJ obj)
        {
            return new ReferencedImagesSeries(obj);
        }
    }
}
