using System.Windows.Forms;
using System.Drawing;

using DICOMViewerDAL;

///<summary>
/// Interface for UI Tools.
///</summary>
public interface UIToolInterface
{
    ///<summary>
    ///Drawing second click on the panel
    ///<param name="MousePosition">Position of the the object (x,y) coordinates</param>
	/// </summary>
	void  OnSecondDrawingClick(  Point MousePosition);
    /// <summary>
    /// Drawing the UI tool on the panel
    /// </summary>
    void Draw();  
    
    ///<summary>
    /// Mouse down reaction
    ///</summary>
	void OnMouseDown(Point mousePosition,string senderDesc);
    ///<summary>
    /// Mouse up reaction
    ///</summary>
	void OnMouseUp(Point mousePosition);
    /// <summary>
    /// Mouse move reaction
    /// </summary>
	void OnMouseMove( Point mousePosition);
	
	/// <summary>
	/// Activate the calculations for the given tool.
	/// </summary>
	void  Calculate();

    /// <summary>
    /// Delete the selected measurement of the given tool.
    /// </summary>
    void DeleteSelected();

    /// <summary>
    /// Delete all the measurements of the given tool.
    /// </summary>
    void DeleteAll();

    /// <summary>
    /// Enables or disables drawing events listenning
    /// </summary>
    void EnableDrawingListener(bool Enable);
    void InitScreenShapes();
    void ResetScreenShapes();

    void ResetScale(double Factor);
    void SetFlipRotate();
    void RemoveLabels();
    void Shift(double ShiftX, double ShiftY);
    void Zoom(double Zoom);

    void AddUnCalculatedMeasurement(Point Mouse, int DrawingClick);
	void LoadMeasurement(DICOMViewerDAL.Measurement mes);
}
