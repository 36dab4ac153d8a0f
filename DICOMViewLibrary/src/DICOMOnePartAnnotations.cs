using System;
using System.Collections.Generic;
using System.Drawing;
using DICOMViewerDAL;

namespace DICOMViewLibrary
{
    /// <summary>
    ///     Texts of one part (cell) of the grid: the number of the image shown in it (right down) and the patient
    ///     orientation at its sides, turned with the flips and the rotation of the view.</summary>
    public class DICOMOnePartAnnotations
    {
        private ImageManipulator _ImageManipulator;

        private ImageFile _ImageInfo;

        private int _Column = 0;
        private int _Row = 0;

        private int _TotalFrames = 0;
        private int _FilesCount = 0;

        private int _CurrentIndex = 0;
        private int _Count = 1;
        private bool _SequenceLoading = false;

        private Dictionary<AnnotationPosition, string> _Texts = new Dictionary<AnnotationPosition, string>();

        private Dictionary<AnnotationPosition, RectangleF> _Rectangles = new Dictionary<AnnotationPosition, RectangleF>();

        private Font _font = new Font("Verdana", 9);

        private SolidBrush _TextBrush = new SolidBrush(Color.White);

        private SolidBrush _ShadowBrush = new SolidBrush(Color.Black);

        public DICOMOnePartAnnotations(ImageManipulator imgMan)
        {
            _ImageManipulator = imgMan;
        }

        /// <summary>
        ///     Sets the image the part starts with.</summary>
        /// <param name="TotalFrames">
        ///     Number of frames of all the files.</param>
        /// <param name="FileIdx">
        ///     Index of the current file.</param>
        /// <param name="FrameIdx">
        ///     Index of the current frame in the file.</param>
        /// <param name="imgInfo">
        ///     The current file.</param>
        public void LoadAnnotations(int TotalFrames, int FileIdx, int FrameIdx, ImageFile imgInfo)
        {
            _TotalFrames = TotalFrames;
            _ImageInfo = imgInfo;
            _CurrentIndex = _ImageManipulator.TotalFramesIndex;
        }

        /// <summary>
        ///     Column and row of the part in the grid.</summary>
        public void SetShifts(int Column, int Row)
        {
            _Column = Column;
            _Row = Row;
        }

        /// <summary>
        ///     Number of files, when the collection grows while a sequence is loaded.</summary>
        public void SetFilesCount(int FilesCount)
        {
            _FilesCount = FilesCount;
        }

        /// <summary>
        ///     Index (in all the frames of all the files) of the first image shown in the part, and how many are shown.</summary>
        public void SetCurrentImage(int TotalIndex, int Count, bool SequenceLoading)
        {
            _CurrentIndex = TotalIndex;
            _Count = Math.Max(1, Count);
            _SequenceLoading = SequenceLoading;
        }

        public void CalculateRectangles(bool BlackWhite, Graphics g, int Width, int Height)
        {
            _Texts.Clear();
            _Rectangles.Clear();
            int total = Math.Max(_TotalFrames, _FilesCount);
            if (_CurrentIndex >= total)
            {
                return;
            }

            int last = Math.Min(total, _CurrentIndex + _Count);
            _Texts[AnnotationPosition.RightDown] = "Img: " + (_CurrentIndex + 1) + (last > _CurrentIndex + 1 ? "-" + last : "") + "/" + total + (_SequenceLoading ? " (loading)" : "");

            if (_ImageInfo != null)
            {
                string left = _ImageInfo.ImgOrientXLeft, right = _ImageInfo.ImgOrientXRight, up = _ImageInfo.ImgOrientYUp, down = _ImageInfo.ImgOrientYDown, t;
                DisplayParameters dp = _ImageManipulator.CurrentDisplayParameters;
                if (dp.FlipHorizontally)
                {
                    t = left; left = right; right = t;
                }
                if (dp.FlipVertically)
                {
                    t = up; up = down; down = t;
                }
                for (int r = ((dp.Rotate % 360) + 360) % 360; r >= 90; r -= 90)
                {
                    t = up; up = left; left = down; down = right; right = t;
                }
                _Texts[AnnotationPosition.LeftCenter] = left;
                _Texts[AnnotationPosition.RightCenter] = right;
                _Texts[AnnotationPosition.CenterUp] = up;
                _Texts[AnnotationPosition.CenterDown] = down;
            }

            Rectangle area = new Rectangle(_Column * Width, _Row * Height, Width, Height);
            foreach (KeyValuePair<AnnotationPosition, string> item in _Texts)
            {
                _Rectangles[item.Key] = DICOMAnnotations.Place(g, _font, item.Key, item.Value ?? "", area);
            }
        }

        public void DrawAnnotations(Graphics g)
        {
            foreach (KeyValuePair<AnnotationPosition, RectangleF> item in _Rectangles)
            {
                DICOMAnnotations.DrawText(g, _font, _TextBrush, _ShadowBrush, _Texts[item.Key] ?? "", item.Value, item.Key);
            }
        }
    }
}
