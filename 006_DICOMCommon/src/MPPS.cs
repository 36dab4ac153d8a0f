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
        private string _SOPInstanceUID;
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
        private MPPSRelationshipModule _MPPSRelationshipModule = new MPPSRelationshipModule();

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

        public static void InsertCommonValuesForNSetSeries(DCXOBJ series_item)
        {
            DCXFunctions.InsertElement(series_item, DICOM_TAGS_ENUM.DCX_TAG_PERFORMINGPHYSICIANNAME, false, ""); //performing physician's name
            DCXFunctions.InsertElement(series_item, DICOM_TAGS_ENUM.DCX_TAG_PROTOCOLNAME, false, "MODALIZERPLUS"); //protocol name
            DCXFunctions.InsertElement(series_item, DICOM_TAGS_ENUM.DCX_TAG_OPERATORSNAME, false, ""); //operators' name
            DCXFunctions.InsertElement(series_item, DICOM_TAGS_ENUM.DCX_TAG_SERIESDESCRIPTION, false, ""); //series description
            DCXFunctions.InsertElement(series_item, DICOM_TAGS_ENUM.DCX_TAG_RETRIEVEAETITLE, false, ""); //retrieve ae title

        }

        public static void InsertCommonValuesForNSetPPS(DCXOBJ output)
        {
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.DCX_TAG_MPPS_PPS_END_DATE, DateTime.Now); //performed procedure step end date
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.DCX_TAG_MPPS_PPS_END_TIME, DateTime.Now); //performed procedure step end time
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.DCX_TAG_PERFORMEDPROCEDURETYPEDESCRIPTION, false, ""); //performed procedure type description
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.DCX_TAG_PROCEDURECODESEQUENCE, false, ""); //procedure code sequence
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.DCX_TAG_PERFORMEDPROTOCOLCODE, false, ""); //performed protocol code sequence
        }

        public enum PPSState {IN_PROGRESS,COMPLETED,DICOUNTINUED};

        public void SendMPPS(PPSState ToSend,List<BaseMedia> instances)
        {
            if (ToSend == PPSState.IN_PROGRESS)
            {
                Create();
            }
            else
            {
                if (_SOPInstanceUID != String.Empty)
                {
                    if (instances != null)
                        SortInstances(instances);
                    Set(ToSend);
                }
            }
        }

        private void SortInstances(List<BaseMedia> instances)
        {
            foreach (BaseMedia bi in instances)
            {
                RelationshipSeries rs = _MPPSRelationshipModule.AddInstance(bi.SeriesInstanceUID, bi.SOPInstanceUID, bi.SOPClassUID);
                if (rs != null)
                    rs.MySequenceTag = bi.Type == MediaTypes.Image? DICOM_TAGS_ENUM.DCX_TAG_REFERENCEDIMAGESEQUENCE :
                                        DICOM_TAGS_ENUM.DCX_TAG_REFERENCEDNONIMAGECOMPOSITESEQUENCE;
            }
        }



        public void Cancel()
        {
            Set(PPSState.DICOUNTINUED); 
        }

        public void Create()
        {
            DCXAPP logApp = new DCXAPP() as DCXAPP;
            logApp.LogLevel = GlobalObjects.LogLevel;
            logApp.StartLogging(Path.Combine(GlobalObjects.PathToLogs, "LastMPPSCreate.log"));
            try
            {
                logApp.ConnectionTimeout = _NetConnectionInfo.Timeout;
                DCXOBJ ncreateobj = BuildNCreateObject();
                DCXREQ req = new DCXREQ();
                if (_NetConnectionInfo.UseTLS)
                    req.SecurityContext = _DicomSecurity.GetClientSecurityContext(SecurityType.MWLClient, _NetConnectionInfo.CalledETitle,
                        _NetConnectionInfo.Host, _NetConnectionInfo.Port.ToString());
                _SOPInstanceUID = req.MPPS_Create(_NetConnectionInfo.CallingAETitle, _NetConnectionInfo.CalledETitle, _NetConnectionInfo.Host, _NetConnectionInfo.Port, ncreateobj);
                IsValid = true;
            }
            catch (Exception)
            {
                IsValid = false;
            }
            finally
            {
                logApp.FlushLog();
                logApp.StopLogging();
            }
        }

        public void Set(PPSState ToSend)
        {
            DCXAPP logApp = new DCXAPP() as DCXAPP;
            logApp.LogLevel = GlobalObjects.LogLevel;
            logApp.StartLogging(Path.Combine(GlobalObjects.PathToLogs, "LastMPPSSet.log"));
            logApp.ConnectionTimeout = _NetConnectionInfo.Timeout;
            DCXOBJ nsetobj = ToSend == PPSState.COMPLETED ? (BuildNSetCOMPLETEDObject()) : (BuildNSetDISCONTINUEDObject());
            DCXREQ req = new DCXREQ();
            if (_NetConnectionInfo.UseTLS)
                req.SecurityContext = _DicomSecurity.GetClientSecurityContext(SecurityType.MWLClient, _NetConnectionInfo.CalledETitle,
                    _NetConnectionInfo.Host, _NetConnectionInfo.Port.ToString());
            req.MPPS_Set(_NetConnectionInfo.CallingAETitle, _NetConnectionInfo.CalledETitle, _NetConnectionInfo.Host, _NetConnectionInfo.Port, nsetobj, _SOPInstanceUID);
        }

        private DCXOBJ BuildNCreateObject()
        {
            DCXOBJ rp_item = new DCXOBJ();
            DCXELM elm = new DCXELM();
            DCXUID uid = new DCXUID();
            DCXFunctions.InsertElement(rp_item, DICOM_TAGS_ENUM.DCX_TAG_STUDYINSTANCEUID, false, _StudyUID); //studyInstanceUID
            DCXFunctions.InsertElement(rp_item, DICOM_TAGS_ENUM.DCX_TAG_REFERENCEDSTUDYSEQUENCE, false, ""); //referenced Study Sequence
            DCXFunctions.InsertElement(rp_item, DICOM_TAGS_ENUM.DCX_TAG_ACCESSION_NUMBER, false, _AccessionNumber); //Accession number
            DCXFunctions.InsertElement(rp_item, DICOM_TAGS_ENUM.DCX_TAG_REQUESTED_PROCEDURE_ID, false, _RequestedProcedureID); //requestedProcedureID
            DCXFunctions.InsertElement(rp_item, DICOM_TAGS_ENUM.DCX_TAG_REQUESTED_PROCEDURE_DESCRIPTION, _UseUnicode, _RequestedProcedureDescription); //requestedProcedureDescription
            DCXFunctions.InsertElement(rp_item, DICOM_TAGS_ENUM.DCX_TAG_SPS_ID, false, _ScheduledProcedureStepID); //SPS id
            DCXFunctions.InsertElement(rp_item, DICOM_TAGS_ENUM.DCX_TAG_SPS_DESCRIPTION, _UseUnicode,_ScheduledProcedureStepDescription); //sps description
            DCXFunctions.InsertElement(rp_item, DICOM_TAGS_ENUM.DCX_TAG_SCHEDULED_ACTION_ITEM_CODE_SEQUENCE, false, "");

            DCXOBJIterator iter = new DCXOBJIterator();
            iter.Insert(rp_item);
            elm.Init((int)DICOM_TAGS_ENUM.DCX_TAG_SCHEDULEDSTEPATTRIBUTESSEQUENCE);
            elm.Value = iter;

            DCXOBJ obj = new DCXOBJ();
            obj.insertElement(elm);
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.DCX_TAG_RESPONSE_CHARSET, false, _UseUnicode ? "ISO_IR 192" : "ISO_IR 100");

            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.DCX_TAG_PATIENT_NAME, _UseUnicode, _PatientName); //Patient's name
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.DCX_TAG_PATIENT_ID, _UseUnicode, _PatientID); //Patient ID
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.DCX_TAGLIST_PATIENT_BIRTHDATE, false, _PatientBirthdate); //Patient's birth date
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.DCX_TAGLIST_PATIENTSEX, false, _PatientSex); //Patient's Sex
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.DCX_TAG_REFERENCEDPATIENTSEQUENCE, false, ""); //referenced patient sequence
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.DCX_TAG_PERFORMEDPROCEDURESTEPID, false, DateTime.Now.ToString("yyyymmddhhmmssttt")); //pps id
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.DCX_TAG_PERFORMEDSTATIONAETITLE, false, _NetConnectionInfo.CallingAETitle); //performed station ae title
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.DCX_TAG_PERFORMEDSTATIONNAME, _UseUnicode, _StationName); //performed station name
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.DCX_TAG_PERFORMEDLOCATION, false, ""); //performed location
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.DCX_TAG_MPPS_PPS_STATUS, false, "IN PROGRESS"); //status
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.DCX_TAG_MPPS_PPS_DESCRIPTION, false, ""); //pps description
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.DCX_TAG_MPPS_PPS_START_DATE, DateTime.Now); //pps start date
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.DCX_TAG_MPPS_PPS_START_TIME, DateTime.Now); //pps start time
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.DCX_TAG_PERFORMEDPROCEDURETYPEDESCRIPTION, false, ""); //performed procedure type description
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.DCX_TAG_PROCEDURECODESEQUENCE, false, ""); //procedure code sequence
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.DCX_TAG_MPPS_PPS_END_DATE, false, ""); //performed procedure step end date
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.DCX_TAG_MPPS_PPS_END_TIME, false, ""); //performed procedure step end time
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.DCX_TAG_MODALITY, false, _Modality); //modality
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.DCX_TAG_STUDYID, false, "");//study id
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.DCX_TAG_PERFORMEDPROTOCOLCODE, false, ""); //performed protocol code sequence
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.DCX_TAG_PERFORMEDSERIESSEQUENCE, false, ""); //performed series sequence


            return obj;
        }


        private DCXOBJ BuildNSetCOMPLETEDObject()
        {
            DCXOBJ output = new DCXOBJ();
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.DCX_TAG_MPPS_PPS_DESCRIPTION, _UseUnicode, _ScheduledProcedureStepDescription);
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.DCX_TAG_RESPONSE_CHARSET, false, _UseUnicode ? "ISO_IR 192" : "ISO_IR 100");
            _MPPSRelationshipModule.ToDICOM(output);
            return output;
        }

        private DCXOBJ BuildNSetDISCONTINUEDObject()
        {
            DCXOBJ output = new DCXOBJ();
            DCXELM seqs = new DCXELM();
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.DCX_TAG_RESPONSE_CHARSET, false, _UseUnicode ? "ISO_IR 192" : "ISO_IR 100");
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.DCX_TAG_MPPS_PPS_STATUS, false, "DISCONTINUED");//performed procedure step status
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.DCX_TAG_MPPS_PPS_DESCRIPTION, _UseUnicode, _ScheduledProcedureStepDescription);//description
            InsertCommonValuesForNSetPPS(output);
            DCXOBJIterator iter = new DCXOBJIterator();

            DCXOBJ series = new DCXOBJ();
            DCXFunctions.InsertElement(series, DICOM_TAGS_ENUM.DCX_TAG_SERIESINSTANCEUID, false, (new DCXUID() as DCXUID).CreateUID(UID_TYPE.UID_TYPE_SERIES));//series instance uid
            InsertCommonValuesForNSetSeries(series);

            iter.Insert(series);
            seqs.Init((int)DICOM_TAGS_ENUM.DCX_TAG_PERFORMEDSERIESSEQUENCE);
            seqs.Value = iter;

            output.insertElement(seqs);
            return output;
        }
    }
}
