namespace Taldarix.Common
{
    /// <summary>
    /// Information about the moving part of an instrument
    /// </summary>
    public enum MotionSystem
    {
        Unknown,
        X_Y_Z_XPrime,
        YDither_Z,
        X_Y_Z_ZPrime, //covers X, Y and ZPrime motion
        None,
    }
}
