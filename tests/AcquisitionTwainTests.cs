/*
 * Drives the scanner and camera acquisition through its IAcquisition interface, recording each
 * handler call in order as a tagged string. The first test uses only the public calls and ends at
 * the licence error. The second reaches the private device field and its private image buffer by
 * reflection, adds bitmaps there and invokes the private transfer handler once per image. It then
 * checks the reported paths and the colours in the saved JPEG files.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using DICOMIZERInterfaces;
using TWAINAcquisition;
using Xunit;

namespace DICOMViewer.Tests {
    /// <summary>Acquisition from a scanner or camera: refused without a licence; behind that check, each transferred image becomes IMAGE_n.jpg.</summary>
    public class AcquisitionTwainTests : IDisposable {
        readonly TestFiles files = new TestFiles();
        readonly List<string> events = new List<string>();
        readonly IAcquisition acquisition = new TWAINImagesAcquisition();

        public AcquisitionTwainTests() {
            acquisition.OutputFolder = files.Folder("out");
            // Each handler appends one entry, so assertions check both which handlers ran and
            // their order. The start handler's message is dropped.
            acquisition.OnAcquisitionProcessStartHandler = (ok, message) => events.Add("start " + ok);
            acquisition.OnFileAcquisitionStartHandler = () => events.Add("file start");
            acquisition.OnFileAcquisitionEndHandler = path => events.Add("end " + path);
            acquisition.OnFileAcquisitionErrorHandler = message => events.Add("error " + message);
        }

        /// <summary>
        /// EndAcquisitionProcess runs after every test, before the test folder is removed.
        /// </summary>
        public void Dispose() { acquisition.EndAcquisitionProcess(); files.Dispose(); }

        [Fact]
        public void AcquisitionIsRefusedAsUnlicensed() {
            acquisition.StartAcquisitionProcess();
            // Source 0 must be accepted; if it is not, the returned error text becomes the
            // assertion message.
            Assert.True(acquisition.SetImageSource(0, out string error), error);
            acquisition.AcquireFile();

            // Start succeeds and a file acquisition begins. Then exactly one error mentioning a
            // licence follows, with no end event and no output file.
            Assert.Equal("start True", events[0]);
            Assert.Equal("file start", events[1]);
            Assert.StartsWith("error ", events[2]);
            Assert.Contains("licen", events[2]);
            Assert.Equal(3, events.Count);
            Assert.Empty(Directory.GetFiles(files.Folder("out")));
        }

        /// <summary>Behind the licence check: the device holds an image made here, and the project's transfer handler runs as the device's event would call it.</summary>
        [Fact]
        public void EachTransferredImageIsSavedAsJpegAndReported() {
            acquisition.StartAcquisitionProcess();
            Assert.True(acquisition.SetImageSource(0, out string error), error);
            // The fields are found by name, so renaming either one makes GetField return null and
            // the test fail.
            object device = typeof(TWAINImagesAcquisition).GetField("dynamicDotNetTwain", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(acquisition);
            var buffer = (List<Bitmap>)device.GetType().GetField("_buffer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(device);
            MethodInfo transferred = typeof(TWAINImagesAcquisition).GetMethod("OnTakeImageEnded", BindingFlags.Instance | BindingFlags.NonPublic);
            // Each round is one transfer: one image goes into the buffer and the handler then runs
            // once. Red should therefore land in IMAGE_1.jpg and blue in IMAGE_2.jpg.
            foreach (Color color in new[] { Color.Red, Color.Blue }) {
                var image = new Bitmap(40, 30);
                using (Graphics g = Graphics.FromImage(image)) g.Clear(color);
                buffer.Add(image);
                transferred.Invoke(acquisition, null);
            }

            string first = Path.Combine(files.Folder("out"), "IMAGE_1.jpg"), second = Path.Combine(files.Folder("out"), "IMAGE_2.jpg");
            // There is no "file start" entry because AcquireFile is never called. The end reports
            // carry full paths in transfer order.
            Assert.Equal(new[] { "start True", "end " + first, "end " + second }, events);
            using (var jpeg = new Bitmap(first)) {
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg.Guid, jpeg.RawFormat.Guid);
                // JPEG is lossy, so the centre pixel (20,15) of the 40 by 30 image is checked
                // against loose bounds: red above 200 and blue below 60.
                Assert.True(jpeg.GetPixel(20, 15).R > 200 && jpeg.GetPixel(20, 15).B < 60);
            }
            using (var jpeg = new Bitmap(second)) Assert.True(jpeg.GetPixel(20, 15).B > 200 && jpeg.GetPixel(20, 15).R < 60);
        }
    }
}
