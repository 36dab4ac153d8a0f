/*
 * Runs a DICOM modality worklist query. The constructor stores trimmed filter values,
 * BuildQueryIdentifier turns them into a request with one scheduled procedure step item, and Run
 * passes that request with the connection settings to PerformQuery. Each response dataset arrives
 * in OnQueryResponseRecieved, becomes an MWQueryEntry and goes to any subscriber of the result
 * event. Cancel only sets a flag that the next response checks, so a query that gets no further
 * responses is not interrupted.
 */
using System;
using System.Runtime.InteropServices;
using minoVel;
using DICOMIZERInterfaces;

namespace DICOMCommon
{
    public partial class MWQuery
    {
        /// <summary>
        /// Set by Cancel and read on each response; nothing here resets it, so a canceled object
        /// stays canceled.
        /// </summary>
        private bool _Canceled = false;
        /// <summary>
        /// Counts responses handled after cancellation: the first throws, and any later one aborts
        /// the thread.
        /// </summary>
        private int _CancelCount = 0;

        // Query attributes
        public string StationName { get; set; }
        public string DateRange { get; set; }
        public string TimeRange { get; set; }
        public string TargetAE { get; set; }
        public string Modality { get; set; }
        public string PatientName { get; set; }
        public string PatientID { get; set; }
        public string AccessionNumber { get; set; }
        public string RequestedProcedureID { get; set; }
        public bool AdvancedFilter { get; set; }
        public bool IsToday { get; set; }
        public bool ThisAE { get; set; }
        public string ThisAETitle { get; set; }

        private bool _UseUnicode = false;

        public bool UseUnicode
        {
            set { _UseUnicode = value; }
            get { return _UseUnicode; }
        }

        /// <summary>
        /// All strings except DateRange, TimeRange and Modality are trimmed, so a null for any
        /// trimmed parameter throws NullReferenceException.
        /// </summary>
        public MWQuery(string inStationName, string inDateRange, string inTimeRange,
                        bool inAdvancedFilter, string inTargetAE, string inModality,bool inIsToday,bool inThisAE, string inThisAETitle,
                        string inPatientID, string inPatientName,
                        string inAccessionNumber, string inRequestedProcedureID,
                        bool inUseUnicode)
        {
            _UseUnicode = inUseUnicode;
            StationName = inStationName.Trim();
            DateRange = inDateRange;
            TimeRange = inTimeRange;
            Modality = inModality;
            PatientName = inPatientName.Trim();
            PatientID = inPatientID.Trim();
            AccessionNumber = inAccessionNumber.Trim();
            RequestedProcedureID = inRequestedProcedureID.Trim();
            TargetAE = inTargetAE.Trim();
            IsToday = inIsToday;
            ThisAE = inThisAE;
            ThisAETitle = inThisAETitle.Trim();
            AdvancedFilter = inAdvancedFilter;
        }

        /// <summary>
        /// Receives each parsed entry, whether the query was canceled at that moment, and an error
        /// text that this class always passes empty.
        /// </summary>
        public delegate void MWQueryResultUpdatingHook(MWQueryEntry newRec, bool Cancel,string ErrMess);
        public event MWQueryResultUpdatingHook MWQueryResultUpdatingHookHandler = null;

        public bool WasCanceled()
        {
            return _Canceled;
        }

        public void Cancel()
        {
            _Canceled = true;
        }

        public void Run(int TimeOut, string LocalAE, string TargetAE, string Host, ushort Port, string LogName,bool useTLS,DicomSecurity ds)
        {
            PerformQuery(BuildQueryIdentifier(), TimeOut, LocalAE,TargetAE,Host, Port,LogName,useTLS,ds);
        }
        
        /// <summary>
        /// The subscriber hears about every response, even one that arrives after Cancel, before
        /// the cancel logic runs.
        /// </summary>
        private void OnQueryResponseRecieved(DCXOBJ obj)
        {
            MWQueryEntry newRec = new MWQueryEntry(obj);
            if (MWQueryResultUpdatingHookHandler != null)
                MWQueryResultUpdatingHookHandler(newRec, _Canceled, "");

            //To cancel this query cleanly, the board thread needs to be broken no easy way to do this without leaving the system in a bad state.
            if (_CancelCount > 0)
                System.Threading.Thread.CurrentThread.Abort();

            if (_Canceled)
            {
                _CancelCount++;
                // The COMException with this fixed code ends the query from inside the response
                // callback; _CancelCount is raised first so that any further response takes the
                // abort path.
                int Err = unchecked((int)0x80004004);
                throw new COMException("Query canceled", Err);
            }
        }

        //Building the query identifier
        private DCXOBJ BuildQueryIdentifier()
        {
            // Starts from the base patient and request keys of CreateQueryObject, then builds one
            // scheduled step item. With AdvancedFilter off, only two fields can carry match
            // values: the station AE title (this AE's title when ThisAE is set) and today's date
            // when IsToday is set.
            DCXOBJ spsItem = null;
            DCXELM elm = null;
            DCXOBJIterator iterWrapper = null;

            DCXOBJ basic_query = MWQueryEntry.CreateQueryObject(this);
            //Build the Scheduled Procedure Sequence
            spsItem = new DCXOBJ();
            // One element object is re-initialised with Init for each attribute and inserted in
            // turn, and is used last as the sequence element itself.
            elm = new DCXELM();

            //Scheduled Station AE Title
            elm.Init((int)DICOM_TAGS_ENUM.ScheduledStationAETitle);
            if (AdvancedFilter)
            {
                elm.Value = StationName;
            }
            else
            {
                // An empty value matches any station AE title.
                elm.Value = ThisAE?ThisAETitle:"";
            }
            spsItem.insertElement(elm);

            //Modality
            elm.Init((int)DICOM_TAGS_ENUM.Modality);
            if (AdvancedFilter)
            {
                elm.Value = Modality;
            }
            spsItem.insertElement(elm);

            //Date
            elm.Init((int)DICOM_TAGS_ENUM.ScheduledProcedureStepStartDate);
            if (!AdvancedFilter)
            {
                if (IsToday)
                {
                    // The current DateTime is given, so only today's steps match; without IsToday
                    // the date value stays unset.
                    elm.Value = DateTime.Now;
                }
            }
            else
            {
                elm.Value = DateRange;
            }
            spsItem.insertElement(elm);

            //Time
            elm.Init((int)DICOM_TAGS_ENUM.ScheduledProcedureStepStartTime);
            if (AdvancedFilter)
            {
                elm.Value = TimeRange;
            }
            spsItem.insertElement(elm); 
            
            //SPS description 
            elm.Init((int)DICOM_TAGS_ENUM.ScheduledProcedureStepDescription);
            // Description and ID are inserted without values, as return keys.
            spsItem.insertElement(elm);

            //SPS Id
            elm.Init((int)DICOM_TAGS_ENUM.ScheduledProcedureStepID);
            spsItem.insertElement(elm);
            
            //SPSITEM, if more than one is provided, then change this part
            iterWrapper = new DCXOBJIterator();
            iterWrapper.Insert(spsItem);

            //SPS
            elm.Init((int)DICOM_TAGS_ENUM.ScheduledProcedureStepSequence);
            elm.Value = iterWrapper;

            basic_query.insertElement(elm);
            return basic_query;
        }
    }
}
