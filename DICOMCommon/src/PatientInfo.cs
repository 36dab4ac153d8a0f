/*
 * Holds the four patient fields of a DICOM object, all starting as empty strings. It builds a
 * caption fragment for display and, through IDicomizable, hands itself to DICOMFileWriter to write
 * the patient elements.
 */
using minoVel;

namespace DICOMCommon
{
    public class PatientInfo : IDicomizable
    {
        public string OutputPath { set; get; }
        public bool Converted { set; get; }

        private string _PatientName = null;
        private string _PatientID = null;
        private string _PatientSex = null;
        private string _PatientBirthDate = null;


        #region Properties
        public string Patient_Name
        {
            set { _PatientName = value; }
            get { return _PatientName; }
        }

        public string Patient_ID
        {
            set { _PatientID = value; }
            get { return _PatientID; }
        }
        public string PatientSex
        {
            set { _PatientSex = value; }
            get { return _PatientSex; }
        }

        public string PatientBirthDate
        {
            set { _PatientBirthDate = value; }
            get { return _PatientBirthDate; }
        }
        #endregion

        public PatientInfo()
        {
            _PatientName = string.Empty;
            _PatientID = string.Empty;
            _PatientSex = string.Empty;
            _PatientBirthDate = string.Empty;
        }

        public string GetValueForCaption()
        {
            // An ID that is the literal text "<null>" is shown as empty: name "A" with that ID
            // gives " | Patient name: A, ID - ".
            return " | Patient name: " + _PatientName + ", ID - " + ((_PatientID == @"<null>") ? string.Empty : _PatientID);
        }

        #region IDicomizable Members

        public void ToDICOM(DCXOBJ output)
        {
            DICOMFileWriter.InsertPatientsElements(output, this);
        }

        #endregion
    }
}
