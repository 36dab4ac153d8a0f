/*
 * Groups DICOM files found under a folder tree into bins of images that share patient, study,
 * series, matrix size, image type and orientation. DICOMBinsCollection.HandleFolder opens each
 * file, builds a candidate DICOMBin from its header via GetInfoFromDICOMObject, and uses Compare
 * as a match test against the existing bins. The object is appended to the first matching bin, or
 * the candidate becomes a new bin. The _Bins list persists across recursive calls and across
 * scans, so Clear must be called before a fresh scan. A DICOMBin can then order its objects by the
 * z component of Image Position Patient.
 */
using System;
using System.Collections.Generic;
using minoVel; // DICOM DCX
using System.Diagnostics; // Trace and Debug
using System.Runtime.InteropServices; // alloc memory 
using System.IO;

namespace DICOMCommon
{
    #region DICOM BIN    

    /// <summary>
    /// One group of opened DICOM objects plus the eight header strings that define the group. The
    /// strings are filled once from the first file, and AddDICOMObject does not check them again.
    /// </summary>
    public class DICOMBin
    {

        /// <summary>
        /// Kept in insertion order until SortDICOMObjects reorders it.
        /// </summary>
        private List<DCXOBJ> _DICOMObjects;
        private String _PatientName;
        private String _PatientID;
        private String _StudyInstanceUID;
        private String _SeriesInstanceUID;
        private String _Columns;
        private String _Rows;
        private String _ImageType;
        private String _ImageOrientationPatient;

        public int Files_Count
        {
            get { return _DICOMObjects.Count; }
        }
        public String Patient_Name
        {
            get { return _PatientName; }
            set { _PatientName = value; }
        }
        public String Patient_ID
        {
            get { return _PatientID; }
            set { _PatientID = value; }
        }
        public String Study_Instance_UID
        {
            get { return _StudyInstanceUID; }
            set { _StudyInstanceUID = value; }
        }
        public String Series_Instance_UID
        {
            get { return _SeriesInstanceUID; }
            set { _SeriesInstanceUID = value; }
        }
        public String Columns
        {
            get { return _Columns; }
            set { _Columns = value; }
        }
        public String Rows
        {
            get { return _Rows; }
            set { _Rows = value; }
        }
        public String Image_Type
        {
            get { return _ImageType; }
            set { _ImageType = value; }
        }
        public String Image_Orientation_Patient
        {
            get { return _ImageOrientationPatient; }
            set { _ImageOrientationPatient = value; }
        }

        public DICOMBin()
        {
            _DICOMObjects = new List<DCXOBJ>();
        }

        /// <summary>
        /// An index outside 0..Files_Count-1 throws ArgumentOutOfRangeException, as List indexing
        /// does.
        /// </summary>
        public DCXOBJ GetByIndex(int Idx)
        {
            return _DICOMObjects[Idx];
        }

        public void AddDICOMObject(DCXOBJ newObj)
        {
            _DICOMObjects.Add(newObj);
        }

        #region Sorting

        /// <summary>
        /// Ascending comparison, so after sorting the object with the smallest z comes first.
        /// </summary>
        private static int CompareDICOMObjectsByImagePositionPatientZvalue(DCXOBJ x, DCXOBJ y)
        {
            return GetImagePositionPatientZvalue(x).CompareTo(GetImagePositionPatientZvalue(y));
        }
        public static double GetImagePositionPatientZvalue(DCXOBJ obj)
        {

            // Z-Location
            DCXELM el = obj.GetElement((int)DICOM_TAGS_ENUM.ImagePositionPatient);
            // Image Position Patient is stored as backslash-separated x\y\z, so the last component
            // is z; for "-120.5\-98.2\45.0" this returns 45.0.
            String[] vals = el.Value.ToString().Split('\\');
            double val = 0;
            // Parsing uses the invariant culture so a decimal point is accepted whatever the
            // locale. If parsing fails, TryParse leaves val at 0, so an unparsable position sorts
            // as z = 0.
            double.TryParse(vals[vals.Length - 1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out val);
            return val;

        }
        public void SortDICOMObjects()
        {
            // List.Sort is not stable, so objects with equal z may end up in any order relative to
            // each other.
            _DICOMObjects.Sort(CompareDICOMObjectsByImagePositionPatientZvalue);
        }

        #endregion        

    }

    #endregion

    #region DICOM Bins    

