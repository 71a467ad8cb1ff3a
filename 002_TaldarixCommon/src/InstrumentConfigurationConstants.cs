namespace Taldarix.Common
{
    /// <summary>
    /// Indices of the axes within a coordinate (the defaults of InstrumentConfiguration.Motion_XAxis, Motion_YAxis and Motion_ZAxis).
    /// </summary>
    public static class InstrumentConfigurationConstants
    {
        public const int X_AXIS = 0;
        public const int Y_AXIS = 1;
        public const int Z_AXIS = 2;
        public const int FOURTH_AXIS = 3;
    }
}
