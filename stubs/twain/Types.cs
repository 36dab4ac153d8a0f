// Stands in for the Dynamsoft.DotNet.TWAIN delegate, enum and camera resolution types the driver uses.
namespace Dynamsoft.DotNet.TWAIN.Delegate
{
    /// <summary>
    /// Called after an image is transferred into the buffer.
    /// </summary>
    public delegate void OnPostTransferHandler();
}

namespace Dynamsoft.DotNet.TWAIN.Enums
{
    public enum EnumSupportedDeviceType
    {
        SDT_ALL
    }
}

namespace Dynamsoft.DotNet.TWAIN.WebCamera
{
    /// <summary>
    /// A camera resolution in pixels.
    /// </summary>
    public struct CamResolution
    {
        public CamResolution(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }
}
