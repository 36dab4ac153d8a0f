/*
 * Declares the callback signatures used across the viewer library for tag editing, series and
 * study display, measurements of a Study, and closing or exporting a study; the types hold no
 * state.
 */
using DICOMViewerDAL;

namespace DICOMViewControlLibrary
{
    public delegate void ToggleTags();
    /// <summary>
    /// The only callback here that returns a value: whether adding a tag is allowed at the moment.
    /// </summary>
    public delegate bool AddTagEnabled();
    public delegate void AddTag();
    public delegate void BeforeTagAdding();
    /// <summary>
    /// HexTextBox passes its TagValue, which is 0 for an empty or unparsable box.
    /// </summary>
    public delegate void HexChanged(int TagEnum);
    public delegate void ImageClick(object sender, System.EventArgs e);
    public delegate void ResetSeriesLayout(int Columns, int Rows);
    public delegate void DisplayChildren(IThumbnail obj, bool FirstInSet, string PathToLogs, bool Reload);
    public delegate void RefreshMainContainer(bool Refresh);
    public delegate void AddSeriesToView(IThumbnail obj);
    public delegate void CheckForEditedTags();
    public delegate void RefreshMeasurements(Study st);
    public delegate void DeleteMeasurements(Study st);
    public delegate void RemoveMeasurementsFromMemory(Study st);
    public delegate void DisplayStudySeries(Study st, string PathToLogs, bool ReloadAll);
    public delegate void CloseCurrentStudy(string PatientID, string StudyInstanceUID, bool IsCurrent);
    public delegate void ExportStudy(string StudyPath);
}
