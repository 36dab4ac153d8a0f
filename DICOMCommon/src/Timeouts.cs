/*
 * Internal timeout constants in seconds: DEFAULT_TIMEOUT is 3 * 60 = 180, or three minutes.
 */
namespace DICOMCommon
{
    internal enum Timeouts
    {
        INFINITLY = 0,
        DEFAULT_TIMEOUT = 3 * 60,  // 3 minute        
        LOOP_TIMEOUT = 1
    }
}
