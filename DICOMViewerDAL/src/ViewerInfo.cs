using System;

namespace DICOMViewerDAL
{
    /// <summary>
    /// Contains all the hierarchical infomation about a displayed image.
    /// </summary>
    public class ViewerInfo
    {
        #region Fields
        /// <summary>
        /// Patient identification number
        /// </summary>
        public string PatientID;
        /// <summary>
        /// String to display of the patient (usually consist of The patient name)
        /// </summary>
        public string PatientDisplayString;
        /// <summary>
        /// Study instance identification number 
        /// </summary>
        public string StudyInstanceUID;
        /// <summary>
        /// String to display of the study (usually contains the study date, study description and institution name)
        /// </summary>
        public string StudyDisplayString;
        /// <summary>
        /// Series instance identification number
        /// </summary>
        public string SeriesInstanceUID;
        /// <summary>
        /// Series number of the specific series
        /// </summary>
        public string SeriesNumber;
        /// <summary>
        /// Tomographic series modality
        /// </summary>
        public string Modality;
        /// <summary>
        /// Instance number of the image
        /// </summary>
        public string SOPInstanceUID;
        /// <summary>
        /// This image has Hemodynamic information thus belongs to sequence frame(time).
        /// </summary>
        public bool IsSequence;
        /// <summary>
        /// The sequence string (grouping number) of current sequence frame (time).
        /// </summary>
        public string SequenceString;

        public object AdditionalInfo = null;

        #endregion
        #region Ctors and Dtors

        /// <summary>
        /// Create an empty class with default parameters.
        /// </summary>
        public ViewerInfo()
        {
            this.PatientID = "";
            this.PatientDisplayString = "";
            this.StudyInstanceUID = "";
            this.StudyDisplayString = "";
            this.SeriesInstanceUID = "";
            this.SOPInstanceUID = "";
            this.IsSequence = false;
            this.SequenceString = "";
            this.SeriesNumber = "";
            this.Modality = "";
        }
        /// <summary>
        /// Initialize a new <see cref="ViewerInfo"/>
        /// </summary>
        /// <param name="pPatientID">Patient ID</param>
        /// <param name="pPatientDisplayString">Patient displaied string</param>
        /// <param name="pStudyInstanceUID">Study Instance UID</param>
        /// <param name="pStudyDisplayString">Study displayed string</param>
        /// <param name="pSeriesInstanceUID">Series Instance UID</param>
        /// <param name="pSopInstanceUID">Sop instance UID</param>
        /// <param name="pIsCTorMR">Defines if it's CT or MR modality</param>
        /// <param name="pSequenceString">Sequence string grouping number</param>
        /// <param name="pSeriesNumber">Series number</param>
        /// <param name="pModality">Modality type.</param>
        public ViewerInfo(string pPatientID, string pPatientDisplayString,
                          string pStudyInstanceUID, string pStudyDisplayString,
                          string pSeriesInstanceUID, string pSopInstanceUID,
                          bool pIsCTorMR, string pSequenceString, string pSeriesNumber,
                          string pModality)
        {
            this.PatientID = pPatientID;
            this.PatientDisplayString = pPatientDisplayString;
            this.StudyInstanceUID = pStudyInstanceUID;
            this.StudyDisplayString = pStudyDisplayString;
            this.SeriesInstanceUID = pSeriesInstanceUID;
            this.SOPInstanceUID = pSopInstanceUID;
            this.IsSequence = pIsCTorMR;
            this.SequenceString = pSequenceString;
            this.SeriesNumber = pSeriesNumber;
            this.Modality = pModality;
        }
        #endregion
    }
}
