// Stands in for Dynamsoft.DotNet.TWAIN.DynamicDotNetTwain: virtual scanner and camera sources; there is no licence here, so acquisition is refused and no image is transferred.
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

        /// <summary>
        /// A fixed scanner and camera replace the TWAIN and webcam devices that the real control
        /// finds on the machine, so SourceCount is always 2.
        /// </summary>
        private readonly List<VirtualSource> _sources = new List<VirtualSource>
        {
            new VirtualSource("Virtual Scanner", null),
            new VirtualSource("Virtual Camera", new List<CamResolution> { new CamResolution(320, 240), new CamResolution(640, 480), new CamResolution(1280, 720) })
        };

        private readonly List<Bitmap> _buffer = new List<Bitmap>();
        private VirtualSource _source;
        private CamResolution _camResolution;
        private Control _videoContainer;

        /// <summary>
        /// Creates the driver. The key is not used: no key licenses acquisition here.
        /// </summary>
        public DynamicDotNetTwain(string productKey)
        {
        }

        /// <summary>
        /// Never raised in this stub, because no image is ever transferred; the real control raises
        /// it after each acquired image.
        /// </summary>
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
            return true;
        }

        /// <summary>
        /// Closes nothing and always succeeds, since OpenSource here opens no device either; the
        /// real control closes the open TWAIN source.
        /// </summary>
        public bool CloseSource()
        {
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

        /// <summary>
        /// Does nothing and always succeeds, because no video window is ever shown here, whereas
        /// the real control moves and sizes the camera preview.
        /// </summary>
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
