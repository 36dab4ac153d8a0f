/*
 * Fills a text template with patient and study values from a ProcedureInfo and writes the result
 * to a file, creating the output folder if needed and optionally recording that new folder in
 * GlobalObjects.TakenImageFolders.
 */
using System;
using System.IO;

namespace DICOMCommon
{
    public class TemplateBuilder
    {

        public static string ReplaceParametersAndSave(string TemplatePath, ProcedureInfo proc, string OutFolder, string OutFileName, bool AddOutFolderToTaken)
        {
            string text = File.ReadAllText(TemplatePath);

            // Each $Name$ token is replaced everywhere it appears and case-sensitively: "Name:
            // $PatientName$" with name "A" becomes "Name: A". A null value removes the token,
            // because string.Replace treats a null replacement as empty.
            string rep_text = text.Replace(@"$PatientName$", proc.PatientInfo.Patient_Name).Replace(@"$PatientID$", proc.PatientInfo.Patient_ID).Replace(@"$PatientSex$", proc.PatientInfo.PatientSex).Replace(@"$PatientBirthdate$", proc.PatientInfo.PatientBirthDate);

            rep_text = rep_text.Replace(@"$StudyInstanceUID$", proc.StudyInstanceUID).Replace(@"$StudyId$", proc.StudyId).Replace(@"$StudyDate$", proc.StudyDate).Replace(@"$AccessionNumber$", proc.AccNo).Replace(@"$StudyTime$", proc.StudyTime).Replace(@"$Modality$", proc.Modality);

            rep_text = rep_text.Replace(@"$RequestedProcedureDescription$", proc.RequestedProcedureDescription).Replace(@"$ScheduledProcedureStepDescription$", proc.ScheduledProcedureStepDescription).Replace(@"$StationName$", proc.StationName).Replace(@"$ReferringPhysiciansName$", proc.ReferringPhysiciansName);

            if (!Directory.Exists(OutFolder))
            {
                Directory.CreateDirectory(OutFolder);
                // The folder is recorded only when this call created it; a folder that already
                // existed is not added.
                if (AddOutFolderToTaken == true)
                {
                    GlobalObjects.TakenImageFolders.Add(OutFolder);
                }
            }
            string OutputPath = Path.Combine(OutFolder, OutFileName);

            // WriteAllText overwrites a file of the same name without asking.
            File.WriteAllText(OutputPath, rep_text);
            return OutputPath;
        }

    }
}
