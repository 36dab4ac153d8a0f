/*
 * Holds the data classes for images, measurements and edited-file output. ImageFile gathers the
 * DICOM attributes of one image and turns the raw tag strings for pixel spacing, orientation and
 * rescale into numbers and side labels. It keeps only the presentation modules that belong to its
 * own series and SOP instance. Measurement collects the points and values taken with a tool,
 * formats them with the units of the tool's specs and draws them into a DICOMPresentationModule as
 * lines, points and text. IOCMHandler copies edited images into an output folder and saves one
 * DCXKIN object built from the originals of those images.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using System.Xml.Serialization;
using minoVel;
using DICOMIZERInterfaces;

namespace DICOMViewerDAL
{
    /// <summary>
    /// Groups a file path, series UID, SOP instance UID and frame number into one object, so that
    /// ImageFile can carry them as a single MyGSPSInfo reference. The frame number is kept as text.
    /// </summary>
    public class GSPSInfo
    {
        public string FilePath;
        public string SeriesUID;
        public string SOPInstanceUID;
        public string FrameNumber;

        public GSPSInfo(string filePath, string seriesUID, string sopInstanceUID, string frameNumber)
        {
            this.FilePath = filePath;
            this.SeriesUID = seriesUID;
            this.SOPInstanceUID = sopInstanceUID;
            this.FrameNumber = frameNumber;
        }
    };


    //this class is used for storing information about the image file
    public class ImageFile
    {
         public IThumbnail ParentInfo;
        public string FilePath;
        public int NumberOfFrames;
        public int Columns;
        public int Rows;
        public int? RepresentativeFrameNumber;
        public string ImgOrientXLeft;
        public string ImgOrientXRight;
        public string ImgOrientYUp;
        public string ImgOrientYDown;
        public bool BlackAndWhite;
        public bool IsJPEG;
        public bool IsECG;
        public bool IsPDF;
        public bool IsVideo;
        public bool IsSR;
        public bool IsGSPS;
        public bool IsError;
        public int FrameRate;
        public byte[] FrameImage;
        /// <summary>
        /// A value of -1 in both spacing fields means the spacing is unknown. ParsePixelSpacing
        /// resets them to -1 before it parses anything.
        /// </summary>
        public double PixelSpacingX;
        public double PixelSpacingY;
        public bool IsCT;
        /// <summary>
        /// The raw rescale strings are kept next to their parsed values. RescaleInterceptValue and
        /// RescaleSlopeValue become 0 when the text is empty or is not a number.
        /// </summary>
        public string RescaleIntercept;
        public string RescaleSlope;
        public string RescaleType;
        public double RescaleInterceptValue;
        public double RescaleSlopeValue;
        /// <summary>
        /// This stays null unless a regions table is passed and US region handling is available.
        /// </summary>
        public System.Collections.Generic.List<IUSRegion> USRegionsList;
        public List<DICOMPresentationModule> MyDICOMPresentationModules = new List<DICOMPresentationModule>();
        public GSPSInfo MyGSPSInfo;
        public string SeriesUID;
        public string SOPInstanceUID;
        public string SOPClassUID;

        #region Constructors
        /// <summary>
        /// Sets defaults for an image with no parsed tags: one frame, 1024 by 768, representative
        /// frame 0, grayscale, no orientation labels and unknown pixel spacing. SeriesUID and
        /// SOPClassUID stay null, while SOPInstanceUID is empty.
        /// </summary>
        public ImageFile()
        {
            this.ParentInfo = null;
            this.FilePath = String.Empty;
            this.NumberOfFrames = 1;
            this.Columns = 1024;
            this.Rows = 768;
            this.RepresentativeFrameNumber = 0;
            this.ImgOrientXLeft = String.Empty;
            this.ImgOrientXRight = String.Empty;
            this.ImgOrientYUp = String.Empty;
            this.ImgOrientYDown = String.Empty;
            this.BlackAndWhite = true;
            this.IsJPEG = false;
            this.IsPDF = false;
            this.IsVideo = false;
            this.IsECG = false;
            this.IsSR = false;
            this.IsGSPS = false;
            this.IsError = false;
            this.FrameRate = 1;
            this.FrameImage = null;
            this.PixelSpacingX = -1;
            this.PixelSpacingY = -1;
            this.IsCT = false;
            this.RescaleIntercept = "";
            this.RescaleSlope ="";
            this.RescaleType = "";
            this.RescaleInterceptValue = 0;
            this.RescaleSlopeValue = 0;
            this.SOPInstanceUID = "";
            this.MyGSPSInfo = null;
        }
        /// <summary>
        /// Copies the flags and sizes as given. It then derives the orientation labels, the pixel
        /// spacing and the numeric rescale values from their tag strings. Parsing uses the
        /// invariant culture, so 1.5 reads as 1.5 on any locale, and text that does not parse
        /// leaves a value at 0.
        /// </summary>
        public ImageFile(IThumbnail pParentInfo, String pFilePath, int pNumberOfFrames, int pColumns, int pRows, int pRepresentativeFrameNumber,
                 string ImageOrientation, bool pBlackAndWhite, bool pIsJPEG, bool pIsPDF, int pFrameRate, byte[] pFrameImage, bool pIsVideo, bool pIsSR,
                 string pPixelSpacing, bool pIsCT, bool pIsECG, bool pIsGSPS, bool pIsError, string pRescaleIntercept, string pRescaleSlope, string pRescaleType,
                 int FileID, DICOMViewerDS.US_REGIONSDataTable tblRegions, string serieInstanceUID, string sopInstanceUID, string sopClassUID,
                 List<DICOMPresentationModule> DICOMPresentationModules, GSPSInfo myGSPSInfo)
        {
            this.ParentInfo = pParentInfo;
            this.FilePath = pFilePath;
            this.NumberOfFrames = pNumberOfFrames;
            this.Columns = pColumns;
            this.Rows = pRows;
            this.RepresentativeFrameNumber = pRepresentativeFrameNumber;
            this.BlackAndWhite = pBlackAndWhite;
            this.IsJPEG = pIsJPEG;
            this.IsPDF = pIsPDF;
            this.IsVideo = pIsVideo;
            this.IsSR = pIsSR;
            this.IsGSPS = pIsGSPS;
            this.IsError = pIsError;
            this.FrameRate = pFrameRate;
            this.FrameImage = pFrameImage;
            // The left and up label fields are still null when this runs. GetOrientation appends
            // the opposite letters to them, and concatenation treats null as empty.
            this.ParseImageOrientation(ImageOrientation);
            this.ParsePixelSpacing(pPixelSpacing);
            this.IsCT = pIsCT;
            this.IsECG = pIsECG;
            this.RescaleIntercept = pRescaleIntercept;
            this.RescaleSlope = pRescaleSlope;
            this.RescaleType = pRescaleType;
            this.RescaleInterceptValue = 0;
            Double.TryParse(pRescaleIntercept, NumberStyles.Float, CultureInfo.InvariantCulture, out this.RescaleInterceptValue);
            this.RescaleSlopeValue = 0;
            Double.TryParse(pRescaleSlope, NumberStyles.Float, CultureInfo.InvariantCulture, out this.RescaleSlopeValue);
            if (tblRegions != null)
            {
                // Regions are looked up in the table by FileID. Without region support, the list
                // stays null.
                if(Functions.USRegionsAvailable == true)
                    this.USRegionsList = Functions.USRegionsHandler.GetRegions(tblRegions, FileID);
            }
            // Only modules that IsMySOPInstance accepts for this image's series and SOP instance
            // UIDs are kept. A null module list leaves MyDICOMPresentationModules empty.
            if (DICOMPresentationModules != null)
            {
                foreach (DICOMPresentationModule myModule in DICOMPresentationModules)
                {
                    if (myModule.IsMySOPInstance(serieInstanceUID, sopInstanceUID))
                        this.MyDICOMPresentationModules.Add(myModule);
                }
            }
            this.SOPInstanceUID = sopInstanceUID;
            this.SeriesUID = serieInstanceUID;
            this.SOPClassUID = sopClassUID;
            this.MyGSPSInfo = myGSPSInfo;
        }
        #endregion

        /// <summary>
        /// Reads a backslash-separated pair such as 0.5\0.25 into PixelSpacingY = 0.5 and
        /// PixelSpacingX = 0.25. An empty string or a single value leaves both fields at -1. A
        /// value that is present but not a number becomes 0, because TryParse writes 0 when it
        /// fails.
        /// </summary>
        public void ParsePixelSpacing(string PixelSpacing)
        {
            this.PixelSpacingX = -1;
            this.PixelSpacingY = -1;
            if (PixelSpacing == String.Empty)
                return;
            String[] Values = PixelSpacing.Split(new String[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
            if (Values.Length < 2)
                return;
            // Pixel Spacing holds the spacing between rows (vertical) first, then the spacing
            // between columns (horizontal).
            double.TryParse(Values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out this.PixelSpacingX);
            double.TryParse(Values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out this.PixelSpacingY);
        }

        /// <summary>
        /// Expects six backslash-separated direction cosines: the first three for the row (X)
        /// direction and the last three for the column (Y) direction. Each triple becomes patient
        /// side labels through GetOrientation. Fewer than six values clears all four labels, and an
        /// unparsable number counts as 0.
        /// </summary>
        public void ParseImageOrientation(String ImageOrientation)
        {
            String[] Values = ImageOrientation.Split(new String[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
            if (Values.Length < 6)
            {
                this.ImgOrientXLeft = String.Empty;
                this.ImgOrientXRight = String.Empty;
                this.ImgOrientYUp = String.Empty;
                this.ImgOrientYDown = String.Empty;
            }
            else
            {
                Double x = 0;
                double.TryParse(Values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                Double y = 0;
                double.TryParse(Values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                Double z = 0;
                double.TryParse(Values[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z);
                // The returned label names the side the row direction points to, which is shown at
                // the image's right. The opposite label goes into the left field by reference. For
                // 1\0\0 this gives ImgOrientXRight = L and ImgOrientXLeft = R.
                this.ImgOrientXRight = GetOrientation(x, y, z, ref this.ImgOrientXLeft);
                x = 0;
                double.TryParse(Values[3], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                y = 0;
                double.TryParse(Values[4], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                z = 0;
                double.TryParse(Values[5], NumberStyles.Float, CultureInfo.InvariantCulture, out z);
                // The column direction works the same way: the returned label is the bottom side
                // and the opposite one is the top. For 0\1\0 this gives ImgOrientYDown = P and
                // ImgOrientYUp = A.
                this.ImgOrientYDown = GetOrientation(x, y, z, ref this.ImgOrientYUp);

            }
            return;
        }
        /// <summary>
        /// Builds a label of up to three letters, taking the components in order of decreasing
        /// magnitude, and appends the reverse-direction letters to OppositOrientation. Components
        /// of 0.0001 or less in magnitude are ignored. For example, (0.7, -0.5, 0.1) yields L, then
        /// A, then H, so it returns LAH and appends RPF.
        /// </summary>
        String GetOrientation(double x, double y, double z, ref String OppositOrientation)
        {

            String Orientation = String.Empty;
            // Letters 0 to 2 name the side each axis points to, given the sign of its component.
            // Letters 3 to 5 name the opposite sides.
            char[] ch = new char[6];
            ch[0] = x < 0 ? 'R' : 'L';
            ch[1] = y < 0 ? 'A' : 'P';
            ch[2] = z < 0 ? 'F' : 'H';
            ch[3] = x < 0 ? 'L' : 'R';
            ch[4] = y < 0 ? 'P' : 'A';
            ch[5] = z < 0 ? 'H' : 'F';


            double xx = Math.Abs(x), yy = Math.Abs(y), zz = Math.Abs(z);

            // Each pass picks the largest remaining component and zeroes it, so the next pass
            // finds the next largest. The loop stops early once no component stands out above the
            // threshold.
            for (int i = 0; i < 3; i++)
            {
                if (xx > 0.0001 && xx > yy && xx > zz)
                {

                    Orientation += ch[0].ToString();
                    OppositOrientation += ch[3].ToString();
                    xx = 0;
                    continue;
                }
                if (yy > 0.0001 && yy > xx && yy > zz)
                {

                    Orientation += ch[1].ToString();
                    OppositOrientation += ch[4].ToString();
                    yy = 0;
                    continue;
                }
                if (zz > 0.0001 && zz > xx && zz > yy)
                {

                    Orientation += ch[2].ToString();
                    OppositOrientation += ch[5].ToString();
                    zz = 0;
                    continue;
                }
                break;
            }
            return Orientation;
        }
    }

    //a class to handle the IOCM
    public class IOCMHandler
    {
        /// <summary>
        /// Copies each edited image from NewPath to pathToSave, optionally inside a SeriesUID
        /// subfolder, as SopInstanceUID.dcm, overwriting any existing file. The copied path is
        /// stored in FinalPath and added to the returned list. The file at OriginalPath is added to
        /// one shared DCXKIN object, which is saved once after the loop under the same folder rule.
        /// The returned list holds only the copied images, not the DCXKIN file.
        /// </summary>
        public static List<string> SaveIOCMObjects(List<ChangedDICOMImage> EditedFiles, string pathToSave, bool CreateSeriesSubFolder)
        {
            List<string> ModifiedFiles = new List<string>();
            string SubFolder;
            DCXKIN objModified = new DCXKINClass();
            foreach (ChangedDICOMImage _ChangedDICOMImage in EditedFiles)
            {
                //handle sub folders
                if (CreateSeriesSubFolder)
                {
                    SubFolder = Path.Combine(pathToSave, _ChangedDICOMImage.SeriesUID);
                    if (!Directory.Exists(SubFolder))
                        Directory.CreateDirectory(SubFolder);
                }
                else
                    SubFolder = pathToSave;
                // SubFolder is reused from here on to hold the full path of the target file.
                SubFolder = Path.Combine(SubFolder, _ChangedDICOMImage.SopInstanceUID + ".dcm");
                File.Copy(_ChangedDICOMImage.NewPath, SubFolder, true);
                ModifiedFiles.Add(SubFolder);
                // The DCXKIN object is built from the original files, not from the edited copies.
                objModified.AddFromFile(_ChangedDICOMImage.OriginalPath);
                _ChangedDICOMImage.FinalPath = SubFolder;
            }

            //handle sub folders
            if (CreateSeriesSubFolder)
            {
                // The DCXKIN object's own Series Instance UID chooses this subfolder, so the
                // object can land in a different folder from the copied images.
                SubFolder = Path.Combine(pathToSave, objModified.Object.getElementByTag((int)DICOM_TAGS_ENUM.SeriesInstanceUID).Value.ToString());
                if (!Directory.Exists(SubFolder))
                    Directory.CreateDirectory(SubFolder);
            }
            else
                SubFolder = pathToSave;
            SubFolder = Path.Combine(SubFolder, objModified.Object.getElementByTag((int)DICOM_TAGS_ENUM.SOPInstanceUID).Value.ToString() + ".dcm");
            objModified.Object.saveFile(SubFolder);
            return (ModifiedFiles);

        }
    }

    /// <summary>
    /// Pairs a measurement spec with its tool, a display name and the unit text that Measurement
    /// prints after each value.
    /// </summary>
    public class DBMeasurementSpec
    {
        MeasurementSpecs _MeasurementSpecID;
        MeasurementTools _MeasurementToolID;
        String _Name = "";
        String _Units = "";

        public MeasurementSpecs MeasurementSpecID
        {
            get { return _MeasurementSpecID; }
            set { _MeasurementSpecID = value; }
        }

        public MeasurementTools MeasurementToolID
        {
            get { return _MeasurementToolID; }
            set { _MeasurementToolID = value; }
        }

        public String Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public String Units
        {
            get { return _Units; }
            set { _Units = value; }
        }

        /// <summary>
        /// Copies the four fields from another instance into a separate object.
        /// </summary>
        public DBMeasurementSpec(DBMeasurementSpec fromDBMeasurementSpec)
        {
            this._MeasurementSpecID = fromDBMeasurementSpec.MeasurementSpecID;
            this._MeasurementToolID = fromDBMeasurementSpec._MeasurementToolID;
            this._Name = fromDBMeasurementSpec.Name;
            this._Units = fromDBMeasurementSpec.Units;
        }
        /// <summary>
        /// Derives Name from the tool's enum name, so MeasurementTools.Distance gives "Distance
        /// tool".
        /// </summary>
        public DBMeasurementSpec(MeasurementSpecs id, MeasurementTools toolId, String pUnits)
        {
            this._MeasurementSpecID = id;
            this._MeasurementToolID = toolId;
            this._Name = toolId.ToString() + " tool";
            this._Units = pUnits;
        }
    }

    /// <summary>
    /// Describes a measurement tool and its list of specs. Measurement matches its values to these
    /// specs by position to find each unit.
    /// </summary>
    public class DBMeasurementTool
    {
        MeasurementTools _ID;
        /// <summary>
        /// This is -1 until it is set, because the constructor fills neither PointsNum nor Name.
        /// </summary>
        int _PointsNum = -1;
        String _Name = "";
        List<DBMeasurementSpec> _Specs;

        public MeasurementTools ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public int PointsNum
        {
            get { return _PointsNum; }
            set { _PointsNum = value; }
        }

        public String Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public List<DBMeasurementSpec> Specs
        {
            get { return _Specs; }
            set { _Specs = value; }
        }

        /// <summary>
        /// Starts Specs with exactly the one given spec. More specs can be added through the Specs
        /// list.
        /// </summary>
        public DBMeasurementTool(MeasurementTools ToolId, DBMeasurementSpec spec)
        {
            this._ID = ToolId;
            this._Specs = new List<DBMeasurementSpec>();
            this._Specs.Add(spec);
        }
    }

    /// <summary>
    /// Holds one point of a measurement, in the coordinates passed to AddPoint. ID and
    /// MeasurementID stay -1 until they are assigned.
    /// </summary>
    public class DBMeasurementPoint
    {
        long _ID = -1;
        int _MeasurementID = -1;
        double _X;
        double _Y;

        public long ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public int MeasurementID
        {
            get { return _MeasurementID; }
            set { _MeasurementID = value; }
        }

        public double X
        {
            get { return _X; }
            set { _X = value; }
        }

        public double Y
        {
            get { return _Y; }
            set { _Y = value; }
        }

        public DBMeasurementPoint(double x, double y)
        {
            this._X = x;
            this._Y = y;
            this.ID = -1;
        }
    }

    /// <summary>
    /// Holds one numeric result tied to a spec ID. ID and MeasurementID start at -1.
    /// </summary>
    public class DBMeasurementValue
    {
        int _ID = -1;
        int _MeasurementID = -1;
        int _MeasurementSpecID = -1;
        double _Value;

        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public int MeasurementID
        {
            get { return _MeasurementID; }
            set { _MeasurementID = value; }
        }

        public int MeasurementSpecID
        {
            get { return _MeasurementSpecID; }
            set { _MeasurementSpecID = value; }
        }

        public double Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        public DBMeasurementValue(int SpecID, double value)
        {
            this.ID = -1;
            this._MeasurementSpecID = SpecID;
            this._Value = value;
        }
    }

    /// <summary>
    /// Collects the points and values of one measurement on one frame of one image. The analysis
    /// function it holds supplies the units and decides the drawing shape.
    /// </summary>
    public class Measurement
    {
        /// <summary>
        /// This counter is shared by all instances and is incremented by each constructor call, so
        /// the first Measurement gets ID 1, the next ID 2, and so on.
        /// </summary>
        private static int NewId = 0;
        private List<DBMeasurementPoint> _Points = null;

        public List<DBMeasurementPoint> Points
        {
            get { return _Points; }
        }

        private List<DBMeasurementValue> _Values = null;

        public List<DBMeasurementValue> Values
        {
            get { return _Values; }
        }
        /// <summary>
        /// The constructor sets this to -1. Equals and GetHashCode fall back to it when ID is not
        /// positive.
        /// </summary>
        public int tempID { get; set; }
        public int ID { get; set; }
        public bool Starred { get; set; }
        public bool Changed { get; set; }

        public double HR_Minus { get; set; }

        public double HR { get; set; }

        public double HR_Plus { get; set; }

        public AnalysisFunction myAnalysisFunction { get; set; }
        public String FilePath { get; set; }
        public String PatientID { get; set; }
        public String StudyUID { get; set; }
        public String SeriesUID { get; set; }
        public String SOPInstanceUID { get; set; }
        public String SOPClassUID { get; set; }
        /// <summary>
        /// CreateMyPresentation passes FrameNo + 1, so frame 0 here becomes frame 1 in the
        /// presentation module.
        /// </summary>
        public int FrameNo { get; set; }
        public String DisplayString
        {
            get
            {
                return GetDisplayString(true);
            }
        }

        /// <summary>
        /// Assigns the next shared ID, starts empty point and value lists, and clears the flags and
        /// the HR values.
        /// </summary>
        public Measurement(AnalysisFunction pAnalysisFunction, String pFilePath, String pPatientID, String pStudyUID, String pSeriesUID,
                            String pSOPInstanceUID, String pSOPClassUID, int pFrameNo)
        {
            this.tempID = -1;
            this.ID = ++NewId;
            this._Points = new List<DBMeasurementPoint>();
            this._Values = new List<DBMeasurementValue>();
            this.myAnalysisFunction = pAnalysisFunction;
            this.FilePath = pFilePath;
            this.FrameNo = pFrameNo;
            this.PatientID = pPatientID;
            this.StudyUID = pStudyUID;
            this.SeriesUID = pSeriesUID;
            this.SOPInstanceUID = pSOPInstanceUID;
            this.SOPClassUID = pSOPClassUID;
            this.Starred = false;
            this.Changed = false;
            this.HR_Minus = 0;
            this.HR = 0;
            this.HR_Plus = 0;
        }

        /// <summary>
        /// Uses ID when it is positive and tempID otherwise, which matches the keys Equals
        /// compares.
        /// </summary>
        public override int GetHashCode()
        {
            return ID > 0 ? ID : tempID;
        }

        /// <summary>
        /// A non-Measurement object, including null, is never equal. Two measurements are unequal
        /// when one has ID -1 and the other a positive ID. When both IDs are positive they compare
        /// by ID; in every other case they compare by tempID.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj is Measurement == false)
                return false;
            Measurement objToCompaire = obj as Measurement;
            if ((objToCompaire.ID == -1 && this.ID > 0) || (this.ID == -1 && objToCompaire.ID > 0))
            {
                return false;
            }
            else
            {
                if (objToCompaire.ID > 0 && this.ID > 0)
                {
                    return (this.ID == objToCompaire.ID);
                }
                else
                {
                    return (objToCompaire.tempID == this.tempID);
                }
            }
        }

        /// <summary>
        /// Joins each value, rounded to two decimals, with the unit of the spec at the same index;
        /// values without a matching spec are skipped, and the result is N/A if none is printed.
        /// With trim, text longer than 15 characters is cut to its first 12 plus "...". For
        /// example, 12.345 mm and 45.6789 deg give "12.35 mm, 45.68 deg", which is shown as "12.35
        /// mm, 45...".
        /// </summary>
        private String GetDisplayString(bool trim = true)
        {
            String str = "N/A";
            bool ToTrim = false;
            if (_Values.Count > 0)
                for (int i = 0; i < _Values.Count; i++)
                {
                    if (myAnalysisFunction.Measurement_Tool.Specs.Count <= i)
                        continue;
                    // This is set once any value is printed, so the N/A placeholder is removed
                    // afterwards.
                    ToTrim = true;
                    str += Math.Round(_Values[i].Value, 2) + " " + myAnalysisFunction.Measurement_Tool.Specs[i].Units;
                    if (i < _Values.Count - 1)
                        str += ", ";
                }
            if (ToTrim == true)
            {
                str = str.Replace("N/A", "");
                // A trailing separator is left when the last values were skipped for lack of
                // specs, such as three values with two specs. It is removed below.
                string v = str.Substring(str.Length - 2, 2);
                if (str.Length > 2 && v == ", ")
                    str = str.Remove(str.Length - 2);
                if (trim == true && str.Length > 15)
                    str = str.Substring(0, 12) + "...";
            }
            return str;
        }

        public void AddPoint(double x, double y)
        {
            _Points.Add(new DBMeasurementPoint(x, y));
        }

        public void AddValue(int MesSpecId, double value)
        {
            _Values.Add(new DBMeasurementValue(MesSpecId, value));
        }


        /// <summary>
        /// Draws this measurement into the module according to its tool, each shape with the
        /// trimmed display text. Distance draws a line between points 0 and 1, Angle draws lines
        /// from 0 to 1 and from 1 to 2, and Density draws a point at point 0. Distance needs two
        /// points, Angle three and Density one; any other tool adds nothing.
        /// </summary>
        public void CreateMyPresentation(DICOMPresentationModule moduleToAdd)
        {
            String Display = GetDisplayString(true);
            switch (myAnalysisFunction.Measurement_Tool.ID)
            {
                case MeasurementTools.Distance:
                    moduleToAdd.AddLine(new PointF((float)_Points[0].X, (float)_Points[0].Y), new PointF((float)_Points[1].X, (float)_Points[1].Y), SeriesUID, SOPInstanceUID, SOPClassUID, FrameNo + 1);
                    // The text box starts 1 unit right of and 15 units above the anchor point. It
                    // ends at the anchor's height and about 10 units per character to the right,
                    // so a 12-character label reaches 120 units past the anchor.
                    moduleToAdd.AddText(Display, new PointF((float)(_Points[1].X + 1), (float)(_Points[1].Y - 15)), new PointF((float)(_Points[1].X + (Display.Length * 10)), (float)_Points[1].Y), SeriesUID, SOPInstanceUID, SOPClassUID, FrameNo + 1);
                    break;
                case MeasurementTools.Angle:
                    moduleToAdd.AddLine(new PointF((float)_Points[0].X, (float)_Points[0].Y), new PointF((float)_Points[1].X, (float)_Points[1].Y), SeriesUID, SOPInstanceUID, SOPClassUID, FrameNo + 1);
                    moduleToAdd.AddLine(new PointF((float)_Points[1].X, (float)_Points[1].Y), new PointF((float)_Points[2].X, (float)_Points[2].Y), SeriesUID, SOPInstanceUID, SOPClassUID, FrameNo + 1);
                    // The angle text sits at point 1, the vertex shared by both lines.
                    moduleToAdd.AddText(Display, new PointF((float)(_Points[1].X + 1), (float)(_Points[1].Y - 15)), new PointF((float)(_Points[1].X + (Display.Length * 10)), (float)_Points[1].Y), SeriesUID, SOPInstanceUID, SOPClassUID, FrameNo + 1);
                    break;
                case MeasurementTools.Density:
                    moduleToAdd.AddPoint(new PointF((float)_Points[0].X, (float)_Points[0].Y), SeriesUID, SOPInstanceUID, SOPClassUID, FrameNo + 1);
                    moduleToAdd.AddText(Display, new PointF((float)(_Points[0].X + 1), (float)(_Points[0].Y - 15)), new PointF((float)(_Points[0].X + (Display.Length * 10)), (float)_Points[0].Y), SeriesUID, SOPInstanceUID, SOPClassUID, FrameNo + 1);
                    break;
            }
        }
    }

}
