using System;
using System.Collections.Generic;
using DICOMIZERInterfaces;

namespace TWAINAcquisition
{
    /// <summary>
    /// Acquisition module. Images are taken from a TWAIN camera or scanner and stored in an output folder
    /// </summary>
    public class TWAINImagesAcquisition : IAcquisition
    {
        #region Local Variables

        private OnAcquisitionProcessStart _OnAcquisitionProcessStartHandler = null;
        private OnFileAcquisitionEnd _OnFileAcquisitionEndHandler = null;
        private OnFileAcquisitionError _OnFileAcquisitionErrorHandler = null;
        private OnFileAcquisitionStart _OnFileAcquisitionStartHandler = null;

        private string _ImagesPath;

        #endregion Local Variables

        #region IAcquisition Implementation

        #region Functions

        #region Properties

        public OnAcquisitionProcessStart OnAcquisitionProcessStartHandler
        {
            get
            {
                return _OnAcquisitionProcessStartHandler;
            }
            set
            {
                _OnAcquisitionProcessStartHandler = value;
            }
        }
        public OnAcquisitionProcessEnd OnAcquisitionProcessEndHandler
        {
            get;
            set;
        }
        public OnFileAcquisitionEnd OnFileAcquisitionEndHandler
        {
            get
            {
                return _OnFileAcquisitionEndHandler;
            }
            set
            {
                _OnFileAcquisitionEndHandler = value;
            }
        }
        public OnFileAcquisitionError OnFileAcquisitionErrorHandler
        {
            get
            {
                return _OnFileAcquisitionErrorHandler;
            }
            set
            {
                _OnFileAcquisitionErrorHandler = value;
            }
        }
        public OnFileAcquisitionStart OnFileAcquisitionStartHandler
        {
            get
            {
                return _OnFileAcquisitionStartHandler;
            }
            set
            {
                _OnFileAcquisitionStartHandler = value;
            }
        }

        #endregion Properties

        #region Constructors
        #endregion Constructors

        #region Output Methods
        #endregion Output Methods

        #region Private Methods
        #endregion Private Methods

        #region Public Methods
        #endregion Public Methods

        #endregion Functions

        #endregion IAcquisition Implementation

        /// <summary>
        /// that's the resolution, in pixels, in which we wanted the camera 
        /// to REALLY take image, regardless of the video resolution. Why? 
        /// because default camera resolution is very poor
        /// </summary>
        private int CameraResX = 640;
        /// <summary>
        /// that's the resolution, in pixels, in which we wanted the camera 
        /// to REALLY take image, regardless of the video resolution. Why? 
        /// because default camera resolution is very poor
        /// </summary>
        private int CameraResY = 480;
        private bool _IsCamera = false;

        /// <summary>
        /// holds the chosen source in the sources combobox
        /// </summary>
        private int _SourceIndex = 0;

        /// <summary>
        /// Holds a reference to the Dynamsoft TWAIN driver
        /// </summary>
        private Dynamsoft.DotNet.TWAIN.DynamicDotNetTwain dynamicDotNetTwain = null;

        /// <summary>
        /// Holds a reference to the video output
        /// </summary>
        private System.Windows.Forms.Control _VideoOutputControl;

        /// <summary>
        /// holds a counter for the taken images from camera. Used for building a proper file names for images taken from camera
        /// </summary>
        private int _TakenImagesCounter = 0;

        #region IAcquisition Implementation

        #region Properties

        public int CameraResolutionX
        {
            get { return CameraResX; }
        }
        public int CameraResolutionY
        {
            get { return CameraResY; }
        }
        public bool IsCamera
        {
            get
            {
                return _IsCamera;
            }
        }

        /// <summary>
        /// gets the name of the current source, camera or scanner
        /// </summary>
        public string SourceName
        {
            get
            {
                if (dynamicDotNetTwain != null && dynamicDotNetTwain.CurrentSourceName != null)
                    return dynamicDotNetTwain.CurrentSourceName;
                else
                    return "Unknown";
            }
        }
        /// <summary>
        /// gets the number of sources, Camera or Scanner
        /// </summary>
        public int SourcesCount
        {
            get { return dynamicDotNetTwain.SourceCount; }
        }
        public string OutputFolder
        {
            set { _ImagesPath = value; }
        }
        public object VideoStreamOutput 
        {
            set { _VideoOutputControl = value as System.Windows.Forms.Control; }
            
        }
        public object InputPatientInfo
        {
            set { }
        }
        public string InputFolder
        {
            set { }
        }
        public string PathToExternalExecutable
        {
            set { }
        }
        #endregion Properties

