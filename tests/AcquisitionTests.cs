/*
 * Runs the external-program acquisition end to end. A shell script acts as the capture program: it
 * receives the exchange file filled in from a template and drops images into the shared input
 * folder. The acquisition then moves those images into the output folder and reports through its
 * end handler whether any image arrived. A third test fills every parameter the template builder
 * knows from one procedure and checks the file it writes. Because of the "Home folder" collection,
 * xUnit runs these tests one after another with any other class in that collection, never in
 * parallel.
 */
using DICOMCommon;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace DICOMViewer.Tests {
    [Collection("Home folder")]
    public class AcquisitionTests : IDisposable {
        readonly TestFiles files = new TestFiles();
        readonly string shared, images;
        /// <summary>
        /// Holds each value passed to the end handler, in call order. The tests expect exactly one
        /// call per acquisition: true when images were collected and false when none were.
        /// </summary>
        readonly List<bool> ends = new List<bool>();

        public AcquisitionTests() {
            shared = files.Folder("shared");
            // This is only a path here. NothingAcquiredWhenProgramDropsNoFile calls
            // Directory.GetFiles on it, which throws on a missing folder, so the acquisition must
            // create it even when no image arrives.
            images = Path.Combine(files.Dir, "images");
        }

        public void Dispose() { files.Dispose(); }

        /// <summary>
        /// The patient name, ID and accession number set here are the values the exchange-file and
        /// template assertions expect back.
        /// </summary>
        static ProcedureInfo Procedure() {
            ProcedureInfo info = new ProcedureInfo { AccNo = "ACC9", Modality = "XC", StationName = "ROOM1" };
            info.PatientInfo.Patient_Name = "Doe^Jane";
            info.PatientInfo.Patient_ID = "PID9";
            return info;
        }

        /// <summary>An external capture program: a shell script running the given commands with the exchange file as $1.</summary>
        EXAPAcquisition Acquisition(params string[] commands) {
            // The script runs its commands in order, one per line. chmod makes it executable
            // because it is started directly as PathToExternalExecutable rather than through sh.
            string script = files.Text("capture.sh", "#!/bin/sh\n" + string.Join("\n", commands) + "\n");
            TestFiles.Run("chmod", "+x \"" + script + "\"", out int exit);
            // Only three placeholders are used, so the script's saved copy of the exchange file
            // can be compared whole against the filled-in text.
            string template = files.Text("template.xml", "<Patient name=\"$PatientName$\" id=\"$PatientID$\" acc=\"$AccessionNumber$\"/>");
            // ends.Add is the end handler, so each run's bool result lands in ends.
            return new EXAPAcquisition(template) {
                PathToExternalExecutable = script, InputFolder = shared, InputPatientInfo = Procedure(), OutputFolder = images,
                OnAcquisitionProcessEndHandler = ends.Add
            };
        }

        [Fact]
        public void CollectsImagesTheExternalProgramDrops() {
            string jpeg = files.Image("photo.jpg", ImageFormat.Jpeg);
            // The script saves the exchange file it received as seen.xml. It then drops one JPEG
            // at the top of the shared folder and one in a subfolder, which checks that collection
            // reaches nested folders.
            EXAPAcquisition acquisition = Acquisition(
                "cp \"$1\" \"" + files.PathOf("seen.xml") + "\"",
                "cp \"" + jpeg + "\" \"" + shared + "/1.jpg\"",
                "mkdir \"" + shared + "/sub\" && cp \"" + jpeg + "\" \"" + shared + "/sub/2.jpg\"");

            acquisition.StartAcquisitionProcess();

            Assert.Equal(new[] { true }, ends);
            Assert.Equal("<Patient name=\"Doe^Jane\" id=\"PID9\" acc=\"ACC9\"/>", File.ReadAllText(files.PathOf("seen.xml")));
            // FilesUnder gives paths relative to the folder, subfolders included, as the DICOMDIR
            // test shows. So a bare "2.jpg" means the nested image was placed directly in the
            // output folder.
            Assert.Equal(new[] { "1.jpg", "2.jpg" }, files.FilesUnder(images));
            // No file at all is left anywhere under the shared folder after the run, so collected
            // images are moved rather than copied.
            Assert.Empty(Directory.GetFiles(shared, "*", SearchOption.AllDirectories));
        }

        [Fact]
        public void NothingAcquiredWhenProgramDropsNoFile() {
            // exit 0 drops no file, so the end handler gets false.
            Acquisition("exit 0").StartAcquisitionProcess();

            Assert.Equal(new[] { false }, ends);
            // Neither folder holds a file afterwards, and both must exist because GetFiles would
            // throw otherwise.
            Assert.Empty(Directory.GetFiles(shared));
            Assert.Empty(Directory.GetFiles(images));
        }

        [Fact]
        public void TemplateBuilderFillsEveryParameter() {
            // Fourteen parameter names. The template joins each as $Name$ with semicolons and then
            // adds one unknown placeholder, e.g.
            // "$PatientName$;$PatientID$;…;$ReferringPhysiciansName$;$Unknown$".
            string names = "PatientName PatientID PatientSex PatientBirthdate StudyInstanceUID StudyId StudyDate AccessionNumber " +
                "StudyTime Modality RequestedProcedureDescription ScheduledProcedureStepDescription StationName ReferringPhysiciansName";
            string template = files.Text("all.txt", string.Join(";", names.Split(' ').Select(n => "$" + n + "$")) + ";$Unknown$");
            ProcedureInfo info = Procedure();
            info.PatientInfo.PatientSex = "F";
            info.PatientInfo.PatientBirthDate = "19700101";
            info.ScheduledProcedureStepDescription = "Step";
            info.ReferringPhysiciansName = "Who^Doctor";
            string folder = Path.Combine(files.Dir, "exchange");

            // The exchange folder does not exist beforehand. Reading the returned file back shows
            // it is created, and the file is written as folder/out.txt.
            string written = TemplateBuilder.ReplaceParametersAndSave(template, info, folder, "out.txt", true);

            Assert.Equal(Path.Combine(folder, "out.txt"), written);
            // The expected values follow the template's order. StudyId gives "1" and the requested
            // procedure description gives "DICOMIZED Images", though neither is set on the
            // procedure here. $Unknown$ is left as written.
            Assert.Equal(string.Join(";", "Doe^Jane", "PID9", "F", "19700101", info.StudyInstanceUID, "1", info.StudyDate, "ACC9",
                info.StudyTime, "XC", "DICOMIZED Images", "Step", "ROOM1", "Who^Doctor", "$Unknown$"), File.ReadAllText(written));
            // Saving adds the folder to the process-wide TakenImageFolders list, and removing it
            // keeps that global state from reaching other tests.
            Assert.Contains(folder, GlobalObjects.TakenImageFolders);
            GlobalObjects.TakenImageFolders.Remove(folder);
        }
    }
}
