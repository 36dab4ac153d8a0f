/*
 * Relationship series whose only addition is inserting the common N-SET series values into each
 * series item.
 */
using minoVel;

namespace DICOMCommon
{
    public class MPPSSeries : RelationshipSeries
    {
        public MPPSSeries(string pSeriesInstanceUID)
            : base(pSeriesInstanceUID)
        {
        }

        protected override void InsertAdditionalSeriesLevelTags(DCXOBJ series_item)
        {
            DICOMCommon.MPPS.InsertCommonValuesForNSetSeries(series_item);
        }

    }
}    
