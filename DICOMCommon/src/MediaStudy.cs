/*
 * Drives the conversion of one procedure's media into DICOM files. The constructor prepares the
 * folder tree and five series, and LoadMedias sorts media into them. WriteDICOMFiles walks the
 * series in list order and builds each output from the procedure, series, instance and media data.
 * It then applies templates, asks before overwriting and saves. The shared _ProcedureInfo receives
 * template values and, at the end, the counts of written files and series.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using minoVel;

namespace DICOMCommon
{   
    public class MediaStudy
    {
        private ProcedureInfo _ProcedureInfo;

        private ConversionParameters _parameters;
       
        private List<MediaSeries> _MediaSeries;

        private MediaSeries _ImagesSeries;
        private MediaSeries _VideoSeries;
        private MediaSeries _PDFSeries;
        private MediaSeries _SRReportSeries;
        private MediaSeries _PDFReportSeries;

        /// <summary>
        /// Keeps the last answer from the overwrite callback across files; once it is YesToAll, no
        /// further prompts are made.
        /// </summary>
        private OverrideAction _OverrideAction = OverrideAction.None;
        private UpdateProgressBar _UpdateProgressBar = null;
                    
        public MediaStudy(ProcedureInfo prInfo, ConversionParameters parameters, UpdateProgressBar pUpdateProgressBar)
        {
            _UpdateProgressBar = pUpdateProgressBar;

            string outputFolder = parameters.outputFolder;

            // Any failure, including the folder still being missing after creation, ends in the
            // "can not be created" exception, because the inner throw is caught by the same catch.
            if (!Directory.Exists(outputFolder))
            {
                try
                {
                    Directory.CreateDirectory(outputFolder);
                    if (!Directory.Exists(outputFolder))
                        throw new ApplicationException("Destination folder is not valid!!!");
                }
                catch (Exception)
                {
                    throw new ApplicationException("Destination folder can not be created!!!"); 
                }
            }

            bool createDICOMDIR =  (parameters.conversionAction == ConversionAction.CreateDICOMDIR);
            int seriesNum;

            if (parameters.useLocalArchive )
            {
                outputFolder = outputFolder + Path.DirectorySeparatorChar + prInfo.StudyInstanceUID;
                Directory.CreateDirectory(outputFolder);
            }

            // Set before the DICOMDIR subfolders are added, so the procedure keeps the study-level
            // folder rather than the PT001/ST001 one.
            prInfo.OutputPath = outputFolder;

            if (createDICOMDIR)
            {
                outputFolder = outputFolder + Path.DirectorySeparatorChar + "PT001" +  Path.DirectorySeparatorChar + "ST001";                
                Directory.CreateDirectory(outputFolder);
            }

            _ProcedureInfo = prInfo;   
            _parameters = parameters;
            _MediaSeries = new List<MediaSeries>();

            // Series numbers are offsets from the procedure's series number. With 1, images get 1,
            // SR reports 2, PDF reports 3, PDFs 4 and video 5. The list order (images, video, PDF,
            // SR, PDF report) sets the writing order.
            seriesNum = _ProcedureInfo.SeriesNumber;

            _ImagesSeries = new MediaSeries(seriesNum,outputFolder, parameters.useLocalArchive, createDICOMDIR);
            _MediaSeries.Add(_ImagesSeries);
                       
            _VideoSeries = new MediaSeries(seriesNum + 4, outputFolder, parameters.useLocalArchive, createDICOMDIR);
            _MediaSeries.Add(_VideoSeries);
            
            _PDFSeries = new MediaSeries(seriesNum + 3, outputFolder, parameters.useLocalArchive, createDICOMDIR);
            _MediaSeries.Add(_PDFSeries);

            _SRReportSeries = new MediaSeries(seriesNum + 1, outputFolder, parameters.useLocalArchive, createDICOMDIR);
            _MediaSeries.Add(_SRReportSeries);

            _PDFReportSeries = new MediaSeries(seriesNum + 2, outputFolder, parameters.useLocalArchive, createDICOMDIR);
            _MediaSeries.Add(_PDFReportSeries);
        }

        /// <summary>
        /// Routes each media by Type, and types without a case are dropped. A PDF whose path
        /// contains "TAKEN_IMAGES" goes to the PDF report series. A text report takes its format
        /// and title from the parameters, then goes to the SR series for SR format or to the PDF
        /// report series otherwise.
        /// </summary>
        public void LoadMedias(List<BaseMedia> AllMedias)
        {
            foreach (BaseMedia media in AllMedias)
            {        
                switch (media.Type)
                {
                    case MediaTypes.Image:
                        _ImagesSeries.AddMedia(media);
                        break;

                    case MediaTypes.Video:
                        _VideoSeries.AddMedia(media);
                        break;

                    case MediaTypes.PDF:
                        PDFMedia pdfMedia = media as PDFMedia;
                        if (pdfMedia.Path.Contains("TAKEN_IMAGES"))
                            _PDFReportSeries.AddMedia(media);
                        else
                            _PDFSeries.AddMedia(media);

                        break;

                    case MediaTypes.TextReport:
                        TextReportMedia texMedia = media as TextReportMedia;
                        texMedia.MyFormat = _parameters.repFormat;
                        texMedia.ReportTitle = _parameters.reportTitle;

                        if (_parameters.repFormat == ReportFormat.SR)
                            _SRReportSeries.AddMedia(media);
                        else
                            _PDFReportSeries.AddMedia(media);

                        break;
                }
            }
        }    
            
        /// <summary>
        /// Writes one file per media, or one per image series in multiframe mode. Afterwards it
        /// stores the counts in the procedure info, unless the run was cancelled.
        /// </summary>
        public void WriteDICOMFiles()
        {
            // counter drives the progress callback and overallCounter counts written files.
            // seriesCounter counts non-empty series, including ones whose every file then gets
            // skipped.
            int counter = 1;
            int overallCounter = 0;
            int seriesCounter = 0;

            foreach (MediaSeries eachSeries in _MediaSeries)
            {
                if (eachSeries.MediaList.Count == 0)
                    continue;

                seriesCounter++;

                if(!Directory.Exists(eachSeries.OutputPath))
                    Directory.CreateDirectory(eachSeries.OutputPath);

                int instanceNum = 1;
                bool isMultiframe = false;       

                foreach(BaseMedia eachMedia in eachSeries.MediaList)
                {
                    //updates the output path for each dicom media. Each dicom media object keeps the corresponding file path in this property
                    eachMedia.OutputPath = eachSeries.OutputPath; 
                    
                    // Media-specific content and the UID read-back come only after the procedure,
                    // series and instance elements are in output.
                    DCXOBJ output  =  eachMedia.CreateOutputDICOM();
                                        
                    _ProcedureInfo.ToDICOM(output);                    
                    eachSeries.ToDICOM(output);
                    
                    DICOMFileWriter.InsertInstanceElements(output, instanceNum);
                    
                    // An SR text report overrides Modality with "SR" after the procedure elements
                    // are in place.
                    if ((eachMedia is TextReportMedia) && (((eachMedia as TextReportMedia)).MyFormat == ReportFormat.SR))
                    {
                        DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.Modality, false, "SR");
                    }

                    // In multiframe mode, the first media of the images series receives every file
                    // path and comment of the series in one output.
                    if (eachSeries == this._ImagesSeries)
                    {
                        if (_parameters.isMultiframe)
                        {
                            isMultiframe = true;
                            DICOMFileWriter.InsertMultiframeImage(output, eachSeries.GetFilePaths(), eachSeries.GetComments() ,eachSeries.OutputPath);
                        }
                        else
                        {
                            if (eachMedia is ImageMedia)
                                (eachMedia as ImageMedia).MyConversionFormat = _parameters.convFormat;
                        }
                    }

                    // Multiframe output skips the media's own ToDICOM, so its UIDs are copied here
                    // directly for BuildFileName and later use.
                    if (isMultiframe)
                    {
                        eachMedia.SeriesInstanceUID = DCXFunctions.GetElementValueAsString(output, (int)DICOM_TAGS_ENUM.SeriesInstanceUID, false);
                        eachMedia.SOPInstanceUID = DCXFunctions.GetElementValueAsString(output, (int)DICOM_TAGS_ENUM.SOPInstanceUID, false);
                        eachMedia.SOPClassUID = DCXFunctions.GetElementValueAsString(output, (int)DICOM_TAGS_ENUM.SOPClassUID, false);
                    }
                    else
                        eachMedia.ToDICOM(output);                    

                    HandleTemplates(output, eachMedia);

                    // Built after ToDICOM because the local archive name uses the SOPInstanceUID
                    // read there.
                    string fileName = eachMedia.BuildFileName(instanceNum, (_parameters.conversionAction == ConversionAction.CreateDICOMDIR), _parameters.useLocalArchive);

                    // The callback is asked only when the file exists, a callback is registered
                    // and YesToAll has not been chosen. No skips this media without advancing
                    // instanceNum or the counters. Cancel returns at once, leaving NumOfImages and
                    // NumOfSeries unchanged.
                    if ((File.Exists(fileName)) && (DICOMFileWriter._ObtainOverrideActionFromUser != null) && (_OverrideAction != OverrideAction.YesToAll) )
                    {                        
                        _OverrideAction = DICOMFileWriter._ObtainOverrideActionFromUser(fileName);
                        if (_OverrideAction == OverrideAction.No)
                        {                           
                            continue;
                        }
                        else if (_OverrideAction == OverrideAction.Cancel)
                            return;
                    }

                    eachMedia.Converted = true;
                    output.saveFile(fileName);

                    if ((eachMedia is TextReportMedia) && (((eachMedia as TextReportMedia)).MyFormat == ReportFormat.PDF))
                    {
                        // After a PDF-format report is saved, any tmp.pdf in the folder of the
                        // written file is deleted.
                        string tempPDFPath = Path.Combine((new FileInfo(fileName)).DirectoryName,"tmp.pdf");
                        if (File.Exists(tempPDFPath))
                            File.Delete(tempPDFPath);
                    }

                    // From here on, OutputPath holds the full written file name instead of the
                    // series folder.
                    eachMedia.OutputPath = fileName;

                    // A multiframe file covers the whole series, so one file is counted and the
                    // rest of the media list is left.
                    if (isMultiframe)
                    {
                        overallCounter++;
                        break;
                    }
                    else
                    {
                        // The callback gets counter only while it is below FilesCount minus 1;
                        // with 10 files it is called with 1 to 8.
                        if(_UpdateProgressBar != null)
                            if (counter < GlobalObjects.CurrentProcedure.FilesCount-1)
                                _UpdateProgressBar(counter);
                        counter++;
                    }

                    instanceNum++;
                    overallCounter++;
                }              
            }

            _ProcedureInfo.NumOfImages = overallCounter;            
            _ProcedureInfo.NumOfSeries = seriesCounter;
        }

        /// <summary>
        /// With templates on, the general template is applied first, then the one for the media
        /// type if its path is not empty.
        /// </summary>
        private void HandleTemplates(DCXOBJ output, BaseMedia media)
        {
            if (_parameters.useTemplate)
            {
                HandleOneTemplate(output, _parameters.templatePath);

                string templatePath = "";
                switch (media.Type)
                {
                    case MediaTypes.Image:
                        templatePath = _parameters.imageTemplatePath;
                        break;
                    case MediaTypes.PDF:
                        templatePath = _parameters.PDFTemplatePath;
                        break;
                    case MediaTypes.Video:
                        templatePath = _parameters.videoTemplatePath;
                        break;
                    case MediaTypes.TextReport:
                        templatePath = _parameters.SRTemplatePath;
                        break;
                }

                if (templatePath != "")
                    HandleOneTemplate(output, templatePath);
            }
        
        }

        /// <summary>
        /// Values that InsertTemplate returns non-empty overwrite the shared procedure info, which
        /// every later media of the study also uses; empty ones leave it alone.
        /// </summary>
        private void HandleOneTemplate(DCXOBJ output, string TemplatePath)
        {
            string Modality = "";
            string InstitutionName = "";
            string BodyPartExamined = "";
            string RequestedProcedureDescription = "";

            DICOMFileWriter.InsertTemplate(output, TemplatePath, ref Modality, ref InstitutionName, ref BodyPartExamined, ref RequestedProcedureDescription);

            if (Modality != "")
                _ProcedureInfo.Modality = Modality;
            if (InstitutionName != "")
                _ProcedureInfo.InstitutionName = InstitutionName;
            if (BodyPartExamined != "")
                _ProcedureInfo.BodyPartExamined = BodyPartExamined;
            if (RequestedProcedureDescription != "")
                _ProcedureInfo.RequestedProcedureDescription = RequestedProcedureDescription;
        }
    }
}
