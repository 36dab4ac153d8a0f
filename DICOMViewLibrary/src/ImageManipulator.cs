using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using DICOMViewerDAL;
using minoVel;

namespace DICOMViewLibrary
{
    /// <summary>
    ///     ImageManipulator class represents object that will responsible for manipulations with medical images e.x.: GetBitmap, ResetDisplayParameters, etc.</summary>
    public class ImageManipulator
    {
        private DisplayParameters _CurrentDisplayParameters;

        #region Object Builder
        /// <summary>
        ///     Use it to intialize manipulator.</summary>
        /// <param name="ShowAnnotations">
        ///     If true: Annotations would be loaded and painted. If false: Annotations would not be loaded or painted.</param>
        public ImageManipulator(bool ShowAnnotations)
        {
            try
            { 
                _ECGImageFromFile = new ECGImage();
            }
            catch (Exception)
            {
                //no ECG
            }

            _CurrentDisplayParameters = new DisplayParameters();
            _ShowTexts = ShowAnnotations;
            if (ShowAnnotations)
            {
                _DICOMAnnotations = new DICOMAnnotations(this);
                _DICOMOnePartAnnotations = new List<DICOMOnePartAnnotations>();
            }
            _columns = 1;
            _rows = 1;
        }
        #endregion

        #region Properties
        /// <summary>
        ///     Is current file representing ECG or not.</summary>
        public bool IsECG
        {
            get { return _ImageFromFile != null && _ImageFromFile is ECGImage; }
        }

        /// <summary>
        ///     Gets or sets current user tool, e.x.: Contrast.</summary>
        public IUserToolInterface CurrentUserTool
        {
            get
            {
                return _CurrentUserTool;
            }
            set
            {
                _CurrentUserTool = value;
            }
        }

        /// <summary>
        ///     Gets or sets current display parameters.</summary>
        public DisplayParameters CurrentDisplayParameters
        {
            get
            {
                return _CurrentDisplayParameters;
            }
            set
            {
                _CurrentDisplayParameters = value;
            }
        }

        /// <summary>
        ///     Gets image from file. NOTE: While working with manipulator forget this parameter and use Manipulator methods,
        /// if you will change ImageFromFile may get unexpected behavior.</summary>
        public IBaseImage ImageFromFile
        {
            get
            {
                return _ImageFromFile;
            }
        }

        /// <summary>
        ///     Gets or sets start point on the header of the image.</summary>
        public Point StartPoint
        {
            get
            {
                return _StartPoint;
            }
            set
            {
                _StartPoint = value;
            }
        }

        /// <summary>
        ///     Gets or sets start point in the center of the image.</summary>
        public Point CenterPoint
        {
            get
            {
                return _CenterPoint;
            }
            set
            {
                _CenterPoint = value;
            }
        }

        /// <summary>
        ///     Gets or sets current scaled width.</summary>
        public int CurrentScaledWidth
        {
            get
            {
                return _CurrScaledWidth;
            }
            set
            {
                _CurrScaledWidth = value;
            }
        }

        /// <summary>
        ///     Gets or sets last scaled width.</summary>
        public int LastScaledWidth
        {
            get
            {
                return _LastScaledWidth;
            }
            set
            {
                _LastScaledWidth = value;
            }
        }

        /// <summary>
        ///     Gets or sets current scaled height.</summary>
        public int CurrentScaledHeight
        {
            get
            {
                return _CurrScaledHeight;
            }
            set
            {
                _CurrScaledHeight = value;
            }
        }

        /// <summary>
        ///     Gets if manipulator contains image.</summary>
        public bool HasImage
        {
            get
            {
                return _hasImage;
            }
        }

        /// <summary>
        ///     Gets current frames count.</summary>
        public int FramesCount
        {
            get
            {
                return _framesCount;
            }
        }

        /// <summary>
        ///     Gets total frames Count.</summary>
        public int TotalFramesCount
        {
            get
            {
                return _TotalFramesCount;
            }
        }

        /// <summary>
        ///     Return true if the image represent a sequence.</summary>
        public bool IsSequence
        {
            get
            {
                return TotalFilesAmount > 1;
            }
        }

        /// <summary>
        ///     Gets or sets total frame index.</summary>
        public int TotalFramesIndex
        {
            get
            {
                return _totalFramesIdx;
            }
            set
            {
                _totalFramesIdx = value;
            }
        }

        /// <summary>
        ///     Gets or sets current frame index.</summary>
        public int CurrentFrameIndex
        {
            get
            {
                return _curFrameIdx;
            }
            set
            {
                _curFrameIdx = value;
            }
        }

        /// <summary>
        ///     Gets current image index in collection.</summary>
        public int CurrentFileIndex
        {
            get
            {
                return _curFileIdx;
            }
        }

        /// <summary>
        ///     Gets the total amount of image files.</summary>
        public int TotalFilesAmount
        {
            get
            {
                if (_imgs != null)
                    return _imgs.Count;
                else
                    return 0;
            }
        }

        /// <summary>
        ///     Gets or sets if annotations would be shown or not.</summary>
        public bool ShowTexts
        {
            get
            {
                return _ShowTexts;
            }
            set
            {
                _ShowTexts = value;
            }
        }

        /// <summary>
        ///     Gets or sets if 'Images are for Information Only' warning would be shown or not.</summary>
        public bool ShowNonDiagWarning
        {
            get { return _ShowNonDiagWarning; }
            set { _ShowNonDiagWarning = value; }
        }

        /// <summary>
        ///     Gets current ImageFile object</summary>
        public ImageFile ImageInfo
        {
            get
            {
                if (_imgs != null && _imgs.Count > 0)
                    return _imgs[_curFileIdx];
                else return null;
            }
        }

        /// <summary>
        ///     Gets path of the current file</summary>
        public string CurrentImagePath
        {
            get
            {
                if (_imgs != null && _imgs.Count > 0)
                    return _imgs[_curFileIdx].FilePath;
                else return "";
            }
        }

        /// <summary>
        ///     Gets frame rate from current file</summary>
        public int FrameRateFromCurrentFile
        {
            get
            {
                if (_imgs != null && _imgs.Count > 0)
                {
                    return _imgs[_curFileIdx].FrameRate;
                }
                else
                {
                    return 1;
                }
            }
        }

        /// <summary>
        ///     Get current cine parameters</summary>
        public CineParameters CurrentCineParameters
        {
            get
            {
                if (_CurrentUserTool != null && _CurrentUserTool.GetMyType() == UserTools.Cine)
                {
                    return (_CurrentUserTool as CineUserTool).CurrentCineParameters;
                }
                else
                    return new CineParameters(_framesCount);
            }
        }

        /// <summary>
        ///     Gets if current image uncompressed is B&W</summary>
        public bool IsCurrentImageBW
        {
            get
            {
                if (_imgs != null && _imgs.Count > 0)
                    return _imgs[_curFileIdx].BlackAndWhite;
                else return false;
            }
        }

        /// <summary>
        ///     Gets if current image uncompressed is JPEG</summary>
        public bool IsCurrentImageJPEG
        {
            get
            {
                if (_imgs != null && _imgs.Count > 0)
                    return _imgs[_curFileIdx].IsJPEG;
                else return false;
            }
        }

        /// <summary>
        ///     Gets if current image uncompressed is video</summary>
        public bool IsCurrentFileVideo
        {
            get
            {
                if (_imgs != null && _imgs.Count > 0)
                    return _imgs[_curFileIdx].IsVideo;
                else return false;
            }
        }

        /// <summary>
        ///     Gets if current file is PDF</summary>
        public bool IsCurrentFilePDF
        {
            get
            {
                if (_imgs != null && _imgs.Count > 0)
                    return _imgs[_curFileIdx].IsPDF;
                else return false;
            }
        }

