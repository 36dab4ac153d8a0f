/*
 * Runs an external capture program for one procedure and then gathers the files it leaves behind.
 * StartAcquisitionProcess fills a template with the procedure data and writes it as an exchange
 * file in the shared input folder. It then starts the program with that file's path as the only
 * argument and blocks until the program exits. EndAcquisitionProcess moves every file but the
 * exchange file from the shared folder into the output folder and tells the end handler whether
 * anything came back. The executable, input folder, patient info and output folder setters must
 * be called before starting. The camera, video and per-file members return fixed values or do nothing.
 */
using System.IO;

using DICOMIZERInterfaces;
using System.Diagnostics;

namespace DICOMCommon
{
    public class EXAPAcquisition : IAcquisition
    {
        string _pathToEXE;
        string _sharedFolder;
        ProcedureInfo _procInfo;
        string _ImagesPath;
        OnAcquisitionProcessEnd _OnAcquisitionProcessEndHandler;
        /// <summary>
        /// Name of the exchange file, set by BuildEXAPExchangeFile. LoadAcquiredImages uses it to
        /// delete that file from the shared folder.
        /// </summary>
        string outFile = "";
        string _PathToTemplate;

        public EXAPAcquisition(string PathToTemplate)
        {
            _PathToTemplate = PathToTemplate;
        }

        public string PathToExternalExecutable
        {
            set { _pathToEXE = value; }
        }

        public string InputFolder
        {
            set { _sharedFolder = value; }
        }

        public object InputPatientInfo
        {
            // A value that is not a ProcedureInfo is stored as null instead of throwing.
            set { _procInfo = value as ProcedureInfo; }
        }

        public string OutputFolder
        {
            set { _ImagesPath = value; }
        }

        public object VideoStreamOutput
        {
            set { }
        }

        public OnAcquisitionProcessEnd OnAcquisitionProcessEndHandler
        {
            get
            {
                return _OnAcquisitionProcessEndHandler;
            }
            set
            {
                _OnAcquisitionProcessEndHandler = value;
            }
        }

        public OnAcquisitionProcessStart OnAcquisitionProcessStartHandler
        {
            get;
            set;
        }

        public OnFileAcquisitionStart OnFileAcquisitionStartHandler
        {
            get;
            set;
        }

        public OnFileAcquisitionEnd OnFileAcquisitionEndHandler
        {
            get;
            set;
        }

        public OnFileAcquisitionError OnFileAcquisitionErrorHandler
        {
            get;
            set;
        }

        public bool IsCamera
        {
            get { return false; }
        }

        public int CameraResolutionX
        {
            get { return 0; }
        }

        public int CameraResolutionY
        {
            get { return 0; }
        }

        public string SourceName
        {
            get { return ""; }
        }

        public int SourcesCount
        {
            get { return 0; }
        }

        public void StartAcquisitionProcess()
        {
            // Synchronous: returns only after the external program has exited and the end handler
            // has been called.
            StartExternalProcess(BuildEXAPExchangeFile(_PathToTemplate));
        }

        public void EndAcquisitionProcess()
        {
            bool retValue = LoadAcquiredImages();

            if (_OnAcquisitionProcessEndHandler != null)
                _OnAcquisitionProcessEndHandler(retValue);
        }

        public void AcquireFile()
        {
        }

        public string GetSourceName(short SourceIndex)
        {
            return "";
        }

        public bool SetImageSource(int SourceIndex, out string ErrorMessage)
        {
            ErrorMessage = "";
            return true;
        }

        public void ResizeVideoWindow(int left, int top, int width, int height)
        {
        }

        public void RemoveImage()
        {
        }

        public void RemoveAllImages()
        {
        }

        public string BuildEXAPExchangeFile(string PathToTemplate)
        {
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(PathToTemplate);
            // The exchange file keeps the template's extension, so a template ending in .xml gives
            // PatientData.xml in the shared folder.
            outFile = "PatientData" + fileInfo.Extension;

            return TemplateBuilder.ReplaceParametersAndSave(PathToTemplate, _procInfo, _sharedFolder, outFile, false);
        }

        private void StartExternalProcess(string pathToXML)
        {
            Process proc = new Process();
            proc.StartInfo.FileName = _pathToEXE;
            proc.StartInfo.Arguments = "\"" + pathToXML + "\"";
            proc.Start();

            // Blocks the calling thread for as long as the capture program stays open; its files
            // are collected only after that.
            proc.WaitForExit();
            proc.Dispose();

            EndAcquisitionProcess();
        }

        public bool LoadAcquiredImages()
        {
            if (!Directory.Exists(_ImagesPath))
            {
                Directory.CreateDirectory(_ImagesPath);
            }

            string[] images = Directory.GetFiles(_sharedFolder, "*.*", SearchOption.AllDirectories);

            // A single file in the shared folder is taken to be the exchange file alone, meaning
            // nothing was captured. It is removed and false goes to the end handler.
            if (images.Length == 1)
            {
                File.Delete(Path.Combine(_sharedFolder, outFile));
                return false;
            }

            string finalName;

            foreach (string image in images)
            {
                if (new FileInfo(image).Name == outFile)
                    continue;
                // Files found in subfolders are flattened by name into the output folder.
                // File.Copy throws if a file of that name is already there.
                finalName = Path.Combine(_ImagesPath, new FileInfo(image).Name);
                File.Copy(image, finalName);
                File.Delete(image);
            }

            File.Delete(Path.Combine(_sharedFolder, outFile));
            return true;
        }
    }
}
