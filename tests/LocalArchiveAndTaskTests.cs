/*
 * Exercises LocalArchiveDataHandler and DICOMCommon.Task from outside. The handler gets a fixed
 * study list through its loader and is called in the order it needs: ReloadAllStudies with a
 * filter, SortResults, SetPaging, then LoadCurrentPage before CurrentPageStudies is read. The task
 * tests use ManualResetEvents to force each ordering between the test thread and the task's
 * thread, so no result depends on timing.
 */
using DICOMCommon;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Xunit;

namespace DICOMViewer.Tests {
    public class LocalArchiveTests {
        /// <summary>
        /// Only the name, date and modalities differ between studies, so every expected result
        /// below follows from those three values.
        /// </summary>
        static ArchiveItem Study(string name, string date, string modalities) {
            return new ArchiveItem(1, "ID-" + name, name, "F", "19700101", "1.2." + name.Length, date, "", DateTime.Now, "ACC-" + name,
                "AE", "host", 104, "Hospital", 1, 2, "Chest", modalities, "CHEST");
        }

        static LocalArchiveDataHandler Handler(params ArchiveItem[] studies) {
            // The loader builds a new BindingList over a copy of the array on each call, so
            // reordering a loaded list leaves the array's order alone.
            return new LocalArchiveDataHandler(() => new BindingList<ArchiveItem>(studies.ToList()));
        }

        static string[] Names(BindingList<ArchiveItem> page) { return page.Select(s => s.Patient_Name).ToArray(); }

        [Fact]
        public void FiltersSortsAndPagesStudies() {
            LocalArchiveDataHandler handler = Handler(Study("Carla", "20240105", "CT\\MR"), Study("Anna", "20240110", "CT"),
                Study("Sara", "20240120", "CT"), Study("Dora", "20240301", "CT"), Study("Nadia", "20240112", "US"), Study("Bert", "20240111", "CT"));

            // Trace: Dora's date is after the end, Nadia isn't CT and Bert has no 'a'. That leaves
            // Carla (CT\MR still matches CT), Anna and Sara, whose 20 January falls before the
            // 23:00 end.
            handler.ReloadAllStudies(new ArchiveFilter {
                Modality = "CT", Patient_Name = "a", checkDateFrom = true, dateStartDate = new DateTime(2024, 1, 5),
                checkDateTo = true, dateEndDate = new DateTime(2024, 1, 20, 23, 0, 0) });
            handler.SortResults("Patient_Name");
            // The expectations below show SetPaging(50) splitting the three matches into a page of
            // two and a page of one.
            handler.SetPaging(50);
            handler.LoadCurrentPage();

            Assert.Equal(3, handler.AllStudiesCount);
            Assert.Equal(2, handler.TotalPageCount);
            Assert.Equal(new[] { "Anna", "Carla" }, Names(handler.CurrentPageStudies));
            handler.NextPage();
            handler.LoadCurrentPage();
            Assert.Equal(new[] { "Sara" }, Names(handler.CurrentPageStudies));

            // Sorting again by the same column flips the order to DESC, and SetPaging(100) puts
            // all three on one page.
            handler.SortResults("Patient_Name");
            handler.SetPaging(100);
            handler.LoadCurrentPage();
            Assert.Equal("DESC", handler.CurrentSortOrder);
            Assert.Equal(new[] { "Sara", "Carla", "Anna" }, Names(handler.CurrentPageStudies));
        }

        [Fact]
        public void DateFilterSkipsStudiesWithoutDateAndSortKeepsTies() {
            LocalArchiveDataHandler handler = Handler(Study("Carl", "", "CT"), Study("Anna", "20240110", "CT"),
                Study("Bert", "20240111", "CT"), Study("Dora", "2024-01-10", "CT"));

            // checkDateFrom is set with no start date; the expected result shows it excludes none
            // of the studies that pass the exact date.
            handler.ReloadAllStudies(new ArchiveFilter { checkDateExact = true, dateExact = new DateTime(2024, 1, 10), checkDateFrom = true });
            handler.SortResults("Modalities_In_Study");
            handler.SetPaging(250);
            handler.LoadCurrentPage();

            // Carl has no date and is kept, Dora's dashed date matches 10 January and Bert's 11
            // January is dropped. All are CT, so the sort keeps their input order.
            Assert.Equal(new[] { "Carl", "Anna", "Dora" }, Names(handler.CurrentPageStudies));
            Assert.Equal(1, handler.TotalPageCount);
        }
    }

    public class TaskTests {
        [Fact]
        public void RunsActionThenContinuationOnAnotherThread() {
            // go holds the action back until ContinueWith has been attached, so the continuation
            // is registered while the action is still pending.
            ManualResetEvent go = new ManualResetEvent(false), done = new ManualResetEvent(false);
            string order = "";
            int testThread = Thread.CurrentThread.ManagedThreadId, actionThread = testThread;
            DICOMCommon.Task continued = null;

            DICOMCommon.Task task = DICOMCommon.Task.Factory.StartNew(() => {
                go.WaitOne();
                actionThread = Thread.CurrentThread.ManagedThreadId;
                order += "action ";
            });
            task.ContinueWith(t => { order += "continuation"; continued = t; done.Set(); });
            go.Set();

            Assert.True(done.WaitOne(5000));
            Assert.Equal("action continuation", order);
            Assert.Same(task, continued);
            Assert.NotEqual(testThread, actionThread);
        }

        [Fact]
        public void ContinuationAddedAfterTheActionEndedRuns() {
            DICOMCommon.Task task = DICOMCommon.Task.Factory.StartNew(() => { });
            task.Abort(5000); // waits for the action, which has ended long before
            DICOMCommon.Task continued = null;

            // No wait follows, so the assert holds only if ContinueWith runs the continuation
            // before returning when the action has already ended.
            task.ContinueWith(t => continued = t);

            Assert.Same(task, continued);
        }

        [Fact]
        public void AbortStopsActionStillRunningAfterWait() {
            ManualResetEvent started = new ManualResetEvent(false), aborted = new ManualResetEvent(false);
            bool continued = false;
            DICOMCommon.Task task = DICOMCommon.Task.Factory.StartNewBackgroud(() => {
                started.Set();
                try { Thread.Sleep(Timeout.Infinite); }
                catch (ThreadAbortException) { aborted.Set(); }
            }).ContinueWith(t => continued = true);
            // started guarantees the action is inside its endless sleep before Abort is asked to
            // wait 100 ms.
            started.WaitOne();

            task.Abort(100);

            Assert.True(aborted.WaitOne(5000));
            Thread.Sleep(100);
            Assert.False(continued);
        }
    }
}
