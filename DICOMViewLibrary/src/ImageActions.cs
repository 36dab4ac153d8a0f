/*
 * Viewer commands numbered from 0 in declaration order, with None set apart at 1001; every name
 * after None is an alias sharing an earlier command's value, so a switch cannot list an alias and
 * its original as separate cases.
 */
namespace DICOMViewLibrary
{
    public enum ImageActions
    {
        ToggleAnnotations,
        StartContrast ,
        StartZoom ,
        ZoomIn2 ,
        ZoomOut2 ,
        OneToOne ,
        FitToScreen,
        StartPan,
        StartScroll ,
        ResetDisplayParams ,
        StartCine ,
        StartDistance ,
        StartOpticalDensity,
        FlipHorizontally ,
        FlipVertically ,
        Rotate90 ,
        RotateMinus90 ,
        StartAngle,
        None = 1001,
        ShowAnnotations = ToggleAnnotations,
        ResetImageParams = ResetDisplayParams,
        ScrollImage = StartScroll,
        Cine = StartCine,
        Distance = StartDistance,
        Contrast = StartContrast,
        Zoom = StartZoom,
        Pan = StartPan,
        ZoomIn = ZoomIn2,
        ZoomOut = ZoomOut2
    }
}
