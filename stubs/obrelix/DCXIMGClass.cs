// Stand-in for the OBRELIX toolkit class DCXIMGClass ; a compile-only placeholder for now.
namespace minoVel
{
    using System;

    public class DCXIMGClass : IDCXIMG, _IDCXIMGEvents_Event, DCXIMG
    {
        public virtual void LoadFile(string filename) { throw new NotSupportedException(); }
        public virtual void SaveBitmap(int frame, string filename) { throw new NotSupportedException(); }
        public virtual void SetWindow(double center, double width) { throw new NotSupportedException(); }
        public virtual DCXIMG ScaledImage(int new_width, int new_height) { throw new NotSupportedException(); }
        public virtual void GetBitmap(int frameNo, int bufferSizeInBytes, uint bufPtr) { throw new NotSupportedException(); }
        public virtual void GetWindow(out double center, out double width) { throw new NotSupportedException(); }
        public virtual void GetHistogramWindow(double threshold, out double center, out double width) { throw new NotSupportedException(); }
    }
}
