/*
 * Reports a modality performed procedure step to a DICOM peer. The constructor copies the patient
 * and procedure details. SendMPPS with IN_PROGRESS runs Create, which sends an N-CREATE and keeps
 * the SOP Instance UID the peer returns. A later SendMPPS with another state records the produced
 * instances and runs Set, which sends an N-SET against that UID. Each network call opens its own
 * log under the global log folder, uses the stored connection settings, and adds a TLS security
 * context when asked. Create must succeed first, because SendMPPS skips Set while the stored UID
 * is empty.
 */
using System;
using System.Collections.Generic;
using minoVel;
using System.IO;
using DICOMIZERInterfaces;

namespace DICOMCommon
{
    public class MPPS
    {
        private DicomSecurity _DicomSecurity;
        /// <summary>
        /// Empty until a Create call succeeds; it then holds the UID the peer returned, and every
        /// N-SET is addressed to it.
        /// </summary>
        private string _SOPInstanceUID;
        /// <summary>
        /// Set true when the last Create got a response and false when it threw; Set and Cancel do
        /// not change it.
        /// </summary>
        public bool IsValid { get; set; }

        private NetConnectionInfo _NetConnectionInfo = null;
        private string _PatientName;
        private string _PatientID;
        private string _PatientSex;
        private string _PatientBirthdate;
        private string _Modality;
        private string _StudyUID;
        private string _AccessionNumber;
        private string _RequestedProcedureID;
        private string _RequestedProcedureDescription;
        private string _ScheduledProcedureStepID;
        private string _ScheduledProcedureStepDescription;
        private string _StationName;
        /// <summary>
        /// Collects referenced instances grouped by series for the COMPLETED request; SortInstances
        /// adds to it and nothing in this class clears it.
        /// </summary>
        private MPPSRelationshipModule _MPPSRelationshipModule = new MPPSRelationshipModule();

        /// <summary>
        /// Decides the character set written to every request and whether text fields such as names
        /// and descriptions are inserted as Unicode.
        /// </summary>
        private bool _UseUnicode = false;

        public MPPS(NetConnectionInfo ConnInfo, ProcedureInfo procInfo, DicomSecurity pDicomSecurity,bool inUseUnicode)
        {
            _UseUnicode = inUseUnicode;
            _DicomSecurity = pDicomSecurity;
            _NetConnectionInfo = ConnInfo;
            _PatientName = procInfo.PatientInfo.Patient_Name;
            _PatientID = procInfo.PatientInfo.Patient_ID;
            _PatientSex = procInfo.PatientInfo.PatientSex;
            _PatientBirthdate = procInfo.PatientInfo.PatientBirthDate;
            // Only an empty string triggers a freshly generated study UID; any other value, null
            // included, is kept as given.
            _StudyUID = (procInfo.StudyInstanceUID != string.Empty) ? (procInfo.StudyInstanceUID) : new DCXUID().CreateUID(UID_TYPE.UID_TYPE_STUDY);
            _Modality = procInfo.Modality;
            _AccessionNumber = procInfo.AccNo;
            _RequestedProcedureID = procInfo.RequestedProcedureID;
            _RequestedProcedureDescription = procInfo.RequestedProcedureDescription;
            _ScheduledProcedureStepID = procInfo.ScheduledProcedureStepID;
            _ScheduledProcedureStepDescription = procInfo.ScheduledProcedureStepDescription;
            _SOPInstanceUID = string.Empty;
            _StationName = procInfo.StationName;
            IsValid = false;
        }

        /// <summary>
        /// Fills a performed series item with empty placeholders for physician, operator,
        /// description and retrieve AE title, plus a fixed protocol name. Being static, it needs no
        /// MPPS instance.
        /// </summary>
        public static void InsertCommonValuesForNSetSeries(DCXOBJ series_item)
        {
            DCXFunctions.InsertElement(series_item, DICOM_TAGS_ENUM.PerformingPhysicianName, false, ""); //performing physician's name
            DCXFunctions.InsertElement(series_item, DICOM_TAGS_ENUM.ProtocolName, false, "MODALIZERPLUS"); //protocol name
            DCXFunctions.InsertElement(series_item, DICOM_TAGS_ENUM.OperatorsName, false, ""); //operators' name
            DCXFunctions.InsertElement(series_item, DICOM_TAGS_ENUM.SeriesDescription, false, ""); //series description
            DCXFunctions.InsertElement(series_item, DICOM_TAGS_ENUM.RetrieveAETitle, false, ""); //retrieve ae title

        }

