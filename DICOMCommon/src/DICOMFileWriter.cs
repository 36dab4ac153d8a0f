/*
 * Builds DICOM objects from patient, study and media inputs. Static helpers insert patient, study,
 * series and instance tags, copy tags from a template file, and embed PDFs, videos, single images,
 * multi-frame image sets and generated reports. WriteDICOMFiles stores the conversion format, the
 * Unicode flag and the JPEG quality in static fields, resets the frame-size tracking, then has the
 * procedure prepare a MediaStudy and write it. The insert helpers read those static fields instead
 * of taking parameters, so their behaviour follows the most recent WriteDICOMFiles call, and
 * conversions running at the same time would share them. Image helpers may write converted copies
 * of source images and delete them once the pixel data has been set.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using Microsoft.Reporting.WinForms;
using minoVel;

namespace DICOMCommon
{
    public class DICOMFileWriter
    {
        /// <summary>
        /// Host-supplied callbacks. _ShowMessage reports errors from the report builders, and
        /// CreateSRReport rethrows instead when it is unset.
        /// </summary>
        public static ShowMessage _ShowMessage = null;
        public static ObtainOverrideActionFromUser _ObtainOverrideActionFromUser = null;
        #region Constants
        /// <summary>
        /// SOP class given to the structured-report builder in CreateSRReport.
        /// </summary>
        private const string BASIC_TEXT_SR_SOP_CLASS_UID = "1.2.840.10008.5.1.4.1.1.88.11";
        #endregion
        #region Fields
        /// <summary>
        /// JPEG codec and quality parameters, rebuilt on each WriteDICOMFiles call and used by
        /// CheckFormatToTempFile whenever it re-encodes to JPEG.
        /// </summary>
        static ImageCodecInfo jpegEncoder;
        static System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;
        static EncoderParameters myEncoderParameters;
        static EncoderParameter myEncoderParameter;
        /// <summary>
        /// Copied from the conversion parameters in WriteDICOMFiles. It chooses between JPEG and
        /// BMP pixel data and decides whether text tags are written as Unicode.
        /// </summary>
        static ConversionFormat _ConversionFormat;
        static bool _UseUnicode;
        /// <summary>
        /// Size of the first frame in the current multi-frame set, where 0 means no frame has been
        /// seen yet. NormalizeFile compares every later frame against it.
        /// </summary>
        static int LastWidth = 0;
        static int LastHeight = 0;
        #endregion
        
        #region Methods
        /// <summary>
        /// The static settings are assigned before PrepareStudy runs, so any helper of this class
        /// used while the study is prepared or written sees this run's format, Unicode flag and
        /// quality.
        /// </summary>
        public static void WriteDICOMFiles(IProcedure procedure, ConversionParameters parameters, UpdateProgressBar pUpdateProgressBar)
        {
            #region Initialize variables
            _ConversionFormat = parameters.convFormat;
            _UseUnicode = parameters.useUnicode;
            #endregion

            #region Init JPEG encoder
            jpegEncoder = GetEncoder(ImageFormat.Jpeg);
            // Create an Encoder object for 'Quality' parameter.
            myEncoderParameters = new EncoderParameters(1);
            // Quality comes from parameters.compressionQuality and is cast to long because the
            // GDI+ Quality encoder parameter takes a 64-bit value.
            myEncoderParameter = new System.Drawing.Imaging.EncoderParameter(myEncoder, (long)parameters.compressionQuality);
            myEncoderParameters.Param[0] = myEncoderParameter;
            #endregion

            // Cleared so that the frame-size check in NormalizeFile starts afresh for this run.
            LastWidth = 0;
            LastHeight = 0;
            MediaStudy theStudy = procedure.PrepareStudy(parameters, pUpdateProgressBar);

            theStudy.WriteDICOMFiles();
        }

        /// <summary>
        /// Scans the installed codecs for one whose FormatID equals the format's GUID. It returns
        /// null when none matches, which leaves jpegEncoder null.
        /// </summary>
        private static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }
        #endregion

        #region Helper methods
        #region Insert DICOM Tags functions
        /// <summary>
        /// Patient ID and name follow the Unicode setting, while birth date and sex are always
        /// written without it.
        /// </summary>
        public static void InsertPatientsElements(DCXOBJ output, PatientInfo info)
        {
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.PatientID, _UseUnicode, info.Patient_ID);
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.PatientName, _UseUnicode, info.Patient_Name);
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.PatientBirthDate, false, info.PatientBirthDate);
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.PatientSex, false, info.PatientSex);
        }

        public static void InsertStudyElements(DCXOBJ output, ProcedureInfo info)
        {
            // The manufacturer and model tags are fixed strings, written into every study object.
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.ManufacturerModelName, false, "DALVONEX MODALIZERPLUS");
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.Manufacturer, false, "DALVONEX - Software Services");
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.Modality, false, info.Modality);
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.AccessionNumber, false, info.AccNo);
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.StudyDate, false, info.StudyDate);
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.StudyTime, false, info.StudyTime);
            // SpecificCharacterSet must describe how the Unicode-flagged text tags are encoded, so
            // it is chosen from the same _UseUnicode flag.
            if (_UseUnicode)
                DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.SpecificCharacterSet, false, "ISO_IR 192");//"ISO_IR 192" UTF-8
            else
                DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.SpecificCharacterSet, false, "ISO_IR 100");
            // An empty referring physician name leaves the tag out instead of writing an empty
            // value. A null name is not equal to "" and is still passed on.
            if(info.ReferringPhysiciansName!="")
                DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.ReferringPhysicianName, _UseUnicode, info.ReferringPhysiciansName);
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.StudyInstanceUID, false, info.StudyInstanceUID);
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.StudyID, false, info.StudyId);
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.StudyDescription, _UseUnicode, info.RequestedProcedureDescription);
            // Patient tags go into the same object, so one call fills in both study and patient
            // tags.
            InsertPatientsElements(output, info.PatientInfo);
        }

        public static void InsertSeriesElements(DCXOBJ output, MediaSeries ser)
        {
            //Series full information
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.SeriesInstanceUID, false, ser.SeriesInstanceUID);
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.SeriesNumber, false, ser.SeriesNumber);
        }

        /// <summary>
        /// Each call creates a new SOP Instance UID, so every instance gets its own. Creation date
        /// and time come from the local clock at the moment of the call, with the time in
        /// milliseconds: 14:03:07.250 becomes 140307.250.
        /// </summary>
        public static void InsertInstanceElements(DCXOBJ output, int instanceNum)
        {
            //Image full information
            IDCXUID uid_creator = new minoVel.DCXUIDClass();
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.SOPInstanceUID, false, uid_creator.CreateUID(UID_TYPE.UID_TYPE_INSTANCE));
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.InstanceNumber, false, instanceNum.ToString());
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.InstanceCreationDate, false, DateTime.Now.Date.ToString("yyyyMMdd"));
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.InstanceCreationTime, false, DateTime.Now.ToString("HHmmss.fff"));
            // PatientOrientation is inserted with an empty value instead of being left out.
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.PatientOrientation, false, "");
        }

        /// <summary>
        /// Copies every element of an existing DICOM file into output. For Modality,
        /// InstitutionName, BodyPartExamined and StudyDescription with a non-empty value, it also
        /// hands the value back through the matching ref parameter, and the other ref values stay
        /// as passed. A missing template file leaves output and all ref values unchanged.
        /// </summary>
        public static void InsertTemplate(DCXOBJ output, string TemplatePath, ref string Modality, ref string InstName, ref string BodyPart, ref string StudyDesc)
        {
            DCXOBJ templateDcm = new DCXOBJClass();
            if (File.Exists(TemplatePath))
            {
                templateDcm.openFile(TemplatePath);
                IDCXELMIterator it = templateDcm.iterator();
                while (it.AtEnd() == false)
                {
                    DCXELM elm = it.Get();
                    output.insertElement(elm);
                    if (elm.Value != null && elm.Value.ToString() != "")
                    {
                        switch ((DICOM_TAGS_ENUM)elm.Tag)
                        {
                            case (DICOM_TAGS_ENUM.Modality):
                                Modality = elm.Value.ToString(); break;
                            case (DICOM_TAGS_ENUM.InstitutionName):
                                InstName = elm.Value.ToString(); break;
                            case (DICOM_TAGS_ENUM.BodyPartExamined):
                                BodyPart = elm.Value.ToString(); break;
                            case (DICOM_TAGS_ENUM.StudyDescription):
                                StudyDesc = elm.Value.ToString(); break;
                        }
                    }
                    it.Next();
                }
            }
        }

        /// <summary>
        /// Turns output into an encapsulated-PDF object. It sets the SOP class, conversion type,
        /// MIME type and burned-in flag, then stores the file bytes in the EncapsulatedDocument
        /// element.
        /// </summary>
        public static void InsertPDF(DCXOBJ output, string PDFPath)
        {
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.SOPClassUID, false, "1.2.840.10008.5.1.4.1.1.104.1");
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.ConversionType, false, "WSD");
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.MIMETypeOfEncapsulatedDocument, false, "application/pdf");
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.BurnedInAnnotation, false, "YES");

            DCXELM elm = new DCXELMClass();
            elm.Init((int)DICOM_TAGS_ENUM.EncapsulatedDocument);
            FileInfo fi = new FileInfo(PDFPath);
            long nLen = fi.Length;
            // DICOM values must have even length, so an odd-sized file is copied into a buffer one
            // byte longer with a trailing zero; a 1001-byte PDF is stored as 1002 bytes.
            // Even-sized files are read straight from disk by SetValueFromFile.
            if ((nLen % 2) > 0)
            {
                byte[] paddedData = new byte[nLen+1];
                byte[] fileData=File.ReadAllBytes(PDFPath);
                fileData.CopyTo(paddedData, 0);
                paddedData[nLen] = 0;
                nLen++;
                elm.Length = (uint)nLen;
                // The buffer is pinned with fixed so its address stays valid while SetRawDataEx
                // reads from it. The pointer is passed as a long.
                unsafe
                {
                    fixed (byte* pArrStart = paddedData)
                    {
                        elm.SetRawDataEx((long)pArrStart, paddedData.Length);
                    }
                }
            }
            else
                elm.SetValueFromFile(PDFPath, 0, (int)nLen);

            output.insertElement(elm);

        }

        public static void InsertVideo(DCXOBJ output, string FilePath, ENCAPSULATED_VIDEO_PROPS VIDEO_PROPS)
        {
            output.SetVideoStream(FilePath, VIDEO_PROPS);
        }

        /// <summary>
        /// Converts each frame to the target format through NormalizeFile and passes the whole list
        /// to the library as one semicolon-separated string. It then deletes the converted copies
        /// and adds per-frame comments when any of them is non-blank.
        /// </summary>
        public static void InsertMultiframeImage(DCXOBJ output, string[] bitmaps, List<string> comments, string DestinationPath)
        {
            string[] frameFiles = new string[bitmaps.Length];
            int frameIndex = 0;
            StringBuilder frameList = new StringBuilder();
            // Reset so the first frame of this set defines the size that every later frame must
            // match.
            LastWidth = 0;
            LastHeight = 0;

            foreach (string bmp in bitmaps)
            {
                // NormalizeFile returns either the original path or a converted copy, and the list
                // keeps frame order. With JPEG output, a.png and b.png become
                // "<dest>\a.png.jpg;<dest>\b.png.jpg;", including the trailing separator.
                frameFiles[frameIndex] = NormalizeFile(bmp, DestinationPath);
                frameList.Append(frameFiles[frameIndex]);
                frameList.Append(";");
                frameIndex++;
            }
            if (_ConversionFormat == ConversionFormat.JPEG)
                output.SetJpegFrames(frameList.ToString());
            else
                output.SetBMPFrames(frameList.ToString());
            frameIndex = 0;
            foreach (string bmp in bitmaps)
            {
                // A changed path means NormalizeFile made a copy, which is removed once the frames
                // have been handed over. Original files are never deleted here.
                if (frameFiles[frameIndex] != bitmaps[frameIndex])
                    File.Delete(frameFiles[frameIndex]);
                frameIndex++;
            }

            // The comment sequence is written only when at least one comment has non-whitespace
            // text. In that case every comment, blank ones included, gets its own item, so item n
            // belongs to comment n.
            bool isAnyComment = false;
            foreach (string s in comments)
            {
                if (s.Trim() != "")
                {
                    isAnyComment = true;
                    break;
                }
            }
            if (isAnyComment)
            {
                DCXELM framecomments = new DCXELMClass();
                // Builds PerFrameFunctionalGroupsSequence with one item per comment. Each item
                // holds a FrameContentSequence whose single item carries FrameComments.
                framecomments.Init((int)DICOM_TAGS_ENUM.PerFrameFunctionalGroupsSequence);
                DCXOBJIterator it = new DCXOBJIteratorClass();
                foreach (string comm in comments)
                {
                    DCXOBJ itm = new DCXOBJClass();
                    DCXOBJIterator it_itm=new DCXOBJIteratorClass();
                    DCXOBJ sitm = new DCXOBJClass();
                    DCXFunctions.InsertElement(sitm, DICOM_TAGS_ENUM.FrameComments, _UseUnicode, comm);
                    it_itm.Insert(sitm);
                    DCXELM el = new DCXELMClass();
                    el.Init((int)DICOM_TAGS_ENUM.FrameContentSequence);
                    el.Value = it_itm;
                    itm.insertElement(el);
                    it.Insert(itm);
                }
                framecomments.Value = it;
                output.insertElement(framecomments);
            }
        }

        /// <summary>
        /// Returns a path to the image in the target format, which is JPEG when _ConversionFormat
        /// is JPEG and BMP otherwise. A file already in that format is returned unchanged; any
        /// other is saved into DestinationPath as its name plus the extension, so scan.png becomes
        /// scan.png.bmp.
        /// </summary>
        private static string NormalizeFile(string filename, string DestinationPath)
        {
            string ext = ".bmp";
            System.Drawing.Imaging.ImageFormat imgFormat = ImageFormat.Bmp;
            if (_ConversionFormat == ConversionFormat.JPEG)
            {
                imgFormat = ImageFormat.Jpeg;
                ext = ".jpg";
            }
            using (System.Drawing.Image img = System.Drawing.Image.FromFile(filename))
            {
                // The first frame sets LastWidth and LastHeight. A later frame of a different size
                // throws, which ends the multi-frame build.
                if (LastWidth == 0)
                {
                    LastWidth = img.Width;
                    LastHeight = img.Height;
                }
                else if (LastHeight != img.Height || LastWidth != img.Width)
                    throw (new Exception("For multi-frame all images must be the same size"));
                if (img.RawFormat.Guid != imgFormat.Guid)
                {
                    string fName = DestinationPath + System.IO.Path.DirectorySeparatorChar.ToString()
                        + new FileInfo(filename).Name + ext;
                    img.Save(fName, imgFormat);
                    return fName;
                }
                else
                    return filename;
            }
        }

        /// <summary>
        /// Sets the pixel data from one image. Automatic keeps JPEG sources as JPEG and turns
        /// anything else into BMP, while JPEG and Uncompressed force that format. A temporary copy
        /// is made only when the source format differs, and it is deleted after the image is
        /// disposed.
        /// </summary>
        public static void InsertOneImage(DCXOBJ output, string FilePath)
        {
            DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.ConversionType, false, "DRW");
            // Image.FromFile keeps the source file locked until orig is disposed further down.
            Image orig = System.Drawing.Image.FromFile(FilePath);
            String fPath = FilePath;
            bool needsDelete = false;
            switch (_ConversionFormat)
            {
                case ConversionFormat.Automatic:
                    if (orig.RawFormat.Guid == ImageFormat.Jpeg.Guid)
                    {
                        output.SetJpegFrames(fPath);
                    }
                    else
                    {
                        needsDelete = CheckFormatToTempFile(orig, ImageFormat.Bmp, ref fPath);
                        output.SetBMPFrames(fPath);
                    }
                    break;
                case ConversionFormat.JPEG:
                    needsDelete = CheckFormatToTempFile(orig, ImageFormat.Jpeg, ref fPath);
                    output.SetJpegFrames(fPath);
                    break;
                case ConversionFormat.Uncompressed:
                    needsDelete = CheckFormatToTempFile(orig, ImageFormat.Bmp, ref fPath);
                    output.SetBMPFrames(fPath);
                    break;
            }
            orig.Dispose();
            if (needsDelete)
                File.Delete(fPath);
        }

        /// <summary>
        /// Check if image should be converted to the different format
        /// </summary>
        /// <param name="img">Image to check</param>
        /// <param name="imgFormat">Desired format</param>
        /// <param name="fName">Filename to store image</param>
        /// <returns>whether temporary file should be deleted</returns>
        private static bool CheckFormatToTempFile(System.Drawing.Image img, System.Drawing.Imaging.ImageFormat imgFormat, ref String fName)
        {
            bool retVal = false;
            if (img.RawFormat.Guid != imgFormat.Guid)
            {
                // The temp file sits next to the source with .tmp appended whatever the target
                // format, so photo.png becomes photo.png.tmp.
                fName = fName + ".tmp";

                // JPEG saving uses the codec and quality prepared in WriteDICOMFiles, while other
                // formats use the default encoder settings.
                if (imgFormat == System.Drawing.Imaging.ImageFormat.Jpeg)
                {
                    img.Save(fName, jpegEncoder, myEncoderParameters);
                }
                else
                    img.Save(fName, imgFormat);
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Renders ConvertReport.rdlc to PDF with the title and text as report parameters, writes
        /// it to tmp.pdf in DestinationPath and embeds it through InsertPDF. Errors are passed to
        /// _ShowMessage instead of being thrown, so output may be left without a document.
        /// </summary>
        public static void CreatePDFReport(DCXOBJ output, string ReportTitle, string ReportText, string DestinationPath)
        {
            LocalReport rep = new LocalReport();
            rep.ReportPath = "ConvertReport.rdlc";
            rep.EnableHyperlinks = true;

            ReportParameter titleParameter = new ReportParameter("ReportTitle", ReportTitle);
            rep.SetParameters(titleParameter);

            ReportParameter textParameter = new ReportParameter("ReportText", ReportText);
            rep.SetParameters(textParameter);

            
            rep.Refresh();

            string destFilename = DestinationPath + System.IO.Path.DirectorySeparatorChar.ToString() + "tmp.pdf";
            try
            {
                FileInfo fi = new FileInfo(destFilename);
                // A read-only tmp.pdf from an earlier run is made writable so that FileMode.Create
                // can overwrite it.
                if (fi.Exists && fi.IsReadOnly)
                {
                    fi.Attributes = FileAttributes.Normal;
                }
                FileStream pdfStream = new FileStream(destFilename, FileMode.Create);
                try
                {
                    Byte[] mybytes = rep.Render("PDF");
                    pdfStream.Write(mybytes, 0, mybytes.Length);
                    // The stream is closed before InsertPDF so the whole rendered file is on disk
                    // when it is read back.
                    pdfStream.Close();
                    InsertPDF(output, destFilename);
                }
                catch (Exception ex)
                {
                    _ShowMessage(ex.Message, "Create PDF report", true, false);
                }
                finally
                {
                    pdfStream.Close();
                }
            }
            catch (Exception ex)
            {
                _ShowMessage(ex.Message, "Create PDF report", true, false);
            }
        }

        /// <summary>
        /// Builds a basic text structured report with two containers, one holding the title and one
        /// the report text, and returns its DICOM object. On failure it shows the error and returns
        /// null, or rethrows the message when no _ShowMessage is set.
        /// </summary>
        public static DCXOBJ CreateSRReport(string ReportText, string ReportTitle)
        {
            DCXOBJ dcm=null;
            try
            {
                DCXSR sr = new DCXSRClass();
                // The dictionary is looked for in the folder of the executing assembly. If the
                // file is not there, the report is built without opening a dictionary.
                string AssemblyPath = new System.IO.FileInfo(new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath).DirectoryName;
                string strDicFile = System.IO.Path.Combine(AssemblyPath, "StructuredReport.dic");
                if (File.Exists(strDicFile))
                    sr.OpenDictionary(strDicFile);
                sr.CreateNewReport(BASIC_TEXT_SR_SOP_CLASS_UID, "121362");
                sr.AddDictContainer("121064", SR_CONTINUITY.SR_SEPARATE);
                // An empty title is replaced by a fixed default text.
                sr.AddDictTextValue("121065", ReportTitle == "" ? "Report filled in and Images taken using MODALIZERPLUS" : ReportTitle);
                sr.UpOneLevel();
                sr.AddDictContainer("121070", SR_CONTINUITY.SR_SEPARATE);
                sr.AddDictTextValue("121106", ReportText);
                dcm = sr.Object;
            }
            catch (Exception Err)
            {
                if (_ShowMessage != null)
                    _ShowMessage(Err.Message, "Create DICOM report", true, false);
                else
                    throw new Exception(Err.Message);
            }

            return dcm;
        }
#endregion
        #endregion
    }
}
