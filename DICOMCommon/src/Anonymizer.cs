using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace DICOMCommon
{
    public class Anonymizer
    {
        /// <summary>
        /// 1 - Male, 2 - Female, 3 - Other, 4 - not set
        /// </summary>
        public enum PatientSex
        {
            Male = 1,
            Female,
            Other, 
            NotSet            
        };

        static Dictionary<string, string> UID = new Dictionary<string, string>();        
        static minoVel.DCXUIDClass uidGen = new minoVel.DCXUIDClass();

        private const decimal PERSONAL_GROUP_START = 0x100000, PERSONAL_GROUP_END = 0x110000;

        //three variable for common unique values in more than one place in DICOM file
        private static string newAccNum, newPatId, newPatName;
        /// <summary>
        /// Anonymize a list of DICOM files
        /// </summary>
        /// <param name="filesToAnonymize">List of DICOM full path files</param>
        /// <param name="RemovePrivateTags">Flag indicating wether to Remove Private Tags or not</param>
        public static void AnonymizeDICOMFiles(List<string> filesToAnonymize, bool RemovePrivateTags)
        {
            try
            {
                minoVel.DCXOBJClass obj = new minoVel.DCXOBJClass();
                foreach (var file in filesToAnonymize)
                {
                    obj.openFile(file);
                    CreateOrFindGuidValues(obj);
                    AnonymizeDICOM(obj, RemovePrivateTags);
                    obj.saveFile(file);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                Console.Error.WriteLine(ex.StackTrace);
                throw;
            }
         
        }
        /// <summary>
        /// Create guids if they are not already 
        /// </summary>
        /// <param name="obj">Object file</param>
        private static void CreateOrFindGuidValues(minoVel.DCXOBJ obj)
        {
            newAccNum = CreateOrFindGuidValue(minoVel.DICOM_TAGS_ENUM.AccessionNumber, 9, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.AccessionNumber));
            newPatId = CreateOrFindGuidValue(minoVel.DICOM_TAGS_ENUM.PatientID, 15, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.PatientID));
            newPatName = CreateOrFindGuidValue(minoVel.DICOM_TAGS_ENUM.PatientName, 7, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.PatientName));            
        }

        /// <summary>
        /// Find or Create a new substring of guid value in dictionary
        /// </summary>
        /// <param name="keyType">ref type</param>
        /// <param name="lengthOfsubstring">length of substring</param>
        /// <param name="oldValue">key</param>
        /// <returns></returns>
        private static string CreateOrFindGuidValue(minoVel.DICOM_TAGS_ENUM keyType, int lengthOfsubstring, string oldValue)
        {
            if (oldValue == "")
            {
                return "";
            }
            string val;
            string key = keyType.ToString() + "_" + oldValue;
            if(UID.TryGetValue(key, out val))
            {
                return  val;
            }
            val = Guid.NewGuid().ToString("N").Substring(0, lengthOfsubstring);
            UID.Add(key, val);
            return val;
        }

        /// <summary>
        /// Find or Create a new UID in dictionary
        /// </summary>
        /// <param name="type">Type of UID</param>
        /// <param name="inUid">the UID to change</param>
        /// <returns>UID changed</returns>
        private static string CreateOrFindUID(minoVel.UID_TYPE type, string inUid)
        {
            if (inUid == "")
            {
                return "";
            }
            string val;
            string key = type.ToString() + "_" + inUid;
            if(UID.TryGetValue(key, out val))
            {
                return  val;
            }
            val = uidGen.CreateUID(type);
            UID.Add(key, val);
            return val;
        }

        /// <summary>
        /// Anonymize UID values refering to other DICOM files
        /// </summary>
        /// <param name="obj"></param>
        private static void SetAllReferencedValues(minoVel.DCXOBJ obj)
        {
            SetSingleReferencedUID(obj, minoVel.DICOM_TAGS_ENUM.FrameOfReferenceUID);
            SetSingleReferencedUID(obj, minoVel.DICOM_TAGS_ENUM.ReferencedFrameOfReferenceUID);
            SetSingleReferencedUID(obj, minoVel.DICOM_TAGS_ENUM.SynchronizationFrameOfReferenceUID);
            SetSingleReferencedUID(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_RelatedFrameOfReferenceUID);            
        }
        /// <summary>
        /// Get the value of Tag after retrive main DICOM object
        /// </summary>
        /// <param name="obj">The main DICOM object</param>
        /// <param name="tag">The Tag</param>
        /// <returns>Value of Tag</returns>
        private static string GetMainLevelUID(minoVel.DCXOBJ obj, minoVel.DICOM_TAGS_ENUM tag)
        {
            minoVel.DCXELMIterator elIt = obj.iterator();
            minoVel.DCXELM el = null;
            while (!elIt.AtEnd())
            {
                el = elIt.Get();
                if (el.Tag == (int)tag)
                {
                    if (el.Value != null)
                        return el.Value.ToString();
                    else
                        return "";
                }
                elIt.Next();
            }
            return "";
        }
        /// <summary>
        /// Anonymize All Series UID And SOP Instance UID
        /// </summary>
        /// <param name="obj">The DICOM object</param>
        /// <param name="RemovePrivateTags">Flag indicating wether to Remove Private Tags or not</param>
        private static void AnonymizeAllSeriesUIDAndSOPInstanceUID(minoVel.DCXOBJ obj, bool RemovePrivateTags)
        {
            AnonymizeIterator(obj.iterator(), obj, RemovePrivateTags);
        }

        /// <summary>
        ///     Do anonymize to the iterator
        /// </summary>
        /// <param name="elIt">DICOM DCX iterator</param>
        /// <param name="obj">DICOM DCX object</param>
        /// <param name="RemovePrivateTags">Flag indicating wether to Remove Private Tags or not</param>
        private static void AnonymizeIterator(minoVel.DCXELMIterator elIt, minoVel.DCXOBJ obj, bool RemovePrivateTags)
        {
            minoVel.DCXELM el = null;
            while (!elIt.AtEnd())
            {
                el = elIt.Get();
                try
                {
                    minoVel.DICOM_TAGS_ENUM tag = (minoVel.DICOM_TAGS_ENUM)el.Tag;
                    if ((el.Tag & 0x10000) != 0)
                    {
                        // private tag (odd group) - don't handle
                        if(RemovePrivateTags)
                            obj.RemoveElement(el.Tag);
                    }
                    else if (el.ValueRepresentation == minoVel.VR_CODE.VR_CODE_SQ)
                    {
                        AnonymizeSequence(el, obj, RemovePrivateTags);                        
                    }
                    else
                    {
                        //uid value
                        if (tag == minoVel.DICOM_TAGS_ENUM.SeriesInstanceUID)
                        {
                            el.Value = CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_SERIES, el.Value.ToString());
                        }

                        if (tag == minoVel.DICOM_TAGS_ENUM.SOPInstanceUID || tag == minoVel.DICOM_TAGS_ENUM.ReferencedSOPInstanceUID
                            || tag == minoVel.DICOM_TAGS_ENUM.ReferencedSOPInstanceUIDInFile)
                        {
                            el.Value = CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_INSTANCE, el.Value.ToString());
                        }

                        obj.insertElement(el);
                    }

                }
                catch (Exception)
                {
                    // elements without a value are skipped
                }
                elIt.Next();
            }
        }

        /// <summary>
        ///  Do anonymize to a sequence
        /// </summary>
        /// <param name="elSeq"> DICOM DCX element</param>
        /// <param name="obj">DICOM DCX object</param>
        /// <param name="RemovePrivateTags">Flag indicating wether to Remove Private Tags or not</param>
        private static void AnonymizeSequence(minoVel.DCXELM elSeq, minoVel.DCXOBJ obj, bool RemovePrivateTags)
        {
            minoVel.DCXOBJIterator innerIt = new minoVel.DCXOBJIteratorClass();
            minoVel.DCXOBJIterator slicesIterator = elSeq.Value as minoVel.DCXOBJIterator;
            if (slicesIterator == null)
            {
                return;
            }
            minoVel.DCXOBJ innerObj = null;
            while (!slicesIterator.AtEnd())
            {
                innerObj = slicesIterator.Get();
                minoVel.DCXELMIterator elIt = innerObj.iterator();
                AnonymizeIterator(elIt, innerObj, RemovePrivateTags);
                innerIt.Insert(innerObj);
                if (elIt != null)
                {
                    if (Marshal.IsComObject(elIt)) Marshal.ReleaseComObject(elIt);
                }
                slicesIterator.Next();
            }

            minoVel.DCXELM el = new minoVel.DCXELMClass();
            el.Init(elSeq.Tag);
            el.Value = innerIt;
            obj.insertElement(el);
        }
        /// <summary>
        /// Anonymize UID values refering to other DICOM files
        /// </summary>
        /// <param name="obj"> DICOM file object</param>
        /// <param name="tag">Tag to fix</param>
        private static void SetSingleReferencedUID(minoVel.DCXOBJ obj, minoVel.DICOM_TAGS_ENUM tag)
        {
            var refUID = GetTagValue(obj, tag);
            if (refUID != "")
            {
                SetTagValue(obj, tag, CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_INSTANCE, refUID), false);
            }
        }
        /// <summary>
        /// All fixes of Attributes in DICOM object
        /// </summary>
        /// <param name="obj">The DICOM file object</param>
        /// <param name="RemovePrivateTags">Flag indicating wether to Remove Private Tags or not</param>
        public static void AnonymizeDICOM(minoVel.DCXOBJ obj, bool RemovePrivateTags)
        {            
            //keeping to adjust after anonymize
            string patientSex = GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.PatientSex);
            string patientSize = GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.PatientSize);
            string patientWeight = GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.PatientWeight);

            //getting age
            string age = GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.PatientAge);
            double ageDub = 0;
            if (age == "")
            {

                string patBirthDate = GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.PatientBirthDate);
                if (patBirthDate != "")
                {
                    try
                    {
                        var dt = DateTime.ParseExact(patBirthDate, "yyyyMMdd", CultureInfo.InvariantCulture);
                        TimeSpan difference = DateTime.Now.Subtract(dt);
                        ageDub = difference.TotalDays / 365.25;
                    }
                    catch (Exception)
                    {
                        age = "NotValid";
                    }

                }
                else
                {
                    age = "NotValid";
                }


            }

            //anonymize or empty all needed tags. not all the tags to empty.

            EmptyTagsByStandard(obj);

            //create new UID's for based on standard
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.AccessionNumber, newAccNum, false);
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.PatientName, newPatName, false);
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.PatientID, newPatId, false);
            
            //return to old value after anonymize
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.PatientSize, patientSize, false);
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.PatientWeight, patientWeight, false);
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.PatientSex, patientSex, false);
            if (age != "NotValid")
            {
                SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.PatientAge, age != "" ? age : ((int)ageDub).ToString("000") + "Y", true);
            }

            //change PatientIdentityRemoved and DeidentificationMethod
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.PatientIdentityRemoved, "YES", true);
            CreateDeIdentificationMethodCodeSequence(obj);
            
            //Study Instance UID
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.StudyInstanceUID, CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_STUDY, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.StudyInstanceUID)), false);
            

            //Series UID and SOP UID 
            SetAllReferencedValues(obj);
            AnonymizeAllSeriesUIDAndSOPInstanceUID(obj, RemovePrivateTags);

            //special tags for change UID base on standard
            SetAdditionalUIDsByStandard(obj);

            RemoveTagsByStandard(obj);
        }

        /// <summary>
        /// Set more tags for anonimization by standard
        /// </summary>
        /// <param name="obj">The DICOM file object</param>
        private static void SetAdditionalUIDsByStandard(minoVel.DCXOBJ obj)
        {
            // Set Value for CONCATENATION_UID
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.ConcatenationUID, CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_OTHER, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.ConcatenationUID)), false);
            // Set Value for CONTEXT_GROUP_EXTENSION_CREATOR_UID
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.ContextGroupExtensionCreatorUID, CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_OTHER, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.ContextGroupExtensionCreatorUID)), false);
            // Set Value for CREATOR_VERSION_UID
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.CreatorVersionUID, CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_OTHER, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.CreatorVersionUID)), false);
            // Set Value for DEVICE_UID
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.DeviceUID, CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_OTHER, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.DeviceUID)), false);
            // Set Value for DIMENSION_ORGANIZATION_UID
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.DimensionOrganizationUID, CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_OTHER, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.DimensionOrganizationUID)), false);
            // Set Value for DOSE_REFERENCE_UID
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.DoseReferenceUID, CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_OTHER, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.DoseReferenceUID)), false);
            // Set Value for FIDUCIAL_UID
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.FiducialUID, CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_OTHER, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.FiducialUID)), false);
            // Set Value for INSTANCE_CREATOR_UID
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.InstanceCreatorUID, CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_OTHER, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.InstanceCreatorUID)), false);
            // Set Value for IRRADIATION_EVENT_UID
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.IrradiationEventUID, CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_OTHER, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.IrradiationEventUID)), false);
            // Set Value for LARGE_PALETTE_COLOR_LOOKUP_TABLE_UID
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_LargePaletteColorLookupTableUID, CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_OTHER, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_LargePaletteColorLookupTableUID)), false);
            // Set Value for PALETTE_COLOR_LOOKUP_TABLE_UID
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.PaletteColorLookupTableUID, CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_OTHER, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.PaletteColorLookupTableUID)), false);
            // Set Value for REFERENCED_GENERAL_PURPOSE_SCHEDULED_PROCEDURE_STEP_TRANSACTION_UID
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_ReferencedGeneralPurposeScheduledProcedureStepTransactionUID, CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_OTHER, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_ReferencedGeneralPurposeScheduledProcedureStepTransactionUID)), false);
            // Set Value for STORAGE_MEDIA_FILESET_UID
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.StorageMediaFileSetUID, CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_OTHER, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.StorageMediaFileSetUID)), false);
            // Set Value for TEMPLATE_EXTENSION_CREATOR_UID
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_TemplateExtensionCreatorUID, CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_OTHER, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_TemplateExtensionCreatorUID)), false);
            // Set Value for TEMPLATE_EXTENSION_ORGANIZATION_UID
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_TemplateExtensionOrganizationUID, CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_OTHER, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_TemplateExtensionOrganizationUID)), false);
            // Set Value for TRANSACTION_UID
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.TransactionUID, CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_OTHER, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.TransactionUID)), false);
            // Set Value for UID
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.UID, CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_OTHER, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.UID)), false);
            // Set Value for REQUESTED_SOP_INSTANCE_UID
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.RequestedSOPInstanceUID, CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_INSTANCE, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.RequestedSOPInstanceUID)), false);
            // Set Value for MEDIA_STORAGE_SOP_INSTANCE_UID
            SetTagValue(obj, minoVel.DICOM_TAGS_ENUM.MediaStorageSOPInstanceUID, CreateOrFindUID(minoVel.UID_TYPE.UID_TYPE_INSTANCE, GetTagValue(obj, minoVel.DICOM_TAGS_ENUM.MediaStorageSOPInstanceUID)), false);
        }

        /// <summary>
        /// Empty more tags for anonimization by standard
        /// </summary>
        /// <param name="obj">The DICOM file object</param>
        private static void EmptyTagsByStandard(minoVel.DCXOBJ obj)
        {
            // 0008, 0080 - Institution Name
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.InstitutionName);

            // 0008, 0090 - Referring Physician Name
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.ReferringPhysicianName);

            // 0008, 0092 - Referring Physician Address
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.ReferringPhysicianAddress);

            // 0008, 0094 - Referring Physician Phone
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.ReferringPhysicianTelephoneNumbers);

            // 0008, 1010 - Station Name
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.StationName);

            // 0008, 1040 - Institutional Department Name
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.InstitutionalDepartmentName);

            // 0008, 1048 - Physician(s) of Record
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.PhysiciansOfRecord);

            // 0008, 1050 - Performing Physician
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.PerformingPhysicianName);

            // 0008, 1060 - Name of Physician(s) Reading Study
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.NameOfPhysiciansReadingStudy);

            // 0008, 1070 - Operators Name
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.OperatorsName);

            // 0018, 1000 - Device Serial Number
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.DeviceSerialNumber);

            // 0088, 0140 - Storage Media File-set UID
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.StorageMediaFileSetUID);

            // 0010, xxxx - all patient tags
            SetGroup0010TagsEmpty(obj);

            // 0008, 0014 - Instance Creator UID
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.InstanceCreatorUID);
            // 0008, 1030 - Study Description
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.StudyDescription);
            // 0008, 103E - Series Description
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.SeriesDescription);
            // 0008, 2111 - Derivation Description
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.DerivationDescription);
            // 0018, 1030 - Protocol Name
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.ProtocolName);
            // 0020, 0010 - Study ID
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.StudyID);
            // 0070, 0084 - Content Creator's Name
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.ContentCreatorName);
            // 0008, 0023 - Content Date
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.ContentDate);
            // 0008, 0033 - Content Time
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.ContentTime);
            // 0018, 0010 - Contrast/Bolus Agent
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.ContrastBolusAgent);
            // 0032, 1060 - Requested Procedure Description
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.RequestedProcedureDescription);
            // 0018, 9516 - Start Acquisition DateTime
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.StartAcquisitionDateTime);
            // 0008, 0020 - Study Date
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.StudyDate);
            // 0008, 0030 - Study Time
            SetTagEmpty(obj, minoVel.DICOM_TAGS_ENUM.StudyTime);
        }

        /// <summary>
        /// Remove tags by standard
        /// </summary>
        /// <param name="obj">The DICOM file</param>
        private static void RemoveTagsByStandard(minoVel.DCXOBJ obj)
        {
            // 0040, 0555 - Acquisition Context Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.AcquisitionContextSequence);
            // 0008, 0022 - Acquisition Date
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.AcquisitionDate);
            // 0008, 002A - Acquisition DateTime
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.AcquisitionDateTime);
            // 0018, 9424 - Acquisition Protocol Description
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.AcquisitionProtocolDescription);
            // 0018, 1400 - Acquisition Device Processing Description
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.AcquisitionDeviceProcessingDescription);
            // 0040, 4035 - Actual Human Performers Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ActualHumanPerformersSequence);
            // 0010, 21B0 - Additional Patient History
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.AdditionalPatientHistory);
            // 0038, 0010 - Admission ID
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.AdmissionID);
            // 0038, 0020 - Admitting Date
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.AdmittingDate);
            // 0008, 1084 - Admitting Diagnoses Code Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.AdmittingDiagnosesCodeSequence);
            // 0008, 1080 - Admitting Diagnoses Description
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.AdmittingDiagnosesDescription);
            // 0038, 0020 - Admitting Date
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.AdmittingDate);
            // 0038, 0021 - Admitting Time
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.AdmittingTime);
            // 0000, 1000 - Affected SOP Instance UID
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.AffectedSOPInstanceUID);
            // 0010, 2110 - Allergies
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.Allergies);
            // 0040, A078 - Author Observer Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.AuthorObserverSequence);
            // 0010, 1081 - Branch of Service
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.BranchOfService);
            // 0018, 1007 - Cassette ID
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.CassetteID);
            // 0040, 0280 - Comments on the Performed Procedure Step
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.CommentsOnThePerformedProcedureStep);
            // 0040, 3001 - Confidentiality Constraint on Patient Data Description
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ConfidentialityConstraintOnPatientDataDescription);
            // 0070, 0086 - Content Creator's Identification Code Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ContentCreatorIdentificationCodeSequence);
            // 0040, A730 - Content Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ContentSequence);
            // 0018, A003 - Contribution Description
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ContributionDescription);
            // 0010, 2150 - Country of Residence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.CountryOfResidence);
            // 0038, 0300 - Current Patient Location
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.CurrentPatientLocation);
            // 5000, 3000 - Curve Data
            RemoveTags(obj, (minoVel.DICOM_TAGS_ENUM)0x50003000);
            // 0008, 0025 - Curve Date
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_CurveDate);
            // 0008, 0035 - Curve Time
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_CurveTime);
            // 0040, A07C - Custodial Organization Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.CustodialOrganizationSequence);
            // FFFC, FFFC - Data Set Trailing Padding
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.DataSetTrailingPadding);
            // 0008, 2111 - Derivation Description
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.DerivationDescription);
            // 0018, 700A - Detector ID
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.DetectorID);
            // 0400, 0100 - Digital Signature UID
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.DigitalSignatureUID);
            // FFFA, FFFA - Digital Signatures Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.DigitalSignaturesSequence);
            // 0038, 0040 - Discharge Diagnosis Description
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_DischargeDiagnosisDescription);
            // 4008, 011A - Distribution Address
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_DistributionAddress);
            // 4008, 0119 - Distribution Name
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_DistributionName);
            // 0018, 9517 - End Acquisition DateTime
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.EndAcquisitionDateTime);
            // 0010, 2160 - Ethnic Group
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.EthnicGroup);
            // 0040, 4011 - Expected Completion DateTime
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ExpectedCompletionDateTime);
            // 0040, 2017 - Filler Order Number/Imaging Service Request
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.FillerOrderNumberImagingServiceRequest);
            // 0020, 9158 - Frame Comments
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.FrameComments);
            // 0018, 1008 - Gantry ID
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.GantryID);
            // 0018, 1005 - Generator ID
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.GeneratorID);
            // 0040, 4037 - Human Performer's Name
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.HumanPerformerName);
            // 0040, 4036 - Human Performer's Organization
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.HumanPerformerOrganization);
            // 0088, 0200 - Icon Image Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.IconImageSequence);
            // 0008, 4000 - Identifying Comments
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_IdentifyingComments);
            // 0020, 4000 - Image Comments
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ImageComments);
            // 0040, 2400 - Imaging Service Request Comments
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ImagingServiceRequestComments);
            // 4008, 0300 - Impressions
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_Impressions);
            // 0008, 0081 - Institution Address
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.InstitutionAddress);
            // 0008, 0082 - Institution Code Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.InstitutionCodeSequence);
            // 0008, 1040 - Institutional Department Name
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.InstitutionalDepartmentName);
            // 0010, 1050 - Insurance Plan Identification
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_InsurancePlanIdentification);
            // 0040, 1011 - Intended Recipients of Results Identification Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.IntendedRecipientsOfResultsIdentificationSequence);
            // 4008, 0111 - Interpretation Approver Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_InterpretationApproverSequence);
            // 4008, 010C - Interpretation Author
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_InterpretationAuthor);
            // 4008, 0102 - Interpretation Recorder
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_InterpretationRecorder);
            // 4008, 0115 - Interpretation Diagnosis Description
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_InterpretationDiagnosisDescription);
            // 4008, 0202 - Interpretation ID Issuer
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_InterpretationIDIssuer);
            // 4008, 010B - Interpretation Text
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_InterpretationText);
            // 4008, 010A - Interpretation Transcriber
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_InterpretationTranscriber);
            // 0038, 0011 - Issuer of Admission ID
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_IssuerOfAdmissionID);
            // 0010, 21D0 - Last Menstrual Date
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.LastMenstrualDate);
            // 0400, 0404 - MAC
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.MAC);
            // 0010, 2000 - Medical Alerts
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.MedicalAlerts);
            // 0010, 1090 - Medical Record Locator
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_MedicalRecordLocator);
            // 0010, 1080 - Military Rank
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.MilitaryRank);
            // 0400, 0550 - Modified Attributes Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ModifiedAttributesSequence);
            // 0020, 3406 - Modified Image Description
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_ModifiedImageDescription);
            // 0020, 3401 - Modifying Device ID
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_ModifyingDeviceID);
            // 0020, 3404 - Modifying Device Manufacturer
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_ModifyingDeviceManufacturer);
            // 0008, 1060 - Name of Physician(s) Reading Study
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.NameOfPhysiciansReadingStudy);
            // 0040, 1010 - Names of Intended Recipient of Results
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.NamesOfIntendedRecipientsOfResults);
            // 0010, 2180 - Occupation
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.Occupation);
            // 0008, 1072 - Operators' Identification Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.OperatorIdentificationSequence);
            // 0400, 0561 - Original Attributes Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.OriginalAttributesSequence);
            // 0040, 2010 - Order Callback Phone Number
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.OrderCallbackPhoneNumber);
            // 0040, 2008 - Order Entered By
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.OrderEnteredBy);
            // 0040, 2009 - Order Enterer Location
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.OrderEntererLocation);
            // 0010, 1000 - Other Patient IDs
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_OtherPatientIDs);
            // 0010, 1002 - Other Patient IDs Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.OtherPatientIDsSequence);
            // 0010, 1001 - Other Patient Names
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.OtherPatientNames);
            // 6000, 3000 - Overlay Data
            RemoveTags(obj, (minoVel.DICOM_TAGS_ENUM)0x60003000);
            // 0008, 0024 - Overlay Date
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_OverlayDate);
            // 0008, 0034 - Overlay Time
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_OverlayTime);
            // 6000, 4000 - Overlay Comments
            RemoveTags(obj, (minoVel.DICOM_TAGS_ENUM)0x60004000);
            // 0040, A07A - Participant Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ParticipantSequence);
            // 0038, 0500 - Patient State
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PatientState);
            // 0038, 0400 - Patient's Institution Residence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PatientInstitutionResidence);
            // 0040, 1004 - Patient Transport Arrangements
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PatientTransportArrangements);
            // 0040, 0243 - Performed Location
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PerformedLocation);
            // 0040, 0254 - Performed Procedure Step Description
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PerformedProcedureStepDescription);
            // 0040, 0250 - Performed Procedure Step End Date
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PerformedProcedureStepEndDate);
            // 0040, 0251 - Performed Procedure Step End Time
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PerformedProcedureStepEndTime);
            // 0040, 0244 - Performed Procedure Step Start Date
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PerformedProcedureStepStartDate);
            // 0040, 0245 - Performed Procedure Step Start Time
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PerformedProcedureStepStartTime);
            // 0040, 0253 - Performed Procedure Step ID
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PerformedProcedureStepID);
            // 0040, 0241 - Performed Station AE Title
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PerformedStationAETitle);
            // 0040, 4030 - Performed Station Geographic Location Code Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PerformedStationGeographicLocationCodeSequence);
            // 0040, 0242 - Performed Station Name
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PerformedStationName);
            // 0040, 4028 - Performed Station Name Code Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PerformedStationNameCodeSequence);
            // 0008, 1052 - Performing Physician Identification Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PerformingPhysicianIdentificationSequence);
            // 0040, 1102 - Person's Address
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PersonAddress);
            // 0040, A123 - Person Name
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PersonName);
            // 0040, 1103 - Person's Telephone Numbers
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PersonTelephoneNumbers);
            // 4008, 0114 - Physician Approving Interpretation
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_PhysicianApprovingInterpretation);
            // 0008, 1062 - Physician(s) Reading Study Identification Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PhysiciansReadingStudyIdentificationSequence);
            // 0008, 1048 - Physician(s) of Record
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PhysiciansOfRecord);
            // 0008, 1049 - Physician(s) of Record Identification Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PhysiciansOfRecordIdentificationSequence);
            // 0040, 2016 - Placer Order Number/Imaging Service Request
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PlacerOrderNumberImagingServiceRequest);
            // 0018, 1004 - Plate ID
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PlateID);
            // 0040, 0012 - Pre-Medication
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PreMedication);
            // 0010, 21C0 - Pregnancy Status
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.PregnancyStatus);
            // 0040, 2001 - Reason for the Imaging Service Request
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_ReasonForTheImagingServiceRequest);
            // 0032, 1030 - Reason for Study
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_ReasonForStudy);
            // 0400, 0402 - Referenced Digital Signature Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ReferencedDigitalSignatureSequence);
            // 0038, 0004 - Referenced Patient Alias Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ReferencedPatientAliasSequence);
            // 0008, 1120 - Referenced Patient Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ReferencedPatientSequence);
            // 0008, 1111 - Referenced Performed Procedure Step Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ReferencedPerformedProcedureStepSequence);
            // 0400, 0403 - Referenced SOP Instance MAC Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ReferencedSOPInstanceMACSequence);
            // 0008, 1110 - Referenced Study Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ReferencedStudySequence);
            // 0008, 0092 - Referring Physician's Address
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ReferringPhysicianAddress);
            // 0008, 0096 - Referring Physician Identification Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ReferringPhysicianIdentificationSequence);
            // 0008, 0094 - Referring Physician's Telephone Numbers
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ReferringPhysicianTelephoneNumbers);
            // 0010, 2152 - Region of Residence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RegionOfResidence);
            // 0040, 0275 - Request Attributes Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RequestAttributesSequence);
            // 0032, 1070 - Requested Contrast Agent
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RequestedContrastAgent);
            // 0040, 1400 - Requested Procedure Comments
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RequestedProcedureComments);
            // 0040, 1001 - Requested Procedure ID
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RequestedProcedureID);
            // 0040, 1005 - Requested Procedure Location
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RequestedProcedureLocation);
            // 0032, 1032 - Requesting Physician
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RequestingPhysician);
            // 0032, 1033 - Requesting Service
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RequestingService);
            // 0008, 0116 - Coding Scheme Responsible Organization
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.CodingSchemeResponsibleOrganization);
            // 0010, 2297 - Responsible Person
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ResponsiblePerson);
            // 4008, 4000 - Results Comments
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_ResultsComments);
            // 4008, 0118 - Results Distribution List Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_ResultsDistributionListSequence);
            // 4008, 0042 - Results ID Issuer
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_ResultsIDIssuer);
            // 300E, 0008 - Reviewer Name
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ReviewerName);
            // 0040, 4034 - Scheduled Human Performers Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ScheduledHumanPerformersSequence);
            // 0038, 001E - Scheduled Patient Institution Residence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_ScheduledPatientInstitutionResidence);
            // 0040, 0006 - Scheduled Performing Physician's Name
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ScheduledPerformingPhysicianName);
            // 0040, 000B - Scheduled Performing Physician Identification Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ScheduledPerformingPhysicianIdentificationSequence);
            // 0040, 0007 - Scheduled Procedure Step Description
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ScheduledProcedureStepDescription);
            // 0040, 0004 - Scheduled Procedure Step End Date
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ScheduledProcedureStepEndDate);
            // 0040, 0005 - Scheduled Procedure Step End Time
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ScheduledProcedureStepEndTime);
            // 0040, 0011 - Scheduled Procedure Step Location
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ScheduledProcedureStepLocation);
            // 0040, 0002 - Scheduled Procedure Step Start Date
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ScheduledProcedureStepStartDate);
            // 0040, 0003 - Scheduled Procedure Step Start Time
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ScheduledProcedureStepStartTime);
            // 0040, 4005 - Scheduled Procedure Step Start DateTime
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ScheduledProcedureStepStartDateTime);
            // 0040, 4010 - Scheduled Procedure Step Modification DateTime
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ScheduledProcedureStepModificationDateTime);
            // 0040, 0001 - Scheduled Station AE Title
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ScheduledStationAETitle);
            // 0040, 4027 - Scheduled Station Geographic Location Code Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ScheduledStationGeographicLocationCodeSequence);
            // 0040, 0010 - Scheduled Station Name
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ScheduledStationName);
            // 0040, 4025 - Scheduled Station Name Code Sequence
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ScheduledStationNameCodeSequence);
            // 0032, 1020 - Scheduled Study Location
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_ScheduledStudyLocation);
            // 0032, 1021 - Scheduled Study Location AE Title
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_ScheduledStudyLocationAETitle);
            // 0008, 0021 - Series Date
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.SeriesDate);
            // 0008, 0031 - Series Time
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.SeriesTime);
            // 0038, 0062 - Service Episode Description
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ServiceEpisodeDescription);
            // 0038, 0060 - Service Episode ID
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.ServiceEpisodeID);
            // 0010, 21A0 - Smoking Status
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.SmokingStatus);
            // 3008, 0105 - Source Serial Number
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.SourceSerialNumber);
            // 0038, 0050 - Special Needs
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.SpecialNeeds);
            // 0032, 4000 - Study Comments
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_StudyComments);
            // 0032, 0012 - Study ID Issuer
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_StudyIDIssuer);
            // 4000, 4000 - Text Comments
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_TextComments);
            // 2030, 0020 - Text String
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.TextString);
            // 0008, 0201 - Timezone Offset From UTC
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.TimezoneOffsetFromUTC);
            // 0088, 0910 - Topic Author
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_TopicAuthor);
            // 0088, 0912 - Topic Key Words
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_TopicKeywords);
            // 0088, 0906 - Topic Subject
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_TopicSubject);
            // 0088, 0904 - Topic Title
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.RETIRED_TopicTitle);
            // 0040, A027 - Verifying Organization
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.VerifyingOrganization);
            // 0040, A075 - Verifying Observer Name
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.VerifyingObserverName);
            // 0038, 4000 - Visit Comments
            RemoveTags(obj, minoVel.DICOM_TAGS_ENUM.VisitComments);
        }

        /// <summary>
        /// Create new DeIdentificationMethodCodeSequence
        /// </summary>
        /// <param name="obj">The DICOM file</param>
        private static void CreateDeIdentificationMethodCodeSequence(minoVel.DCXOBJ obj)
        {
            minoVel.DCXOBJIterator innerIt = new minoVel.DCXOBJIteratorClass();
            minoVel.DCXOBJ innerObj = new minoVel.DCXOBJClass();
            minoVel.DCXELM innerEl = new minoVel.DCXELMClass();
            innerEl.Init((int)minoVel.DICOM_TAGS_ENUM.CodeValue);
            innerEl.Value = "113100";
            innerObj.insertElement(innerEl);
            innerEl = new minoVel.DCXELMClass();
            innerEl.Init((int)minoVel.DICOM_TAGS_ENUM.CodingSchemeDesignator);
            innerEl.Value = "DCM";
            innerObj.insertElement(innerEl);
            innerEl = new minoVel.DCXELMClass();
            innerEl.Init((int)minoVel.DICOM_TAGS_ENUM.CodeMeaning);
            innerEl.Value = "Basic Application Confidentiality Profile";
            innerObj.insertElement(innerEl);
            innerIt.Insert(innerObj);

            minoVel.DCXELM el = new minoVel.DCXELMClass();
            el.Init((int)minoVel.DICOM_TAGS_ENUM.DeidentificationMethodCodeSequence);
            el.Value = innerIt;
            obj.insertElement(el);
        }
        /// <summary>
        /// If element exists remove it
        /// </summary>
        /// <param name="obj">DICOM file</param>
        /// <param name="tag">Tag to remove</param>
        private static void RemoveTags(minoVel.DCXOBJ obj, minoVel.DICOM_TAGS_ENUM tag)
        {
            try
            {
                minoVel.DCXELM el = obj.GetElement((int)tag);
                if (el != null)
                {
                    obj.RemoveElement((int)tag);
                }
            }
            catch (COMException)
            {
            }

        }
        /// <summary>
        /// Set All 0x0010 Patient tags empty if exists
        /// </summary>
        /// <param name="obj">The DICOM object</param>
        private static void SetGroup0010TagsEmpty(minoVel.DCXOBJ obj)
        {
            minoVel.DCXELMIterator elIt = obj.iterator();
            if (elIt == null)
            {
                return;
            }

            while (!elIt.AtEnd())
            {
                minoVel.DCXELM el = elIt.Get();
                if (el.Tag >= PERSONAL_GROUP_START && el.Tag < PERSONAL_GROUP_END)
                {
                    SetTagEmpty(obj, (minoVel.DICOM_TAGS_ENUM)el.Tag);
                }
                elIt.Next();
            }
        }
        /// <summary>
        /// Set Tag Value to empty
        /// </summary>
        /// <param name="obj">The DICOM object</param>
        /// <param name="tag">Tag to empty</param>
        private static void SetTagEmpty(minoVel.DCXOBJ obj, minoVel.DICOM_TAGS_ENUM tag)
        {
            SetTagValue(obj, tag, "");
        }

        /// <summary>
        /// Set tag value
        /// </summary>
        /// <param name="obj">The DICOM object</param>
        /// <param name="tag">Tag to set</param>
        /// <param name="value">New value</param>
        /// <param name="createIfNeed">Flag indicating whether to add or not</param>
        private static void SetTagValue(minoVel.DCXOBJ obj, minoVel.DICOM_TAGS_ENUM tag, string Value, bool CreateIfNeed = false)
        {
            try
            {
                //if element already exists do insert to replace the value
                minoVel.DCXELM el = obj.GetElement((int)tag);
                if (el != null)
                {
                    el.Value = Value;
                    obj.insertElement(el);
                }
                else
                {
                    if (CreateIfNeed)
                    {
                        el = new minoVel.DCXELMClass();
                        el.Init((int)tag);
                        el.Value = Value;
                        obj.insertElement(el);
                    }
                }
            }
            catch (COMException)
            {
                // dont really need to do anything with this. 
            }
        }

        /// <summary>
        /// Get general object value of tag
        /// </summary>
        /// <param name="obj">The DICOM object</param>
        /// <param name="tag">Tag to get</param>
        /// <returns></returns>
        private static string GetTagValue(minoVel.DCXOBJ obj, minoVel.DICOM_TAGS_ENUM tag)
        {
            try
            {
                minoVel.DCXELM el = obj.GetElement((int)tag);
                if (el != null)
                {
                    if (el.Value != null)
                    {
                        return el.Value.ToString();
                    }
                }
            }
            catch (Exception)
            {

                return "";
            }

            return "";
        }
    }
}
