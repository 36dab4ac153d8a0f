using minoVel;

namespace DICOMCommon
{
    public class MPPSRelationshipModule : RelationshipModule
    {
        private const int PerformedSeriesSequenceTag = 0x00400340;
        private const int PerformedProcedureStepStatusTag = 0x00400252;

        public MPPSRelationshipModule()
            : base((DICOM_TAGS_ENUM)PerformedSeriesSequenceTag)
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
            DCXFunctions.InsertElement(output, (DICOM_TAGS_ENUM)PerformedProcedureStepStatusTag, false, "COMPLETED");
            MPPS.InsertCommonValuesForNSetPPS(output);
        }
    }
}    
