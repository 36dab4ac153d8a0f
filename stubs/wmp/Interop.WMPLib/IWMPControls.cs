// Stand-in for WMPLib.IWMPControls (Windows Media Player): the transport controls of a player.
namespace WMPLib
{
    public interface IWMPControls
    {
        void play();
        void pause();
        void stop();
    }
}
