/*
 * Relationship module built on the PerformedSeriesSequence tag whose series items are MPPSSeries.
 * It adds a COMPLETED step status plus the common N-SET values, and its object-based series
 * factory returns null.
 */
using minoVel;

namespace DICOMCommon
{
    public class MPPSRelationshipModule : RelationshipModule
    {
        public MPPSRelationshipModule()
            : base(DICOM_TAGS_ENUM.PerformedSeriesSequence)
        {
        }

        protected override RelationshipSeries GetNewSeries(string pSeriesInstanceUID)
        {
            return new MPPSSeries(pSeriesInstanceUID);
        }

        protected override RelationshipSeries GetNewSeries(DCXOBJ obj)
        {
            return null;
        }

        protected override void InsertAdditionalModuleLevelTags(DCXOBJ output)
        {
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.PerformedProcedureStepStatus, false, "COMPLETED");
            MPPS.InsertCommonValuesForNSetPPS(output);
        }
    }
}    