        /// <summary>
        ///     Gets current relation between scaled and original sizes.</summary>
        public float CurrentRelation
        {
            get
            {
                return _CurrentRelation;
            }
        }

        /// <summary>
        ///     Gets or sets number of columns in the grid.</summary>
        public int Columns
        {
            get
            {
                return _columns;
            }
            set
            {
                _columns = value;
            }
        }

        /// <summary>
        ///     Gets or sets number of rows in the grid. Setting it rebuilds the annotations of the parts.</summary>
        public int Rows
        {
            get
            {
                return _rows;
            }
            set
            {
                _rows = value;
                BuildDICOMOnePartAnnotations();
            }
        }

        /// <summary>
        ///     Gets or sets if LUT is selected.</summary>
        public bool LUTSelected
        {
            get
            {
                return _LUTSelected;
            }
            set
            {
                _LUTSelected = value;
            }
        }
        #endregion

        #region Private Fields
        private IUserToolInterface _CurrentUserTool = null;

        private Point _StartPoint = new Point(0, 0); //point on the scaled image that represent (0,0) point on the boxes(merged) - we count from left
        private Point _CenterPoint = new Point(0, 0);//point on the scaled image that represent center of the box - we count from center of the image

        //frequently used stuff for performance purposes
        private Pen _linePen = new Pen(Color.FromArgb(125, 125, 125), 1);

        #endregion

        #region Public Fields

        /// <summary>
        ///     Sequence loading flag</summary>
        public bool IsSequenceLoads = false;

        /// <summary>
        ///     The pixel format of the images that we are going to work with.
        ///    The constant that we are going to use most often.</summary>
        public const PixelFormat imagePixelFormat = PixelFormat.Format24bppRgb;

        private int _boxWidth; //width of the box, changes on resize
        private int _boxHeight; //height of the box, changes on resize

        private IBaseImage _ImageFromFile;
        private IBaseImage _ECGImageFromFile;

        private Bitmap ScaledBitmap; //scaled image

        private int _CurrScaledWidth = 0;
        private int _LastScaledWidth = 0;
        private int _CurrScaledHeight = 0;

        private bool _hasImage = false;//Does manipulator contain image

        private int _framesCount = 0; //total frames count

        private int _TotalFramesCount = 0; //Sum of Number of frames of all the files in the collection

        private int _totalFramesIdx = 0; //frame Index if consider all the frames of all the images as 1 big collection of frames
        private int _curFrameIdx = 0; //frame Index for the current image
        private int _curFileIdx = 0; //index of the current file in the collection

        private bool _ShowTexts = false;//is move texts need to be shown

        private bool _ShowNonDiagWarning = false;//is 'Images are for Information Only' string need to be shown

        private List<ImageFile> _imgs;//Collection of files

        private DICOMAnnotations _DICOMAnnotations;
        private List<DICOMOnePartAnnotations> _DICOMOnePartAnnotations;

        private SolidBrush _BlackBrush = new SolidBrush(Color.Black);
        private Font _font = new Font("Verdana", 12, FontStyle.Bold);
        private SolidBrush _semiTransBrush = new SolidBrush(Color.FromArgb(128, 255, 0, 0));

        private float _CurrentRelation;

        private int _columns;
        private int _rows;

        private bool _LUTSelected = false;
        #endregion

        #region Private Methods
        private void BuildDICOMOnePartAnnotations()
        {
            //                 DICOM
            //                    |
            //   .................|...................
            //   row=0:           |     AnnotationPart.................
            //     |              |                |                 .
            // column=0    column=1   column=2     |                 .
            // AnnotationPart     AnnotationPart     AnnotationPart  .
            //                    |                                  .
            // row=1:             |     AnnotationPart................
            //     |              |                 .
            // column=0    column=1   column=2      .
            // AnnotationPart     AnnotationPart     AnnotationPart.
            if (_DICOMOnePartAnnotations == null) return;
            _DICOMOnePartAnnotations.Clear();
            if (_imgs == null || _imgs.Count == 0) return;
            DICOMOnePartAnnotations dopa = null;
            for (int r = 0; r < _rows; r++)
            {
                for (int c = 0; c < _columns; c++)
                {
                    dopa = new DICOMOnePartAnnotations(this);
                    dopa.LoadAnnotations(_TotalFramesCount, _curFileIdx, _curFrameIdx, _imgs[_curFileIdx]);
                    dopa.SetShifts(c, r);
                    _DICOMOnePartAnnotations.Add(dopa);
                }
            }
        }

        private Bitmap GetFrameBitmapByIndex(int fileIdx, int frameIdx)
        {
            if (_curFileIdx == fileIdx)
            {
                return _ImageFromFile.GetFrameBitmap(frameIdx);
            }
            else
            {
                IBaseImage image;
                if (_imgs[fileIdx].IsJPEG)
                {
                    image = new JPEGImage();
                }
                else
                {
                    image = new DCXImage();
                    (image as DCXImage).IsBlackWhite = _imgs[fileIdx].BlackAndWhite;
                }
                image.LoadFile(_imgs[fileIdx].FilePath, _imgs[fileIdx].SOPInstanceUID, null);
                Bitmap frame = image.GetFrameBitmap(frameIdx);
                if (frame != null) frame = new Bitmap(frame);
                image.CleanMemory();
                return frame;
            }
        }

        /// <summary>
        ///     Gets bitmap for current frame.</summary>
        public Bitmap GetCurrentFrameBitmap()
        {
            return _ImageFromFile.GetFrameBitmap(_curFrameIdx);
        }

