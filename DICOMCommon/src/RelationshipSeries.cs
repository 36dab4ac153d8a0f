/*
 * A series and the SOP instances referenced in it. It is read from a series item, or built by
 * adding instances, and written back as an item holding the Series Instance UID, the elements a
 * derived class adds and the sequence of referenced instances under MySequenceTag.
 */
using System.Collections.Generic;
using minoVel;

namespace DICOMCommon
{
    public abstract class RelationshipSeries
    {
        protected DICOM_TAGS_ENUM _MySequenceTag;
        private List<RelationshipSOPInstance> _MyInstances = new List<RelationshipSOPInstance>();

        public string SeriesInstanceUID { get; private set; }

        /// <summary>
        /// The sequence, inside the series item, that holds the referenced instances.
        /// </summary>
        public DICOM_TAGS_ENUM MySequenceTag
        {
            get { return _MySequenceTag; }
            set { _MySequenceTag = value; }
        }

        public IEnumerable<RelationshipSOPInstance> MyInstances
        {
            get { return _MyInstances; }
        }

        public RelationshipSeries(string pSeriesInstanceUID)
        {
            SeriesInstanceUID = pSeriesInstanceUID;
        }

        /// <summary>
        /// Reads the Series Instance UID of the item and one instance per item of its
        /// pSequenceTag sequence.
        /// </summary>
        public RelationshipSeries(DCXOBJ series_item, DICOM_TAGS_ENUM pSequenceTag)
        {
            _MySequenceTag = pSequenceTag;
            SeriesInstanceUID = DCXFunctions.GetElementValueAsString(series_item, (uint)DICOM_TAGS_ENUM.SeriesInstanceUID, false);

            DCXELM seq = series_item.GetElement((int)pSequenceTag);
            DCXOBJIterator items = seq == null ? null : seq.Value as DCXOBJIterator;
            if (items == null)
                return;
            for (; !items.AtEnd(); items.Next())
                _MyInstances.Add(new RelationshipSOPInstance(items.Get()));
        }

        public void AddInstance(string pSOPInstanceUID, string pSOPClassUID)
        {
            _MyInstances.Add(new RelationshipSOPInstance(pSOPInstanceUID, pSOPClassUID));
        }

        protected virtual void InsertAdditionalSeriesLevelTags(DCXOBJ series_item)
        {
        }

        public DCXOBJ ToDICOM()
        {
            DCXOBJ series_item = new DCXOBJ();
            DCXFunctions.InsertElement(series_item, DICOM_TAGS_ENUM.SeriesInstanceUID, false, SeriesInstanceUID);
            InsertAdditionalSeriesLevelTags(series_item);

            DCXOBJIterator iter = new DCXOBJIterator();
            foreach (RelationshipSOPInstance inst in _MyInstances)
                iter.Insert(inst.GetMyDICOM());
            DCXFunctions.InsertElement(series_item, _MySequenceTag, iter);
            return series_item;
        }
    }
}