        #region Functions

        #region Constructors

        /// <summary>
        ///  a public default constructor
        /// </summary>
        public TWAINImagesAcquisition()
        {
            // construct (and run) the dynamsoft TWAIN driver
            CreateDynamicDotNetTwain();

        }

        #endregion Constructors

        #region Output Methods

        /// <summary>
        /// sets the current source of images (camera or scanner), given the index of the selected item from
        /// the list combobox. Besides the change in the control, it sets the current active data source
        /// in the TWAIN driver
        /// </summary>
        /// <param name="SourceIndex">the index of the selected item from the list combobox</param>
        /// <param name="ErrorMessage">returns an error message if video output can not be initialized</param>
        /// <returns>true for success and false otherwise</returns>
        public bool SetImageSource(int SourceIndex, out string ErrorMessage)
        {
            _SourceIndex = SourceIndex;

            return SetCurrentImageSource(out ErrorMessage);
        }

        public void ResizeVideoWindow(int left, int top, int width, int height)
        {
            dynamicDotNetTwain.ResizeVideoWindow(left, top, width, height);
        }

        /// <summary>
        /// removes current image from dotNetTWAIN buffers
        /// </summary>
        public void RemoveImage()
        {
            dynamicDotNetTwain.RemoveImage(dynamicDotNetTwain.CurrentImageIndexInBuffer);
        }
        /// <summary>
        /// removes all images from dotNetTWAIN buffers
        /// </summary>
        public void RemoveAllImages()
        {
            dynamicDotNetTwain.RemoveAllImages();
        }

        /// <summary>
        /// gets the string name of a specific TWAIN driver, when it's index is provided
        /// </summary>
        /// <param name="SourceIndex">the index, in the list of TWAIN drivers, of the driver</param>
        /// <returns>the name of the TWAIN driver</returns>
        public string GetSourceName(short SourceIndex)
        {
            return dynamicDotNetTwain.SourceNameItems(SourceIndex);
        }

        public void StartAcquisitionProcess()
        {
            // set the supported device types of the TWAIN driver
            dynamicDotNetTwain.SupportedDeviceType = Dynamsoft.DotNet.TWAIN.Enums.EnumSupportedDeviceType.SDT_ALL;

            // executes the handler for starting the acquisition process
            _OnAcquisitionProcessStartHandler?.Invoke(dynamicDotNetTwain.SourceCount > 0, "");
        }
        public void EndAcquisitionProcess()
        {
            // close the datasource
            try
            {
                dynamicDotNetTwain.CloseSource();
            }
            catch
            { }

            // executes the handler for ending the acquisition process
            OnAcquisitionProcessEndHandler?.Invoke(_TakenImagesCounter > 0);
        }
        public void AcquireFile()
        {
            // executes the handler for starting the acquisition process for a single file
            _OnFileAcquisitionStartHandler?.Invoke();

            // take image according to the current image source (Camera or Scanner)
            try
            {
                if (_IsCamera)
                {
                    TakeImageFromCamera();
                }
                else
                {
                    TakeImageFromScanner();
                }
            }
            catch (Exception err)
            {
                _OnFileAcquisitionErrorHandler?.Invoke(err.Message);
            }
        }
        #endregion Output Methods

        #region Private Methods

        /// <summary>
        /// constructs the main TWAIN driver object and links it's main event with an event handler
        /// </summary>
        private void CreateDynamicDotNetTwain()
        {
            dynamicDotNetTwain = new Dynamsoft.DotNet.TWAIN.DynamicDotNetTwain("YOUR_DYNAMSOFT_LICENSE_KEY");


            dynamicDotNetTwain.IfThrowException = false;
            dynamicDotNetTwain.LogLevel = 0;
            dynamicDotNetTwain.Name = "dynamicDotNetTwain";
            dynamicDotNetTwain.MaxImagesInBuffer = 10;
            dynamicDotNetTwain.IfShowUI = true;
            dynamicDotNetTwain.IfThrowException = true;
            dynamicDotNetTwain.OnPostTransfer += new Dynamsoft.DotNet.TWAIN.Delegate.OnPostTransferHandler(OnTakeImageEnded);
        }

