/*
 * Mouse-driven viewer tools share this interface; MouseMove returns true when the tool acted, and
 * each tool supplies its cursor and UserTools kind.
 */
using System.IO;
using System.Drawing;

namespace DICOMViewLibrary
{
    public enum UserTools
    {
        Contrast,
        Zoom,
        Pan,
        Scroll,
        Cine
    }

    public interface IUserToolInterface
    {
        void MouseDown(int MouseX, int MouseY);

        void MouseUp(int MouseX, int MouseY);

        bool MouseMove(int MouseX, int MouseY, ref Bitmap BitmapToDraw);

        MemoryStream GetCursor();

        UserTools GetMyType();
    }
}