    /// <summary>
    /// Holds all bins of a scan and derives from Comparer&lt;DICOMBin&gt; to supply the Compare
    /// match test used while binning.
    /// </summary>
    public class DICOMBinsCollection : Comparer<DICOMBin>
    {

        private List<DICOMBin> _Bins;
        public List<DICOMBin> Bins
        {
            get { return _Bins; }
        }

        public DICOMBinsCollection()
        {
            _Bins = new List<DICOMBin>();
        }

        #region Compare

        /// <summary>
        /// Returns 1 when all eight header strings are equal (ordinal, with two nulls counting as
        /// equal) and 0 otherwise. HandleFolder treats 1 as "same bin".
        /// </summary>
        public override int Compare(DICOMBin x, DICOMBin y)
        {
            if ((x.Patient_Name == y.Patient_Name) &&
                (x.Patient_ID == y.Patient_ID) &&
                (x.Study_Instance_UID == y.Study_Instance_UID) &&
                (x.Series_Instance_UID == y.Series_Instance_UID) &&
                (x.Columns == y.Columns) &&
                (x.Rows == y.Rows) &&
                (x.Image_Type == y.Image_Type) &&
                (x.Image_Orientation_Patient == y.Image_Orientation_Patient))
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        #endregion

        /// <summary>
        /// Clear all Dicom objects and files list
        /// </summary>
        public void Clear()
        {
            _Bins.Clear();
        }

        #region Build bins

        /// <summary>
        /// Handles the files of InputFolder first and then recurses into each subfolder, adding to
        /// the same _Bins list. Bins are searched linearly, so the cost grows with files times
        /// bins.
        /// </summary>
        public void HandleFolder(String InputFolder)
        {

            String[] files = Directory.GetFiles(InputFolder);
            DICOMBin currBin = null;
            DCXOBJ dcmObj = null;
            bool fnd = false;

            foreach (String fn in files)
            {
                // DICOMDIR index files are skipped by exact file name.
                if (Path.GetFileName(fn) == "DICOMDIR")
                {
                    continue; //continue on the loop
                }
                // Any exception while handling one file is caught at the end of this block, and
                // the loop goes on with the next file.
                try
                {

                    // A new object per file, since each one is kept inside a bin.
                    dcmObj = new DCXOBJClass();

                    try
                    {
                        dcmObj.openFile(fn);
                    }
                    catch (Exception)
                    {
                        dcmObj.getElementByTag((int)DICOM_TAGS_ENUM.SOPClassUID);
                    }

                    currBin = GetInfoFromDICOMObject(dcmObj);

                    fnd = false;
                    // The first matching bin wins; bins stay in the order they were first created.
                    foreach (DICOMBin bin in _Bins)
                    {                        
                        if (Compare(bin, currBin) == 1)
                        {
                            bin.AddDICOMObject(dcmObj);
                            fnd = true;
                            break;
                        }
                    }
                    // When nothing matches, the candidate bin, already filled with this file's
                    // header values, becomes a new bin with this file as its first object.
                    if (!fnd)
                    {
                        currBin.AddDICOMObject(dcmObj);
                        _Bins.Add(currBin);
                    }

                } catch (Exception) { }

            }

            String[] Folders = Directory.GetDirectories(InputFolder);

            foreach (String fldr in Folders)
            {
                HandleFolder(fldr);
            }

        }
        /// <summary>
        /// Builds a bin that holds only header values and no objects yet.
        /// </summary>
        private DICOMBin GetInfoFromDICOMObject(DCXOBJ obj)
        {

            DICOMBin bin = new DICOMBin();

            // If any read throws, the remaining fields stay null and the partly filled bin is
            // still returned, so such files group with others that have the same nulls.
            try
            {

                // When the Specific Character Set value contains "192", patient name and ID are
                // decoded as UTF-8; otherwise code page 28591 is used. The UIDs and image
                // attributes below are always read without UTF-8.
                bool useUnicode = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.SpecificCharacterSet, false).Contains("192");

                bin.Patient_Name = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.PatientName, useUnicode);
                bin.Patient_ID = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.PatientID, useUnicode);
                bin.Study_Instance_UID = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.StudyInstanceUID, false);
                bin.Series_Instance_UID = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.SeriesInstanceUID, false);
                bin.Columns = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.Columns, false);
                bin.Rows = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.Rows, false);
                bin.Image_Type = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.ImageType, false);
                bin.Image_Orientation_Patient = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.ImageOrientationPatient, false);

            }
            catch (Exception) { }

            return bin;

        }

        #endregion

    }

    #endregion

}