        /// <summary>
        /// stores the resulting taken image in a File system
        /// </summary>
        private void OnTakeImageEnded()
        {
            _TakenImagesCounter++;

            // save the image
            string targetFileName = System.IO.Path.Combine(_ImagesPath, "IMAGE_" + _TakenImagesCounter.ToString() + ".jpg");
            try
            {
                dynamicDotNetTwain.SaveAsJPEG(targetFileName, dynamicDotNetTwain.CurrentImageIndexInBuffer);
                _OnFileAcquisitionEndHandler?.Invoke(targetFileName);
            }
            catch (Exception err)
            {
                _OnFileAcquisitionErrorHandler?.Invoke(err.Message);
            }
        }
        /// <summary>
        /// fires the acquire image on the camera TWAIN driver
        /// </summary>
        private void TakeImageFromCamera()
        {
            dynamicDotNetTwain.AcquireImage();
        }

        /// <summary>
        /// opens the scanner driver, fires the acquire image method and disables it after the image is taken.
        /// </summary>
        private void TakeImageFromScanner()
        {
            dynamicDotNetTwain.OpenSource();
            dynamicDotNetTwain.IfDisableSourceAfterAcquire = true;
            dynamicDotNetTwain.AcquireImage();
        }

        /// <summary>
        /// sets the current active image source (Camera or Scanner)
        /// </summary>
        /// <param name="ErrMess">a string to return error messages</param>
        /// <returns>true for success and false otherwise</returns>
        private bool SetCurrentImageSource(out string ErrMess)
        {
            ErrMess = "";
            bool FuncResult = true;

            try
            {
                if (dynamicDotNetTwain.CurrentSourceName != null)
                {
                    if (_IsCamera)
                    {
                        // hide the current visible video in the currently hidden control 
                        // only when the current source is a camera. Care must be taken because 
                        // SetVideoContainer is not allowed to set to null when the current 
                        // source is scanner
                        dynamicDotNetTwain.SetVideoContainer(null);
                    }
                }

                // set the index of the selected source
                dynamicDotNetTwain.SelectSourceByIndex(_SourceIndex);


                // only a camera provides a resolution list
                List<Dynamsoft.DotNet.TWAIN.WebCamera.CamResolution> CamResolutionList = null;
                try
                {
                    CamResolutionList = dynamicDotNetTwain.ResolutionForCamList;
                    _IsCamera = true;
                }
                catch (Exception)
                {
                    _IsCamera = false;
                }

                dynamicDotNetTwain.IfShowUI = _IsCamera;

                if (_IsCamera)
                {
                    // choose 640x480 for the captured image when the camera supports it
                    if (CamResolutionList.Contains(new Dynamsoft.DotNet.TWAIN.WebCamera.CamResolution(640, 480)))
                    {
                        CameraResX = 640;
                        CameraResY = 480;
                        dynamicDotNetTwain.ResolutionForCam = new Dynamsoft.DotNet.TWAIN.WebCamera.CamResolution(CameraResX, CameraResY);
                    }
                    else
                    {
                        CameraResX = dynamicDotNetTwain.ResolutionForCam.Width;
                        CameraResY = dynamicDotNetTwain.ResolutionForCam.Height;
                    }
                    if (_VideoOutputControl != null)
                    {
                        try
                        {
                            dynamicDotNetTwain.SetVideoContainer(_VideoOutputControl);
                        }
                        catch (Exception)
                        {
                            FuncResult = false;
                            ErrMess = "Video can not be displayed in real-time mode";
                        }
                    }
                    dynamicDotNetTwain.OpenSource();
                }
            }
            catch (Exception err)
            {
                FuncResult = false;
                ErrMess = err.Message;
            }

            return FuncResult;
        }
        #endregion Private Methods
        #region Public Methods
        #endregion Public Methods

        #endregion Functions

        #endregion IAcquisition Implementation
    }
}
