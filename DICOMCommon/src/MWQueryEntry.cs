/*
 * Holds one worklist result row as display-ready strings, or filter settings copied between
 * entries. The DCXOBJ constructor reads patient and request attributes, picks Unicode decoding
 * from the character set, splits the person name and reformats dates and times, keeping the raw
 * DICOM values in the Original properties. ParseProcedureStep does the same for the first
 * scheduled step item. GetValueByFieldName and Compare let entries be sorted by a column name, and
 * CreateQueryObject builds the base query keys that MWQuery extends.
 */
using System;
using System.Linq;
using minoVel;
using System.Globalization;

namespace DICOMCommon
{
    public class MWQueryEntry
    {
        public string PatientName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PatientID { get; set; }
        public string PatientBirthDate { get; set; }
        public string OriginalPatientBirthDate { get; set; }
        public string PatientSex { get; set; }
        public string AccessionNumber { get; set; }
        public string StudyUID { get; set; }
        public string RequestedProcedureID { get; set; }
        public string RequestedProcedureDescription { get; set; }
        public string ReferringPhysiciansName { get; set; }
        public string ScheduledProcedureStepID { get; set; }
        public string ScheduledProcedureStepDescription { get; set; }
        public string StationName { get; set; }
        public string DateRange { get; set; }
        public string TimeRange { get; set; }
        public bool IsToday { get; set; }
        public bool ThisAE { get; set; }
        public string TargetAE { get; set; }
        public string Modality { get; set; }

        public string ProcedureStartDate { get; set; }
        public string ProcedureStartTime { get; set; }
        public string OriginalProcedureStartDate { get; set; }
        public string OriginalProcedureStartTime { get; set; }

        public MWQueryEntry()
        { }

        /// <summary>
        /// Copies filter settings, scheduled dates and times, and patient and request fields;
        /// ScheduledProcedureStepID and ScheduledProcedureStepDescription are not copied and stay
        /// null.
        /// </summary>
        public MWQueryEntry(MWQueryEntry fromQE)
        {
            StationName = fromQE.StationName;
            DateRange = fromQE.DateRange;
            TimeRange = fromQE.TimeRange;
            IsToday = fromQE.IsToday;
            ThisAE = fromQE.ThisAE;
            TargetAE = fromQE.TargetAE;
            Modality = fromQE.Modality;


            ProcedureStartDate = fromQE.ProcedureStartDate;
            ProcedureStartTime = fromQE.ProcedureStartTime;
            OriginalProcedureStartDate = fromQE.OriginalProcedureStartDate;
            OriginalProcedureStartTime = fromQE.OriginalProcedureStartTime;


            //study level

            PatientID = fromQE.PatientID;
            PatientName = fromQE.PatientName;
            FirstName = fromQE.FirstName;
            LastName = fromQE.LastName;
            PatientBirthDate = fromQE.PatientBirthDate;
            OriginalPatientBirthDate = fromQE.OriginalPatientBirthDate;
            PatientSex = fromQE.PatientSex;
            AccessionNumber = fromQE.AccessionNumber;
            StudyUID = fromQE.StudyUID;
            RequestedProcedureID = fromQE.RequestedProcedureID;
            RequestedProcedureDescription = fromQE.RequestedProcedureDescription;
            ReferringPhysiciansName = fromQE.ReferringPhysiciansName;

        }

        /// <summary>
        /// Only the exact string ASC sorts ascending; any other Order swaps the arguments for
        /// descending. string.Compare is culture-sensitive and puts null before any string. An
        /// unknown field name yields empty strings on both sides, so every pair compares equal.
        /// </summary>
        public System.Int32 Compare(MWQueryEntry toCompare, string byField, string Order)
        {
            //get the desired value based on the passed in string
            string comp1 = GetValueByFieldName(byField);
            string comp2 = toCompare.GetValueByFieldName(byField);

            //compare them
            if (Order == "ASC")
                return (string.Compare(comp1, comp2));
            else
                return (string.Compare(comp2, comp1));
        }