        /// <summary>
        ///     Get thumbnail frame, representative frame that may be defined in current file.</summary>
        /// <param name="ThumbWidth">
        ///     Width of needed thumbnail.</param>
        /// <param name="ThumbHeight">
        ///     Height of needed thumbnail.</param>
        public Bitmap GetThumbnailFrame(int ThumbWidth, int ThumbHeight)
        {
            if (_imgs == null || _imgs.Count == 0)
            {
                return null;
            }
            else if (_hasImage)
            {
                if (_imgs[0].IsECG)
                {
                    return ImgResources.ECGLogo;
                }
                else
                {
                    Bitmap _bmp = new Bitmap(ThumbWidth, ThumbHeight);
                    int _albumFrame = 0;
                    if (_imgs[0].RepresentativeFrameNumber.HasValue)
                    {
                        _albumFrame = _imgs[0].RepresentativeFrameNumber.Value;
                    }

                    Bitmap BiggerBitmap = _ImageFromFile.GetFrameBitmap(_albumFrame);

                    if (BiggerBitmap == null)
                    {
                        return ImgResources.no_image_small;
                    }
                    else
                    {
                        using (Graphics g = Graphics.FromImage(_bmp))
                        {
                            float widthRelation = 1;
                            float heightRelation = 1;
                            widthRelation = (float)ThumbWidth / (float)_ImageFromFile.Width;
                            heightRelation = (float)ThumbHeight / (float)_ImageFromFile.Height;
                            float Relation = Math.Min(widthRelation, heightRelation);

                            float newWidth = BiggerBitmap.Width * Relation;
                            float newHeight = BiggerBitmap.Height * Relation;
                            g.DrawImage(
                                    BiggerBitmap,
                                    new RectangleF((ThumbWidth - newWidth) / 2, (ThumbHeight - newHeight) / 2, newWidth, newHeight),
                                    new Rectangle(0, 0, BiggerBitmap.Width, BiggerBitmap.Height),
                                    GraphicsUnit.Pixel);
                        }
                        return _bmp;
                    }
                }
            }
            else
            {
                if (_imgs[0].IsPDF)
                {
                    return ImgResources.PDFLogo;
                }
                else if (_imgs[0].IsVideo)
                {
                    return ImgResources.VideoLogo;
                }
                else if (_imgs[0].IsSR)
                {
                    return ImgResources.SRLogo;
                }
                else if (_imgs[0].IsGSPS)
                {
                    return ImgResources.GSPSLogo;
                }
                else return ImgResources.no_image_small;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        ///     Set collection of images (if sequence). Only used for sequence loading phase 1.</summary>
        /// <param name="imgs"></param>
        public void SetImagesCollection(List<ImageFile> imgs)
        {
            if (_imgs != null)
            {
                _imgs.Clear();
            }
            _imgs = imgs;
            _curFileIdx = 0;
            _curFrameIdx = 0;
            _totalFramesIdx = 0;
            int _framesNumber = 1;
            for (int i = imgs.Count - 1; i >= 0; i--)
            {
                if (imgs[i].NumberOfFrames > _framesNumber)
                {
                    _framesNumber = imgs[i].NumberOfFrames;
                }
            }
        }

        /// <summary>
        ///     Add next part of the sequence to the main collection. Only used for sequence loading phase 2.</summary>
        /// <param name="imgs"></param>
        public void AddImageToSequenceCollection(List<ImageFile> imgs)
        {
            if (_imgs != null && _imgs.Count > 0 && imgs != null && imgs.Count > 0)
            {
                string oldCurFileName = "";
                //as we may need to remap the current position we need to remember the path of the current image
                if (_imgs[0].FilePath != imgs[0].FilePath)
                {
                    oldCurFileName = _imgs[_curFileIdx].FilePath;
                }

                _imgs = imgs;

                if (_DICOMOnePartAnnotations != null)
                {
                    foreach (DICOMOnePartAnnotations item in _DICOMOnePartAnnotations)
                    {
                        item.SetFilesCount(_imgs.Count);
                    }
                }

                //if we have something to remap, do this.
                if (oldCurFileName != "")
                {
                    _curFileIdx = 0;
                    _curFrameIdx = 0;
                    _framesCount = _imgs[0].NumberOfFrames;
                    _totalFramesIdx = 0;
                    int oldCurFileIdx = _imgs.FindIndex(img => img.FilePath == oldCurFileName);

                    //Stop when we get the right path (stay on the first file if it is not in the collection)
                    while (_curFileIdx < oldCurFileIdx)
                    {
                        _totalFramesIdx += _framesCount;
                        _curFileIdx++;
                        _framesCount = _imgs[_curFileIdx].NumberOfFrames;
                    }
                }

            }
        }

        /// <summary>
        ///     Set current file from collection.</summary>
        public bool SetCurrentImage()
        {
            if (_imgs != null && _imgs.Count > 0)
            {
                _framesCount = _imgs[_curFileIdx].NumberOfFrames;
                _curFrameIdx = 0;
                if (_CurrentUserTool != null && _CurrentUserTool.GetMyType() == UserTools.Cine)
                {
                    (_CurrentUserTool as CineUserTool).CurrentCineParameters.CurrentCineAction = CineAction.Next;
                }
                return true;
            }
            else
                return false;
        }

        #region Image Managemenet

        /// <summary>
        ///     Use this method to initialize current image.</summary>
        public void InitImage()
        {
            if (_ImageFromFile != null) _ImageFromFile.InitImage();
            if (_imgs != null) _imgs.Clear();
        }

        /// <summary>
        ///     Save current frame of the image as a png image.</summary>
        /// <param name="FileName">
        ///     Path to the file we will save image.</param>
        public void SaveSnapShot(string FileName)
        {
            Bitmap bmp = _ImageFromFile.GetFrameBitmap(_curFrameIdx);
            bmp.Save(FileName, ImageFormat.Png);
        }

        /// <summary>
        ///     Saves current image without annotations as a file on the specified location</summary>
        /// <param name="FileName">
        ///     </param>
        public void SaveCurrentImageAsFile(string FileName, string Ext)
        {
            Bitmap bmp = new Bitmap(_boxWidth * _columns, _boxHeight * _rows);
            bool bShowText = _ShowTexts;
            _ShowTexts = false;
            DrawImageAndAnnotations(_curFrameIdx, false, true, ref bmp);
            _ShowTexts = bShowText;
            switch (Ext)
            {
                case "jpg":
                    bmp.Save(FileName, ImageFormat.Jpeg);
                    break;
                case "png":
                    bmp.Save(FileName, ImageFormat.Png);
                    break;
                case "bmp":
                    bmp.Save(FileName, ImageFormat.Bmp);
                    break;
                default:
                    break;
            }
            bmp.Dispose();
        }

        /// <summary>
        ///     Loads a file with specified parameters. Use this method first to load a file.</summary>
        /// <param name="imgInfo">
        ///     Image file information: type, representative frame etc.
        ///     </param>
        ///  <param name="FrameNo">
        ///     Frame number that would be shown.</param>
        /// <param name="BoxWidht">
        ///     Width of the box where would be shown</param>
        /// <param name="BoxHeight">
        ///     Height of the box where would be shown</param>
        /// <param name="Thumbnail">
        ///     True if the bitmap that would be drawn as small Thumbnail. False if bitmap would be drawn to the diagnostic viewer.</param>
        /// <param name="dpm">
        ///     DICOM attributes for module.</param>
        /// <param name="BitmapToDraw">
        ///     </param>
        public void LoadDICOMFile(ImageFile imgInfo, int FrameNo, int BoxWidht, int BoxHeight, bool Thumbnail, DICOMPresentationModule dpm, ref Bitmap BitmapToDraw)
        {
            try
            {
                CleanMemory();

                if (imgInfo.IsJPEG)
                {
                    _ImageFromFile = new JPEGImage();
                }
                else
                {
                    if (imgInfo.IsECG)
                    {    
                        _ImageFromFile = _ECGImageFromFile;
                    }
                    else
                    {
                        _ImageFromFile = new DCXImage();
                        (ImageFromFile as DCXImage).IsBlackWhite = imgInfo.BlackAndWhite;
                    }
                }

                try
                {
                    _ImageFromFile.LoadFile(imgInfo.FilePath, imgInfo.SOPInstanceUID, dpm == null ? null : new List<DICOMPresentationModule>() { dpm });
                }
                catch (Exception)
                {
                    _ImageFromFile = new DCXImage();
                }

                //if shown size is changed - do the following
                if (BoxWidht != -1 && BoxHeight != -1)
                {
                    _boxWidth = BoxWidht / _columns;
                    _boxHeight = BoxHeight / _rows;
                    if (_ECGImageFromFile != null)
                    {
                        _ECGImageFromFile.Width = _boxWidth;
                        _ECGImageFromFile.Height = _boxHeight;
                    }
                }

                ScaleToFit(Thumbnail);

                if (!_hasImage)
                {
                    //if it is thumbnail - draw logo or no image
                    if (Thumbnail)
                    {
                        if (imgInfo.IsPDF)
                        {
                            BitmapToDraw = ImgResources.PDFLogo;
                        }
                        else if (imgInfo.IsVideo)
                        {
                            BitmapToDraw = ImgResources.VideoLogo;
                        }
                        else if (imgInfo.IsSR)
                        {
                            BitmapToDraw = ImgResources.SRLogo;
                        }
                        else if (imgInfo.IsECG)
                        {
                            BitmapToDraw = ImgResources.ECGLogo;
                        }
                        else if (imgInfo.IsGSPS)
                        {
                            BitmapToDraw = ImgResources.GSPSLogo;
                            return;
                        }
                        else
                            BitmapToDraw = ImgResources.no_image_small;
                    }
                    else//it is not thumbnail, big image - draw no image or PDF_Large
                    {
                        if (_imgs != null && _imgs.Count > 0 && _imgs[0].IsPDF)
                            BitmapToDraw = ImgResources.PDFLarge;
                        else
                            BitmapToDraw = ImgResources.no_image;
                    }
                }

                //draw and return only if we need a thumbnail and file is loaded successfull
                if (Thumbnail)
                {
                    if (_imgs != null)
                    {
                        if (_imgs.Count > 0 && _imgs[0].IsECG)
                        {
                            BitmapToDraw = ImgResources.ECGLogo;
                        }
                        else if (_imgs.Count > 0 && _imgs[0].IsGSPS)
                        {
                            BitmapToDraw = ImgResources.GSPSLogo;
                        }
                        else
                        {
                            DrawImageAndAnnotations(_curFrameIdx, false, true, ref BitmapToDraw);
                        }
                    }
                    else
                    {
                        DrawImageAndAnnotations(_curFrameIdx, false, true, ref BitmapToDraw);
                    }
                    CleanMemory();
                }
            }
            catch (Exception)
            {
                _hasImage = false;
                if (Thumbnail)
                {
                    if (imgInfo.IsPDF)
                    {
                        BitmapToDraw = ImgResources.PDFLogo;
                    }
                    else if (imgInfo.IsVideo)
                    {
                        BitmapToDraw = ImgResources.VideoLogo;
                    }
                    else if (imgInfo.IsSR)
                    {
                        BitmapToDraw = ImgResources.SRLogo;
                    }
                    else
                        BitmapToDraw = ImgResources.no_image_small;
                }
                else
                {
                    if (_imgs != null && _imgs.Count > 0 && _imgs[0].IsPDF)
                        BitmapToDraw = ImgResources.PDFLarge;
                    else
                        BitmapToDraw = ImgResources.no_image;
                }
            }
        }

        /// <summary>
        ///     Use this method after loading a file - it will define initial display parameters with scalling.</summary>
        /// <param name="BoxWidht">
        ///     Width of the box where would be shown</param>
        /// <param name="BoxHeight">
        ///     Height of the box where would be shown</param>
        /// <param name="SetWindow">
        ///     True if Window need to be set. False if run in ForceNoPresentation mode</param>
        /// <param name="Thumbnail">
        ///     True if the bitmap that would be drawn as small Thumbnail. False if bitmap would be drawn to the diagnostic viewer.</param>
        /// <param name="dpm">
        ///     DICOM attributes for module.</param>
        /// <param name="BitmapToDraw">
        ///     </param>
        public void ViewCurrentFile(int BoxWidht, int BoxHeight, bool SetWindow, bool Thumbnail, DICOMPresentationModule dpm, ref Bitmap BitmapToDraw, UpdateImageByConfig _UpdateImageByConfig = null)
        {
            if (_imgs.Count > 0)
            {
                LoadDICOMFile(_imgs[_curFileIdx], _curFrameIdx, BoxWidht, BoxHeight, Thumbnail, dpm, ref BitmapToDraw);
                if (!Thumbnail)
                {
                    if (SetWindow)
                    {
                        this.SetWindow();
                    }
                    else
                    {
                        LoadInitialContrast();
                    }

                    _TotalFramesCount = 0;
                    for (int i = _imgs.Count - 1; i >= 0; i--)
                    {
                        _TotalFramesCount += _imgs[i].NumberOfFrames;
                    }

                    if (_DICOMAnnotations != null)
                    {
                        _DICOMAnnotations.LoadAnnotations(_imgs[_curFileIdx]);
                        BuildDICOMOnePartAnnotations();
                    }

                    if (_UpdateImageByConfig != null)
                        _UpdateImageByConfig();
                    DrawImageAndAnnotations(_curFrameIdx, true, true, ref BitmapToDraw);
                }
            }
        }

        /// <summary>
        ///     Show frame that was set (may be changed with the help of GoTo... or NextFrame/PreviuosFrame methods).</summary>
        /// <param name="BoxWidht">
        ///     Width of the box where would be shown</param>
        /// <param name="BoxHeight">
        ///     Height of the box where would be shown</param>
        /// <param name="FromResize">
        ///     A boolean variable used only in ResizeHandler method. Just pass true in any other case.
        /// Can be used for performance, when we put it to false - no rescalling would be done</param>
        /// <param name="NeedToDraw">
        ///     Set to true if you need to draw (for example to call NextFrame or PreviuosFrame method after that),
        /// Set to false, if you are going to add something to the image and after that will draw it.</param>
        /// <param name="BitmapToDraw">
        ///     </param>
        public void ShowCurrentFrame(int BoxWidht, int BoxHeight, bool FromResize, bool NeedToDraw, ref Bitmap BitmapToDraw)
        {
            if (BoxWidht != -1 && BoxHeight != -1)
            {
                _boxWidth = BoxWidht / _columns;
                _boxHeight = BoxHeight / _rows;
                if (_ECGImageFromFile != null)
                {
                    _ECGImageFromFile.Width = _boxWidth;
                    _ECGImageFromFile.Height = _boxHeight;
                }
            }
            if (BoxWidht > 0 && BoxHeight > 0)
            {
                if (FromResize && !_CurrentDisplayParameters.OneToOne)
                {
                    ScaleToFit(false);
                }

                if (!_hasImage)
                {
                    if (_imgs != null && _imgs.Count > 0 && _imgs[0].IsPDF)
                        BitmapToDraw = ImgResources.PDFLarge;
                    else
                        BitmapToDraw = ImgResources.no_image;
                }
            }

            if (_hasImage)
            {
                if (!_LUTSelected) SetWindow();
                int shift = 0;
                if (_DICOMAnnotations != null)
                {
                    foreach (DICOMOnePartAnnotations dopa in _DICOMOnePartAnnotations)
                    {
                        dopa.SetCurrentImage(_totalFramesIdx + shift, 1, IsSequenceLoads);
                        shift++;
                    }
                    _DICOMAnnotations.UpdateManipulatorValues();
                }
                if (NeedToDraw)
                {
                    DrawImageAndAnnotations(_curFrameIdx, false, FromResize, ref BitmapToDraw);
                }
            }
        }

        /// <summary>
        ///     Go to previous frame. Maypaint another frames.</summary>
        /// <param name="BoxWidht">
        ///     Width of the box where would be shown</param>
        /// <param name="BoxHeight">
        ///     Height of the box where would be shown</param>
        /// <param name="NeedTodraw">
        ///     Set this argument to true if you need to draw after passing image to the next one. Set
        /// this argument to false is you need to manipulate BitmapToDraw somehow after that.</param>
        /// <param name="BitmapToDraw">
        ///     </param>
        public bool PreviuosFrame(int BoxWidht, int BoxHeight, bool NeedTodraw, ref Bitmap BitmapToDraw)
        {
            if (_imgs != null)
            {
                if (_curFrameIdx > 0)
                {
                    if (_hasImage)
                    {
                        _curFrameIdx--;
                        _totalFramesIdx--;
                        ShowCurrentFrame(BoxWidht, BoxHeight, true, NeedTodraw, ref BitmapToDraw);
                    }
                }
                else
                {
                    if (_curFileIdx > 0)
                    {
                        _curFileIdx--;
                        _totalFramesIdx -= Math.Max(1, _imgs[_curFileIdx].NumberOfFrames);
                        return false;
                    }
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        ///     Go to next frame. Maypaint another frames.</summary>
        /// <param name="BoxWidht">
        ///     Width of the box where would be shown</param>
        /// <param name="BoxHeight">
        ///     Height of the box where would be shown</param>
        /// <param name="NeedTodraw">
        ///     Set this argument to true if you need to draw after passing image to the next one. Set
        /// this argument to false is you need to manipulate BitmapToDraw somehow after that.</param>
        /// <param name="BitmapToDraw">
        ///     </param>
        public bool NextFrame(int BoxWidht, int BoxHeight, bool NeedTodraw, ref Bitmap BitmapToDraw)
        {
            if (_imgs != null)
            {
                if (_curFrameIdx < _framesCount - 1)
                {
                    if (_hasImage)
                    {
                        _curFrameIdx++;
                        _totalFramesIdx++;
                        ShowCurrentFrame(BoxWidht, BoxHeight, true, NeedTodraw, ref BitmapToDraw);
                    }
                }
                else
                {
                    if (_curFileIdx < _imgs.Count - 1)
                    {
                        _curFileIdx++;
                        _totalFramesIdx++;
                        return false;
                    }
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        ///     Go to the first frame of the file or sequence.</summary>
        public void GoToStart()
        {
            _totalFramesIdx -= _curFrameIdx;
            _curFrameIdx = 0;
        }

        /// <summary>
        ///     Go to the last frame of the file or sequence.</summary>
        public void GoToEnd()
        {
            _totalFramesIdx += FramesCount - _curFrameIdx - 1;
            _curFrameIdx = FramesCount - 1;
        }

        /// <summary>
        ///     Go to the frame that you need.This method doesn't not re-paint the image. After
        /// specifying the frame you need to call  ShowCurrentFrame</summary>
        /// <param name="FrameNo">
        ///     Frame number you need</param>
        public void GoToFrame(int FrameNo)
        {
            _totalFramesIdx += FrameNo - _curFrameIdx;
            _curFrameIdx = FrameNo;
        }

        /// <summary>
        ///     Uses DICOM sdk to read ImageOrientationPatient value, if it wasn't read before.</summary>
        /// <param name="dicomObject">
        ///     Dicom object returned by DICOM SDK</param>
        public void LoadAdditionalInfoFromFile(DCXOBJ dicomObject)
        {
            if (_imgs != null && _imgs.Count > 0)
            {
                if (_imgs[_curFileIdx].ImgOrientXLeft == "")
                {
                    try
                    {
                        DCXELM elm = dicomObject.getElementByTag((int)DICOM_TAGS_ENUM.ImageOrientationPatient);
                        if (elm != null && elm.Value != null) _imgs[_curFileIdx].ParseImageOrientation(elm.Value.ToString());
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        //element doesn't exist
                    }
                }
            }
        }
        #endregion

        #region Base Mouse Handling
        /// <summary>
        ///     Returns information about is image almost looking to the borders (Top, left, right, bottom).</summary>
        public bool ImageNotFit()
        {
            if (_hasImage)
            {
                if (ScaledBitmap.Width > _boxWidth || ScaledBitmap.Height > _boxHeight)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        ///     This method handles all mouse Move events. It does all proper calls, action are defined only by
        /// the tool that is being used at this moment defined by CurrentUserTool. For example with Contrast tool method
        /// changes window high and width parameters.</summary>
        /// <param name="MouseX">
        ///     Mouse X position</param>
        /// <param name="MouseY">
        ///     Mouse Y position</param>
        /// <param name="BitmapToDraw">
        ///     </param>
        public bool MouseMoveHandler(int MouseX, int MouseY, ref Bitmap BitmapToDraw)
        {
            if (_CurrentUserTool != null)
            {
                if (_CurrentUserTool.MouseMove(MouseX, MouseY, ref BitmapToDraw))
                {
                    if (_CurrentUserTool is ContrastUserTool)
                    {
                        SetWindow();
                    }

                    if (!(_CurrentUserTool is ScrollUserTool))
                    {
                        DrawImageAndAnnotations(_curFrameIdx, false, _CurrentUserTool is ContrastUserTool || _CurrentUserTool is PanUserTool, ref BitmapToDraw);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        ///     Fit image to the screen.</summary>
        /// <param name="BitmapToDraw">
        ///     </param>
        public void FitToScreen(ref Bitmap BitmapToDraw)
        {
            if (_hasImage)
            {
                _CurrentDisplayParameters.ShiftX = 0;
                _CurrentDisplayParameters.ShiftY = 0;
                _CurrentDisplayParameters.Zoom = 1;
                _CurrentDisplayParameters.FittedToScreen = true;
                _CurrentDisplayParameters.OneToOne = false;
                ScaleToFit(false);
                if (!_hasImage)
                {
                    if (_imgs != null && _imgs.Count > 0 && _imgs[0].IsPDF)
                        BitmapToDraw = ImgResources.PDFLarge;
                    else
                        BitmapToDraw = ImgResources.no_image;
                }
                _CurrScaledWidth = 0;
                _CurrScaledHeight = 0;

                DrawImageAndAnnotations(_curFrameIdx, false, false, ref BitmapToDraw);
            }
        }

        /// <summary>
        ///     Fit image to the 1 to 1 pixel access, no other actions are required (white puxels == white puxels on the screen).</summary>
        public void OneToOne(ref Bitmap BitmapToDraw)
        {
            if (_hasImage)
            {
                _CurrentDisplayParameters.ShiftX = 0;
                _CurrentDisplayParameters.ShiftY = 0;
                float _UsualRelation = CalculateRelation();
                _CurrentDisplayParameters.Zoom = 1;
                _CurrentDisplayParameters.FittedToScreen = false;
                _CurrentDisplayParameters.OneToOne = true;
                _CurrentRelation = 1;
                SetScaledSize(_ImageFromFile.Width, _ImageFromFile.Height);
                DrawImageAndAnnotations(_curFrameIdx, false, true, ref BitmapToDraw);
                ResetVariousSizeValues();
            }
        }

        /// <summary>
        ///     Reset scaled size of the bitmap.</summary>
        /// <param name="ResetScaled">
        ///     </param>
        private void ResetVariousSizeValues(bool ResetScaled = true)
        {
            if (ResetScaled)
            {
                _CurrScaledWidth = ScaledBitmap.Width;
                _CurrScaledHeight = ScaledBitmap.Height;
                _LastScaledWidth = ScaledBitmap.Width;
            }
            _StartPoint.X = (_boxWidth - CurrentScaledWidth) / 2 + _CurrentDisplayParameters.ShiftX;
            _StartPoint.Y = (_boxHeight - CurrentScaledHeight) / 2 + _CurrentDisplayParameters.ShiftY;
            _CenterPoint.X = CurrentScaledWidth / 2 + _CurrentDisplayParameters.ShiftX;
            _CenterPoint.Y = CurrentScaledHeight / 2 + _CurrentDisplayParameters.ShiftY;
        }

        /// <summary>
        ///     Set Contrast tool to the image. After that you can change contrast with dragging a mouse on the picturebox with picture.</summary>
        public void StartContrast()
        {
            _CurrentUserTool = new ContrastUserTool(this);
        }

        /// <summary>
        ///     Reset current user tool if it is the tool we want to reset. If it is not the same tool - do nothing.</summary>
        /// <param name="toReset">
        ///     Usertool type to reset.</param>
        public bool ResetCurrentUserTool(UserTools toReset)
        {
            if (_CurrentUserTool != null)
            {
                if (_CurrentUserTool.GetMyType() == toReset)
                {
                    _CurrentUserTool = null;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        ///     Set Zooming tool to the image. After that you can zoom image in and out by dragging a mouse       on the picturebox with picture.</summary>
        public void StartZoom()
        {
            _CurrentUserTool = new ZoomUserTool(this);
        }

        /// <summary>
        ///     Set Panning tool to the image. After that you can scroll image by dragging a mouse       on the picturebox with picture.</summary>
        public void StartPan()
        {
            _CurrentUserTool = new PanUserTool(this);
        }

        /// <summary>
        ///     Set Cine tool to the image. After that you can loop presentation of the current image (frames or through images).</summary>
        public void StartCine()
        {
            _CurrentUserTool = new CineUserTool(this);
        }

        /// <summary>
        ///     Set Scroll tool to the image. After that you will be able to scroll through images of the collection (sequence).
        /// Has values only when manipulated by viewController.</summary>
        public void StartScroll()
        {
            _CurrentUserTool = new ScrollUserTool(this);
        }

        /// <summary>
        ///     Shift start point, accoding to new parameters of Shifts X and Y.</summary>
        /// <param name="ShiftX">
        ///     How many pixels to shift by X axis.</param>
        /// <param name="ShiftY">
        ///     How many pixels to shift by Y axis.</param>
        public void ShiftStartPoint(int ShiftX, int ShiftY)
        {
            _StartPoint.X += ShiftX;
            _StartPoint.Y += ShiftY;
            _CenterPoint.X += ShiftX;
            _CenterPoint.Y += ShiftY;
        }

        /// <summary>
        ///     Zoom image, forward or backward.</summary>
        /// <param name="Percents">
        ///     </param>
        /// <param name="BitmapToDraw">
        ///     </param>
        public void Zoom(int Percents, ref Bitmap BitmapToDraw)
        {
            if (_hasImage)
            {
                _CurrentDisplayParameters.FittedToScreen = false;
                _CurrentDisplayParameters.OneToOne = false;
                float newZoom;
                int newShiftX = 0;
                int newShiftY = 0;
                if (Math.Abs(Percents) < 100)
                {

                    newZoom = (100 + Percents) * _CurrentDisplayParameters.Zoom / 100;
                    newShiftX = (int)((100 + Percents) * (float)_CurrentDisplayParameters.ShiftX / 100);
                    newShiftY = (int)((100 + Percents) * (float)_CurrentDisplayParameters.ShiftY / 100);
                }
                else //hotkeys
                {
                    if (Percents == 100)//100% - increase twise
                    {
                        newZoom = _CurrentDisplayParameters.Zoom * 2;
                        newShiftX = (int)(_CurrentDisplayParameters.ShiftX * 2f);
                        newShiftY = (int)(_CurrentDisplayParameters.ShiftY * 2f);
                    }
                    else //-100% decrease in 2 times
                    {
                        newZoom = _CurrentDisplayParameters.Zoom / 2;
                        newShiftX = (int)((float)_CurrentDisplayParameters.ShiftX / 2f);
                        newShiftY = (int)((float)_CurrentDisplayParameters.ShiftY / 2f);
                    }

                }
                //do not allow too high or too small resolutions
                int newScaledWidth = (int)(_ImageFromFile.Width * _CurrentRelation * newZoom);
                int newScaledHeight = (int)(_ImageFromFile.Height * _CurrentRelation * newZoom);
                if (newScaledWidth < 100 || newScaledHeight < 100 || newScaledWidth > 6000 || newScaledHeight > 6000)
                {
                    return;
                }

                try
                {
                    { //reset bitmap and all related values
                        SetScaledSize(newScaledWidth, newScaledHeight);
                        _CurrentDisplayParameters.ShiftX = newShiftX;
                        _CurrentDisplayParameters.ShiftY = newShiftY;
                        _CurrentDisplayParameters.Zoom = newZoom;
                        DrawImageAndAnnotations(_curFrameIdx, false, false, ref BitmapToDraw);
                        ResetVariousSizeValues();
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        ///     Flip image horizontally.</summary>
        /// <param name="BitmapToDraw">
        ///     </param>
        public void FlipHorizontally(ref Bitmap BitmapToDraw)
        {
            CurrentDisplayParameters.FlipHorizontally = !CurrentDisplayParameters.FlipHorizontally;
            DrawImageAndAnnotations(_curFrameIdx, false, true, ref BitmapToDraw);
        }

        /// <summary>
        ///     Flip image vertically.</summary>
        /// <param name="BitmapToDraw">
        ///     </param>
        public void FlipVertically(ref Bitmap BitmapToDraw)
        {
            CurrentDisplayParameters.FlipVertically = !CurrentDisplayParameters.FlipVertically;
            DrawImageAndAnnotations(_curFrameIdx, false, true, ref BitmapToDraw);
        }

        /// <summary>
        ///     Rotate image by 90 degrees.</summary>
        /// <param name="BitmapToDraw">
        ///     </param>
        public void Rotate90(ref Bitmap BitmapToDraw)
        {
            CurrentDisplayParameters.Rotate = CurrentDisplayParameters.Rotate + 90;
            if (CurrentDisplayParameters.Rotate >= 360)
            {
                CurrentDisplayParameters.Rotate = CurrentDisplayParameters.Rotate - 360;
            }
            SetScaledSize(-1, -1, true);
            DrawImageAndAnnotations(_curFrameIdx, false, true, ref BitmapToDraw);
            ResetVariousSizeValues();
        }

        /// <summary>
        ///     Rotate image by 90 degrees in the opposite direction.</summary>
        /// <param name="BitmapToDraw">
        ///     </param>
        public void RotateMinus90(ref Bitmap BitmapToDraw)
        {
            CurrentDisplayParameters.Rotate = CurrentDisplayParameters.Rotate + 270;
            if (CurrentDisplayParameters.Rotate >= 360)
            {
                CurrentDisplayParameters.Rotate = CurrentDisplayParameters.Rotate - 360;
            }
            SetScaledSize(-1, -1, false, true);
            DrawImageAndAnnotations(_curFrameIdx, false, true, ref BitmapToDraw);
            ResetVariousSizeValues();
        }

        /// <summary>
        ///     Reset display parameters with respect to initial window settings.</summary>
        /// <param name="BitmapToDraw">
        ///     </param>
        public void ResetDisplayParemeters(ref Bitmap BitmapToDraw)
        {
            double _init_wc = CurrentDisplayParameters.InitialWindowCenter;
            double _init_ww = CurrentDisplayParameters.InitialWindowWidth;
            _CurrentDisplayParameters = new DisplayParameters();
            CurrentDisplayParameters.InitialWindowCenter = _init_wc;
            CurrentDisplayParameters.InitialWindowWidth = _init_ww;
            CurrentDisplayParameters.WindowCenter = _init_wc;
            CurrentDisplayParameters.WindowWidth = _init_ww;
            if (_ImageFromFile.IsLUT)
            {
                SelectLUT(0);
            }
            ShowCurrentFrame(_boxWidth, _boxHeight, true, true, ref BitmapToDraw);
        }

        /// <summary>
        ///     Set Presentation parameters to the image (when you need to apply new parameters not recalculating scalled image).</summary>
        public void SetWindow()
        {
            _ImageFromFile.SetWindow(CurrentDisplayParameters.WindowCenter, CurrentDisplayParameters.WindowWidth);
            _LUTSelected = false;
        }

        /// <summary>
        ///     Selects LUT, that has been previously extracted by library methods and not shown in GUI before</summary>
        /// <param name="LUTIndex">
        ///     Index of the LUT</param>
        public void SelectLUT(int LUTIndex)
        {
            _ImageFromFile.SelectLUT(LUTIndex);
            _LUTSelected = true;            
        }

        public bool IsGSPSSelected()
        {
            if (_ImageFromFile != null) return _ImageFromFile.IsGSPSSelected();
            else return false;
        }

        public string GetGSPSFilePath()
        {
            if (_ImageFromFile != null) return _ImageFromFile.GetGSPSFilePath();
            else return CurrentImagePath;
        }
        #endregion
        #endregion

        #region Private and Public methods
        /// <summary>
        ///     Check if the shifting is available. Image Shift is unavailble if supposed image place on visible bitmap</summary>
        /// <param name="newShiftX">
        ///     Calculated shift by X axis</param>
        /// <param name="newShiftY">
        ///     Calculated shift by Y axis</param>
        public bool IsShiftAllowed(int newShiftX, int newShiftY)
        {
            Rectangle bitmapShift = new Rectangle();
            bitmapShift.X = (ScaledBitmap.Width - _boxWidth) / 2 - newShiftX;
            bitmapShift.Y = (ScaledBitmap.Height - _boxHeight) / 2 - newShiftY;
            bitmapShift.Width = _boxWidth;
            bitmapShift.Height = _boxHeight;

            Rectangle possibleShift = new Rectangle();
            possibleShift.X = _boxWidth / 10;
            possibleShift.Y = _boxHeight / 10;
            possibleShift.Width = ScaledBitmap.Width - _boxWidth / 5;
            possibleShift.Height = ScaledBitmap.Height - _boxHeight / 5;
            //if the image is outside - it is unavailable
            if (!possibleShift.IntersectsWith(bitmapShift))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        ///     Clean bitmap and DICOM object from memory - that may be allocated  for this operation. Just used as a workaround while we
        /// fix all memory leaks or DICOM library is being changed.</summary>
        private void CleanMemory()
        {
            if (_ImageFromFile != null) _ImageFromFile.CleanMemory();

            if (ScaledBitmap != null)
            {
                ScaledBitmap.Dispose();
                ScaledBitmap = null;
            }
        }

        /// <summary>
        ///     Calculate relation between box size and original image size. </summary>
        private float CalculateRelation()
        {
            if (!_ImageFromFile.IsImageLoaded())
            {
                return 1;
            }
            else
                return CalculateRelation(_boxWidth, _boxHeight, _ImageFromFile.Width, _ImageFromFile.Height);
        }

        /// <summary>
        ///     Calculate minimal relation between new and old sizes.</summary>
        /// <param name="NewWidth">
        ///     </param>
        /// <param name="NewHeight">
        ///     </param>
        /// <param name="OldWidth">
        ///     </param>
        /// <param name="OldHeight">
        ///     </param>
        private float CalculateRelation(float NewWidth, float NewHeight, float OldWidth, float OldHeight)
        {
            float widthRelation = 1;
            float heightRelation = 1;
            widthRelation = NewWidth / OldWidth;
            heightRelation = NewHeight / OldHeight;
            return Math.Min(widthRelation, heightRelation);
        }

        /// <summary>
        ///     Set new display scaled size, releavnt to the other params.</summary>
        /// <param name="scaledWidth">
        ///     </param>
        /// <param name="scaledHeight">
        ///     </param>
        private void SetScaledSize(int scaledWidth, int scaledHeight, bool Rotate90 = false, bool RotateMinus90 = false)
        {
            if (scaledWidth != -1 && scaledHeight != -1)
            {
                if (ScaledBitmap != null) ScaledBitmap.Dispose();
                //limit image size for memory problems
                if (scaledWidth * scaledHeight > 2560000)
                {
                    float relation = CalculateRelation(1600,
                                                         1600,
                                                         (float)scaledWidth,
                                                         (float)scaledHeight);

                    ScaledBitmap = new Bitmap((int)(scaledWidth * relation), (int)(scaledHeight * relation), imagePixelFormat);
                }
                else
                {
                    ScaledBitmap = new Bitmap(scaledWidth, scaledHeight, imagePixelFormat);
                }
            }

            //rotatte miniatures without re-drawing (on a copy: libgdiplus cannot rotate a bitmap that has been drawn on)
            if (Rotate90 || RotateMinus90) using (Bitmap drawn = ScaledBitmap) ScaledBitmap = (Bitmap)drawn.Clone();
            if (Rotate90) ScaledBitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
            if (RotateMinus90) ScaledBitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);

        }

        /// <summary>
        ///     Scale image and do all parameters definition.</summary>
        /// <param name="Thumbnail">
        ///     Indicates, if we are scalling for thumbnail or not</param>
        private void ScaleToFit(bool Thumbnail)
        {
            try
            {
                _CurrentRelation = CalculateRelation();
                if (!Thumbnail && !CurrentDisplayParameters.FittedToScreen)
                {
                    //do not stretch not more then 1 to 1
                    if (_CurrentRelation > 1)
                    {
                        _CurrentRelation = 1;
                    }
                    if (CurrentDisplayParameters.OneToOne)
                    {
                        if (_CurrentRelation != 1)
                        {
                            _CurrentRelation = 1;
                        }
                    }

                }
                SetScaledSize((int)(_ImageFromFile.Width * _CurrentRelation * _CurrentDisplayParameters.Zoom), (int)(_ImageFromFile.Height * _CurrentRelation * _CurrentDisplayParameters.Zoom));
                ResetVariousSizeValues();
                _hasImage = true;
            }
            catch (Exception)
            {
                _hasImage = false;
            }

        }

        /// <summary>
        ///     Draw Scaled Image on the ReturnBitmap and draw Annotations on it.</summary>
        /// <param name="FrameNo">
        ///     Frame index that we work with</param>
        /// <param name="ReturnNoImage">
        ///     Does method need to return no image if there is no picture.</param>
        /// <param name="ReloadScaledImage">
        ///     Do we need to reload scaledImage, NOTE evety time we set it to true we take time for calculations, so we count them only if it is necessary.
        /// For example, we don't need to set it to true in Zoom or Flips methods as they recalculate Scaled Image in any way.</param>
        /// <param name="BitmapToDraw">
        ///     </param>
        private void DrawImageAndAnnotations(int FrameNo, bool ReturnNoImage, bool ReloadScaledImage, ref Bitmap BitmapToDraw)
        {
            if (_hasImage && ScaledBitmap != null)
            {
                try
                {
                    if ((ScaledBitmap.Width != _CurrScaledWidth || ScaledBitmap.Height != _CurrScaledHeight) | ReloadScaledImage)
                    {
                        int curFileIdx = _curFileIdx;

                        using (Graphics g = Graphics.FromImage(BitmapToDraw))
                        {
                            for (int r = 0; r < _rows; r++)
                            {
                                for (int c = 0; c < _columns; c++)
                                {
                                    //because if ResetScaled is true, it resets scaled image and will be reset later
                                    if (_imgs == null || curFileIdx < _imgs.Count && (FrameNo < _imgs[curFileIdx].NumberOfFrames || _imgs[curFileIdx].NumberOfFrames == 0))
                                    {
                                        //Get the bitmap for the specified image this file
                                        Bitmap frame = GetFrameBitmapByIndex(curFileIdx, FrameNo);

                                        Bitmap BiggerBitmap;
                                        if (frame == null)
                                        {
                                            if (_imgs != null && _imgs.Count > 0 && _imgs[0].IsPDF)
                                                BiggerBitmap = ImgResources.PDFLarge;
                                            else
                                                BiggerBitmap = ImgResources.no_image;
                                            _hasImage = false;
                                        }
                                        else
                                        {
                                            BiggerBitmap = new Bitmap(frame.Width, frame.Height, imagePixelFormat);
                                            using (Graphics graphBuilder = Graphics.FromImage(BiggerBitmap))
                                            {
                                                graphBuilder.DrawImage(
                                                    frame,
                                                    new Rectangle(0, 0, frame.Width, frame.Height),
                                                    new Rectangle(0, 0, frame.Width, frame.Height),
                                                    GraphicsUnit.Pixel);
                                            }
                                            if (curFileIdx != _curFileIdx) frame.Dispose();

                                            //we also need to perfirm 90/180/270 Rotations and Flips after scaling or before both will be right.
                                            using (Bitmap drawn = BiggerBitmap) BiggerBitmap = (Bitmap)drawn.Clone(); //libgdiplus cannot rotate a bitmap that has been drawn on
                                            if (CurrentDisplayParameters.FlipHorizontally) BiggerBitmap.RotateFlip(RotateFlipType.RotateNoneFlipX);
                                            if (CurrentDisplayParameters.FlipVertically) BiggerBitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
                                            if (CurrentDisplayParameters.Rotate > 0)
                                            {
                                                switch (CurrentDisplayParameters.Rotate)
                                                {
                                                    case 90:
                                                        BiggerBitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                                                        break;
                                                    case 180:
                                                        BiggerBitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
                                                        break;
                                                    case 270:
                                                        BiggerBitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                                        break;
                                                }
                                            }
                                        }
                                        using (Graphics g2 = Graphics.FromImage(ScaledBitmap))
                                        {
                                            g2.DrawImage(BiggerBitmap,
                                                new Rectangle(0, 0, ScaledBitmap.Width, ScaledBitmap.Height),
                                                new Rectangle(0, 0, BiggerBitmap.Width, BiggerBitmap.Height),
                                                GraphicsUnit.Pixel);
                                        }
                                        BiggerBitmap.Dispose();
                                    }
                                    g.FillRectangle(_BlackBrush, c * _boxWidth, r * _boxHeight, _boxWidth, _boxHeight);
                                    if (_imgs == null || curFileIdx < _imgs.Count && (FrameNo < _imgs[curFileIdx].NumberOfFrames || _imgs[curFileIdx].NumberOfFrames == 0))
                                    {
                                        if (ImageNotFit())
                                        {
                                            Rectangle srcRectangle = new Rectangle();
                                            srcRectangle.X = (ScaledBitmap.Width - _boxWidth) / 2 - _CurrentDisplayParameters.ShiftX;
                                            srcRectangle.Y = (ScaledBitmap.Height - _boxHeight) / 2 - _CurrentDisplayParameters.ShiftY;
                                            srcRectangle.Width = _boxWidth;
                                            srcRectangle.Height = _boxHeight;
                                            g.DrawImage(ScaledBitmap, c * _boxWidth, r * _boxHeight, srcRectangle, GraphicsUnit.Pixel);
                                        }
                                        else
                                        {
                                            _CurrentDisplayParameters.ShiftX = 0;
                                            _CurrentDisplayParameters.ShiftY = 0;
                                            g.DrawImage(ScaledBitmap,
                                                c * _boxWidth + (_boxWidth - ScaledBitmap.Width) / 2,
                                                r * _boxHeight + (_boxHeight - ScaledBitmap.Height) / 2,
                                                new Rectangle(0, 0, ScaledBitmap.Width, ScaledBitmap.Height),
                                                GraphicsUnit.Pixel);
                                        }
                                    }

                                    //next image or the next cell in the grid
                                    if (_imgs != null && curFileIdx < _imgs.Count)
                                    {
                                        if (FrameNo + 1 < _imgs[curFileIdx].NumberOfFrames)
                                        {
                                            FrameNo++;
                                        }
                                        else
                                        {
                                            FrameNo = 0;
                                            curFileIdx++;
                                        }
                                    }
                                }
                            }

                            if (!_CurrentDisplayParameters.FittedToScreen)
                            {
                                //update start points as the actual scaled size may be changed
                                ResetVariousSizeValues(false);
                            }

                            //draw the borders between the parts of image (if exists)
                            if (_rows > 0 || _columns > 0)
                            {
                                for (int r = 1; r < _rows; r++)
                                {
                                    g.DrawLine(_linePen, 0, r * _boxHeight, BitmapToDraw.Width, r * _boxHeight);
                                }
                                for (int c = 1; c < _columns; c++)
                                {
                                    g.DrawLine(_linePen, c * _boxWidth, 0, c * _boxWidth, BitmapToDraw.Height);
                                }
                            }

                            if (!IsECG && _ShowTexts && _DICOMAnnotations != null && _curFileIdx < _imgs.Count)
                            {
                                _DICOMAnnotations.UpdateManipulatorValues();
                                _DICOMAnnotations.CalculateRectangles(_imgs[_curFileIdx].BlackAndWhite, g, BitmapToDraw.Width, BitmapToDraw.Height);
                                _DICOMAnnotations.DrawAnnotations(g);

                                int shift = 0;

                                foreach (DICOMOnePartAnnotations dopa in _DICOMOnePartAnnotations)
                                {
                                    dopa.SetCurrentImage(_totalFramesIdx + shift, 1, IsSequenceLoads);
                                    dopa.CalculateRectangles(_imgs[_curFileIdx].BlackAndWhite, g, BitmapToDraw.Width / _columns, BitmapToDraw.Height / _rows);
                                    dopa.DrawAnnotations(g);
                                    shift++;
                                    if (_totalFramesIdx + shift >= _TotalFramesCount)
                                    {
                                        break;
                                    }
                                }
                            }

                            //Display 'Images are for Information Only' string if needed
                            if (_ShowNonDiagWarning)
                            {
                                RectangleF rect = new Rectangle(0, 20, BitmapToDraw.Width, BitmapToDraw.Height);
                                StringFormat format = new StringFormat();
                                format.Alignment = StringAlignment.Center;
                                g.DrawString("Images are for Information Only", _font, _semiTransBrush, rect, format);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    BitmapToDraw = ImgResources.no_image;
                }
            }
            else
            {
                if (ReturnNoImage)
                {
                    if (_imgs != null && _imgs.Count > 0 && _imgs[0].IsPDF)
                        BitmapToDraw = ImgResources.PDFLarge;
                    else
                        BitmapToDraw = ImgResources.no_image;
                }
            }
        }

        /// <summary>
        ///     Used for initial contrast making, taking the window defined in the image.</summary>
        private void LoadInitialContrast()
        {
            if (_hasImage)
            {
                double _ww = 0;
                double _wc = 0;

                _ImageFromFile.GetWindow(out _wc, out _ww);
                if (_ImageFromFile.IsLUT) _LUTSelected = true;
                CurrentDisplayParameters.WindowCenter = _wc;
                CurrentDisplayParameters.WindowWidth = _ww;
                CurrentDisplayParameters.InitialWindowCenter = _wc;
                CurrentDisplayParameters.InitialWindowWidth = _ww;
            }
        }
        #endregion

        #region Additional Object Properties and Methods For Configurable Viewer

        /// <summary>
        ///     Sets property value in ImageFromFile</summary>
        /// <param name="PropertyName"></param>
        /// <param name="PropertyValue"></param>
        /// <returns></returns>
        public bool SetPropertyInImage(string PropertyName, string PropertyValue)
        {
            return _ImageFromFile.SetProperty(PropertyName, PropertyValue);
        }

        public string GetPropertyInImage(string PropertyName)
        {
            return _ImageFromFile.GetProperty(PropertyName);
        }

        public string[] GetLUTS()
        {
            return _ImageFromFile.GetLUTS();
        }
        #endregion
        
        #region Member of collection (multiple files)

        /// <summary>
        /// Returns if first file has error.
        /// </summary>
        /// <returns>False if first file has no error or there is no files at all</returns>
        public bool IsErrorInFile()
        {
            if (_imgs != null && _imgs.Count > 0) return _imgs[0].IsError;
            else return false;
        }
        #endregion
    }
}
