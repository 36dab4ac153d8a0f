/*
 * The typed tables of the in-memory file catalogue. DICOM_FILES holds one row per file read, and
 * US_REGIONS one row per ultrasound region of a file, keyed by that file's FileID. Both tables
 * create their own row classes, so a row taken from Rows, from a DataView or from Select can be
 * cast to the typed row. As in a generated typed data set, reading a typed property whose column
 * holds DBNull throws StrongTypingException. Every US_REGIONS column defaults to 0, because a
 * region item need not carry every attribute.
 */
using System;
using System.Data;

namespace DICOMViewerDAL.DICOMViewerDS
{
    /// <summary>
    /// DataTable named DICOM_FILES whose columns are all declared in the constructor; its
    /// row-factory overrides make the table build DICOM_FILESRow objects instead of plain DataRow.
    /// </summary>
    public class DICOM_FILESDataTable : DataTable
    {
        public DICOM_FILESDataTable() : base("DICOM_FILES")
        {
            // FileID is never assigned by the code: each new row gets the next number.
            DataColumn fileID = Columns.Add("FileID", typeof(int));
            // AutoIncrementSeed and AutoIncrementStep are left at their defaults of 0 and 1, so
            // the first row receives FileID 0, the second 1, the third 2, and so on.
            fileID.AutoIncrement = true;
            // Assigning DBNull to FileID throws NoNullAllowedException, so for rows in this table
            // FileID reads back as a number.
            fileID.AllowDBNull = false;
            // This adds a UniqueConstraint, so a row whose FileID is set by hand to a value
            // already in the table fails with ConstraintException when it is added, or when the
            // value is changed on an attached row.
            fileID.Unique = true;
            // These text columns have no DefaultValue, so they start as DBNull in every new row.
            // Reading the matching typed property before a value is assigned throws
            // StrongTypingException.
            foreach (string name in new string[] { "FilePath", "PatientID", "PatientName", "PatientBirthDate", "PatientSex", "StudyID", "StudyInstanceUID",
                "StudyDateTime", "StudyTime", "AccessionNumber", "StudyDescription", "InstitutionName", "Modality", "SeriesInstanceUID", "SeriesNumber",
                "SeriesDescription", "SopInstanceUID", "SopClassUID", "InstanceNumber", "AcquisitionDate", "AcquisitionTime", "SliceLocation",
                "ImagePositionPatient", "ImageOrientationPatient", "ImageType", "ImageComments", "FrameOfReferenceUID", "PixelSpacing",
                "RescaleIntercept", "RescaleSlope", "RescaleType" })
                Columns.Add(name, typeof(string));
            // The flags also have no default. A freshly created row holds DBNull, not false, in
            // each of them, so code that fills rows has to set every flag that is read later.
            foreach (string name in new string[] { "BlackAndWhite", "IsError", "IsECG", "IsGSPS", "IsPDF", "IsVideo", "IsSR", "IsJPEG", "IsCT" })
                Columns.Add(name, typeof(bool));
            // Integer columns without a default; like the string and bool columns, they hold
            // DBNull until assigned.
            foreach (string name in new string[] { "InstanceNumberInt", "RepresentativeFrameNumber", "NumberOfFrames", "FrameRate", "Columns", "Rows" })
                Columns.Add(name, typeof(int));
            // Double columns without a default. SliceLocation and ImagePositionPatient also exist
            // as string columns; the two forms are separate columns that are set independently.
            foreach (string name in new string[] { "SliceLocationDbl", "ImagePositionPatientX", "ImagePositionPatientY", "ImagePositionPatientZ" })
                Columns.Add(name, typeof(double));
            // The column is typed byte[], so only a byte array or DBNull can be stored in it.
            Columns.Add("FrameImage", typeof(byte[]));
        }

        /// <summary>
        /// NewRow goes through NewRowFromBuilder below, so the cast always succeeds. The row stays
        /// detached until it is passed to Rows.Add.
        /// </summary>
        public DICOM_FILESRow NewDICOM_FILESRow()
        {
            return (DICOM_FILESRow)NewRow();
        }

        /// <summary>
        /// DataTable uses this type when it creates row arrays, for example the result of Select.
        /// Those arrays can therefore be cast to DICOM_FILESRow[] as well as their single elements.
        /// </summary>
        protected override Type GetRowType()
        {
            return typeof(DICOM_FILESRow);
        }

