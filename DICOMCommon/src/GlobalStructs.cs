/*
 * Plain data types for conversion settings and the local archive, plus a handler that filters,
 * sorts and pages archived studies for a grid. LocalArchiveDataHandler fetches the full list
 * through a delegate in ReloadAllStudies and drops the items that fail the filter. SortResults
 * reorders that list by a named field. SetPaging derives the page size from the grid height and
 * returns to page one, PreviousPage and NextPage move the page number, and LoadCurrentPage copies
 * the matching slice into the bound list. The working order is reload, optional sort, set paging,
 * then load page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DICOMCommon
{
    /// <summary>
    /// Settings carried as one object. Fields left unset keep their type defaults: null strings,
    /// false and zero.
    /// </summary>
    public class ConversionParameters
    {
        public ConversionAction conversionAction;
        public ConversionFormat convFormat;
        public string outputFolder;
        public bool isMultiframe;
        public int compressionQuality;
        public bool useTemplate;
        public string templatePath;
        public string imageTemplatePath;
        public string PDFTemplatePath;
        public string videoTemplatePath;
        public string SRTemplatePath;
        public string reportTitle;
        public ReportFormat repFormat;
        public bool useLocalArchive;
        public bool useUnicode;
    }

    /// <summary>
    /// Empty text fields are ignored; any other value must occur as a case-sensitive substring of
    /// the matching study field. Date limits apply only when their check flag is set, and
    /// checkDateExact overrides the range flags.
    /// </summary>
    public class ArchiveFilter
    {
        public string Patient_Name = "";
        public string Patient_ID = "";

        public DateTime dateExact;
        public DateTime dateStartDate;
        public DateTime dateEndDate;

        public bool checkDateExact = false;
        public bool checkDateFrom = false;
        public bool checkDateTo = false;

        public string AccessionNumber = "";
        public string Institution_Name = "";
        public string Study_Description = "";
        public string Modality = "";
        public string Body_Part_Examined = "";
    }

    /// <summary>
    /// One study row of the local archive. Its property names match the names accepted by
    /// GetValueByFieldName, so a column's data property name can drive SortResults.
    /// </summary>
    public class ArchiveItem
    {
        int _Id;
        string _PatientName;
        string _PatientID;
        string _PatientSex;
        string _PatientBirthDate;
        string _StudyInstanceUID;
        /// <summary>
        /// Expected as yyyyMMdd text, the form ReloadAllStudies parses for date filtering.
        /// </summary>
        string _StudyDate;
        string _Status;
        DateTime _CreationDate;
        string _AccessionNumber;
        string _AETitle;
        string _Host;
        int _Port;
        string _InstitutionName;
        string _StudyDescription;
        string _ModalitiesInStudy;
        string _BodyPartExamined;
        int _SeriesNum;
        int _ImagesNum;

        public int Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        public string Patient_Name
        {
            get { return _PatientName; }
            set { _PatientName = value; }
        }

        public string Patient_ID
        {
            get { return _PatientID; }
            set { _PatientID = value; }
        }

        public string Patient_Sex
        {
            get { return _PatientSex; }
            set { _PatientSex = value; }
        }

        public string Patient_Birth_Date
        {
            get { return _PatientBirthDate; }
            set { _PatientBirthDate = value; }
        }

        public string Study_Instance_UID
        {
            get { return _StudyInstanceUID; }
            set { _StudyInstanceUID = value; }
        }

        public string Study_Date
        {
            get { return _StudyDate; }
            set { _StudyDate = value; }
        }

        public string Status
        {
            get { return _Status; }
            set { _Status = value; }
        }

        public DateTime CreationDate
        {
            get { return _CreationDate; }
            set { _CreationDate = value; }
        }

        public string AccessionNumber
        {
            get { return _AccessionNumber; }
            set { _AccessionNumber = value; }
        }

        public string AETitle
        {
            get { return _AETitle; }
            set { _AETitle = value; }
        }

        public string Host
        {
            get { return _Host; }
            set { _Host = value; }
        }

        public int Port
        {
            get { return _Port; }
            set { _Port = value; }
        }

        public string Institution_Name
        {
            get { return _InstitutionName; }
            set { _InstitutionName = value; }
        }

        public string Study_Description
        {
            get { return _StudyDescription; }
            set { _StudyDescription = value; }
        }

        public string Modalities_In_Study
        {
            get { return _ModalitiesInStudy; }
            set { _ModalitiesInStudy = value; }
        }

        public string Body_Part_Examined
        {
            get { return _BodyPartExamined; }
            set { _BodyPartExamined = value; }
        }

        public int Series_Num
        {
            get { return _SeriesNum; }
            set { _SeriesNum = value; }
        }

        public int Images_Num
        {
            get { return _ImagesNum; }
            set { _ImagesNum = value; }
        }

        public ArchiveItem(int pId, string pPatientID, string pPatientName, string pPatientSex, string pPatientBirthDate
            , string pStudyInstanceUID, string pStudyDate, string pStatus, DateTime pCreationDate, string pAccessionNumber
            , string pAETitle, string pHost, int pPort, string pInstitutionName, int pSeriesNum, int pImagesNum
            , string pStudyDescription, string pModalitiesInStudy, string pBodyPartExamined)
        {
            _PatientName = pPatientName;
            _PatientID = pPatientID;
            _PatientSex = pPatientSex;
            _PatientBirthDate = pPatientBirthDate;
            _Id = pId;
            _StudyInstanceUID = pStudyInstanceUID;
            _StudyDate = pStudyDate;
            _Status = pStatus;
            _CreationDate = pCreationDate;
            _AccessionNumber = pAccessionNumber;
            _AETitle = pAETitle;
            _Host = pHost;
            _Port = pPort;
            _InstitutionName = pInstitutionName;
            _SeriesNum = pSeriesNum;
            _ImagesNum = pImagesNum;
            _StudyDescription = pStudyDescription;
            _ModalitiesInStudy = pModalitiesInStudy;
            _BodyPartExamined = pBodyPartExamined;
        }

        /// <summary>
        /// Field-by-field copy. LoadCurrentPage uses it so the page rows are separate objects from
        /// the items in the full list.
        /// </summary>
        public ArchiveItem(ArchiveItem fromItem)
        {
            _PatientName = fromItem._PatientName;
            _PatientID = fromItem._PatientID;
            _PatientSex = fromItem._PatientSex;
            _PatientBirthDate = fromItem._PatientBirthDate;
            _Id = fromItem._Id;
            _StudyInstanceUID = fromItem._StudyInstanceUID;
            _StudyDate = fromItem._StudyDate;
            _Status = fromItem._Status;
            _CreationDate = fromItem._CreationDate;
            _AccessionNumber = fromItem._AccessionNumber;
            _AETitle = fromItem._AETitle;
            _Host = fromItem._Host;
            _Port = fromItem._Port;
            _InstitutionName = fromItem._InstitutionName;
            _SeriesNum = fromItem._SeriesNum;
            _ImagesNum = fromItem._ImagesNum;
            _StudyDescription = fromItem._StudyDescription;
            _ModalitiesInStudy = fromItem._ModalitiesInStudy;
            _BodyPartExamined = fromItem._BodyPartExamined;
        }

        /// <summary>
        /// Both values are compared as strings with culture rules, so numeric fields order as text:
        /// in ASC, a Series_Num of 10 sorts before 9. Any order other than "ASC" reverses the
        /// result by swapping the operands.
        /// </summary>
        public int Compare(ArchiveItem toCompare, string byField, string Order)
        {
            string MyValue = GetValueByFieldName(byField);
            string CompareValue = toCompare.GetValueByFieldName(byField);

            if (Order == "ASC")
            {
                return string.Compare(MyValue, CompareValue);
            }
            else
            {
                return string.Compare(CompareValue, MyValue);
            }
        }

        /// <summary>
        /// An unknown name returns an empty string for every item, so all items compare equal and
        /// sorting keeps their order. Id and CreationDate fall into this case.
        /// </summary>
        public string GetValueByFieldName(string byField)
        {
            switch (byField)
            {
                case "Study_Instance_UID":
                    return Study_Instance_UID;
                case "Patient_Name":
                    return Patient_Name;
                case "Patient_ID":
                    return Patient_ID;
                case "Study_Date":
                    return Study_Date;
                case "Patient_Birth_Date":
                    return Patient_Birth_Date;
                case "Patient_Sex":
                    return Patient_Sex;
                case "Status":
                    return Status;
                case "AccessionNumber":
                    return AccessionNumber;
                case "AETitle":
                    return AETitle;
                case "Port":
                    return Port.ToString();
                case "Host":
                    return Host;
                case "Institution_Name":
                    return Institution_Name;
                case "Series_Num":
                    return Series_Num.ToString();
                case "Images_Num":
                    return Images_Num.ToString();
                case "Study_Description":
                    return Study_Description;
                case "Modalities_In_Study":
                    return Modalities_In_Study;
                case "Body_Part_Examined":
                    return Body_Part_Examined;
            }

            return "";
        }
    }

    public class LocalArchiveDataHandler
    {
        /// <summary>
        /// Called on every reload to get a fresh list of all archived studies.
        /// </summary>
        GetLocalArchiveData _GetLocalArchiveData;

        BindingList<ArchiveItem> _AllStudies;
        BindingList<ArchiveItem> _CurrentPageStudies;

        /// <summary>
        /// Page numbers start at 1; these defaults hold until SetPaging runs.
        /// </summary>
        int _TotalPageCount = 1;
        int _PageSize = 20;
        int _CurrentPageNumber = 1;

        /// <summary>
        /// Cleared on each reload, so the next SortResults on any field starts ascending.
        /// </summary>
        string _CurrentSortField;
        string _CurrentSortOrder;

        public BindingList<ArchiveItem> CurrentPageStudies
        {
            get
            {
                return _CurrentPageStudies;
            }
        }

        public int TotalPageCount
        {
            get
            {
                return _TotalPageCount;
            }
        }

        public int CurrentPageNumber
        {
            get
            {
                return _CurrentPageNumber;
            }
        }

        public string CurrentSortOrder
        {
            get
            {
                return _CurrentSortOrder;
            }
        }

        /// <summary>
        /// Counts the studies left after filtering, which SetPaging uses for the page total.
        /// </summary>
        public int AllStudiesCount
        {
            get
            {
                return _AllStudies.Count;
            }
        }

        public LocalArchiveDataHandler(GetLocalArchiveData GetLocalArchiveDataHandler)
        {
            _GetLocalArchiveData = GetLocalArchiveDataHandler;
            _AllStudies = new BindingList<ArchiveItem>();
            _CurrentPageStudies = new BindingList<ArchiveItem>();
        }

        public void ReloadAllStudies(ArchiveFilter fltr)
        {
            // Replaces the list on each call, dropping any earlier filter and sort.
            _AllStudies = _GetLocalArchiveData();

            if (fltr != null)
            {
                // Walks backwards so removing item i does not shift the indexes still to be
                // checked. The first failing test removes the item and moves on to the next one.
                for (int i = _AllStudies.Count - 1; i >= 0; i--)
                {
                    if (fltr.Patient_Name != "")
                    {
                        if (!_AllStudies[i].Patient_Name.Contains(fltr.Patient_Name))
                        {
                            _AllStudies.Remove(_AllStudies[i]);
                            continue;
                        }
                    }

                    if (fltr.Patient_ID != "")
                    {
                        if (!_AllStudies[i].Patient_ID.Contains(fltr.Patient_ID))
                        {
                            _AllStudies.Remove(_AllStudies[i]);
                            continue;
                        }
                    }

                    // A Study_Date that is missing or not in yyyyMMdd form throws inside this try
                    // and is swallowed. Such a study skips the date tests but still faces the
                    // later ones.
                    try
                    {
                        string format = @"yyyyMMdd";
                        System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.InvariantCulture;

                        DateTime dtStudyDate = DateTime.ParseExact(_AllStudies[i].Study_Date, format, provider);
                        string sDate = dtStudyDate.ToShortDateString();

                        // When checkDateExact is set, the range flags are not consulted. Both
                        // range bounds compare whole days, so a study on the start or end day is
                        // kept.
                        if (fltr.checkDateExact && dtStudyDate.Date != fltr.dateExact.Date)
                        {
                            _AllStudies.Remove(_AllStudies[i]);
                            continue;
                        }
                        else if (!fltr.checkDateExact && (fltr.checkDateFrom || fltr.checkDateTo))
                        {
                            if (fltr.checkDateFrom && dtStudyDate.Date < fltr.dateStartDate.Date)
                            {
                                _AllStudies.Remove(_AllStudies[i]);
                                continue;
                            }

                            if (fltr.checkDateTo && dtStudyDate.Date > fltr.dateEndDate.Date)
                            {
                                _AllStudies.Remove(_AllStudies[i]);
                                continue;
                            }
                        }
                    }
                    catch
                    {

                    }

                    if (fltr.AccessionNumber != "")
                    {
                        if (!_AllStudies[i].AccessionNumber.Contains(fltr.AccessionNumber))
                        {
                            _AllStudies.Remove(_AllStudies[i]);
                            continue;
                        }
                    }

                    if (fltr.Institution_Name != "")
                    {
                        if (!_AllStudies[i].Institution_Name.Contains(fltr.Institution_Name))
                        {
                            _AllStudies.Remove(_AllStudies[i]);
                            continue;
                        }
                    }

                    if (fltr.Study_Description != "")
                    {
                        if (!_AllStudies[i].Study_Description.Contains(fltr.Study_Description))
                        {
                            _AllStudies.Remove(_AllStudies[i]);
                            continue;
                        }
                    }

                    if (fltr.Modality != "")
                    {
                        // A substring test against the combined modalities text, so one modality
                        // matches a study that lists it among others.
                        if (!_AllStudies[i].Modalities_In_Study.Contains(fltr.Modality))
                        {
                            _AllStudies.Remove(_AllStudies[i]);
                            continue;

                        }
                    }

                    if (fltr.Body_Part_Examined != "")
                    {
                        if (!_AllStudies[i].Body_Part_Examined.Contains(fltr.Body_Part_Examined))
                        {
                            _AllStudies.Remove(_AllStudies[i]);
                            continue;
                        }
                    }
                }
            }

            // Sort state is cleared because the reloaded list is back in the delegate's order.
            _CurrentSortField = "";
            _CurrentSortOrder = "";
        }

        public void SortResults(string DataPropertyName)
        {
            // Choosing the current field again flips the order; choosing a new field starts
            // ascending. Either way the new state is recorded even when the list is empty.
            if (DataPropertyName == _CurrentSortField)
            {
                if (_CurrentSortOrder == "ASC")
                    _CurrentSortOrder = "DESC";
                else
                    _CurrentSortOrder = "ASC";
            }
            else
            {
                _CurrentSortField = DataPropertyName;
                _CurrentSortOrder = "ASC";
            }

            if (_AllStudies.Count == 0)
                return;

            // Insertion sort into a new list. Each item goes before the first placed item it sorts
            // strictly below, or at the end, so equal items keep their original order. Example,
            // ASC on names B, A, B': A goes before B, and B' equals B so it is appended, giving A,
            // B, B'. Cost grows with the square of the count.
            BindingList<ArchiveItem> tempList = new BindingList<ArchiveItem>();

            tempList.Add(_AllStudies[0]);

            bool inserted = false;

            for (int i = 1; i < _AllStudies.Count; i++)
            {
                inserted = false;
                for (int j = 0; j < tempList.Count; j++)
                {
                    if (_AllStudies[i].Compare(tempList[j], _CurrentSortField, _CurrentSortOrder) < 0)
                    {
                        tempList.Insert(j, _AllStudies[i]);
                        inserted = true;
                        break;
                    }
                }

                if (!inserted)
                {
                    tempList.Add(_AllStudies[i]);
                }
            }

            // The page list is not refreshed here; LoadCurrentPage must run to show the new order.
            _AllStudies = tempList;
        }

        public void LoadCurrentPage()
        {
            // Clears and refills the same BindingList instance, so a grid bound to
            // CurrentPageStudies updates without rebinding. Page n covers indexes (n-1)*size
            // through n*size-1; with size 20, page 3 is 40 to 59. Indexes past the end are
            // skipped, so the last page may be short.
            _CurrentPageStudies.Clear();
            for (int i = (_CurrentPageNumber - 1) * _PageSize; i < _CurrentPageNumber * _PageSize; i++)
            {
                if (i < _AllStudies.Count)
                {
                    _CurrentPageStudies.Add(new ArchiveItem(_AllStudies[i]));
                }
            }
        }

        public void SetPaging(int gridHeight)
        {
            // One row per 25 pixels of grid height: 510 gives 20 rows, and any height under 25
            // gives 0, raised to 1.
            _PageSize = gridHeight / 25;
            if (_PageSize == 0)
                _PageSize = 1;
            // Rounds up so a partial page counts: 41 studies at 20 per page give 3 pages. This is
            // the only place the total is computed, so call it again after a reload.
            _TotalPageCount = (int)Math.Ceiling((decimal)AllStudiesCount / (decimal)_PageSize);
            _CurrentPageNumber = 1;
        }

        public void PreviousPage()
        {
            // Changed without a range check. The caller keeps it between 1 and TotalPageCount and
            // then calls LoadCurrentPage.
            _CurrentPageNumber--;
        }

        public void NextPage()
        {
            _CurrentPageNumber++;
        }
    }
}
