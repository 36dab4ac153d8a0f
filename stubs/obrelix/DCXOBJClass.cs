// Stand-in for the OBRELIX toolkit class DCXOBJClass ; a compile-only placeholder for now.
namespace minoVel
{
    using System;

    public class DCXOBJClass : IDCXOBJ, DCXOBJ
    {
        public virtual DCXELM getElementByTag(int Tag) { throw new NotSupportedException(); }
        public virtual DCXELM createElement(int Tag) { throw new NotSupportedException(); }
        public virtual void insertElement(DCXELM e) { throw new NotSupportedException(); }
        public virtual DCXELMIterator iterator() { throw new NotSupportedException(); }
        public virtual void Dump(string filename) { throw new NotSupportedException(); }
        public virtual void openFile(string filePath) { throw new NotSupportedException(); }
        public virtual void saveFile(string storagePath) { throw new NotSupportedException(); }
        public virtual uint GetPixelDataRef() { throw new NotSupportedException(); }
        public virtual void Decode() { throw new NotSupportedException(); }
        public virtual DCXOBJ ClipImage(int left, int top, int right, int bottom, int z) { throw new NotSupportedException(); }
        public virtual void insertNextElement(DCXELM e) { throw new NotSupportedException(); }
        public virtual DCXOBJ getNextSequence(int Tag) { throw new NotSupportedException(); }
        public virtual DCXELMIterator getElementsByTag(int Tag) { throw new NotSupportedException(); }
        public virtual bool FileMetaInfoExists { get { throw new NotSupportedException(); } }
        public virtual DCXOBJ FileMetaInfo { get { throw new NotSupportedException(); } }
        public virtual void ReadBuffer(int buffer, int Length) { throw new NotSupportedException(); }
        public virtual void EncodeLosslessJpeg() { throw new NotSupportedException(); }
        public virtual void EncodeJpeg(int quality) { throw new NotSupportedException(); }
        public virtual void MakePaletteColor() { throw new NotSupportedException(); }
        public virtual void SaveAs(string filename, TRANSFER_SYNTAX TransferSyntax, int quality, string workDir) { throw new NotSupportedException(); }
        public virtual void SetJpegFrames(string filenames) { throw new NotSupportedException(); }
        public virtual void SetBMPFrames(string filenames) { throw new NotSupportedException(); }
        public virtual DCXELM RemoveElement(int Tag) { throw new NotSupportedException(); }
        public virtual void ScaleImage(int newWidth, int newHeight) { throw new NotSupportedException(); }
        public virtual void ReadBufferEx(uint bufPtr, uint bufLen) { throw new NotSupportedException(); }
        public virtual int GetEncapsulatedFrameLength(int frameNumber) { throw new NotSupportedException(); }
        public virtual void GetEncapsulatedFrameData(int frameNumber, ulong bufPtr, int bufLen) { throw new NotSupportedException(); }
        public virtual int GetEncapsulatedFrameRef(int frameNumber, out uint ptr) { throw new NotSupportedException(); }
        public virtual void Write(IStream stream) { throw new NotSupportedException(); }
        public virtual DCXELM GetElement(int Tag) { throw new NotSupportedException(); }
        public virtual void SetVideoStream(string filename, ENCAPSULATED_VIDEO_PROPS props) { throw new NotSupportedException(); }
        public virtual void EncodeJpeg2000(double compress_ratio) { throw new NotSupportedException(); }
    }
}
