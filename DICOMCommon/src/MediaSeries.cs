/*
 * Groups media that share one newly generated series UID and one output folder. MediaStudy adds
 * media and writes the series elements into each media's output through ToDICOM. For multiframe
 * images, it also reads the path and comment lists, which run in parallel.
 */
using System.Collections.Generic;
using System.IO;
using minoVel;

namespace DICOMCommon
{
    public class MediaSeries : IDicomizable
    {
        private string _SeriesOutputPath;
        private string _SeriesInstanceUID;
        private string _SeriesNumber;

        protected List<BaseMedia> _MediaList;

        public string OutputPath { get { return _SeriesOutputPath; } set { _SeriesOutputPath = value; } }

        public bool Converted { get; set; }

        public string SeriesInstanceUID { get { return _SeriesInstanceUID; } }
        public string SeriesNumber { get { return _SeriesNumber; } }

        public List<BaseMedia> MediaList{get 
                                         {
                                             return _MediaList;
                                         } }

       

        /// <summary>
        /// Each instance gets a fresh series UID. For series 1 under study path S, DICOMDIR mode
        /// gives S/SE001 (D3 pads, so 12 gives SE012). Otherwise local archive mode gives
        /// S/&lt;series UID&gt;, and with neither flag S is used as it is. DICOMDIR wins when both
        /// flags are set.
        /// </summary>
        public MediaSeries(int pSeriesNumber, string studyPath, bool useLocalArchive, bool createDICOMDIR)
        {
            IDCXUID uid = new DCXUIDClass();

            _SeriesInstanceUID =  uid.CreateUID(UID_TYPE.UID_TYPE_SERIES);
            _SeriesNumber = pSeriesNumber.ToString();
            _MediaList = new List<BaseMedia>();
            _SeriesOutputPath = studyPath;

            if (createDICOMDIR)
                _SeriesOutputPath = this._SeriesOutputPath + Path.DirectorySeparatorChar + "SE" + pSeriesNumber.ToString("D3");
            else
                if (useLocalArchive)
                    _SeriesOutputPath = this._SeriesOutputPath + Path.DirectorySeparatorChar + _SeriesInstanceUID;
                                
        }       
        
                
        public void ToDICOM(DCXOBJ output)
        {
            DICOMFileWriter.InsertSeriesElements(output, this);            
        }

        public void AddMedia(BaseMedia media)
        {
            _MediaList.Add(media);
        }

        /// <summary>
        /// Paths come out in MediaList order, so index i matches index i of GetComments.
        /// </summary>
        public string[] GetFilePaths()
        {
            string[] retStr = new string[_MediaList.Count];
            for (int i = 0; i < _MediaList.Count; i++)
                retStr[i] = (_MediaList[i] as FileMedia).Path;
            return retStr;
        }

        /// <summary>
        /// An empty string is added where a comment is null or still the default, which keeps the
        /// list the same length and order as the media list. For example, an untouched "Attached
        /// PDF" gives "".
        /// </summary>
        public List<string> GetComments()
        {
            List<string> retStr = new List<string>();
            for (int i = 0; i < _MediaList.Count; i++)
            {
                if (((_MediaList[i] as FileMedia).Comment != null) && ((_MediaList[i] as FileMedia).Comment != (_MediaList[i] as FileMedia).DefaultComment))
                    retStr.Add((_MediaList[i] as FileMedia).Comment);
                else retStr.Add("");
            }
                
            return retStr;
        }
    }
}
