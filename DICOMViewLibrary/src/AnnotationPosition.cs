/*
 * Nine positions on a three-by-three grid, numbered 0 to 8 column by column.
 */
namespace DICOMViewLibrary
{
    public enum AnnotationPosition
    {
        LeftUp = 0,
        LeftCenter,
        LeftDown,
        CenterUp,
        CenterCenter,
        CenterDown,
        RightUp,
        RightCenter,
        RightDown
    }
}
