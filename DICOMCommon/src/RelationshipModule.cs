/*
 * A module that groups referenced SOP instances by series: a sequence (the module tag) with one
 * item per series, written together with the module-level elements a derived class adds.
 */
using System.Collections.Generic;
using minoVel;

namespace DICOMCommon
{
    public abstract class RelationshipModule
    {
        private DICOM_TAGS_ENUM _ModuleSequenceTag;

        public List<RelationshipSeries> MySeries { get; private set; }

        public RelationshipModule(DICOM_TAGS_ENUM pModuleSequenceTag)
        {
            _ModuleSequenceTag = pModuleSequenceTag;
            MySeries = new List<RelationshipSeries>();
        }

        protected abstract RelationshipSeries GetNewSeries(string pSeriesInstanceUID);

        protected abstract RelationshipSeries GetNewSeries(DCXOBJ obj);

        protected virtual void InsertAdditionalModuleLevelTags(DCXOBJ output)
        {
        }

        /// <summary>
        /// Adds the instance to the series with the given UID, creating the series first when it
        /// is not there yet, and returns that series.
        /// </summary>
        public RelationshipSeries AddInstance(string pSeriesInstanceUID, string pSOPInstanceUID, string pSOPClassUID)
        {
            RelationshipSeries series = MySeries.Find(s => s.SeriesInstanceUID == pSeriesInstanceUID);
            if (series == null)
            {
                series = GetNewSeries(pSeriesInstanceUID);
                if (series == null)
                    return null;
                MySeries.Add(series);
            }
            series.AddInstance(pSOPInstanceUID, pSOPClassUID);
            return series;
        }

        public void ToDICOM(DCXOBJ output)
        {
            DCXOBJIterator iter = new DCXOBJIterator();
            foreach (RelationshipSeries series in MySeries)
                iter.Insert(series.ToDICOM());
            DCXFunctions.InsertElement(output, _ModuleSequenceTag, iter);
            InsertAdditionalModuleLevelTags(output);
        }
    }
}
