/*
 * Turns DICOM study-level find requests into typed result rows, and holds the certificate settings
 * used for associations. DICOMQuery builds a study-root identifier from its search properties and
 * passes it, with connection and security parameters, to PerformQuery. Each response object
 * becomes a DicomQueryEntry that is raised through QueryResultUpdatingHookHandler. Cancel sets a
 * flag that the response handler turns into an exception on the next response. DicomQueryEntry
 * reads and normalizes response elements, orders rows by field name and builds the empty
 * return-key template. DicomSecurity keeps one listener setting and a list of client settings
 * keyed by type, AE title, host and port, all sharing one Certificator, and builds a new DCXSEC
 * for each request.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using minoVel;

namespace DICOMCommon
{
    /// <summary>
    /// Define one entry of a study - corresponds to one result row in the response to a find operation
    /// </summary>
    public class DicomQueryEntry
    {
        #region Public methods
        /// <summary>
        /// Every attribute is held as text, the two counts included, and nothing here parses or
        /// validates it. Sorting through Compare is therefore textual, so "10" sorts before "9" in
        /// ascending order.
        /// </summary>
        public string PatientName { get; set; }
        public string PatientID { get; set; }
        public string PatientBirthDate { get; set; }
        public string PatientSex { get; set; }
        public string StudyID { get; set; }
        public string StudyUID { get; set; }
        public string StudyDescription { get; set; }
        public string StudyDate { get; set; }
        public string StudyTime { get; set; }
        public string ModalitiesInStudy { get; set; }
        public string AccessionNumber { get; set; }
        public string ReferringPhysiciansName { get; set; }
        public string NumberOfStudyRelatedSeries { get; set; }
        public string NumberOfStudyRelatedInstances { get; set; }

        /// <summary>
        /// Only seven properties are set to empty strings. StudyID, StudyUID, StudyDescription,
        /// StudyTime, ReferringPhysiciansName and both counts stay null. The == operator and
        /// string.Compare handle null without throwing, and string.Compare sorts null before any
        /// string.
        /// </summary>
        public DicomQueryEntry()
        {
            PatientName = "";
            PatientID = "";
            PatientBirthDate = "";
            PatientSex = "";
            StudyDate = "";
            ModalitiesInStudy = "";
            AccessionNumber = "";
        }

        /// <summary>
        /// fromQE must not be null, because its properties are read directly. Strings are
        /// immutable, so changing a property on one entry afterward does not affect the other.
        /// </summary>
        public DicomQueryEntry(DicomQueryEntry fromQE)
        {
            PatientID = fromQE.PatientID;
            PatientName = fromQE.PatientName;
            PatientBirthDate = fromQE.PatientBirthDate;
            PatientSex = fromQE.PatientSex;
            AccessionNumber = fromQE.AccessionNumber;
            ModalitiesInStudy = fromQE.ModalitiesInStudy;
            StudyUID = fromQE.StudyUID;
            ReferringPhysiciansName = fromQE.ReferringPhysiciansName;
            NumberOfStudyRelatedSeries = fromQE.NumberOfStudyRelatedSeries;
            NumberOfStudyRelatedInstances = fromQE.NumberOfStudyRelatedInstances;
            StudyID = fromQE.StudyID;
            StudyDate = fromQE.StudyDate;
            StudyTime = fromQE.StudyTime;
        }

        /// <summary>
        /// Compares field by field with ordinal string equality. Two null values count as equal,
        /// but null and "" do not. Throws NullReferenceException when newRec is null.
        /// </summary>
        public bool IsEqual(DicomQueryEntry newRec)
        {
            if (PatientID == newRec.PatientID && PatientName == newRec.PatientName && PatientBirthDate == newRec.PatientBirthDate &&
                PatientSex == newRec.PatientSex && AccessionNumber == newRec.AccessionNumber && ModalitiesInStudy == newRec.ModalitiesInStudy && StudyUID == newRec.StudyUID &&
                ReferringPhysiciansName == newRec.ReferringPhysiciansName &&
                StudyID == newRec.StudyID && StudyDate == newRec.StudyDate && StudyTime == newRec.StudyTime)
                return true;
            else
                return false;
        }
        
        /// <summary>
        /// Compare takes a QueryEntry and a field name for the QueryEntry and a string specifying the type of ordering
        /// </summary>
        /// <param name="toCompare"></param>
        /// <returns></returns>
        public int Compare(DicomQueryEntry toCompare, string byField, string Order)
        {
            // An unknown field name maps to "" on both sides, so the result is 0 and every row
            // ties when sorted by it.
            string myValue = GetValueByFieldName(byField);
            string otherValue = toCompare.GetValueByFieldName(byField);

            // Only the exact string "ASC" sorts ascending; "asc", "DESC", null or anything else
            // swaps the operands. Example: "Adams" against "Baker" gives a negative result with
            // "ASC" and a positive one otherwise. string.Compare here is culture-sensitive.
            if (Order == "ASC")
            {
                return string.Compare(myValue, otherValue);
            }
            else
            {
                return string.Compare(otherValue, myValue);
            }
        }

        /// <summary>
        /// Convert field name to actual value
        /// </summary>
        /// <param name="byField"></param>
        /// <returns></returns>
        public string GetValueByFieldName(string byField)
        {
            // Names must match exactly, case included. Any other value, null included, falls to
            // default and returns an empty string rather than throwing.
            switch (byField)
            {
                case "PatientID":
                    return PatientID;
                case "PatientName":
                    return PatientName;
                case "PatientBirthDate":
                    return PatientBirthDate;
                case "PatientSex":
                    return PatientSex;
                case "AccessionNumber":
                    return AccessionNumber;
                case "ModalitiesInStudy":
                    return ModalitiesInStudy;
                case "StudyUID":
                    return StudyUID;
                case "ReferringPhysiciansName":
                    return ReferringPhysiciansName;
                case "StudyID":
                    return StudyID;
                case "StudyDate":
                    return StudyDate;
                case "StudyTime":
                    return StudyTime;
                case "NumberOfStudyRelatedSeries":
                    return NumberOfStudyRelatedSeries;
                case "NumberOfStudyRelatedInstances":
                    return NumberOfStudyRelatedInstances;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Builds a row from one response object. Every value comes back as a string from
        /// DCXFunctions.GetElementValueAsString.
        /// </summary>
        public DicomQueryEntry(DCXOBJ study)
        {
            // The character-set element is read first because its value decides how the free-text
            // fields are read. Any value containing "192", such as the "ISO_IR 192" that
            // BuildRetrieveQuery sends in Unicode mode, sets use192. That flag is passed only for
            // PatientID, PatientName, StudyDescription and ReferringPhysiciansName; the other
            // fields are read with false.
            bool use192 = (DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.SpecificCharacterSet, false).Contains("192"));

            PatientID = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.PatientID, use192);
            // The literal text "<null>" is replaced by an empty string, so a missing ID is not
            // shown as that text.
            if (PatientID == "<null>")
                PatientID = string.Empty;
            PatientName = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.PatientName, use192);
            PatientBirthDate = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.PatientBirthDate, false);
            PatientSex = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.PatientSex, false);
            AccessionNumber = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.AccessionNumber, false);
            ModalitiesInStudy = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.ModalitiesInStudy, false);
            // Spaces are removed, then a single trailing backslash, the DICOM multi-value
            // separator, is dropped. For example, "CT\ MR\" becomes "CT\MR\" and then "CT\MR".
            // Only one trailing separator goes. The length check keeps Substring from running on
            // an empty string, where it would throw.
            ModalitiesInStudy = ModalitiesInStudy.Replace(" ", "");
            if (ModalitiesInStudy.Length > 0)
            {
                if (ModalitiesInStudy.Substring(ModalitiesInStudy.Length - 1, 1) == "\\")
                    ModalitiesInStudy = ModalitiesInStudy.Substring(0, ModalitiesInStudy.Length - 1);
            }
            StudyUID = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.StudyInstanceUID, false);
            StudyDescription = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.StudyDescription, use192);
            ReferringPhysiciansName = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.ReferringPhysicianName, use192);
            NumberOfStudyRelatedSeries = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.NumberOfStudyRelatedSeries, false);
            // A missing or empty series count defaults to "1". The instance count has no default
            // and may stay empty.
            if (NumberOfStudyRelatedSeries == "")
                NumberOfStudyRelatedSeries = "1";
            NumberOfStudyRelatedInstances = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.NumberOfStudyRelatedInstances, false);
            StudyID = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.StudyID, false);
            StudyDate = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.StudyDate, false);
            StudyTime = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.StudyTime, false);
        }

        /// <summary>
        /// Every attribute is inserted with an empty value, which in a DICOM C-FIND identifier asks
        /// the provider to return that attribute. The keys are the same attributes the response
        /// constructor reads, except SpecificCharacterSet, which BuildRetrieveQuery adds.
        /// </summary>
        public static DCXOBJ CreateQueryObject()
        {
            DCXOBJ retObject = new DCXOBJClass();
            DCXFunctions.InsertElement(retObject, DICOM_TAGS_ENUM.PatientID, false, "");
            DCXFunctions.InsertElement(retObject, DICOM_TAGS_ENUM.PatientName, false, "");
            DCXFunctions.InsertElement(retObject, DICOM_TAGS_ENUM.PatientBirthDate, false, "");
            DCXFunctions.InsertElement(retObject, DICOM_TAGS_ENUM.PatientSex, false, "");
            DCXFunctions.InsertElement(retObject, DICOM_TAGS_ENUM.AccessionNumber, false, "");
            DCXFunctions.InsertElement(retObject, DICOM_TAGS_ENUM.ModalitiesInStudy, false, "");
            DCXFunctions.InsertElement(retObject, DICOM_TAGS_ENUM.StudyInstanceUID, false, "");
            DCXFunctions.InsertElement(retObject, DICOM_TAGS_ENUM.StudyDescription, false, "");
            DCXFunctions.InsertElement(retObject, DICOM_TAGS_ENUM.ReferringPhysicianName, false, "");
            DCXFunctions.InsertElement(retObject, DICOM_TAGS_ENUM.NumberOfStudyRelatedSeries, false, "");
            DCXFunctions.InsertElement(retObject, DICOM_TAGS_ENUM.NumberOfStudyRelatedInstances, false, "");
            DCXFunctions.InsertElement(retObject, DICOM_TAGS_ENUM.StudyID, false, "");
            DCXFunctions.InsertElement(retObject, DICOM_TAGS_ENUM.StudyDate, false, "");
            DCXFunctions.InsertElement(retObject, DICOM_TAGS_ENUM.StudyTime, false, "");
            return retObject;
        }
        #endregion
    }

    /// <summary>
    /// Holds the rows collected from one query.
    /// </summary>
    public class DicomQueryResultsList
    {
        private List<DicomQueryEntry> _QueryEntries;
        public List<DicomQueryEntry> QueryEntries
        {
            get { return _QueryEntries; }
        }

        public DicomQueryResultsList()
        {
            // The list is created once here and the property has no setter, so QueryEntries is
            // never null. Callers add to or clear this same list.
            _QueryEntries = new List<DicomQueryEntry>();
        }
    }


    public partial class DICOMQuery
    {
        #region Private Members
        /// <summary>
        /// _Canceled is set by Cancel and read by WasCanceled and the response handler.
        /// _CancelCount counts how many responses the handler has turned into an exception after
        /// cancellation. _UseUnicode is fixed at construction and chooses both the declared
        /// character set and how PatientName and PatientID are written.
        /// </summary>
        private bool _Canceled = false;
        private int _CancelCount = 0;
        private bool _UseUnicode = false;
        #endregion
        #region Public Members
        /// <summary>
        /// Subscribers receive each parsed row, the cancel flag as it stood when the row arrived,
        /// and an error text; the response handler here always passes "".
        /// </summary>
        public delegate void QueryResultUpdatingHook(DicomQueryEntry newRec, bool Cancel, string ErrMess);
        public event QueryResultUpdatingHook QueryResultUpdatingHookHandler;

        /// <summary>
        /// The standard DICOM SOP class UID for Study Root Query/Retrieve FIND.
        /// </summary>
        public const string StudyRootInformationModelFIND = "1.2.840.10008.5.1.4.1.2.2.1";
        #endregion

        #region Public methods

        /// <summary>
        /// Reports only whether Cancel was called, not whether a query has actually stopped.
        /// </summary>
        public bool WasCanceled()
        { 
            return _Canceled; 
        }

        /// <summary>
        /// What patient name to search by
        /// </summary>
        public string PatientName { get; set; }
        /// <summary>
        /// What patient ID to search by
        /// </summary>
        public string PatientID { get; set; }
        /// <summary>
        /// What patient sex to search by
        /// </summary>
        public string PatientSex { get; set; }
        /// <summary>
        /// What accession number to search by
        /// </summary>
        public string AccessionNumber { get; set; }
        /// <summary>
        /// What study date to search by
        /// </summary>
        public string StudyDate { get; set; }
        /// <summary>
        /// What birth date to search by
        /// </summary>
        public string BirthDate { get; set; }


        /// <summary>
        /// Build a query object
        /// Initialize the retrieval operation with the query parameters
        /// </summary>
        /// <param name="inPatientName"></param>
        /// <param name="inPatientID"></param>
        /// <param name="inAccessionNumber"></param>
        /// <param name="inStudyDate"></param>
        public DICOMQuery(string inPatientName, string inPatientID, string inAccessionNumber, string inStudyDate, bool inUseUnicode)
        {
            // Birth date and sex are set to "", so those keys go out empty and match any value.
            _UseUnicode = inUseUnicode;
            PatientID = inPatientID;
            PatientName = inPatientName;
            AccessionNumber = inAccessionNumber;
            StudyDate = inStudyDate;
            BirthDate = "";
            PatientSex = "";
        }

        /// <summary>
        /// Build a query object
        /// Initialize the retrieval operation with the query parameters
        /// </summary>
        /// <param name="inPatientName"></param>
        /// <param name="inPatientID"></param>
        /// <param name="inAccessionNumber"></param>
        /// <param name="inStudyDate"></param>
        /// <param name="inBirthDate"></param>
        /// <param name="inSex"></param>
        public DICOMQuery(string inPatientName, string inPatientID, string inAccessionNumber, string inStudyDate, string inBirthDate, string inSex, bool inUseUnicode)
        {
            // All values are stored as given; null is not turned into an empty string.
            _UseUnicode = inUseUnicode;
            PatientID = inPatientID;
            PatientName = inPatientName;
            AccessionNumber = inAccessionNumber;
            StudyDate = inStudyDate;
            BirthDate = inBirthDate;
            PatientSex = inSex;
        }

        /// <summary>
        /// Only sets the flag. Nothing happens until the next response reaches
        /// OnStudyQueryResponseRecieved, so if no further response arrives, this method interrupts
        /// nothing.
        /// </summary>
        public void Cancel()
        {
            _Canceled = true;
        }

        public void Run(System.Int32 TimeOut, string LocalAE, string TargetAE, 
            string Host, System.UInt16 Port, string LogName, bool useTLS, DicomSecurity ds)
        {
            // BuildRetrieveQuery runs first, so the search properties are read at the moment Run
            // is called; changing them later does not affect this query. The timeout, AE titles,
            // host, port, log name, TLS flag and ds are passed through unchanged.
            PerformQuery(BuildRetrieveQuery(), TimeOut, LocalAE, TargetAE, Host, Port, LogName, useTLS, ds);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Build the common elements of the query object
        /// </summary>
        /// <returns></returns>
        private DCXOBJ BuildRetrieveQuery()
        {
            // Starts from the empty return-key template, then adds the character set and the
            // search keys from this instance.
            DCXOBJ studyobj = DicomQueryEntry.CreateQueryObject();
            // "ISO_IR 192" declares UTF-8 and "ISO_IR 100" declares Latin alphabet No. 1. The same
            // _UseUnicode flag chooses how PatientName and PatientID are written below, so the
            // declared set and the encoding match.
            if (_UseUnicode)
                DCXFunctions.InsertElement(studyobj, DICOM_TAGS_ENUM.SpecificCharacterSet, false, "ISO_IR 192");
            else
                DCXFunctions.InsertElement(studyobj, DICOM_TAGS_ENUM.SpecificCharacterSet, false, "ISO_IR 100");

            // One element object is reused for every key. For each key the order must stay Init,
            // then value, then insert, because Init sets the tag the value belongs to.
            DCXELM toInsert = new DCXELMClass();

            // The STUDY level makes the provider return one row per study, which is what
            // DicomQueryEntry models.
            toInsert.Init((int)DICOM_TAGS_ENUM.QueryRetrieveLevel);
            toInsert.Value = "STUDY";
            studyobj.insertElement(toInsert);

            toInsert.Init((int)DICOM_TAGS_ENUM.PatientName);
            // Name and ID go through SetElementStringValue with the Unicode flag because they can
            // hold non-ASCII text. Sex, accession number and the dates are assigned directly as
            // strings.
            DCXFunctions.SetElementStringValue(toInsert, _UseUnicode, PatientName);
            studyobj.insertElement(toInsert);

            toInsert.Init((int)DICOM_TAGS_ENUM.PatientID);
            DCXFunctions.SetElementStringValue(toInsert, _UseUnicode, PatientID);
            studyobj.insertElement(toInsert);

            toInsert.Init((int)DICOM_TAGS_ENUM.PatientSex);
            toInsert.Value = PatientSex;
            studyobj.insertElement(toInsert);

            toInsert.Init((int)DICOM_TAGS_ENUM.AccessionNumber);
            toInsert.Value = AccessionNumber;
            studyobj.insertElement(toInsert);

            // Date text is passed unchanged, so any range or wildcard must already be in DICOM
            // syntax.
            toInsert.Init((int)DICOM_TAGS_ENUM.StudyDate);
            toInsert.Value = StudyDate;
            studyobj.insertElement(toInsert);

            toInsert.Init((int)DICOM_TAGS_ENUM.PatientBirthDate);
            toInsert.Value = BirthDate;
            studyobj.insertElement(toInsert);

            return studyobj;
        }

        /// <summary>
        /// Handle the response from the remote DICOM provider
        /// Each time we get a response, we create a DICOM object and call the update function for that structure
        /// </summary>
        /// <param name="obj"></param>
        private void OnStudyQueryResponseRecieved(DCXOBJ obj)
        {
            // The row is parsed and raised before the cancel checks, so subscribers still see this
            // response even while the query is being canceled.
            DicomQueryEntry onestudy = new DicomQueryEntry(obj);
            if (QueryResultUpdatingHookHandler != null)
                QueryResultUpdatingHookHandler(onestudy, _Canceled, "");
            // After cancellation, the first response increments _CancelCount and throws; any later
            // response aborts the current thread instead.
            if (_CancelCount > 0)
                System.Threading.Thread.CurrentThread.Abort();
            if (_Canceled)
            {
                _CancelCount++;
                // unchecked is needed because 0x80004004 exceeds int.MaxValue; the cast keeps the
                // bit pattern as a negative HRESULT. Trace: Cancel is called, then the next
                // response arrives. The event fires with Cancel=true, the count is 0 so there is
                // no abort, the count becomes 1, and the COMException is thrown.
                int HR = unchecked((int)0x80004004);
                throw new System.Runtime.InteropServices.COMException("Query canceled", HR);
            } 
        }
        #endregion
    }    


    public class ListenerSecurity
    {
        /// <summary>
        /// The Certificator is supplied by the owner and shared. This class only asks it to load
        /// the server certificate.
        /// </summary>
        private Certificator _Certificator;

        /// <summary>
        /// Starts empty, so the first SetMyData call with a non-empty name triggers a load; an
        /// empty name never does.
        /// </summary>
        private string _ServerCertificateName = "";
        private DCXSEC_VERIFICATION_METHOD _VerificationMethod = DCXSEC_VERIFICATION_METHOD.DCXSEC_VERIFICATION_METHOD_NONE;
        private string _PathToClientCertificates = "";
        private bool _MutualAuthentication = false;
        private System.Security.Cryptography.X509Certificates.StoreLocation _StoreLocation = StoreLocation.LocalMachine;
        public ListenerSecurity(Certificator pCertificator, string pServerCertificateName, DCXSEC_VERIFICATION_METHOD pVerificationMethod, string pPathToClientCertificates, bool pMutualAuthentication, System.Security.Cryptography.X509Certificates.StoreLocation pStoreLocation)
        {
            _Certificator = pCertificator;
            // The constructor delegates to SetMyData, so first-time setup and later updates follow
            // one path.
            SetMyData(pServerCertificateName, pVerificationMethod, pPathToClientCertificates, pMutualAuthentication, pStoreLocation);
        }
        public void SetMyData(string pServerCertificateName, DCXSEC_VERIFICATION_METHOD pVerificationMethod, string pPathToClientCertificates, bool pMutualAuthentication, System.Security.Cryptography.X509Certificates.StoreLocation pStoreLocation)
        {
            _VerificationMethod = pVerificationMethod;
            _PathToClientCertificates = pPathToClientCertificates;
            _MutualAuthentication = pMutualAuthentication;
            _StoreLocation = pStoreLocation;
            // The certificate is reloaded only when the name changes. The name is stored before
            // loading, so calling again with the same name skips the load whatever the previous
            // outcome was.
            if (_ServerCertificateName != pServerCertificateName)
            {
                _ServerCertificateName = pServerCertificateName;
                if (!_Certificator.LoadServerCertificate(pServerCertificateName, pStoreLocation))
                {
                }
            }
        }
        public DCXSEC GetSecurityContext()
        {
            // A new object is built on every call, so changes made through SetMyData apply only to
            // contexts requested afterward.
            DCXSEC lDSEC = new DCXSECClass();
            lDSEC.CertSubjectName = _ServerCertificateName;
            lDSEC.AcceptedThumbprints = _PathToClientCertificates;
            lDSEC.VerificationMethod = _VerificationMethod;
            lDSEC.MutualAuthentication = _MutualAuthentication;
            // LocalMachine maps to the local-computer store; CurrentUser maps to the current-user
            // store.
            lDSEC.CertStore = (_StoreLocation == StoreLocation.LocalMachine) ? DCXSEC_CERT_STORE.DCXSEC_CERT_STORE_LOCAL_COMPUTER : DCXSEC_CERT_STORE.DCXSEC_CERT_STORE_CURRENT_USER;
            
            return lDSEC;
        }
    }
    public class ClientSecurity
    {
        Certificator _Certificator;
        /// <summary>
        /// The client type, AE title, host and port form this entry's lookup key. They are set only
        /// in the constructor; SetMyData changes only the certificate settings.
        /// </summary>
        private SecurityType _ClientType;
        private string _AETitle = "";
        private string _Host = "";
        private string _Port = "";
        private string _ClientCertificate = "";
        private DCXSEC_VERIFICATION_METHOD _VerificationMethod = DCXSEC_VERIFICATION_METHOD.DCXSEC_VERIFICATION_METHOD_NONE;
        private string _RemoteCertificate = "";
        private System.Security.Cryptography.X509Certificates.StoreLocation _StoreLocation = StoreLocation.LocalMachine;
        public ClientSecurity(Certificator pCertificator, SecurityType pClientType, string pAETitle, string pHost, string pPort, string pClientCertificate, DCXSEC_VERIFICATION_METHOD pVerificationMethod, string pRemoteCertificate, System.Security.Cryptography.X509Certificates.StoreLocation pStoreLocation)
        {
            _Certificator = pCertificator;
            _ClientType = pClientType;
            _AETitle = pAETitle;
            _Host = pHost;
            _Port = pPort;
            SetMyData(pClientCertificate, pVerificationMethod, pRemoteCertificate, pStoreLocation);
        }

        public void SetMyData(string pClientCertificate, DCXSEC_VERIFICATION_METHOD pVerificationMethod, string pRemoteCertificate, System.Security.Cryptography.X509Certificates.StoreLocation pStoreLocation)
        {
            _StoreLocation = pStoreLocation;
            _VerificationMethod = pVerificationMethod;
            _RemoteCertificate = pRemoteCertificate;
            // Same rule as the listener: a load happens only when the certificate name changes,
            // and the name is recorded before the load.
            if (_ClientCertificate != pClientCertificate)
            {
                _ClientCertificate = pClientCertificate;
                if (!_Certificator.LoadClientCertificate(pClientCertificate, pStoreLocation))
                {
                }
            }
        }
        public bool IsEqual(SecurityType pClientType, string pAETitle, string pHost, string pPort)
        {
            // Exact, case-sensitive match on all four key parts. The port is compared as text, so
            // "104" and "0104" are different keys.
            return pClientType == _ClientType && pAETitle == _AETitle && pHost == _Host && pPort == _Port;
        }
        public DCXSEC GetSecurityContext()
        {
            // A fresh context each call: the client certificate name becomes the subject, the
            // remote certificate becomes the accepted thumbprints, and the store is mapped as in
            // the listener.
            DCXSEC lDSEC = new DCXSECClass();
            lDSEC.CertSubjectName = _ClientCertificate;
            lDSEC.AcceptedThumbprints = _RemoteCertificate;
            lDSEC.VerificationMethod = _VerificationMethod;
            lDSEC.CertStore = (_StoreLocation == StoreLocation.LocalMachine) ? DCXSEC_CERT_STORE.DCXSEC_CERT_STORE_LOCAL_COMPUTER : DCXSEC_CERT_STORE.DCXSEC_CERT_STORE_CURRENT_USER;
            return lDSEC;
        }
    }
    public class DicomSecurity
    {
        /// <summary>
        /// Holds at most one entry per four-part key, because SetClientSecurity updates an existing
        /// entry instead of adding a duplicate.
        /// </summary>
        List<ClientSecurity> _ClientSecurities = new List<ClientSecurity>();
        /// <summary>
        /// One Certificator is created here and passed to the listener and to every client, so all
        /// certificate loads go through the same instance.
        /// </summary>
        Certificator _Certificator = new Certificator();

        ListenerSecurity _ListenerSecurity;
        /// <summary>
        /// The integer verification method is cast to the enum without a range check, so any int is
        /// accepted.
        /// </summary>
        public void SetListenerSecurity(string pServerCertificateName, int pVerificationMethod , string pPathToClientCertificates, bool pMutualAuthentication, System.Security.Cryptography.X509Certificates.StoreLocation pStoreLocation)
        {
            // Later calls update the existing listener object; only the first call creates it.
            if (_ListenerSecurity != null)
            {
                _ListenerSecurity.SetMyData(pServerCertificateName, (DCXSEC_VERIFICATION_METHOD)pVerificationMethod, pPathToClientCertificates, pMutualAuthentication, pStoreLocation);
            }
            else
                _ListenerSecurity = new ListenerSecurity(_Certificator, pServerCertificateName, (DCXSEC_VERIFICATION_METHOD)pVerificationMethod, pPathToClientCertificates, pMutualAuthentication, pStoreLocation);
        }
        public void SetClientSecurity(SecurityType pClientType, string pAETitle, string pHost, string pPort, string pClientCertificate, int pVerifyCertificate, string pRemoteCertificate, System.Security.Cryptography.X509Certificates.StoreLocation pStoreLocation)
        {
            // Updates the matching entry if one exists; otherwise adds a new one with this key.
            ClientSecurity lClientSecurity = FindClientSecurity(pClientType, pAETitle, pHost, pPort);
            if (lClientSecurity != null)
                lClientSecurity.SetMyData(pClientCertificate, (DCXSEC_VERIFICATION_METHOD)pVerifyCertificate, pRemoteCertificate, pStoreLocation);
            else
                _ClientSecurities.Add(new ClientSecurity(_Certificator, pClientType, pAETitle, pHost, pPort, pClientCertificate, (DCXSEC_VERIFICATION_METHOD)pVerifyCertificate, pRemoteCertificate, pStoreLocation));
  
        }
        private ClientSecurity FindClientSecurity(SecurityType pClientType, string pAETitle, string pHost, string pPort)
        {
            ClientSecurity lReturnValue = null;
            // Linear search that returns the first match, or null when nothing matches.
            foreach (ClientSecurity lClientSecurity in _ClientSecurities)
            {
                if (lClientSecurity.IsEqual(pClientType, pAETitle, pHost, pPort))
                    return lClientSecurity;
            }
            return lReturnValue;

        }

        public DCXSEC GetListenerSecurityContext()
        {
            // SetListenerSecurity must be called first; otherwise _ListenerSecurity is null and
            // this call throws NullReferenceException.
            return _ListenerSecurity.GetSecurityContext();
        }

        public DCXSEC GetClientSecurityContext(SecurityType pClientType, string pAETitle, string pHost, string pPort)
        {
            // Returns null when no client entry matches the four-part key, so callers must handle
            // a null context.
            DCXSEC lReturnValue = null;
            ClientSecurity lClientSecurity = FindClientSecurity(pClientType, pAETitle, pHost, pPort);
            if (lClientSecurity != null)
                lReturnValue = lClientSecurity.GetSecurityContext();
            return lReturnValue;
        }
    }

}