        /// <summary>
        /// Every row the table builds passes through here: rows from NewRow, and rows loaded or
        /// imported into the table. This is what makes the typed casts valid.
        /// </summary>
        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new DICOM_FILESRow(builder);
        }
    }

    /// <summary>
    /// Typed view of one DICOM_FILES row. Each property reads through TypedColumn.Get and writes
    /// through the DataRow indexer under the same column name.
    /// </summary>
    public class DICOM_FILESRow : DataRow
    {
        /// <summary>
        /// The constructor is internal, so rows can only be obtained from the table's own factory,
        /// never created directly.
        /// </summary>
        internal DICOM_FILESRow(DataRowBuilder builder) : base(builder)
        {
        }

        /// <summary>
        /// FileID can also be written, but the Unique constraint on the column rejects a value
        /// another row already uses.
        /// </summary>
        public int FileID { get { return TypedColumn.Get<int>(this, "FileID"); } set { this["FileID"] = value; } }
        public string FilePath { get { return TypedColumn.Get<string>(this, "FilePath"); } set { this["FilePath"] = value; } }
        public string PatientID { get { return TypedColumn.Get<string>(this, "PatientID"); } set { this["PatientID"] = value; } }
        public string PatientName { get { return TypedColumn.Get<string>(this, "PatientName"); } set { this["PatientName"] = value; } }
        public string PatientBirthDate { get { return TypedColumn.Get<string>(this, "PatientBirthDate"); } set { this["PatientBirthDate"] = value; } }
        public string PatientSex { get { return TypedColumn.Get<string>(this, "PatientSex"); } set { this["PatientSex"] = value; } }
        public string StudyID { get { return TypedColumn.Get<string>(this, "StudyID"); } set { this["StudyID"] = value; } }
        public string StudyInstanceUID { get { return TypedColumn.Get<string>(this, "StudyInstanceUID"); } set { this["StudyInstanceUID"] = value; } }
        public string StudyDateTime { get { return TypedColumn.Get<string>(this, "StudyDateTime"); } set { this["StudyDateTime"] = value; } }
        public string StudyTime { get { return TypedColumn.Get<string>(this, "StudyTime"); } set { this["StudyTime"] = value; } }
        public string AccessionNumber { get { return TypedColumn.Get<string>(this, "AccessionNumber"); } set { this["AccessionNumber"] = value; } }
        public string StudyDescription { get { return TypedColumn.Get<string>(this, "StudyDescription"); } set { this["StudyDescription"] = value; } }
        public string InstitutionName { get { return TypedColumn.Get<string>(this, "InstitutionName"); } set { this["InstitutionName"] = value; } }
        public string Modality { get { return TypedColumn.Get<string>(this, "Modality"); } set { this["Modality"] = value; } }
        public string SeriesInstanceUID { get { return TypedColumn.Get<string>(this, "SeriesInstanceUID"); } set { this["SeriesInstanceUID"] = value; } }
        public string SeriesNumber { get { return TypedColumn.Get<string>(this, "SeriesNumber"); } set { this["SeriesNumber"] = value; } }
        public string SeriesDescription { get { return TypedColumn.Get<string>(this, "SeriesDescription"); } set { this["SeriesDescription"] = value; } }
        public string SopInstanceUID { get { return TypedColumn.Get<string>(this, "SopInstanceUID"); } set { this["SopInstanceUID"] = value; } }
        public string SopClassUID { get { return TypedColumn.Get<string>(this, "SopClassUID"); } set { this["SopClassUID"] = value; } }
        public string InstanceNumber { get { return TypedColumn.Get<string>(this, "InstanceNumber"); } set { this["InstanceNumber"] = value; } }
        public string AcquisitionDate { get { return TypedColumn.Get<string>(this, "AcquisitionDate"); } set { this["AcquisitionDate"] = value; } }
        public string AcquisitionTime { get { return TypedColumn.Get<string>(this, "AcquisitionTime"); } set { this["AcquisitionTime"] = value; } }
        public string SliceLocation { get { return TypedColumn.Get<string>(this, "SliceLocation"); } set { this["SliceLocation"] = value; } }
        public string ImagePositionPatient { get { return TypedColumn.Get<string>(this, "ImagePositionPatient"); } set { this["ImagePositionPatient"] = value; } }
        public string ImageOrientationPatient { get { return TypedColumn.Get<string>(this, "ImageOrientationPatient"); } set { this["ImageOrientationPatient"] = value; } }
        public string ImageType { get { return TypedColumn.Get<string>(this, "ImageType"); } set { this["ImageType"] = value; } }
        public string ImageComments { get { return TypedColumn.Get<string>(this, "ImageComments"); } set { this["ImageComments"] = value; } }
        public string FrameOfReferenceUID { get { return TypedColumn.Get<string>(this, "FrameOfReferenceUID"); } set { this["FrameOfReferenceUID"] = value; } }
        public string PixelSpacing { get { return TypedColumn.Get<string>(this, "PixelSpacing"); } set { this["PixelSpacing"] = value; } }
        public string RescaleIntercept { get { return TypedColumn.Get<string>(this, "RescaleIntercept"); } set { this["RescaleIntercept"] = value; } }
        public string RescaleSlope { get { return TypedColumn.Get<string>(this, "RescaleSlope"); } set { this["RescaleSlope"] = value; } }
        public string RescaleType { get { return TypedColumn.Get<string>(this, "RescaleType"); } set { this["RescaleType"] = value; } }
        /// <summary>
        /// The bool getters unbox the stored value, so an unset flag throws StrongTypingException
        /// instead of reading as false.
        /// </summary>
        public bool BlackAndWhite { get { return TypedColumn.Get<bool>(this, "BlackAndWhite"); } set { this["BlackAndWhite"] = value; } }
        public bool IsError { get { return TypedColumn.Get<bool>(this, "IsError"); } set { this["IsError"] = value; } }
        public bool IsECG { get { return TypedColumn.Get<bool>(this, "IsECG"); } set { this["IsECG"] = value; } }
        public bool IsGSPS { get { return TypedColumn.Get<bool>(this, "IsGSPS"); } set { this["IsGSPS"] = value; } }
        public bool IsPDF { get { return TypedColumn.Get<bool>(this, "IsPDF"); } set { this["IsPDF"] = value; } }
        public bool IsVideo { get { return TypedColumn.Get<bool>(this, "IsVideo"); } set { this["IsVideo"] = value; } }
        public bool IsSR { get { return TypedColumn.Get<bool>(this, "IsSR"); } set { this["IsSR"] = value; } }
        public bool IsJPEG { get { return TypedColumn.Get<bool>(this, "IsJPEG"); } set { this["IsJPEG"] = value; } }
        public bool IsCT { get { return TypedColumn.Get<bool>(this, "IsCT"); } set { this["IsCT"] = value; } }
        public int InstanceNumberInt { get { return TypedColumn.Get<int>(this, "InstanceNumberInt"); } set { this["InstanceNumberInt"] = value; } }
        public int RepresentativeFrameNumber { get { return TypedColumn.Get<int>(this, "RepresentativeFrameNumber"); } set { this["RepresentativeFrameNumber"] = value; } }
        public int NumberOfFrames { get { return TypedColumn.Get<int>(this, "NumberOfFrames"); } set { this["NumberOfFrames"] = value; } }
        public int FrameRate { get { return TypedColumn.Get<int>(this, "FrameRate"); } set { this["FrameRate"] = value; } }
        /// <summary>
        /// Columns and Rows here are column values of the row. They are not the DataTable
        /// collections of the same names.
        /// </summary>
        public int Columns { get { return TypedColumn.Get<int>(this, "Columns"); } set { this["Columns"] = value; } }
        public int Rows { get { return TypedColumn.Get<int>(this, "Rows"); } set { this["Rows"] = value; } }
        public double SliceLocationDbl { get { return TypedColumn.Get<double>(this, "SliceLocationDbl"); } set { this["SliceLocationDbl"] = value; } }
        public double ImagePositionPatientX { get { return TypedColumn.Get<double>(this, "ImagePositionPatientX"); } set { this["ImagePositionPatientX"] = value; } }
        public double ImagePositionPatientY { get { return TypedColumn.Get<double>(this, "ImagePositionPatientY"); } set { this["ImagePositionPatientY"] = value; } }
        public double ImagePositionPatientZ { get { return TypedColumn.Get<double>(this, "ImagePositionPatientZ"); } set { this["ImagePositionPatientZ"] = value; } }
        /// <summary>
        /// Returns the array object held in the column; DBNull throws as with the other properties.
        /// </summary>
        public byte[] FrameImage { get { return TypedColumn.Get<byte[]>(this, "FrameImage"); } set { this["FrameImage"] = value; } }
    }

    /// <summary>
    /// DataTable named US_REGIONS. Unlike DICOM_FILES, every column gets a default value, so a new
    /// row can be read without first assigning anything.
    /// </summary>
    public class US_REGIONSDataTable : DataTable
    {
        public US_REGIONSDataTable() : base("US_REGIONS")
        {
            // FileID here has no AutoIncrement and no Unique constraint, so several region rows
            // can carry the same FileID. A region row whose FileID is never set keeps 0, which is
            // also the FileID DICOM_FILES gives its first row.
            foreach (string name in new string[] { "FileID", "RegionSpatialFormat", "RegionDataType", "RegionFlags" })
                Columns.Add(name, typeof(int)).DefaultValue = 0;
            // The defaults are the double 0.0, matching the column type. With these defaults a
            // value that is absent cannot be told apart from one stored as 0.
            foreach (string name in new string[] { "RegionLocationMinX0", "RegionLocationMinY0", "RegionLocationMaxX1", "RegionLocationMaxY1",
                "PhysicalUnitsXDirection", "PhysicalUnitsYDirection", "PhysicalDeltaX", "PhysicalDeltaY", "ReferencePixelX0", "ReferencePixelY0",
                "ReferencePixelPhysicalValueX", "ReferencePixelPhysicalValueY", "TransducerFrequency", "PulseRepetitionFrequency",
                "DopplerCorrectionAngle", "SteeringAngle", "DopplerSampleVolumeXPosition", "DopplerSampleVolumeYPosition",
                "TMLinePositionX0", "TMLinePositionY0", "TMLinePositionX1", "TMLinePositionY1" })
                Columns.Add(name, typeof(double)).DefaultValue = 0.0;
        }

        /// <summary>
        /// The cast always succeeds because NewRowFromBuilder returns US_REGIONSRow. The new row
        /// already holds every default and is detached until added to Rows.
        /// </summary>
        public US_REGIONSRow NewUS_REGIONSRow()
        {
            return (US_REGIONSRow)NewRow();
        }

        /// <summary>
        /// As in DICOM_FILES, this makes arrays such as the result of Select typed as
        /// US_REGIONSRow[].
        /// </summary>
        protected override Type GetRowType()
        {
            return typeof(US_REGIONSRow);
        }

        /// <summary>
        /// Called for every row the table creates, so each row in this table is a US_REGIONSRow.
        /// </summary>
        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new US_REGIONSRow(builder);
        }
    }

    /// <summary>
    /// Typed view of one US_REGIONS row, with one property per column and the same read and write
    /// pattern as DICOM_FILESRow.
    /// </summary>
    public class US_REGIONSRow : DataRow
    {
        internal US_REGIONSRow(DataRowBuilder builder) : base(builder)
        {
        }

        /// <summary>
        /// Links the region to the DICOM_FILES row with the same FileID; the link is only by equal
        /// values.
        /// </summary>
        public int FileID { get { return TypedColumn.Get<int>(this, "FileID"); } set { this["FileID"] = value; } }
        public int RegionSpatialFormat { get { return TypedColumn.Get<int>(this, "RegionSpatialFormat"); } set { this["RegionSpatialFormat"] = value; } }
        public int RegionDataType { get { return TypedColumn.Get<int>(this, "RegionDataType"); } set { this["RegionDataType"] = value; } }
        public int RegionFlags { get { return TypedColumn.Get<int>(this, "RegionFlags"); } set { this["RegionFlags"] = value; } }
        public double RegionLocationMinX0 { get { return TypedColumn.Get<double>(this, "RegionLocationMinX0"); } set { this["RegionLocationMinX0"] = value; } }
        public double RegionLocationMinY0 { get { return TypedColumn.Get<double>(this, "RegionLocationMinY0"); } set { this["RegionLocationMinY0"] = value; } }
        public double RegionLocationMaxX1 { get { return TypedColumn.Get<double>(this, "RegionLocationMaxX1"); } set { this["RegionLocationMaxX1"] = value; } }
        public double RegionLocationMaxY1 { get { return TypedColumn.Get<double>(this, "RegionLocationMaxY1"); } set { this["RegionLocationMaxY1"] = value; } }
        public double PhysicalUnitsXDirection { get { return TypedColumn.Get<double>(this, "PhysicalUnitsXDirection"); } set { this["PhysicalUnitsXDirection"] = value; } }
        public double PhysicalUnitsYDirection { get { return TypedColumn.Get<double>(this, "PhysicalUnitsYDirection"); } set { this["PhysicalUnitsYDirection"] = value; } }
        public double PhysicalDeltaX { get { return TypedColumn.Get<double>(this, "PhysicalDeltaX"); } set { this["PhysicalDeltaX"] = value; } }
        public double PhysicalDeltaY { get { return TypedColumn.Get<double>(this, "PhysicalDeltaY"); } set { this["PhysicalDeltaY"] = value; } }
        public double ReferencePixelX0 { get { return TypedColumn.Get<double>(this, "ReferencePixelX0"); } set { this["ReferencePixelX0"] = value; } }
        public double ReferencePixelY0 { get { return TypedColumn.Get<double>(this, "ReferencePixelY0"); } set { this["ReferencePixelY0"] = value; } }
        public double ReferencePixelPhysicalValueX { get { return TypedColumn.Get<double>(this, "ReferencePixelPhysicalValueX"); } set { this["ReferencePixelPhysicalValueX"] = value; } }
        public double ReferencePixelPhysicalValueY { get { return TypedColumn.Get<double>(this, "ReferencePixelPhysicalValueY"); } set { this["ReferencePixelPhysicalValueY"] = value; } }
        public double TransducerFrequency { get { return TypedColumn.Get<double>(this, "TransducerFrequency"); } set { this["TransducerFrequency"] = value; } }
        public double PulseRepetitionFrequency { get { return TypedColumn.Get<double>(this, "PulseRepetitionFrequency"); } set { this["PulseRepetitionFrequency"] = value; } }
        public double DopplerCorrectionAngle { get { return TypedColumn.Get<double>(this, "DopplerCorrectionAngle"); } set { this["DopplerCorrectionAngle"] = value; } }
        public double SteeringAngle { get { return TypedColumn.Get<double>(this, "SteeringAngle"); } set { this["SteeringAngle"] = value; } }
        public double DopplerSampleVolumeXPosition { get { return TypedColumn.Get<double>(this, "DopplerSampleVolumeXPosition"); } set { this["DopplerSampleVolumeXPosition"] = value; } }
        public double DopplerSampleVolumeYPosition { get { return TypedColumn.Get<double>(this, "DopplerSampleVolumeYPosition"); } set { this["DopplerSampleVolumeYPosition"] = value; } }
        public double TMLinePositionX0 { get { return TypedColumn.Get<double>(this, "TMLinePositionX0"); } set { this["TMLinePositionX0"] = value; } }
        public double TMLinePositionY0 { get { return TypedColumn.Get<double>(this, "TMLinePositionY0"); } set { this["TMLinePositionY0"] = value; } }
        public double TMLinePositionX1 { get { return TypedColumn.Get<double>(this, "TMLinePositionX1"); } set { this["TMLinePositionX1"] = value; } }
        public double TMLinePositionY1 { get { return TypedColumn.Get<double>(this, "TMLinePositionY1"); } set { this["TMLinePositionY1"] = value; } }
    }

    /// <summary>
    /// Shared getter for both row classes. It turns a stored DBNull into the typed-data-set
    /// exception and otherwise returns the stored value unchanged.
    /// </summary>
    internal static class TypedColumn
    {
        /// <summary>
        /// The value of the row's column as T; DBNull throws StrongTypingException.
        /// </summary>
        internal static T Get<T>(DataRow row, string column)
        {
            // The indexer looks the column up by name and throws ArgumentException if the table
            // has no such column. On a deleted row it throws DeletedRowInaccessibleException.
            object value = row[column];
            // Checked before the cast: casting DBNull to int, bool, double, string or byte[] would
            // throw InvalidCastException, which does not name the column.
            if (value is DBNull)
                throw new StrongTypingException("The value for column '" + column + "' in table '" + row.Table.TableName + "' is DBNull.", null);
            // An unboxing cast needs the exact stored type. An int column read with Get<int>
            // works, but reading the same column with Get<long> or Get<double> throws
            // InvalidCastException.
            return (T)value;
        }
    }
}