        /// <summary>
        /// Stamps end date and end time from two separate DateTime.Now reads and leaves the type
        /// description and both code sequences empty.
        /// </summary>
        public static void InsertCommonValuesForNSetPPS(DCXOBJ output)
        {
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.PerformedProcedureStepEndDate, DateTime.Now); //performed procedure step end date
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.PerformedProcedureStepEndTime, DateTime.Now); //performed procedure step end time
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.PerformedProcedureTypeDescription, false, ""); //performed procedure type description
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.ProcedureCodeSequence, false, ""); //procedure code sequence
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.PerformedProtocolCodeSequence, false, ""); //performed protocol code sequence
        }

        /// <summary>
        /// IN_PROGRESS selects the N-CREATE path; COMPLETED and DICOUNTINUED select the two N-SET
        /// bodies in Set.
        /// </summary>
        public enum PPSState {IN_PROGRESS,COMPLETED,DICOUNTINUED};

        public void SendMPPS(PPSState ToSend,List<BaseMedia> instances)
        {
            if (ToSend == PPSState.IN_PROGRESS)
            {
                Create();
            }
            else
            {
                // With no UID from a successful Create there is nothing to update, so the call
                // returns silently and the instances are not recorded.
                if (_SOPInstanceUID != String.Empty)
                {
                    // A null list still sends the N-SET, with only what the relationship module
                    // already holds.
                    if (instances != null)
                        SortInstances(instances);
                    Set(ToSend);
                }
            }
        }

        /// <summary>
        /// Adds each media item to the relationship module by series, SOP instance and SOP class
        /// UID. When a series object comes back, its sequence tag is set from the item type: images
        /// go to the referenced image sequence and all other types to the non-image composite
        /// sequence. The list itself is not reordered.
        /// </summary>
        private void SortInstances(List<BaseMedia> instances)
        {
            foreach (BaseMedia bi in instances)
            {
                RelationshipSeries rs = _MPPSRelationshipModule.AddInstance(bi.SeriesInstanceUID, bi.SOPInstanceUID, bi.SOPClassUID);
                if (rs != null)
                    rs.MySequenceTag = bi.Type == MediaTypes.Image? DICOM_TAGS_ENUM.ReferencedImageSequence :
                                        DICOM_TAGS_ENUM.ReferencedNonImageCompositeSOPInstanceSequence;
            }
        }



        /// <summary>
        /// Goes straight to Set with the DICOUNTINUED state; unlike SendMPPS it does not check the
        /// stored UID first.
        /// </summary>
        public void Cancel()
        {
            Set(PPSState.DICOUNTINUED); 
        }

        public void Create()
        {
            // A new DCXAPP per call writes the toolkit log to LastMPPSCreate.log in the global log
            // folder, at the global log level.
            DCXAPP logApp = new DCXAPP();
            logApp.LogLevel = GlobalObjects.LogLevel;
            logApp.StartLogging(Path.Combine(GlobalObjects.PathToLogs, "LastMPPSCreate.log"));
            try
            {
                logApp.ConnectionTimeout = _NetConnectionInfo.Timeout;
                DCXOBJ ncreateobj = BuildNCreateObject();
                DCXREQ req = new DCXREQ();
                // With TLS, the request gets the client security context for the called AE title,
                // host and port, requested with the MWLClient security type.
                if (_NetConnectionInfo.UseTLS)
                    req.SecurityContext = _DicomSecurity.GetClientSecurityContext(SecurityType.MWLClient, _NetConnectionInfo.CalledETitle,
                        _NetConnectionInfo.Host, _NetConnectionInfo.Port.ToString());
                // Later N-SET calls address the UID returned here; if the call throws, the
                // assignment is skipped and the previous value stays.
                _SOPInstanceUID = req.MPPS_Create(_NetConnectionInfo.CallingAETitle, _NetConnectionInfo.CalledETitle, _NetConnectionInfo.Host, _NetConnectionInfo.Port, ncreateobj);
                IsValid = true;
            }
            catch (Exception)
            {
                // Failure shows only in IsValid and nothing is rethrown, so callers must check it.
                IsValid = false;
            }
            finally
            {
                // Flushing and stopping the log run whether or not the request succeeded.
                logApp.FlushLog();
                logApp.StopLogging();
            }
        }

        /// <summary>
        /// Builds the N-SET body for the given state and sends it against the stored SOP Instance
        /// UID. Nothing is caught here: exceptions reach the caller after the log has been flushed
        /// and closed.
        /// </summary>
        public void Set(PPSState ToSend)
        {
            DCXAPP logApp = new DCXAPP();
            logApp.LogLevel = GlobalObjects.LogLevel;
            logApp.StartLogging(Path.Combine(GlobalObjects.PathToLogs, "LastMPPSSet.log"));
            try
            {
                logApp.ConnectionTimeout = _NetConnectionInfo.Timeout;
                // Only COMPLETED gets the completed body; every other state, IN_PROGRESS included,
                // gets the DISCONTINUED body.
                DCXOBJ nsetobj = ToSend == PPSState.COMPLETED ? (BuildNSetCOMPLETEDObject()) : (BuildNSetDISCONTINUEDObject());
                DCXREQ req = new DCXREQ();
                if (_NetConnectionInfo.UseTLS)
                    req.SecurityContext = _DicomSecurity.GetClientSecurityContext(SecurityType.MWLClient, _NetConnectionInfo.CalledETitle,
                        _NetConnectionInfo.Host, _NetConnectionInfo.Port.ToString());
                req.MPPS_Set(_NetConnectionInfo.CallingAETitle, _NetConnectionInfo.CalledETitle, _NetConnectionInfo.Host, _NetConnectionInfo.Port, nsetobj, _SOPInstanceUID);
            }
            finally
            {
                logApp.FlushLog();
                logApp.StopLogging();
            }
        }

        /// <summary>
        /// Builds the N-CREATE dataset. One scheduled step attributes item holds study, accession,
        /// requested procedure and scheduled step details and is wrapped in its sequence. The top
        /// level holds patient data and performed step fields, with status IN PROGRESS, start
        /// stamped from the clock and end left empty.
        /// </summary>
        private DCXOBJ BuildNCreateObject()
        {
            DCXOBJ rp_item = new DCXOBJ();
            DCXELM elm = new DCXELM();
            DCXUID uid = new DCXUID();
            DCXFunctions.InsertElement(rp_item, DICOM_TAGS_ENUM.StudyInstanceUID, false, _StudyUID); //studyInstanceUID
            DCXFunctions.InsertElement(rp_item, DICOM_TAGS_ENUM.ReferencedStudySequence, false, ""); //referenced Study Sequence
            DCXFunctions.InsertElement(rp_item, DICOM_TAGS_ENUM.AccessionNumber, false, _AccessionNumber); //Accession number
            DCXFunctions.InsertElement(rp_item, DICOM_TAGS_ENUM.RequestedProcedureID, false, _RequestedProcedureID); //requestedProcedureID
            DCXFunctions.InsertElement(rp_item, DICOM_TAGS_ENUM.RequestedProcedureDescription, _UseUnicode, _RequestedProcedureDescription); //requestedProcedureDescription
            DCXFunctions.InsertElement(rp_item, DICOM_TAGS_ENUM.ScheduledProcedureStepID, false, _ScheduledProcedureStepID); //SPS id
            DCXFunctions.InsertElement(rp_item, DICOM_TAGS_ENUM.ScheduledProcedureStepDescription, _UseUnicode,_ScheduledProcedureStepDescription); //sps description
            DCXFunctions.InsertElement(rp_item, DICOM_TAGS_ENUM.ScheduledProtocolCodeSequence, false, "");

            // The single item is wrapped in an iterator, and the iterator is set as the value of
            // the sequence element.
            DCXOBJIterator iter = new DCXOBJIterator();
            iter.Insert(rp_item);
            elm.Init((int)DICOM_TAGS_ENUM.ScheduledStepAttributesSequence);
            elm.Value = iter;

            DCXOBJ obj = new DCXOBJ();
            obj.insertElement(elm);
            // ISO_IR 192 is the DICOM term for UTF-8 and ISO_IR 100 for Latin-1; the choice must
            // match the Unicode flag passed to the text inserts.
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.SpecificCharacterSet, false, _UseUnicode ? "ISO_IR 192" : "ISO_IR 100");

            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PatientName, _UseUnicode, _PatientName); //Patient's name
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PatientID, _UseUnicode, _PatientID); //Patient ID
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PatientBirthDate, false, _PatientBirthdate); //Patient's birth date
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PatientSex, false, _PatientSex); //Patient's Sex
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.ReferencedPatientSequence, false, ""); //referenced patient sequence
            // The step ID is the local time to the second, so 2:05:09 PM gives an ID ending in
            // 140509, and two creates in the same second share an ID.
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PerformedProcedureStepID, false, DateTime.Now.ToString("yyyyMMddHHmmss")); //pps id
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PerformedStationAETitle, false, _NetConnectionInfo.CallingAETitle); //performed station ae title
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PerformedStationName, _UseUnicode, _StationName); //performed station name
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PerformedLocation, false, ""); //performed location
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PerformedProcedureStepStatus, false, "IN PROGRESS"); //status
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PerformedProcedureStepDescription, false, ""); //pps description
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PerformedProcedureStepStartDate, DateTime.Now); //pps start date
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PerformedProcedureStepStartTime, DateTime.Now); //pps start time
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PerformedProcedureTypeDescription, false, ""); //performed procedure type description
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.ProcedureCodeSequence, false, ""); //procedure code sequence
            // End date and time go out empty here; the DISCONTINUED N-SET fills them through
            // InsertCommonValuesForNSetPPS.
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PerformedProcedureStepEndDate, false, ""); //performed procedure step end date
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PerformedProcedureStepEndTime, false, ""); //performed procedure step end time
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.Modality, false, _Modality); //modality
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.StudyID, false, "");//study id
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PerformedProtocolCodeSequence, false, ""); //performed protocol code sequence
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PerformedSeriesSequence, false, ""); //performed series sequence


            return obj;
        }


        /// <summary>
        /// The COMPLETED body carries the scheduled step description as the performed description,
        /// the character set, and whatever series and instance references the relationship module
        /// writes into it.
        /// </summary>
        private DCXOBJ BuildNSetCOMPLETEDObject()
        {
            DCXOBJ output = new DCXOBJ();
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.PerformedProcedureStepDescription, _UseUnicode, _ScheduledProcedureStepDescription);
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.SpecificCharacterSet, false, _UseUnicode ? "ISO_IR 192" : "ISO_IR 100");
            _MPPSRelationshipModule.ToDICOM(output);
            return output;
        }

        /// <summary>
        /// The DISCONTINUED body sets status and description and stamps end date and time. Its
        /// performed series sequence holds one series with a freshly generated series UID and the
        /// placeholders from InsertCommonValuesForNSetSeries. Recorded instances are not included.
        /// </summary>
        private DCXOBJ BuildNSetDISCONTINUEDObject()
        {
            DCXOBJ output = new DCXOBJ();
            DCXELM seqs = new DCXELM();
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.SpecificCharacterSet, false, _UseUnicode ? "ISO_IR 192" : "ISO_IR 100");
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.PerformedProcedureStepStatus, false, "DISCONTINUED");//performed procedure step status
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.PerformedProcedureStepDescription, _UseUnicode, _ScheduledProcedureStepDescription);//description
            InsertCommonValuesForNSetPPS(output);
            DCXOBJIterator iter = new DCXOBJIterator();

            DCXOBJ series = new DCXOBJ();
            DCXFunctions.InsertElement(series, DICOM_TAGS_ENUM.SeriesInstanceUID, false, new DCXUID().CreateUID(UID_TYPE.UID_TYPE_SERIES));//series instance uid
            InsertCommonValuesForNSetSeries(series);

            iter.Insert(series);
            seqs.Init((int)DICOM_TAGS_ENUM.PerformedSeriesSequence);
            seqs.Value = iter;

            output.insertElement(seqs);
            return output;
        }
    }
}
