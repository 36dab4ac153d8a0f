// Stand-in for WMPLib.IWMPMedia (Windows Media Player): one media item and its attributes.
namespace WMPLib
{
    public interface IWMPMedia
    {
        /// <summary>The value of the named attribute of the item; "" when it is not known.</summary>
        string getItemInfo(string bstrItemName);
    }
}
