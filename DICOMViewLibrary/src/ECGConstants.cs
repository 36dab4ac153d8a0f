namespace DICOMViewLibrary
{
    /// <summary>
    /// The Gain Levels supported by ECG
    /// </summary>
    public enum ECGGainType
    {
        Gain40 = 0,
        Gain20,
        Gain10,
        Gain5
    }

    /// <summary>
    /// The lead types supported by ECG
    /// </summary>
    public enum ECGLeadType
    {
        Regular = 0,
        ThreeXFour,
        ThreeXFourPlusOne,
        ThreeXFourPlusThree,
        SixXTwo,
        Median
    }

    /// <summary>
    /// The grid types supported by ECG
    /// </summary>
    public enum ECGGridType
    {
        None = 0,
        OneMillimeters,
        FiveMillimeters
    }

    public enum ECGColorSet
    {
        Red_Black = 0,
        Blue_Black,
        Green_Black, 
        Gray_Green
    }
}
