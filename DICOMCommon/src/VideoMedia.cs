/*
 * File media for a video with the default comment "Attached Video". ToDICOM inserts the video
 * using the values held in VIDEO_PROPS, so these are set through SetVideoProperties or the
 * property beforehand.
 */
using minoVel;

namespace DICOMCommon
{
    public class VideoMedia : FileMedia
    {
        private ENCAPSULATED_VIDEO_PROPS _VIDEO_PROPS;

        public ENCAPSULATED_VIDEO_PROPS VIDEO_PROPS { get { return _VIDEO_PROPS; } set { _VIDEO_PROPS = value; } }

        public VideoMedia(string filePath, string ext, bool useUnicode)
            : base(filePath, ext, "Attached Video", useUnicode)
        {
            _Type = MediaTypes.Video;
        }

        public override void ToDICOM(DCXOBJ output)
        {
            DICOMFileWriter.InsertVideo(output, _Path, _VIDEO_PROPS);
            base.ToDICOM(output);
        }

        /// <summary>
        /// Copies each argument into the props. MPEG2 maps to MPEG2_AT_MAIN_LEVEL and any other
        /// format maps to MPEG4, and pWidth goes into the lowercase width field.
        /// </summary>
        public void SetVideoProperties(short pFrameDurationMiliSec, short pHeight, 
                                         short pWidth, short pNumberOfFrames, 
                                          short pPixelAspectRatioX, short pPixelAspectRatioY, VideoFormat pVideoFormat)
        {
            _VIDEO_PROPS.FrameDurationMiliSec = pFrameDurationMiliSec;
            _VIDEO_PROPS.Height = pHeight;
            _VIDEO_PROPS.NumberOfFrames = pNumberOfFrames;
            _VIDEO_PROPS.PixelAspectRatioX = pPixelAspectRatioX;
            _VIDEO_PROPS.PixelAspectRatioY = pPixelAspectRatioY;
            _VIDEO_PROPS.VideoFormat = (pVideoFormat == VideoFormat.MPEG2 ? VIDEO_FORMAT.MPEG2_AT_MAIN_LEVEL : VIDEO_FORMAT.MPEG4);
            _VIDEO_PROPS.width = pWidth;
        }
    }
}