        /// <summary>
        /// Method returns a the value of a specified field 
        /// </summary>
        /// <param name="byField">The name of the field whose value is desired</param>
        /// <returns>The string value of the field.</returns>
        public string GetValueByFieldName(string byField)
        {
            // Field names match case-sensitively; properties with no case here, such as StudyUID,
            // ScheduledProcedureStepID or DateRange, fall through to the empty string.
            switch (byField)
            {
                case "PatientID":
                    {
                        return PatientID;
                    }
                case "PatientName":
                    {
                        return PatientName;
                    }
                case "FirstName":
                    {
                        return FirstName;
                    }
                case "LastName":
                    {
                        return LastName;
                    }
                case "PatientBirthDate":
                    {
                        return PatientBirthDate;
                    }
                case "PatientSex":
                    {
                        return PatientSex;
                    }
                case "AccessionNumber":
                    {
                        return AccessionNumber;
                    }
                case "StationName":
                    {
                        return StationName;
                    }
                case "Modality":
                    {
                        return Modality;
                    }
                case "ReferringPhysiciansName":
                    {
                        return ReferringPhysiciansName;
                    }
                case "RequestedProcedureDescription":
                    {
                        return RequestedProcedureDescription;
                    }
                case "ProcedureStartDate":
                    {
                        return ProcedureStartDate;
                    }
                case "ProcedureStartTime":
                    {
                        return ProcedureStartTime;
                    }
                case "ScheduledProcedureStepDescription":
                    {
                        return ScheduledProcedureStepDescription;
                    }
            }
            return "";
        }

