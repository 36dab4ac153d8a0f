/*
 * Declares what every procedure offers callers: adding media and a report, building a study for
 * conversion, listing converted files to send and taken files, and looking up or deleting media by
 * path. Setting MyState is what starts, cancels or completes the procedure in BasicProcedure.
 */
using System;
using System.Collections.Generic;

namespace DICOMCommon
{
    /// <summary>
    /// The actions a procedure offers. BasicProcedure offers all three, and QueryAdditionProcedure
    /// offers only ConvertAndSend.
    /// </summary>
    public enum ConversionAction
    {
        Convert,
        CreateDICOMDIR,
        ConvertAndSend
        
    };
    public interface IProcedure
    {     
        void AddMedia(BaseMedia media);
        void AddReport(string ReportText, bool UseUnicode);

        MediaStudy PrepareStudy(ConversionParameters parameters, UpdateProgressBar pUpdateProgressBar);

        ProcedureInfo GetProcedureInfo();

        string[] GetFilesToSend();

        List<FileMedia> GetAllTakenFiles();

        FileMedia GetMediaByFilePath(string path);

        void DeleteMedia(string path);



        List<ConversionAction> AllAvailableConversionActions { get; }

        ProcedureState MyState { get; set; }

        int FilesCount { get; }
    }
}
