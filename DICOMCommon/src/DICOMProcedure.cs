/*
 * Models one acquisition session as a list of media plus the ProcedureInfo that describes it.
 * BasicProcedure holds the media, the conversion actions offered to the user and a state whose
 * setter calls the OnStart, OnCancel or OnCompleted hook. Each subclass sets the state to
 * InProgress in its constructor, so the start hook runs while the object is being built.
 * ScheduledProcedure uses those hooks to drive an MPPS object: it creates it on start, sends
 * COMPLETED with the converted instances, or cancels it. PrepareStudy then hands all media to a
 * new MediaStudy for conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DICOMCommon
{
    public class BasicProcedure : IProcedure
    {
        protected List<BaseMedia> _AllMedias;
        protected ProcedureInfo _ProcedureInfo;
        protected List<ConversionAction> _AllAvailableConversionActions;
        protected ProcedureState _MyState;

        public List<ConversionAction> AllAvailableConversionActions { get { return _AllAvailableConversionActions; } }
        public int FilesCount { get { return _AllMedias.Count; } }

        /// <summary>
        /// The setter runs the hook on every assignment, including when the same state is assigned
        /// again, so a hook may run more than once.
        /// </summary>
        public ProcedureState MyState
        {
            get { return _MyState; }
            set
            {
                _MyState = value;
                switch (_MyState)
                {
                    case ProcedureState.InProgress:
                        OnStart();
                        break;
                    case ProcedureState.Canceled:
                        OnCancel();
                        break;
                    case ProcedureState.Completed:
                        OnCompleted();
                        break;
                }
            }
        }

        public BasicProcedure(ProcedureInfo pProcedureInfo)
        {
            _ProcedureInfo = pProcedureInfo;
            _AllMedias = new List<BaseMedia>();
            // This is a virtual call from the base constructor, so an override runs before the
            // derived constructor body and cannot rely on fields that body sets.
            SetAvailableConversionActions();
        }

        protected virtual void SetAvailableConversionActions()
        {
            _AllAvailableConversionActions = new List<ConversionAction>();
            _AllAvailableConversionActions.Add(ConversionAction.Convert);
            _AllAvailableConversionActions.Add(ConversionAction.ConvertAndSend);
            _AllAvailableConversionActions.Add(ConversionAction.CreateDICOMDIR);
        }

        public ProcedureInfo GetProcedureInfo()
        {
            return _ProcedureInfo;
        }

        /// <summary>
        /// Only media flagged Converted are returned, in the order they were added, as their
        /// OutputPath values; with nothing converted the result is an empty array.
        /// </summary>
        public string[] GetFilesToSend()
        {
            List<string> sendFiles = new List<string>();
            foreach (BaseMedia oMedia in _AllMedias)
            {
                if (oMedia.Converted)
                {
                    sendFiles.Add(oMedia.OutputPath);
                }
            }
            return sendFiles.ToArray();
        }

        public List<FileMedia> GetAllTakenFiles()
        {
            List<FileMedia> media = new List<FileMedia>();
            foreach (BaseMedia oMedia in _AllMedias)
            {
                if (oMedia is FileMedia)
                {
                    media.Add(oMedia as FileMedia);
                }
            }
            return media;
        }

        public void AddMedia(BaseMedia media)
        {
            if (media != null) _AllMedias.Add(media);
        }

        /// <summary>
        /// Only the first TextReportMedia is kept: its text is replaced and UseUnicode is ignored;
        /// a new report media is appended only when none exists.
        /// </summary>
        public void AddReport(string ReportText, bool UseUnicode)
        {
            foreach (BaseMedia oMedia in _AllMedias)
            {
                if (oMedia is TextReportMedia)
                {
                    (oMedia as TextReportMedia).ReportText = ReportText;
                    return;
                }
            }
            _AllMedias.Add(new TextReportMedia(ReportText, UseUnicode));
        }

        /// <summary>
        /// Matches with string ==, which is exact and case-sensitive, and returns the first match
        /// or null.
        /// </summary>
        public FileMedia GetMediaByFilePath(string path)
        {
            foreach (BaseMedia oMedia in _AllMedias)
            {
                if (oMedia is FileMedia)
                {
                    if ((oMedia as FileMedia).Path == path)
                        return oMedia as FileMedia;
                }
            }
            return null;
        }

        public void DeleteMedia(string path)
        {
            foreach (BaseMedia oMedia in _AllMedias)
            {
                if (oMedia is FileMedia)
                {
                    if ((oMedia as FileMedia).Path == path)
                    {
                        _AllMedias.Remove(oMedia);
                        // Returning right after Remove keeps the foreach from moving on over a
                        // changed list, which would throw InvalidOperationException; only the
                        // first match is removed.
                        return;
                    }
                }
            }
        }

        public List<BaseMedia> GetAllConvertedInstances()
        {
            List<BaseMedia> retVal = new List<BaseMedia>();
            foreach (BaseMedia oMedia in _AllMedias)
            {
                if (oMedia.Converted)
                {
                    retVal.Add(oMedia);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Builds a new MediaStudy on each call and loads every media into it, converted or not.
        /// </summary>
        public MediaStudy PrepareStudy(ConversionParameters parameters, UpdateProgressBar pUpdateProgressBar)
        {
            MediaStudy study = new MediaStudy(_ProcedureInfo, parameters, pUpdateProgressBar);
            study.LoadMedias(_AllMedias);
            return study;
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnCompleted()
        {
        }

        protected virtual void OnCancel()
        {
        }
    }

    public class ScheduledProcedure : BasicProcedure
    {
        /// <summary>
        /// Created in the constructor before the state is set, because setting InProgress calls
        /// OnStart, which uses this object.
        /// </summary>
        private MPPS _MPPS = null;
        private bool _SendMPPS;

        public bool SendMPPS { get { return _SendMPPS; } }

        public bool IsMPPSValid
        {
            get { return _MPPS.IsValid; }
        }

        public ScheduledProcedure(ProcedureInfo pProcedureInfo,bool IfSendMPPS, NetConnectionInfo MWLConnection, DicomSecurity pDicomSecurity, bool inUseUnicode) : base(pProcedureInfo)
        {
            _SendMPPS = IfSendMPPS;
            _MPPS = new MPPS(MWLConnection, pProcedureInfo,pDicomSecurity,inUseUnicode);            
            MyState = ProcedureState.InProgress;
        }

        protected override void OnStart()
        {
            if (_SendMPPS)
            {
                _MPPS.Create();
            }
        }

        protected override void OnCompleted()
        {
            if (_SendMPPS)
            {
                if (_MPPS.IsValid)
                {
                    // The instance list comes from GetAllConvertedInstances, so only media flagged
                    // Converted are reported as completed.
                    _MPPS.SendMPPS(MPPS.PPSState.COMPLETED, GetAllConvertedInstances());
                }
            }
        }

        protected override void OnCancel()
        {
            if (_SendMPPS)
            {
                if (_MPPS.IsValid)
                {
                    _MPPS.Cancel();
                }
            }
        }
    }


    public class ManualProcedure : BasicProcedure
    {
        public ManualProcedure(ProcedureInfo pProcedureInfo)
            : base(pProcedureInfo)
        {
            MyState = ProcedureState.InProgress;
        }
    }

    public class AdditionProcedure : BasicProcedure
    {
        public AdditionProcedure(ProcedureInfo pProcedureInfo) : base(pProcedureInfo)
        {
            MyState = ProcedureState.InProgress;
        }
    }

    public class QueryAdditionProcedure : AdditionProcedure
    {
        public QueryAdditionProcedure(ProcedureInfo pProcedureInfo)
            : base(pProcedureInfo)
        {
            // AdditionProcedure's constructor has already set InProgress, so the setter and
            // OnStart run twice for this class.
            MyState = ProcedureState.InProgress;
        }

        /// <summary>
        /// Replaces the base list, so this kind of procedure offers only ConvertAndSend.
        /// </summary>
        protected override void SetAvailableConversionActions()
        {
            _AllAvailableConversionActions = new List<ConversionAction>();
            _AllAvailableConversionActions.Add(ConversionAction.ConvertAndSend);
        }
    }

    public class LocalArchiveAdditionProcedure : AdditionProcedure
    {
        public LocalArchiveAdditionProcedure(ProcedureInfo pProcedureInfo)
            : base(pProcedureInfo)
        {
            MyState = ProcedureState.InProgress;
        }
    }

}