        public MWQueryEntry(DCXOBJ study)
        {
            // The character set is read without Unicode, and any value containing 192, such as
            // ISO_IR 192, switches the name, ID and description reads to Unicode.
            bool UNICODE = DCXFunctions.GetElementValueAsString(study,(int)DICOM_TAGS_ENUM.SpecificCharacterSet, false).Contains("192");
            PatientID = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.PatientID,UNICODE);
            PatientName = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.PatientName, UNICODE);
            LastName = PatientName;
            FirstName = "";
            // Names are split on the caret: Last^First gives LastName Last and FirstName First. A
            // name without a caret stays whole in LastName with FirstName empty, and components
            // after the second are ignored.
            var names = PatientName.Split('^');
            if (names.Length > 1)
            {
                LastName = names[0];
                FirstName = names[1];
            }
            string pbd = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.PatientBirthDate, false);
            OriginalPatientBirthDate = pbd;
            // A yyyyMMdd birth date is shown in the current culture's short date form; any other
            // text, empty included, is kept unchanged because the parse error is ignored.
            try
            {
                pbd = DateTime.ParseExact(pbd, "yyyyMMdd",null).ToShortDateString();
            }
            catch (Exception) { }
            PatientBirthDate = pbd;
            PatientSex = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.PatientSex, false);
            AccessionNumber = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.AccessionNumber, false);
            StudyUID = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.StudyInstanceUID, false);
            RequestedProcedureID = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.RequestedProcedureID, false);
            RequestedProcedureDescription = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.RequestedProcedureDescription, UNICODE);
            ReferringPhysiciansName = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.ReferringPhysicianName, UNICODE);
            // Whatever throws while reading the step item is swallowed, so the patient and request
            // fields read before it remain set.
            try
            {
                ParseProcedureStep(study);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Reads only the first scheduled step item and returns after it; an empty sequence leaves
        /// all step fields unset. StationName here takes the scheduled station AE title.
        /// </summary>
        private void ParseProcedureStep(DCXOBJ study)
        {
            bool UNICODE = DCXFunctions.GetElementValueAsString(study, (int)DICOM_TAGS_ENUM.SpecificCharacterSet, false).Contains("192");
            DCXOBJIterator stepItems = (study.getElementByTag((int)DICOM_TAGS_ENUM.ScheduledProcedureStepSequence).Value) as DCXOBJIterator;
            while (!stepItems.AtEnd())
            {
                DCXOBJ obj = stepItems.Get();
                ScheduledProcedureStepID = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.ScheduledProcedureStepID, false);
                ScheduledProcedureStepDescription = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.ScheduledProcedureStepDescription, UNICODE);
                Modality = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.Modality, false);
                StationName = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.ScheduledStationAETitle, false);
                string scheduledDate =DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.ScheduledProcedureStepStartDate, false);
                // An empty date leaves both date properties unset. Otherwise the raw value goes to
                // OriginalProcedureStartDate, then yyyyMMdd and yyyy-MM-dd are tried in turn, and
                // the raw text is kept if both fail.
                if (scheduledDate != "")
                {
                    OriginalProcedureStartDate = scheduledDate;
                    DateTime date;
                    try
                    {
                        date = DateTime.ParseExact(scheduledDate, "yyyyMMdd", null);
                        scheduledDate = date.ToShortDateString();
                    }
                    catch (Exception)
                    {
                        try
                        {
                            date = DateTime.ParseExact(scheduledDate, "yyyy-MM-dd", null);
                            scheduledDate = date.ToShortDateString();
                        }catch(Exception){}
                    } 
                    ProcedureStartDate = scheduledDate;
                }
                string scheduledTime = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.ScheduledProcedureStepStartTime, false);
                // Times are tried as HHmmss.ffffff, HHmmss.fff and then HHmmss, each needing that
                // exact digit count. 083000 fails the first two and becomes 08:30:00 in the
                // current long time format, while 0830 matches none and is kept as 0830.
                if (scheduledTime != "")
                {
                    OriginalProcedureStartTime = scheduledTime;
                    DateTime time;
                    try
                    {
                        time = DateTime.ParseExact(scheduledTime, "HHmmss.ffffff", CultureInfo.InvariantCulture);
                        scheduledTime = time.ToLongTimeString();
                    }
                    catch (Exception)
                    {
                        try
                        {
                            time = DateTime.ParseExact(scheduledTime, "HHmmss.fff", CultureInfo.InvariantCulture);
                            scheduledTime = time.ToLongTimeString();
                        }
                        catch (Exception)
                        {
                            try
                            {
                                time = DateTime.ParseExact(scheduledTime, "HHmmss", CultureInfo.InvariantCulture);
                                scheduledTime = time.ToLongTimeString();
                            }catch(Exception){}
                        }
                    }
                    ProcedureStartTime = scheduledTime;
                }
                return;
            }
        }


        /// <summary>
        /// Sends empty return keys for birth date, sex, study UID, referring physician, requested
        /// procedure description and the step ID and description. Patient ID and name, accession
        /// number and requested procedure ID get the query's values only under AdvancedFilter;
        /// otherwise they go out empty and match anything.
        /// </summary>
        public static DCXOBJ CreateQueryObject(MWQuery qr)
        {
            DCXELM elm = new DCXELM();
            DCXOBJ obj = new DCXOBJ();
            // The character set chosen here must agree with the Unicode flag passed for the
            // patient ID and name.
            if (qr.UseUnicode)
                DCXFunctions.InsertElement(obj,DICOM_TAGS_ENUM.SpecificCharacterSet,false,"ISO_IR 192");
            else
                DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.SpecificCharacterSet, false, "ISO_IR 100");
            //patient section
            if (qr.AdvancedFilter)
                DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PatientID,qr.UseUnicode,qr.PatientID);
            else
                DCXFunctions.InsertElement(obj,DICOM_TAGS_ENUM.PatientID, false, "");
            if(qr.AdvancedFilter)
                DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PatientName, qr.UseUnicode, qr.PatientName);
            else
                DCXFunctions.InsertElement(obj,DICOM_TAGS_ENUM.PatientName, false, "");
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PatientBirthDate, false, "");
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PatientSex, false,"");
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.StudyInstanceUID,false, "");
            if(qr.AdvancedFilter)
                DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.AccessionNumber, false, qr.AccessionNumber);
            else
                DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.AccessionNumber, false, "");
            if(qr.AdvancedFilter)
                DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.RequestedProcedureID, false, qr.RequestedProcedureID);
            else
                DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.RequestedProcedureID, false, "");
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.ReferringPhysicianName, false, "");        
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.RequestedProcedureDescription, false, "");


            //MWL section
                DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.ScheduledProcedureStepID, false, "");
                DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.ScheduledProcedureStepDescription, false, "");

            return obj;
        }
    }
}
