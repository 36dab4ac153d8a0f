/*
 * Declares the shared vocabulary of the DICOM library: enums for video, conversion and report
 * formats, security roles, procedure states, media kinds and retrieve methods, plus the delegate
 * signatures used for callbacks. IListener describes a receiver that is started with or without
 * TLS, can be stopped or have its open associations aborted, and raises events when a connection
 * starts, ends or delivers a new file. IDicomizable is the contract for objects that write their
 * own elements into a DCXOBJ.
 */
using System;
using System.ComponentModel;
using minoVel;
using System.Drawing;
using System.Windows.Forms;

namespace DICOMCommon
{
    public enum VideoFormat
    {
        MPEG2,
        MPEG4
    }

    public enum ConversionFormat
    {
        JPEG,
        Uncompressed,
        Automatic
    }

    public enum ReportFormat
    {
        SR,
        PDF,
    }

    public enum SecurityType
    {
        StorageClient,
        MWLClient,
        Listener,
        SelfClient
    }

    public enum ProcedureState
    {
        InProgress,
        Canceled,
        Completed
    }

    public enum MediaTypes
    {
        Image,
        Video,
        PDF,
        TextReport
    }

    public enum RetriveMethod
    {
        CMove,
        CGet
    }

    /// <summary>
    /// Carries the calling AE title, the called AE title and the calling host of a connection.
    /// </summary>
    public delegate void OnConnectionEvent(string callingTitle, string calledTitle, string callingHost);
    public delegate System.ComponentModel.BindingList<ArchiveItem> GetLocalArchiveData();

    public delegate void OnConnectionStarted();
    public delegate void OnConnectionEnded();
    public delegate void OnNewFile(ArchiveItem rowInfo, string StoredFileName);

    public delegate void DICOMListenerOnError(Exception ex);

    /// <summary>
    /// Implemented in this library by PatientInfo and ProcedureInfo, each of which writes its
    /// elements into the given object.
    /// </summary>
    public interface IDicomizable
    {
        void ToDICOM(DCXOBJ output);
    }

    public interface IListener
    {
        void Start(bool UseTLS);
        void Stop();
        void AbortActiveAssociations();
        bool IsRunning { get; }

        event OnConnectionStarted OnConnectionStartedEvent;
        event OnConnectionEnded OnConnectionEndedEvent;
        event OnNewFile OnNewFileEvent;
    }


    public delegate void OnStartFileSentHandler(int MaxValue);
    public delegate void OnFileSentEventHandler(bool Succ, string FilePath);
    public delegate void OnCloseFileSentHandler(bool Succ, string ErrMess);

    public delegate void UpdateProgressBar(int newValue);
    public delegate void RebuildUpdatingHook(int TotalAmount, int Proceeded);
    public delegate int ImportFilesToLA(string FromFolder, bool DeleteSource, RebuildUpdatingHook updateGui, bool RebuildLAOnly = false);

    
    /// <summary>
    /// The answer a user gives when an output file is about to be overwritten;
    /// ObtainOverrideActionFromUser receives that file's path and returns one of these values.
    /// </summary>
    public enum OverrideAction { None, Yes, YesToAll, No, Cancel};
    public delegate OverrideAction ObtainOverrideActionFromUser(String outfile);
    public delegate bool ShowMessage(string MessText,string Caption, bool IsError, bool AskYesNo);
}
