// Stands in for Dynamsoft.DotNet.TWAIN.DynamicDotNetTwain: virtual scanner and camera sources that deliver an image; there is no licence here, so acquisition is refused.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Dynamsoft.DotNet.TWAIN.Enums;
using Dynamsoft.DotNet.TWAIN.WebCamera;

namespace Dynamsoft.DotNet.TWAIN
{
    public class DynamicDotNetTwain
    {
        /// <summary>
        /// A virtual source: a scanner, or a camera with its resolutions.
        /// </summary>
        private class VirtualSource
        {
            public string Name;
            public List<CamResolution> Resolutions;

            public VirtualSource(string name, List<CamResolution> resolutions)
            {
                Name = name;
                Resolutions = resolutions;
            }
        }

        private readonly List<VirtualSource> _sources = new List<VirtualSource>
        {
            new VirtualSource("Virtual Scanner", null),
            new VirtualSource("Virtual Camera", new List<CamResolution> { new CamResolution(320, 240), new CamResolution(640, 480), new CamResolution(1280, 720) })
        };

        private readonly List<Bitmap> _buffer = new List<Bitmap>();
        private VirtualSource _source;
        private bool _sourceOpen;
        private CamResolution _camResolution;
        private Control _videoContainer;

        /// <summary>
        /// Creates the driver. The key is not used: no key licenses acquisition here.
        /// </summary>
        public DynamicDotNetTwain(string productKey)
        {
        }

        public event Delegate.OnPostTransferHandler OnPostTransfer;

        public bool IfThrowException { get; set; }
        public short LogLevel { get; set; }
        public string Name { get; set; }
        public short MaxImagesInBuffer { get; set; } = 1;
        public bool IfShowUI { get; set; }
        public bool IfDisableSourceAfterAcquire { get; set; }
        public EnumSupportedDeviceType SupportedDeviceType { get; set; }

        public short SourceCount
        {
            get { return (short)_sources.Count; }
        }

        public string CurrentSourceName
        {
            get { return _source != null ? _source.Name : null; }
        }

        public short CurrentImageIndexInBuffer
        {
            get { return (short)(_buffer.Count - 1); }
        }

        public string SourceNameItems(short index)
        {
            return (index >= 0 && index < _sources.Count) ? _sources[index].Name : "";
        }

        public bool SelectSourceByIndex(int index)
        {
            if (index < 0 || index >= _sources.Count)
                return Fail("There is no source at index " + index + ".");
            CloseSource();
            _source = _sources[index];
            _camResolution = (_source.Resolutions != null) ? _source.Resolutions[0] : new CamResolution();
            return true;
        }

        public bool OpenSource()
        {
            if (_source == null)
                return Fail("No source is selected.");
            _sourceOpen = true;
            return true;
        }

        public bool CloseSource()
        {
            _sourceOpen = false;
            return true;
        }

        /// <summary>
        /// Acquisition needs a licence, and there is none here: it is always refused.
        /// </summary>
        public bool AcquireImage()
        {
            if (IfThrowException)
                throw new LicenseException(typeof(DynamicDotNetTwain), this, "The image acquisition is not licensed.");
            return false;
        }

        /// <summary>
        /// Transfers the image the open source delivers into the buffer and raises OnPostTransfer.
        /// </summary>
        public bool TransferImage()
        {
            if (_source == null || !_sourceOpen)
                return Fail("No source is open.");
            Size size = (_source.Resolutions != null) ? new Size(_camResolution.Width, _camResolution.Height) : new Size(850, 1100);
            Bitmap image = new Bitmap(size.Width, size.Height);
            using (Graphics g = Graphics.FromImage(image))
            using (Font font = new Font(FontFamily.GenericSansSerif, 20))
            {
                g.Clear(Color.White);
                g.DrawRectangle(Pens.Black, 10, 10, size.Width - 21, size.Height - 21);
                g.DrawString(_source.Name + " " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), font, Brushes.Black, 20, 20);
            }
            _buffer.Add(image);
            while (_buffer.Count > Math.Max((int)MaxImagesInBuffer, 1))
                RemoveImage(0);
            if (IfDisableSourceAfterAcquire && _source.Resolutions == null)
                CloseSource();
            OnPostTransfer?.Invoke();
            return true;
        }

        public bool SaveAsJPEG(string fileName, short index)
        {
            if (index < 0 || index >= _buffer.Count)
                return Fail("There is no image at index " + index + " in the buffer.");
            _buffer[index].Save(fileName, ImageFormat.Jpeg);
            return true;
        }

        public bool RemoveImage(short index)
        {
            if (index < 0 || index >= _buffer.Count)
                return Fail("There is no image at index " + index + " in the buffer.");
            _buffer[index].Dispose();
            _buffer.RemoveAt(index);
            return true;
        }

        public bool RemoveAllImages()
        {
            foreach (Bitmap image in _buffer)
                image.Dispose();
            _buffer.Clear();
            return true;
        }

        /// <summary>
        /// The resolutions of the current camera; fails for a scanner.
        /// </summary>
        public List<CamResolution> ResolutionForCamList
        {
            get
            {
                if (_source == null || _source.Resolutions == null)
                {
                    Fail("The current source is not a camera.");
                    return null;
                }
                return new List<CamResolution>(_source.Resolutions);
            }
        }

        public CamResolution ResolutionForCam
        {
            get { return _camResolution; }
            set
            {
                if (_source == null || _source.Resolutions == null || !_source.Resolutions.Contains(value))
                    Fail("The resolution is not supported by the current source.");
                else
                    _camResolution = value;
            }
        }

        /// <summary>
        /// Sets the control the camera video is shown in (null hides it).
        /// </summary>
        public bool SetVideoContainer(Control container)
        {
            if (container == null && (_source == null || _source.Resolutions == null))
                return Fail("The video container can only be removed from a camera.");
            _videoContainer = container;
            return true;
        }

        public bool ResizeVideoWindow(int left, int top, int width, int height)
        {
            return true;
        }

        private bool Fail(string message)
        {
            if (IfThrowException)
                throw new InvalidOperationException(message);
            return false;
        }
    }
}
